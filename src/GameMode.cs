/// <summary>
/// How the current level was started. The story (campaign, career) is the single player game.
/// </summary>
public enum GameMode
{
    SinglePlayer,
    ChapterSelect,
    Multiplayer,

    Campaign = SinglePlayer,
    Career = SinglePlayer
}
