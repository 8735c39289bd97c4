/// <summary>
/// The match traffic of the network client (MultiplayerManager): what the packet listener
/// (GoogleGameListener) hands in and what the match scene (MultiplayerGameScene) sends out.
/// The Steam lobby callbacks are INetworkReceiver.
/// </summary>
public interface INetworkClient
{
    /// <summary>True while a round is played (Playing or Died).</summary>
    bool IsPlaying { get; }

    /// <summary>The lobby owner (first participant of the room) leads the round: it pings and ends the music.</summary>
    bool ImLobbyOwner { get; }

    /// <summary>Set when the opponent's ready signal ('R' or 'N') arrives; the waiting side clears it.</summary>
    bool OpponentReady { get; set; }

    // Received
    void OnGameNetworkMessage(GameNetworkMessage message);
    void OnPlayerUpdate(PlayerUpdateMessage msg, int playerId);
    void OnGameEnd(ulong winnerSteamId, EndGameMessage msg, bool notify = true);
    void PlayerLeft();

    // Sent
    void SendNetworkMessage(GameNetworkMessage message);
    void SendPlayerUpdateMessage(PlayerUpdateCommand command);
    void SendRoundEndMessageToOtherPlayer(float advantage, int score, int stars, int accuracy, int comboAmount, int notesCatched);
}
