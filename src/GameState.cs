/// <summary>
/// Stopped, playing or paused; STOP, the first, is the default value.
/// </summary>
public enum GameState
{
    STOP,
    PLAY,
    PAUSE
}
