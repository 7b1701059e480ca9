/*
 * A cell inside two nested ScrollRects that passes every drag and scroll event it receives to both
 * of them. Because the cell handles these events itself, the event system would not otherwise
 * deliver them to the lists around it.
 */
using Core.Utils;
using Core.Localisation;
using Evrario.Market;
using EvrarioObjects;
using Core.Notifications;
using Core.Platform;
using Core.Ads;
using Core.Popups;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class InventoryItemCell : InventoryItemCellBase,IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
{
    ScrollRect m_parentScroll;
    ScrollRect m_grandparentScroll;

    /// <summary>
    /// Both ScrollRects must be set here before any drag or scroll reaches the cell, since the
    /// handlers use them without null checks.
    /// </summary>
    public void Config(InventoryItem item, ScrollRect grandparent, ScrollRect parent, bool watchVideoToEquip = false)
    {
        m_parentScroll = parent;
        m_grandparentScroll = grandparent;
        
        base.Config(item, watchVideoToEquip);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        m_parentScroll.OnBeginDrag(eventData);
        m_grandparentScroll.OnBeginDrag(eventData);
    }
    public void OnDrag(PointerEventData eventData)
    {
        m_parentScroll.OnDrag(eventData);
        m_grandparentScroll.OnDrag(eventData);
    }
    public void OnEndDrag(PointerEventData eventData)
    {
        m_parentScroll.OnEndDrag(eventData);
        m_grandparentScroll.OnEndDrag(eventData);
    }
    public void OnScroll(PointerEventData data)
    {
        m_parentScroll.OnScroll(data);
        m_grandparentScroll.OnScroll(data);
    }
}
