/// <summary>
/// An ArenaObject subclass with no members of its own, so all its behaviour comes from ArenaObject.
/// </summary>
public class Knub : ArenaObject
{
}
