/// <summary>
/// The scene MultiplayerManager drives: the lobby (CharacterSelectScene) or the match (MultiplayerGameScene).
/// Holds the calls MultiplayerManager makes on its multiplayerScene, plus those the game code makes on a
/// scene's multiplayerScene field, that both scenes answer.
/// </summary>
public interface IMultiplayerScene
{
    // Lobby owner and members
    void OnLobbyOwnerChanged(bool imLobbyOwner);
    void OnLobbyMembersRefreshed(int validMembers);
    void OnMemberCountChange(int memberCount);
    void ShowOpenSlot();
    void ResetSlot(int playerId);
    void ShowOnlinePlayerSelectScreen();
    void ResetSelectScreen();

    // Stage and difficulty chosen by the lobby owner
    void SelectStage(int currentLevelID);
    void SelectDifficulty(int difficulty);

    // Player avatars, names, rank and skill
    void RefreshPlayerAvatar(int playerId);
    void RefreshPlayerAvatarPanel(int panelId);
    void ResetPlayerAvatarPanel(int playerId);
    void ShowAvatarPanel(int playerId);
    void HideAvatarPanel(int playerId, bool hideNow = false);
    void CheckAvatarsToRefresh(int playerId);
    void ResetValidAvatars();
    void RefreshPlayerName(int playerId);
    void RefreshPlayerRank(int playerId);
    void RefreshPlayerSkill(int playerId);
    void RefreshPlayerInfo(bool state);
    void UpdatePlayerRankAndSkill();
    void UpdateRankChange(int playerId, int rankChange);
    void UpdateSkillChange(int playerId, int skillChange);

    // Opponent data
    void WaitForOpponentData(int playerId, ulong steamId);
    void StopWaitingForOpponentData(int playerId);

    // Characters and ready states
    void ReplaceCharacter(int playerId, int charId);
    void ChangePlayerState(int playerId, ReadyState state);
    ReadyState PlayerReadyState();
    bool IsLocalPlayerReady();
    void ChangePlayersToImage();

    // Lobby timers
    void SetSearchGameTime(LobbyTimer lobbyTimer);
    void StartTimer(LobbyTimerType type, float timeOut, float currentTime);
    void StopTimer();

    // Match
    void LoadWorld();
    void OnGameReady();
    void StartWarmup();
    void OnPlayerUpdate(PlayerUpdateMessage msg, int playerId);
    void SendPlayerUpdate(PlayerUpdateCommand command);
    void OnGameEnded(EndGameMessage msg);
    void OnMultiplayerPlayAgain();
    void OnMultiplayerNextLevel();
    void OnPlayerLeft();
    void OnGameError();
}
