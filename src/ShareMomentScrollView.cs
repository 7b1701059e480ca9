/*
 * Sits on the share-moment popup's scroll view and tells the popup when a drag of the cards ends,
 * so it can snap to a card.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class ShareMomentScrollView : MonoBehaviour, IEndDragHandler
{
	private Action m_endDrag;

	public void Init(Action endDrag)
	{
		m_endDrag = endDrag;
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		if (m_endDrag != null)
			m_endDrag();
	}
}
