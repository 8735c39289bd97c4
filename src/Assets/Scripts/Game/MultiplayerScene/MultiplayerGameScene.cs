/*
 * Acts as the in-game side of IMultiplayerScene. It hands game events from the level, GameGUI and
 * NoteEmitter to MultiplayerManager, and passes the manager's callbacks back to GameGUI.
 * Initialize registers this scene and its status bar with the manager and sets multiManager, which
 * most forwarding methods need, so it must run before them unless the field was assigned
 * beforehand. Interface members that only matter in the lobby are empty here, and the ready
 * queries describe a player who is already playing.
 */
using UnityEngine;

public class MultiplayerGameScene : MonoBehaviour, IMultiplayerScene
{
    public Scene scene;
    public NoteEmitter noteEmitter;

    /// <summary>
    /// The multi manager.
    /// </summary>
    public MultiplayerManager multiManager;
    
    /// <summary>
    /// Main reference to multiplayer in game status bar.
    /// </summary>
    public MultiplayerMessagePanel statusBar;

    /// <summary>
    /// In game GUI component
    /// </summary>
    public GameGUI gameGUI;

    public void Awake()
    {
        // Falls back to the GUI's message panel when no status bar is assigned; Initialize repeats
        // the same fallback before handing the panel to the manager.
        if (statusBar == null)
            statusBar = gameGUI.messagePanel;
    }

	/// <summary>
	/// Initialize scene, set current scene reference inside of manager object.
	/// </summary>
	public void Initialize()
	{
        if (statusBar == null)
            statusBar = gameGUI.messagePanel;
        
        multiManager = MultiplayerManager.Instance;
		multiManager.SetGameScene(this, statusBar);
	}

    /// <summary>
    /// Invoked when game level is initialized
    /// </summary>
    public void OnGameLoaded()
    {
        multiManager.OnLevelInitialized(true);
    }

    /// <summary>
    /// All in-game elements are ready to start
    /// </summary>
	public void OnGameReady()
	{
		multiManager.SignalReady();
	}

    /// <summary>
    /// Start warm up and signal that in-game elements are ready to go.
    /// </summary>
	public void StartWarmup()
	{
        noteEmitter.StartGame();
		multiManager.StartGame();
	}

    /// <summary>
    /// Dispatch player message to all online participant.
    /// </summary>
    /// <param name="msg">Player update message object.</param>
    /// <param name="playerId">Player id.</param>
    public void OnPlayerUpdate(PlayerUpdateMessage msg, int playerId)
    {
        if (DebuggerLog.GlobalLog)
            UnityEngine.Debug.Log(string.Format("OnPlayerUpdate {0}, id {1}", msg.command, playerId));

        // The playerId is only logged here; the GUI receives the message alone.
        gameGUI.DispatchNetworkMessage(msg);
    }

    /// <summary>
    /// Broadcast in-game player status.
    /// </summary>
    /// <param name="command"></param>
    public void SendPlayerUpdate(PlayerUpdateCommand command)
    {
        multiManager.SendPlayerUpdateMessage(command);
    }

    /// <summary>
    /// Broadcast multiplayer network message
    /// </summary>
    /// <param name="message"></param>
    public void SendNetworkMessage(GameNetworkMessage message)
    {
        multiManager.SendNetworkMessage(message);
    }

	// the following functions are unused in game scene.
	public void UpdatePlayerRankAndSkill() {}
	public void RefreshUserAvatarPanel() {}
	public void ShowAvatarPanel (int panelId) {}
	public void OnMemberCountChange(int memeberCount) {}
	public void ShowOpenSlot() {}
	public void RefreshPlayerAvatar(int playerId) {}
	public void ChangePlayerState(int playerId, ReadyState state) {}
	public void StartTimer(LobbyTimerType type, float timeOut, float currentTime) {}
    public Texture2D GetAvatarTexture(int playerId)
    {
        return multiManager.GetPlayerAvatar(playerId);
    }

    public void RefresInGUIPlayerAvatarPanel(int playerId)
    {
        // Returns without effect when there is no GUI. Otherwise playerId indexes gameGUI.avatars
        // directly, so it must be a valid panel index.
        if (gameGUI == null)
            return;

        // The texture, the name with its Steam id, the skill and the rank are each read from the
        // manager for the same player and pushed to that panel.
        Texture2D image = GetAvatarTexture(playerId);

        gameGUI.avatars[playerId].SetAvatarTexture(image);

        string playerName = multiManager.GetPlayerName(playerId);
        gameGUI.avatars[playerId].RefreshName(playerName, multiManager.GetPlayerSteamID(playerId));

        int skillLevel = multiManager.GetPlayerSkill(playerId);
        gameGUI.avatars[playerId].RefreshSkill(skillLevel);

        int ranking = multiManager.GetPlayerRank(playerId);
        gameGUI.avatars[playerId].RefreshRank(ranking);
    }
    
