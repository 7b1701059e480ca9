/*
 * Turns a ScreenID into a screen path and passes push, replace and replace-all requests to the
 * ScreenManager singleton. The id's int value indexes both name tables, and a non-null seasonal
 * entry takes the place of the regular one.
 */
using Core.Utils;
using UI;

public static class DravoviaScreenManager
{
    /// <summary>
    /// All screens are located in Assets/Resources/Prefabs/Screens
    /// When adding new please do so here so that they can be loaded
    /// </summary>
    public static string[] ScreenNames = 
    {
        "NONE",
        "Prefabs/Screens/StartScreen",
        "Prefabs/Screens/GameplayScreen",
        "Prefabs/Screens/ShopScreen",
        "Prefabs/Screens/ChallengeLevelSelectScreen",
        "Prefabs/Screens/EndlessCupSelectionScreen",
        "Prefabs/Screens/ChallengeMapScreen"
    };

    /// <summary>
    /// Indexed in step with ScreenNames, so a non-null entry here replaces that screen's path.
    /// Every entry is currently null.
    /// </summary>
    public static string[] SeasonalScreenNames = 
    {
        null, null, null, null, null, null, null
    };

    public static Screen PushScreen(ScreenID screen, bool pushBehind = false)
    {
        string screenName = GetScreenName(screen);
        return MonoSingleton<ScreenManager>.Instance.PushScreen(screenName, pushBehind);
    }

    public static Screen ReplaceScreen(ScreenID screen, bool pushBehind = false)
    {
        string screenName = GetScreenName(screen);
        return MonoSingleton<ScreenManager>.Instance.ReplaceScreen(screenName, pushBehind);
    }

    public static void ReplaceAllScreens(ScreenID screen)
    {
        string screenName = GetScreenName(screen);
        MonoSingleton<ScreenManager>.Instance.ReplaceAllScreens(screenName);
    }

    private static string GetScreenName(ScreenID screen)
    {
        // Both tables are indexed by the enum's int value, so their order must match ScreenID. For
        // example, an id of 2 yields the gameplay screen path, and a value past the last entry
        // throws.
        int screenId = (int) screen;

        if (SeasonalScreenNames[screenId] != null)
        {
            return SeasonalScreenNames[screenId];
        }
        else
        {
            return ScreenNames[screenId] == null ? "non-registered-screen" : ScreenNames[screenId];
        }
    }
}
