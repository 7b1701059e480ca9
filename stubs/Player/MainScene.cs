/*
 * Stand-in for the game's main scene: what Unity loads before the first frame. The objects whose
 * inspectors hold the game's content (the cups the theme manager lists, the AR cup of the level
 * manager, the default background) and the root object with the game's bootstrap and its canvas.
 * With debug, the development build's debug objects too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Core.GDPR;
using UnityEngine;
using Object = UnityEngine.Object;

public static class MainScene
{
    /// <summary>The cups the theme manager's inspector lists, the first one the default.</summary>
    public static readonly string[] s_cups = { "regular", "beginner", "decagon", "slim_jim", "star", "circular", "duo_decagon", "hexagon" };

    /// <summary>Sets a field as the inspector would, on the target's class or one it derives from.</summary>
    public static void Set(object target, string field, object value)
    {
        for (Type type = target.GetType(); type != null; type = type.BaseType)
        {
            FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
            if (info != null)
            {
                info.SetValue(target, value);
                return;
            }
        }
        throw new MissingFieldException(target.GetType().Name, field);
    }

    private static GameObject CupPrefab(string id)
    {
        GameObject prefab = new GameObject(id);
        prefab.SetActive(false);
        Set(prefab.AddComponent<Cup>(), "m_identifier", id);
        return prefab;
    }

    private static InventoryItemAccessor Item(string clientID, string category, bool isDefault, GameObject themeItem)
    {
        DravoviaInventoryItemAccessor item = ScriptableObject.CreateInstance<DravoviaInventoryItemAccessor>();
        item.clientID = clientID;
        item.category = category;
        item.isDefault = isDefault;
        item.themeItem = themeItem;
        return item;
    }

    /// <summary>The scene objects that hold the content: the theme manager with these cups, and the level manager.</summary>
    public static void LoadContent(params string[] cups)
    {
        GameObject scene = new GameObject("Scene");
        scene.SetActive(false);
        List<InventoryItemAccessor> items = cups.Select((id, i) => Item("cup_" + id, "cup", i == 0, CupPrefab(id))).ToList();
        GameObject background = new GameObject("background_default");
        background.SetActive(false);
        items.Add(Item("background_default", "background", true, background));
        Set(scene.AddComponent<InventoryItemThemeManager>(), "m_itemsList", items);
        Set(scene.AddComponent<LevelManager>(), "m_arCup", CupPrefab("ar_regular"));
        scene.SetActive(true);
    }

    /// <summary>The whole scene, as the game starts: the content, then the bootstrap.</summary>
    public static void Load(bool debug, params string[] cups)
    {
        Wiring.Apply();
        LoadContent(cups.Length > 0 ? cups : s_cups);
        GameObject root = new GameObject("Bootstrap");
        root.SetActive(false);
        DravoviaBootstrap bootstrap = root.AddComponent<DravoviaBootstrap>();
        Set(bootstrap, "m_canvas", new GameObject("Canvas").AddComponent<Canvas>());
        Set(bootstrap, "m_gdprData", new GDPRData());
        root.SetActive(true);
        if (debug)
        {
            Object.Instantiate(Placeholder.Prefab("IMGUIDebug", typeof(IMGUIDebug)));
            Object.Instantiate(Placeholder.Prefab("FPSCounter", typeof(FPSCounter)));
        }
    }
}