    public void RefreshPlayerName (int playerId) {}
	public void RefreshPlayerRank (int playerId) {}
	public void RefreshPlayerSkill (int playerId) {}
	public void ResetValidAvatars () {}
	public bool IsLocalPlayerReady()
	{
	    // In the game scene the local player always counts as ready, and the ready state is
	    // PlayNow.
	    return true;
	}
	public ReadyState PlayerReadyState ()
	{
		return ReadyState.PlayNow;
	}

	public void ResetSelectScreen () {}
	public void CheckAvatarsToRefresh (int playerId) {}
	public void UpdateRankChange(int playerId, int rankChange) {}
	public void StopTimer() {}

    /// <summary>
    /// A skill change is forwarded only when a GUI exists, while rank changes are ignored in this
    /// scene.
    /// </summary>
    public void UpdateSkillChange(int playerId, int skillChange)
    {
        if (gameGUI != null)
            gameGUI.UpdateSkillChange(playerId, skillChange);
    }

    public void ChangePlayersToImage () {}
    public void LoadWorld() {}
    public void ResetPlayerAvatarPanel(int playerId) {}
    public void HideAvatarPanel(int playerId, bool hideNow = false) {}
	public void RefreshPlayerAvatarPanel(int panelId) {}
	public void ReplaceCharacter(int playerId, int charId) {}
	public void WaitForOpponentData(int playerId, ulong steamId) {}
	public void StopWaitingForOpponentData (int playerId) {}
    public void ResetSlot(int playerId) {}
	public void ShowOnlinePlayerSelectScreen() {}
	public void OnLobbyOwnerChanged(bool imLobbyOwner) {}
    public void SelectStage (int currentLevelID) {}
    public void RefreshPlayerInfo(bool state) {}
    public void SendRoundEndMessage(float advantage, int score, int stars, int accuracy, int comboAmount, int notesCatched)
    {
        // Round results go straight to the manager for sending to the other player.
        multiManager.SendRoundEndMessageToOtherPlayer(advantage, score, stars, accuracy, comboAmount, notesCatched);
    }

    public void OnMusicEnded()
    {
        // Only the lobby owner announces EndOfMusic, so the end of the track is broadcast once
        // rather than by both players.
        if (multiManager.ImLobbyOwner)
            SendPlayerUpdate(PlayerUpdateCommand.EndOfMusic);
    }

    public void OnGameEnded(EndGameMessage msg)
    {
        if (gameGUI != null)
            gameGUI.OnGameEnded(msg.advantage, msg.score, msg.stars, msg.accuracy, msg.comboAmount, msg.notesCatched);

    }

    public void BackToMenu()
    {
        if(DebuggerLog.GlobalLog)
            Debug.Log("Back to menu");
        multiManager.BackToMenu();
    }

    public void NextScene()
    {
        multiManager.NextScene();
    }

    public void Disconect()
    {
        multiManager.LeaveLobby(true);
    }

    public void QuitGame()
    {
        multiManager.QuitGame();
    }

    public void OnMultiplayerMenu()
    {
        if (gameGUI != null)
            gameGUI.OnMultiplaterMenuConfirmed();
    }

    public void OnMultiplayerPlayAgain()
    {
        if (gameGUI != null)
            gameGUI.OnMultiplayerPlayAgainConfirmed();
    }

    public void OnMultiplayerNextLevel()
    {
        if (gameGUI != null)
            gameGUI.OnMultiplayerNextConfirmed();
    }

    public void OnPlayerLeft()
    {
        noteEmitter.musicAudioSource.Stop();
        TraceCollider.Instance.DisableInput();
        // Setting timeScale to 0 freezes scaled time and physics. GoogleGameListener stamps
        // LastMessageTime with unscaled time, so message timing keeps advancing during the pause.
        Time.timeScale = 0f;

        if (DebuggerLog.GlobalLog)
            UnityEngine.Debug.LogError("Opponent Left Game");

        multiManager.ShowErrorMessage(MessageTextID.Err_PlayerLeft);
    }

    public void OnGameError()
    {
        // GUI input is turned back on while gameplay input through TraceCollider is turned off, so
        // the player can use menus but cannot keep playing.
        if (gameGUI != null)
            gameGUI.EnableInput();

        TraceCollider.Instance.DisableInput();
    }

    public void SelectDifficulty(int difficulty)
    {
        // Unused in in-game multiplayer mode.
        return;
    }

    public void SetSearchGameTime(LobbyTimer lobbyTimer)
    {
        // Unused in in-game multiplayer mode.
        return;
    }

	public void OnLobbyMembersRefreshed(int validMembers)
	{
		// Fewer than two valid members means the opponent is gone; for example, with validMembers
		// equal to 1 the game is paused and the player-left error is shown.
		if (validMembers < 2) {
            Time.timeScale = 0f;
			multiManager.ShowErrorMessage (MessageTextID.Err_PlayerLeft);
		}
	}
}
