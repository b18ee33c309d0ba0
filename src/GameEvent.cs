/// <summary>
/// A moment of the game, raised through EventManager. GameManager raises Title, Play, GameOver,
/// Pause, Restart, Unpause and Quit; the other names are the same moments as some listeners call
/// them.
/// </summary>
public struct GameEvent
{
    public enum Type
    {
        Title,
        Play,
        GameOver,
        Pause,
        Restart,
        Unpause,
        Quit,
        GameStart = Play,
        STOP_START = Play,
        GAME_OVER = GameOver,
        PlayerDead = GameOver,
        PAUSE = Pause,
        RESUME = Unpause,
        GameRetry = Restart
    }

    public Type type;

    public GameEvent(Type type)
    {
        this.type = type;
    }
}
