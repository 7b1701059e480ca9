/*
 * Stand-in for the game's main scene: what Unity loads before the first frame. The objects whose
 * inspectors hold the game's content (the cups the theme manager lists, the level manager with the
 * camera, the arenas it builds levels in and the AR cup, the default background) and the root
 * object with the game's bootstrap and its canvas. Prefabs are blank placeholders carrying only
 * what the game's code reaches for.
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

    /// <summary>A prefab (an asset, outside the scene) carrying the component, its fields blank as placeholders.</summary>
    private static T Asset<T>(string name) where T : Component
    {
        return Placeholder.Prefab(name, typeof(T)).GetComponent<T>();
    }

    /// <summary>A cup: its body, the trigger that counts the balls inside, and the spawner of its balls.</summary>
    private static GameObject CupPrefab(string id)
    {
        Ball ball = Asset<Ball>("Ball");
        ball.gameObject.tag = "Ball";
        ball.gameObject.AddComponent<CircleCollider2D>().sharedMaterial = new PhysicsMaterial2D();
        ball.gameObject.AddComponent<Rigidbody2D>().sharedMaterial = new PhysicsMaterial2D();
        GameObject prefab = Placeholder.Prefab(id, null);
        prefab.tag = "Cup";
        prefab.AddComponent<Rigidbody2D>();
        prefab.AddComponent<Collider2D>();
        Cup cup = prefab.AddComponent<Cup>();
        Set(cup, "m_identifier", id);
        Placeholder.Fill(prefab, Placeholder.DEPTH);
        BallSpawner spawner = Asset<BallSpawner>("BallSpawner");
        Set(spawner, "m_numBalls", BALLS);
        Set(spawner, "m_normalBall", ball.gameObject);
        Set(spawner, "m_triangleBall", ball.gameObject);
        spawner.transform.SetParent(prefab.transform, false);
        CupTrigger trigger = Asset<CupTrigger>("CupTrigger");
        trigger.gameObject.AddComponent<Collider2D>();
        Set(trigger, "m_cup", cup);
        trigger.transform.SetParent(prefab.transform, false);
        return prefab;
    }

    /// <summary>An arena: where its balls leave the screen, a kill zone.</summary>
    private static T ArenaPrefab<T>(string name) where T : Arena
    {
        T arena = Asset<T>(name);
        KillZone killZone = Asset<KillZone>("KillZone");
        killZone.gameObject.AddComponent<Collider2D>();
        killZone.transform.SetParent(arena.transform, false);
        return arena;
    }

    /// <summary>A block of an endless or generated level: a stretch of the level, its shapes placed by code.</summary>
    private static EndlessBlock BlockPrefab()
    {
        EndlessBlock block = Asset<EndlessBlock>("EndlessBlock");
        ((RectTransform)block.transform).sizeDelta = new Vector2(1080, 600);
        return block;
    }

    /// <summary>The balls each cup's spawner holds.</summary>
    public const int BALLS = 10;

    /// <summary>An item of the theme manager's list, named by its key in the text table; a cup and its item point at each other.</summary>
    private static InventoryItemAccessor Item(string clientID, string category, bool isDefault, GameObject themeItem, string localisationKey)
    {
        DravoviaInventoryItemAccessor item = ScriptableObject.CreateInstance<DravoviaInventoryItemAccessor>();
        item.clientID = clientID;
        item.category = category;
        item.isDefault = isDefault;
        item.themeItem = themeItem;
        item.localisationKey = localisationKey;
        Cup cup = themeItem.GetComponent<Cup>();
        if (cup != null)
            Set(cup, "m_itemDetails", item);
        return item;
    }

    /// <summary>The scene objects that hold the content: the theme manager with these cups, and the level manager.</summary>
    public static void LoadContent(params string[] cups)
    {
        Wiring.Apply();
        GameObject scene = new GameObject("Scene");
        scene.SetActive(false);
        List<InventoryItemAccessor> items = cups.Select((id, i) => Item("cup_" + id, "cup", i == 0, CupPrefab(id), "CupProduct." + string.Concat(id.Split('_').Select(word => char.ToUpper(word[0]) + word.Substring(1))))).ToList();
        GameObject background = new GameObject("background_default");
        background.SetActive(false);
        items.Add(Item("background_default", "background", true, background, "Background.Default"));
        Set(scene.AddComponent<InventoryItemThemeManager>(), "m_itemsList", items);
        LevelManager levels = scene.AddComponent<LevelManager>();
        Set(levels, "m_arCup", CupPrefab("ar_regular"));
        Set(levels, "m_arena", ArenaPrefab<Arena>("Arena"));
        Set(levels, "m_arArena", ArenaPrefab<Arena>("ARArena"));
        AutoGeneratedArena autoGenArena = ArenaPrefab<AutoGeneratedArena>("AutoGeneratedArena");
        Set(autoGenArena, "m_blocks", new[] { BlockPrefab() });
        Set(levels, "m_autoGenArena", autoGenArena);
        AutoGeneratedLevel autoGenLevel = Asset<AutoGeneratedLevel>("AutoGeneratedLevel");
        autoGenLevel.gameObject.AddComponent<Finish>();
        autoGenLevel.gameObject.AddComponent<Collider2D>();
        Set(levels, "m_autoGeneratedLevel", autoGenLevel);
        EndlessArena endlessArena = ArenaPrefab<EndlessArena>("EndlessArena");
        Set(endlessArena, "m_blocks", new[] { BlockPrefab() });
        // The endless arena's spout is an endless one.
        Object.DestroyImmediate(endlessArena.GetCentralSpout().gameObject);
        EndlessCentralSpout endlessSpout = Asset<EndlessCentralSpout>("EndlessCentralSpout");
        endlessSpout.transform.SetParent(endlessArena.transform, false);
        Set(endlessArena, "m_centralSpout", endlessSpout);
        Set(levels, "m_endlessArena", endlessArena);
        FtueLevel ftueLevel = Asset<FtueLevel>("FtueLevel");
        ftueLevel.gameObject.AddComponent<UI.UIAnimator>();
        ftueLevel.gameObject.AddComponent<Finish>();
        ftueLevel.gameObject.AddComponent<Collider2D>();
        Set(levels, "m_ftueLevel", ftueLevel);
        Set(levels, "m_ftueBall", Asset<Ball>("FtueBall").gameObject);
        GameObject camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.transform.SetParent(scene.transform, false);
        Set(levels, "m_camera", camera.AddComponent<CameraTracker>());
        Set(levels, "m_arCamera", new GameObject("AR Camera").AddComponent<Camera>());
        foreach (string field in new[] { "m_levelTransform", "m_backgroundTransform" })
        {
            GameObject holder = new GameObject(field.Substring(2));
            holder.transform.SetParent(scene.transform, false);
            Set(levels, field, holder.AddComponent<RectTransform>());
        }
        GameObject ar = new GameObject("AR");
        ar.SetActive(false);
        Set(levels, "m_ar", ar);
        Set(levels, "m_arTransform", ar.transform);
        scene.SetActive(true);
    }

    /// <summary>The whole scene, as the game starts: the content, then the bootstrap.</summary>
    public static void Load(bool debug, params string[] cups)
    {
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
