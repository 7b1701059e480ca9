using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// The scene objects whose inspectors list the cups, built in code as the scene holds them: the
    /// theme manager with a cup item per id, and the level manager with the AR cup.
    /// </summary>
    public static class GameScene
    {
        public static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }

        private static GameObject CupPrefab(string id)
        {
            GameObject prefab = new GameObject(id);
            prefab.SetActive(false);
            Set(prefab.AddComponent<Cup>(), "m_identifier", id);
            return prefab;
        }

        public static void WithCups(params string[] ids)
        {
            GameObject scene = new GameObject("Scene");
            scene.SetActive(false);
            Set(scene.AddComponent<InventoryItemThemeManager>(), "m_itemsList", ids.Select(id =>
            {
                DravoviaInventoryItemAccessor cup = ScriptableObject.CreateInstance<DravoviaInventoryItemAccessor>();
                cup.clientID = "cup_" + id;
                cup.category = "cup";
                cup.themeItem = CupPrefab(id);
                return (InventoryItemAccessor)cup;
            }).ToList());
            Set(scene.AddComponent<LevelManager>(), "m_arCup", CupPrefab("ar_regular"));
            scene.SetActive(true);
        }
    }
}
