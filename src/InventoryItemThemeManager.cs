/*
 * Singleton that maps cosmetic item IDs to their display assets and keeps the player's equipped
 * item per category. On Init the serialized asset list is indexed into a dictionary by clientID.
 * Equipped choices are held as a list of category/item pairs and are loaded from and saved to
 * SaveDataManager as JSON. Whenever game settings arrive or update with the XP system off, the
 * saved choices are cleared.
 */
using System.Collections.Generic;
using UnityEngine;
using Core.Utils;
using Core.Localisation;

public class InventoryItemThemeManager : MonoSingleton<InventoryItemThemeManager>
{
	[SerializeField] List<InventoryItemAccessor> m_itemsList;
	Dictionary<string, InventoryItemAccessor> m_itemsDict;

	[System.Serializable]
	public class ThemeSaveData
	{
		/// <summary>
		/// EquipItem keeps one entry per category. Null means nothing is saved, which every query
		/// treats like an empty list.
		/// </summary>
		public List<ThemeObject> m_currentTheme;
	}

	[System.Serializable]
	public class ThemeObject
	{
		public string catagory;
		public string itemID;
	}

	ThemeSaveData m_saveData;

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Evrario.Utils.EvrarioEvents.GameSettingsUpdated -= HandleRecievedGameSettings;
    }

    protected override void Init()
    {
        Evrario.Utils.EvrarioEvents.GameSettingsUpdated += HandleRecievedGameSettings;
            // The dictionary and save data must exist before Load and the settings check, since
            // that check may write through DeleteSaveData.
            CreateDictionary();
		m_saveData = new ThemeSaveData();
			Load ();

        HandleRecievedGameSettings();
	}

    void HandleRecievedGameSettings()
    {
        EvrarioObjects.GameSettings gameSettings = Evrario.GameSettingsManager.Instance.GetGameSettings();
        EvrarioObjects.GameSettings.XPSystemSettings xpSettings = gameSettings.xpSystemSettings;

        if (!xpSettings.xpSystemOn)
        {
            InventoryItemThemeManager.Instance.DeleteSaveData();
        }
    }

	void CreateDictionary()
	{
		m_itemsDict = new Dictionary<string, InventoryItemAccessor> (m_itemsList.Count);
		for (int i = 0; i < m_itemsList.Count; i++)
		{
			// Dictionary.Add throws on a duplicate key, so two assets sharing a clientID stop Init
			// here.
			m_itemsDict.Add (m_itemsList[i].clientID, m_itemsList [i]);
		}
	}
		
	public InventoryItemAccessor GetItemInformation(EvrarioObjects.InventoryItem item)
	{
		if(item != null && m_itemsDict.ContainsKey(item.clientID))
		{
			return m_itemsDict[item.clientID];
		}
		else
		{
			return null;
		}
	}

	public InventoryItemAccessor GetItemInformation(string clientID)
	{
		if(m_itemsDict.ContainsKey(clientID))
		{
			return m_itemsDict[clientID];
		}
		else
		{
			return null;
		}
	}

	public List<InventoryItemAccessor> GetAllAccessorsOfCategory(string category)
	{
		List<InventoryItemAccessor> accessors = new List<InventoryItemAccessor> ();
		for (int i = 0; i < m_itemsList.Count; i++)
		{
			if(m_itemsList[i].category == category)
			{
				accessors.Add (m_itemsList [i]);
			}
		}
		return accessors;
    }

    public List<InventoryItemAccessor> GetAllAccessors()
    {
        // Returns the serialized list itself, so a caller's changes alter the manager's list.
        return m_itemsList;
    }

		public InventoryItemAccessor GetDefaultAccessorsOfCategory(string category)
		{
			for (int i = 0; i < m_itemsList.Count; i++)
			{
				if(m_itemsList[i].category == category && m_itemsList[i].isDefault == true)
				{
					return m_itemsList [i];
				}
			}
			return null;
		}

	/// <summary>
	/// Matches on item ID alone, regardless of category.
	/// </summary>
	public bool IsItemEquipped(EvrarioObjects.InventoryItem item)
	{
		if (m_saveData.m_currentTheme != null) 
		{
			for (int i = 0; i < m_saveData.m_currentTheme.Count; i++)
			{
				if (m_saveData.m_currentTheme [i].itemID == item.clientID)
				{
					return true;
				}
			}
		}
		return false;
	}

	public bool IsDataForCategory(EvrarioObjects.InventoryItem item)
	{
		string categoryName = Evrario.Market.InventoryItemManager.Instance.GetCategoryCode(item.categoryID);

		if (m_saveData.m_currentTheme != null) 
		{
			for (int i = 0; i < m_saveData.m_currentTheme.Count; i++)
			{
				if (m_saveData.m_currentTheme [i].catagory == categoryName)
				{
					return true;
				}
			}
		}
		return false;
	}

	public InventoryItemAccessor GetCurrentlyEquippeditemFromCatagory(string categoryCode)
	{
		InventoryItemAccessor itemToReturn = null;

		if(m_saveData.m_currentTheme != null)
		{
			for(int i = 0; i < m_saveData.m_currentTheme.Count; i++)
			{
				// The loop doesn't stop at a match, so the last matching entry wins. If none
				// matches, or its ID has no asset, the category's default asset is returned, or
				// null when the category has no default.
				if(m_saveData.m_currentTheme[i].catagory == categoryCode)
				{
					string id = m_saveData.m_currentTheme[i].itemID;
					itemToReturn = GetItemInformation (id);
				}
			}
		}

		if(itemToReturn != null)
		{
			return itemToReturn;
		}
		else
		{
			itemToReturn =  GetDefaultAccessorsOfCategory (categoryCode);
		}
			
		return itemToReturn;
	}

	public bool DoesCatagoryExist(string catagory)
	{
		if (m_saveData.m_currentTheme != null)
		{
			for (int i = 0; i < m_saveData.m_currentTheme.Count; i++)
			{
				if (m_saveData.m_currentTheme [i].catagory == catagory)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Example: with saved pairs (hat, a) and (shirt, b), equipping item c of category hat turns
	/// the first pair into (hat, c), while equipping d of category shoes appends (shoes, d). Every
	/// call saves at once.
	/// </summary>
	public void EquipItem(EvrarioObjects.InventoryItem item)
	{
		string itemID = item.clientID;
		string category = Evrario.Market.InventoryItemManager.Instance.GetCategoryCode(item.categoryID);
			
		if (m_saveData.m_currentTheme != null)
		{
			bool hasBeenUpdated = false;
			//Replace older version of category
			for (int i = 0; i < m_saveData.m_currentTheme.Count; i++)
			{
				if (m_saveData.m_currentTheme [i].catagory == category)
				{
					hasBeenUpdated = true;
					m_saveData.m_currentTheme [i].itemID = itemID;
				}
			}
			if (!hasBeenUpdated)
			{
				m_saveData.m_currentTheme.Add(CreateNewTheme (category, itemID));
			}
		}
		else
		{
			m_saveData.m_currentTheme = new List<ThemeObject> ();
			m_saveData.m_currentTheme.Add(CreateNewTheme (category, itemID));
		}

		Save ();
	}

	ThemeObject CreateNewTheme(string catagoryName, string itemName)
	{
		ThemeObject themeObject = new ThemeObject ();
		themeObject.catagory = catagoryName;
		themeObject.itemID = itemName;
		return themeObject;
	}

    public void DeleteSaveData()
    {
        // With the list nulled, every item reads as not equipped and every category as having no
        // data, so default items show as equipped again.
        m_saveData.m_currentTheme = null;
        Save();
    }

	void Save()
	{
	    string json = JsonUtility.ToJson(m_saveData);
        SaveDataManager.SetString("theme_save_data", json);
	}

	void Load()
	{
	    string json = SaveDataManager.GetString("theme_save_data", string.Empty);
	    // An empty or missing stored string leaves the list null rather than empty.
	    if (!string.IsNullOrEmpty(json))
	    {
	        JsonUtility.FromJsonOverwrite(json, m_saveData);
	    }
	    else
	    {
	        m_saveData.m_currentTheme = null;
	    }
	}
}
