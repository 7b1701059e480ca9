/*
 * Stand-in for UnityEngine.UI, UnityEngine.EventSystems and UnityEngine.Events: the components
 * hold their values (text, sprite, colour, interactable, isOn, scroll position) so the host can
 * print and press them; nothing is laid out or drawn. A Button's onClick runs its listeners when
 * the host presses it; a Toggle runs onValueChanged when isOn changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class UnityEvent
    {
        /// <summary>A call set in the inspector: a method of a component, kept (and cloned) with the event.</summary>
        [Serializable]
        internal class PersistentCall
        {
            public Object m_target;
            public string m_method;
        }

        private readonly List<UnityAction> m_listeners = new List<UnityAction>();

        [SerializeField] private List<PersistentCall> m_persistentCalls = new List<PersistentCall>();

        internal void AddPersistentCall(Object target, string method)
        {
            m_persistentCalls.Add(new PersistentCall { m_target = target, m_method = method });
        }

        /// <summary>Whether the inspector set this event to call the method of the target (for the host).</summary>
        public bool Calls(Object target, string method)
        {
            return m_persistentCalls.Exists(call => call.m_target == target && call.m_method == method);
        }

        public void AddListener(UnityAction call)
        {
            m_listeners.Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            m_listeners.Remove(call);
        }

        public void RemoveAllListeners()
        {
            m_listeners.Clear();
        }

        public void Invoke()
        {
            foreach (PersistentCall call in m_persistentCalls.ToArray())
            {
                // Only methods with no parameters are looked up here. Unity's persistent calls can
                // also pass one argument set in the inspector.
                if (call.m_target)
                    call.m_target.GetType().GetMethod(call.m_method, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null).Invoke(call.m_target, null);
            }
            foreach (UnityAction listener in m_listeners.ToArray())
                listener();
        }
    }

    /// <summary>
    /// Unlike Unity's generic UnityEvent, this one keeps only runtime listeners: no inspector calls
    /// are stored, cloned or run.
    /// </summary>
    [Serializable]
    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> m_listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            m_listeners.Add(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            m_listeners.Remove(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> listener in m_listeners.ToArray())
                listener(arg0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
    }

    public class BaseEventData
    {
    }

    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }

        public Vector2 delta { get; set; }
    }

    public interface IEventSystemHandler
    {
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public interface IScrollHandler : IEventSystemHandler
    {
        void OnScroll(PointerEventData eventData);
    }
}

namespace UnityEngine
{
    [Serializable]
    public class RectOffset
    {
        public int left { get; set; }

        public int right { get; set; }

        public int top { get; set; }

        public int bottom { get; set; }
    }
}

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        public void Clear()
        {
        }
    }

    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private Material m_Material;

        public virtual Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public virtual Material material
        {
            // A null material stays null in this stub. Unity's getter falls back to the graphic's
            // default material.
            get { return m_Material; }
            set { m_Material = value; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        public virtual void SetMaterialDirty()
        {
        }

        public virtual void SetVerticesDirty()
        {
        }

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] private string m_Text = string.Empty;

        public virtual string text
        {
            get { return m_Text; }
            set { m_Text = value; }
        }
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;

        public Texture texture
        {
            get { return m_Texture; }
            set { m_Texture = value; }
        }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_Interactable = true;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
            set { m_OnClick = value; }
        }

        /// <summary>A tap on the button: its listeners run when it is active and interactable.</summary>
        public void Press()
        {
            if (isActiveAndEnabled && interactable)
                m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField] private bool m_IsOn;

        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value)
                    return;
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class InputField : Selectable
    {
        [SerializeField] private string m_Text = string.Empty;

        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }
    }

    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
        private Vector2 m_normalizedPosition;

        public RectTransform content
        {
            get { return m_Content; }
            set { m_Content = value; }
        }

        public RectTransform viewport
        {
            get { return m_Viewport; }
            set { m_Viewport = value; }
        }

        public ScrollRectEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        public Vector2 velocity { get; set; }

        public Vector2 normalizedPosition
        {
            get { return m_normalizedPosition; }
            set
            {
                // Setting this only stores the value and raises onValueChanged at once, even when
                // the value is unchanged. Unity instead moves the content and raises the event
                // from its own update when the view actually moved.
                m_normalizedPosition = value;
                m_OnValueChanged.Invoke(value);
            }
        }

        public float horizontalNormalizedPosition
        {
            get { return m_normalizedPosition.x; }
            set { normalizedPosition = new Vector2(value, m_normalizedPosition.y); }
        }

        public float verticalNormalizedPosition
        {
            get { return m_normalizedPosition.y; }
            set { normalizedPosition = new Vector2(m_normalizedPosition.x, value); }
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            // This stub zeroes the velocity when a drag ends, so no inertia follows. Unity's
            // ScrollRect only ends the drag here and keeps the velocity.
            velocity = Vector2.zero;
        }

        public virtual void OnScroll(PointerEventData eventData)
        {
        }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();

        public RectOffset padding
        {
            get { return m_Padding; }
            set { m_Padding = value; }
        }
    }

    public class HorizontalLayoutGroup : LayoutGroup
    {
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);

        public Vector2 spacing { get; set; }
    }

    public class ContentSizeFitter : UIBehaviour
    {
    }

    public static class LayoutRebuilder
    {
        /// <summary>Nothing is laid out: sizes stay as they were set.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }
}
