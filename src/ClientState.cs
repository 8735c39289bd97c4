/// <summary>
/// MultiplayerManager's connection state, in the order a session goes through them.
/// None is the idle state the manager starts in.
/// </summary>
public enum ClientState
{
    None,
    SearchingLobby,
    CreatingLobby,
    CreatingPrivateLobby,
    EnteringLobby,
    WaitingForOpponent,
    Presentation,
    WaitingForReady,
    Connecting,
    Connected,
    WarmupLevel,
    Playing,
    Died,
    GameFinished
}
