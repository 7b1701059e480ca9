/*
 * A row of the customise screen: its title and a cell for each item of its category. The cells
 * scroll sideways in the row's own scroll view, which sits inside the screen's list.
 */
using System.Collections.Generic;
using EvrarioObjects;
using UnityEngine;
using UnityEngine.UI;

public class Category : MonoBehaviour
{
	[SerializeField] private Text m_title;
	[SerializeField] private ScrollRect m_scrollRect;
	[SerializeField] private InventoryItemCell m_cellPrefab;
	/// <summary>The row's items are equipped after a rewarded video.</summary>
	[SerializeField] private bool m_watchVideoToEquip;

	private List<InventoryItemCell> m_cells = new List<InventoryItemCell>();

	public void Config(List<InventoryItem> items, string title, ScrollRect scrollview)
	{
		m_title.text = title;
		foreach (InventoryItem item in items)
		{
			InventoryItemCell cell = Instantiate(m_cellPrefab, m_scrollRect.content);
			cell.Config(item, scrollview, m_scrollRect, m_watchVideoToEquip);
			m_cells.Add(cell);
		}
	}

	public void Refresh()
	{
		foreach (InventoryItemCell cell in m_cells)
		{
			cell.Refresh();
		}
	}
}
