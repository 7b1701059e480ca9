/// <summary>
/// The audio channels of gameplay sounds, numbered after AudioManager's own channels.
/// </summary>
public enum GameplayAudioChannels
{
    BallChannel = 5,
    ShapeChannel = 6
}
