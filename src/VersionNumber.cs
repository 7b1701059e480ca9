/// <summary>
/// The parts of the game's version, 1.1.8.3542, as Core.Utils.Application gives it.
/// </summary>
public static class VersionNumber
{
    public const int VERSION_MAJOR = 1;
    public const int VERSION_MINOR = 1;
    public const int VERSION_NEW = 8;
    public const int VERSION_BUILD = 3542;
}
