/// <summary>
/// The phases of one game: before the start, playing, paused, and after the end.
/// </summary>
public enum GameState
{
    PRE,
    GAME,
    PAUSE,
    POST
}
