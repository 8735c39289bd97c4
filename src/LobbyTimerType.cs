/// <summary>
/// The lobby's timers (MultiplayerManager.lobbyTimers), in the order MultiplayerManager.Initialize creates them.
/// </summary>
public enum LobbyTimerType
{
    /// <summary>Repeats the lobby search while no game is found.</summary>
    SearchGame,

    /// <summary>Kicks a member who is not ready in time.</summary>
    KickTimer,

    /// <summary>The lobby screen's name for the search timer: its autosearch button follows SearchGame.</summary>
    Autosearch = SearchGame
}
