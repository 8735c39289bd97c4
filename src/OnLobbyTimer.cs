/// <summary>
/// Called by a LobbyTimer when its time is up, with the timer's type (MultiplayerManager.OnLobbyTimer).
/// </summary>
public delegate void OnLobbyTimer(LobbyTimerType timerType);
