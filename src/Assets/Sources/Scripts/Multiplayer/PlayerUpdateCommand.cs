/// <summary>
/// What a player did in the match, written as one byte after 'P' (MultiplayerManager.SendPlayerUpdateMessage)
/// or after GameNetworkMessage.PlayerUpdate (PlayerUpdateMessage). In the order of GameGUI's NetworkEvents,
/// which it replaces, with the end of the music last.
/// </summary>
public enum PlayerUpdateCommand : byte
{
    DecreaseAdvantage,
    IncreaseAdvantage,
    Event,
    Pause,
    PlayNext,
    PlayAgain,
    WonAttack,
    LostAttack,
    EndOfMusic
}
