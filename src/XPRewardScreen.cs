/*
 * The reward screen: it shows the item won, at a level-up (the item XPManager picks) or as a free
 * prize (the item given), adds it to the player's inventory, and when collected tells the XP bar
 * and hands back to the screen that opened it.
 */
using System;
using Core.Utils;
using Core.XP;
using Evrario.Market;
using EvrarioObjects;
using UnityEngine;

public class XPRewardScreen : UI.Screen
{
	[SerializeField] private InventoryItemCellBase m_rewardCell;
	[SerializeField] private GameObject m_freePrizeTitle;
	[SerializeField] private GameObject m_levelUpTitle;

	private Action m_returnCallback;

	public void Config(Action returnCallback, InventoryItem reward, bool isFreePrize, bool grantReward)
	{
		m_returnCallback = returnCallback;
		InventoryItem item = reward ?? XPManager.Instance.CalculateItemToUnlock();
		m_freePrizeTitle.SetActive(isFreePrize);
		m_levelUpTitle.SetActive(!isFreePrize);
		if (item != null)
		{
			if (grantReward)
			{
				MutationHistoryManager.Instance.DoInventoryTransaction(item.code, 1);
			}
			m_rewardCell.Config(item);
		}
	}

	public void OnCollectPressed()
	{
		UIEvents.SendXPRewardClosed();
		m_returnCallback?.Invoke();
	}
}
