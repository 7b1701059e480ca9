/*
 * The studio's base for game components: the Unity messages as virtual methods a subclass
 * overrides (calling the base), and Invoke/CancelInvoke that take a delegate instead of a method
 * name, run once after the given time in scaled seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Core.Utils
{
    public class BaseBehaviour : MonoBehaviour
    {
        private readonly Dictionary<Action, List<Coroutine>> m_invokes = new Dictionary<Action, List<Coroutine>>();

        protected virtual void Awake()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void Update()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public void Invoke(Action action, float time)
        {
            if (!m_invokes.TryGetValue(action, out List<Coroutine> pending))
                m_invokes[action] = pending = new List<Coroutine>();
            pending.Add(StartCoroutine(InvokeAfter(action, time)));
        }

        public void CancelInvoke(Action action)
        {
            if (!m_invokes.TryGetValue(action, out List<Coroutine> pending))
                return;
            foreach (Coroutine coroutine in pending)
            {
                if (coroutine != null)
                    StopCoroutine(coroutine);
            }
            m_invokes.Remove(action);
        }

        private IEnumerator InvokeAfter(Action action, float time)
        {
            yield return new WaitForSeconds(time);
            if (m_invokes.TryGetValue(action, out List<Coroutine> pending))
            {
                pending.RemoveAt(0);
                if (pending.Count == 0)
                    m_invokes.Remove(action);
            }
            action();
        }
    }
}
