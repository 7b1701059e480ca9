using UnityEngine;
using Core.Utils;
using Core.Events;
using UI;

/// <summary>
/// Base class for use in Dravovia game, add any common methods or 
/// common functionality that is used by many classes
/// </summary>
public class DravoviaBaseBehaviour : BaseBehaviour
{
    protected UIAnimator m_uiAnimator;

    protected override void Awake()
    {
      base.Awake();

      m_uiAnimator = GetComponent<UIAnimator>();

      AddEventHandlers();
    }

    protected override void OnDestroy()
    {
      base.OnDestroy();

      RemoveEventHandlers();
    }

    protected virtual void AddEventHandlers()
    {

    }

    protected virtual void RemoveEventHandlers()
    {

    }
}
