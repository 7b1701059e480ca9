/// <summary>
/// The audio channels of the level setup: the ambience and the board.
/// </summary>
public static class SetupChannels
{
    public const int AMBIENCE = 7;
    public const int BOARD = 8;
}
