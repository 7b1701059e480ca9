/// <summary>
/// The game's screens, one for each entry of DravoviaScreenManager.ScreenNames and in that order,
/// so a value is the index of its prefab path.
/// </summary>
public enum ScreenID
{
    NONE = 0,
    START_SCREEN,
    GAMEPLAY_SCREEN,
    SHOP_SCREEN,
    CHALLENGES_SCREEN,
    ENDLESS_CUP_SELECTION_SCREEN,
    CHALLENGES_MAP_SCREEN
}
