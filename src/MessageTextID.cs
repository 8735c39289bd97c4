/// <summary>
/// Index of a status or error text in MultiplayerManager.messages, in the order of that table.
/// </summary>
public enum MessageTextID
{
    Msg_Empty,
    Msg_SearchingForLobby,
    Msg_Connecting,
    Msg_JoiningGame,
    Msg_CreatingGame,
    Msg_WaitingForPlayer,

    Err_ConnectionClosedUnexpectedly,
    Err_FailedToCreateLobby,
    Err_FailedToEnterLobby,
    Err_SteamHasNoConnection,
    Err_ServersDidntRespond,
    Err_UnknownInternal,
    Err_NoRightsToCreateLobby,
    Err_TooManyLobbies,
    Err_Timeout,
    Ev_ChickenOut,

    /// <summary>The opponent left the match: the table's text for it is the chicken-out one.</summary>
    Err_PlayerLeft = Ev_ChickenOut
}
