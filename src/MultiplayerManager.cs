/*
 * Runs online play as a single persistent MonoBehaviour over two transports. Steam lobbies and P2P
 * packets go through Steamworks, and on Android Google Play Games real-time rooms carry short byte
 * messages tagged with one letter ('R', 'D', 'P', 'M', 'I', 'S', 'C'). The private clientState
 * property is a state machine whose setter arms or clears a watchdog deadline, updates the status
 * bar and toggles input, and LateUpdate checks that deadline, a message-silence timeout, per-state
 * ready checks and the lobby timers each frame. Steam callbacks fill member records in
 * lobbyMembers and leftMembers, keyed by Steam ID, and lobbyMemberByIds maps them to slots 0 and
 * 1, with slot 0 reserved for the local player. UI updates go to whichever IMultiplayerScene and
 * status bar the scene setters last installed, and match results feed an Elo-style skill update
 * stored through Saver.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames.BasicApi.Multiplayer;
using Steamworks;
using UnityEngine;
using GooglePlayGames;

public class MultiplayerManager : MonoBehaviour, INetworkClient, INetworkReceiver
{
    /// <summary>
    /// Cached singleton, assigned in Awake or lazily by the Instance getter.
    /// </summary>
    private static MultiplayerManager instance;
    public SceneType currentSceneType;
    public IMultiplayerScene multiplayerScene;
    public Dictionary<LobbyTimerType, LobbyTimer> lobbyTimers;
    public MultiplayerMessagePanel statusBar;
    /// <summary>
    /// Set on entering Connecting and cleared by Reset, OnLeaveLobby and EndOfMatch; ExitFromGame
    /// reads it to decide whether quitting costs a doubled loss.
    /// </summary>
    bool gameInProgess = false;
    SteamNetwork steamNetwork;
    [HideInInspector] public bool readySignalArrived;
    [SerializeField]
    private ClientState _clientState = ClientState.None;
    private bool isPrivateLobby = false;
    private bool imLobbyOwner = false;
    /// <summary>
    /// Lets GameNotFound restart the auto-search timer even when
    /// Saver.Instance.DontAutosearchLobbies is set, but only when this client is not in a lobby.
    /// </summary>
    bool repeatSearchForever = false;
    public string LeaderboardId = "YOUR_LEADERBOARD_ID";

    public int difficulty = 0;
    public int currentLevelID = 0;
    bool opponentReady = false;
    public bool ChickenOut = false;

    /// <summary>
    /// Skill and rank snapshots keyed by slot id (0 = local, 1 = opponent); UpdateRank reads
    /// memberRanks[0] as the old rank when it computes the displayed change.
    /// </summary>
    Dictionary<int, int> memberSkills = new Dictionary<int, int>();
    Dictionary<int, int> memberRanks = new Dictionary<int, int>();
    /// <summary>
    /// Absolute Time.unscaledTime deadline for the watchdog; any negative value means disabled.
    /// </summary>
    float nextTimeOut = -1;
    /// <summary>
    /// Peers with an open P2P session, added after a successful reliable send or an accepted
    /// session request, so the sessions can be closed again on leave or failure.
    /// </summary>
    List<CSteamID> steamIDRemote = new List<CSteamID>();
    /// <summary>
    /// Slot id to Steam ID. A value of 0 marks a free slot; Initialize seeds keys 0 and 1, and slot
    /// assignment only reuses existing keys, so there are never more than two slots.
    /// </summary>
    Dictionary<int, ulong> lobbyMemberByIds = new Dictionary<int, ulong>();
    /// <summary>
    /// Members currently in the lobby, keyed by Steam ID; leftMembers keeps copies of members who
    /// left mid-game so lookups by Steam ID still find them.
    /// </summary>
    Dictionary<ulong, LobbyMember> lobbyMembers = new Dictionary<ulong, LobbyMember>();
    Dictionary<ulong, LobbyMember> leftMembers = new Dictionary<ulong, LobbyMember>();
    /// <summary>
    /// Elapsed seconds of the SearchGame timer saved by PauseAutoSearchTimer and fed back in by
    /// ResumeAutoSearchTimer.
    /// </summary>
    float lastElapsedSearchTimer;
    float roundStartTime = 0;
    /// <summary>
    /// Unscaled time of the last refresh of the message-silence clock. This class refreshes it only
    /// outside multiplayer mode, while searching, after the game finished, and after the 20 s
    /// timeout fires.
    /// </summary>
    public float LastMessageTime = 0;
    bool isErrorVisible;
    private float nextPingTime;
    /// <summary>
    /// Shared send buffer for the letter-tagged Google Play messages: byte 0 is the tag, byte 1 the
    /// value. It is never cleared, so the whole array, including bytes left from earlier messages,
    /// goes out each time; SendRoundEndMessage replaces it with the serialized end-of-round
    /// message.
    /// </summary>
    byte[] data = new byte[20];
    public Enums.Figure Player1Figure = Enums.Figure.Khapar;
    public Enums.Figure Player2Figure = Enums.Figure.Jarry;
    [HideInInspector] public UnityEngine.Sprite player1Avatar;
    [System.NonSerialized] [HideInInspector] public UnityEngine.Sprite player2Avatar;
    [HideInInspector] public string player1Name = string.Empty;
    [HideInInspector] public string player1Rank = "0";
    [HideInInspector] public string player1Skill = "0";
    [HideInInspector] public string player2Name = "Player2";
    [HideInInspector] public string player2Rank = "0";
    [HideInInspector] public string player2Skill = "0";
    /// <summary>
    /// connectedPlayers collects Steam IDs that reported in during Connecting; deadPlayers collects
    /// Steam IDs whose player died or left, both deduplicated on insert.
    /// </summary>
    List<ulong> connectedPlayers = new List<ulong>();
    List<ulong> deadPlayers = new List<ulong>();
    public CharacterSelectScene CharSelScene;
    /// <summary>
    /// Skill inputs and outputs of CalculateEloChange for the local player and the opponent.
    /// </summary>
    public int myLastSkill = 0;
    public int oppLastSkill = 0;
    string errorMsg = string.Empty;

    #region LOCALIZFATION
    /// <summary>
    /// Indexed by (int)MessageTextID in ChangeStatusMsg and ShowErrorMessage, so the order of
    /// entries must match the enum's numeric values; each trailing comment names the enum member
    /// for that index.
    /// </summary>
    public static readonly string[] messages = new string[]
    {
          string.Empty,//Msg_Empty
          "Searching",//Msg_SearchingForLobby
          "Connecting",//Msg_Connecting
          "Lobby has been found, joining game",//Msg_JoiningGame
          "Creating game",//Msg_CreatingGame
          "Waiting for other player",//Msg_WaitingForPlayer

          "The connection closed unexpectedly.",//Err_ConnectionClosedUnexpectedly
          "Failed to created lobby!",//Err_FailedToCreateLobby
          "Failed to enter lobby!",//Err_FailedToEnterLobby
          "Steam client doesn't have a connection!",//Err_SteamHasNoConnection
          "Steam servers didn't respond!",//Err_ServersDidntRespond
          "Unknown internal error!", //Err_UnknownInternal
          "You don't have rights to create lobby!",//Err_NoRightsToCreateLobby
          "Your game client has created too many lobbies!",//Err_TooManyLobbies
          "You've been kicked due to timeout!",//Err_Timeout
          "Opponent has chickened out!",//Ev_Chicken Out
    };
    #endregion
    /// <summary>
    /// True in both Playing and Died, so a player who has died still counts as in the match.
    /// </summary>
    public bool IsPlaying 
    {
        get { return clientState == ClientState.Playing || clientState == ClientState.Died; }
    }

    /// <summary>
    /// Resolves the singleton in three steps: cached field, then a scene search, then instantiating
    /// the "Prefabs/Multiplayer" resource and taking its component.
    /// </summary>
    public static MultiplayerManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(MultiplayerManager)) as MultiplayerManager;

                if (instance == null)
                {
                    if (DebuggerLog.GlobalLog)
                        Debug.Log("Load resources");

                    var go = Instantiate(Resources.Load<GameObject>("Prefabs/Multiplayer"));
                    go.name = "MultiplayerManager";
                    instance = go.GetComponent<MultiplayerManager>();
                }
            }

            return instance;
        }
    }

    /// <summary>
    /// Drops back to Connected, which clears readySignalArrived and re-arms the 20 s watchdog; a
    /// client in None stays there so an idle client gets no watchdog.
    /// </summary>
    public void BackToMenu()
        {
        if (clientState != ClientState.None)
                clientState = ClientState.Connected;                
        }

    /// <summary>
    /// Same transition as BackToMenu, used when moving to the next scene.
    /// </summary>
    public void NextScene()
    {
        if (clientState != ClientState.None) 
            clientState = ClientState.Connected;
    }

    #region Methods monobehaviour

    void Awake()
    {
        if(DebuggerLog.GlobalLog)
            Debug.Log("Multiplayer AWAKE");

        // Keeps the manager alive across scene loads; scene-specific references are swapped in by
        // SetMultiplayerSetupScene, SetGameScene and SetLoadingScene.
        DontDestroyOnLoad(gameObject);
        instance = this;
    }
    #endregion

#region WATCHDOG
    public void DisableWatchDog()
    {
        nextTimeOut = -1;
    }

    /// <summary>
    /// Sets a deadline relative to unscaled time, so it keeps counting while Time.timeScale is 0.
    /// Example: EnableWatchDog(20) at unscaled time 100 gives a deadline of 120; a negative timeout
    /// disables the watchdog.
    /// </summary>
    public void EnableWatchDog(float timeout)
    {
        if (timeout >= 0)
        {
            nextTimeOut = Time.unscaledTime + timeout;
        }
        else
        {
            nextTimeOut = -1;
        }
    }

    /// <summary>
    /// Reports expiry without resetting the deadline; LateUpdate calls OnNetworkTimeOut on the
    /// first frame this returns true.
    /// </summary>
    bool CheckWatchDog()
    {
        if (nextTimeOut < 0)
            return false;

        if (Time.unscaledTime > nextTimeOut)
        {
            return true;
        }

        return false;
    }
    #endregion

    #region Initialization

    public SteamNetwork SteamNetwork
    {
        get
        {
            return steamNetwork;
        }
    }

    /// <summary>
    /// Does nothing without a status bar; the enum value indexes the messages table directly.
    /// </summary>
    private void ChangeStatusMsg(MessageTextID msgId, bool show)
    {
        if (statusBar != null)
        {
            statusBar.ChangeStatusMsg(messages[(int)msgId], show, true);
        }
    }

    public void EnableInput()
    {
    }

    public void DisableInput()
    {
    }

    public void BackFromMultiplayerOnError()
    {
    }

    public void MultiplayerGameStarted()
    {
    }

    public void HideWarmups()
    {
    }

    public void OnGameError()
    {
        multiplayerScene.OnGameError();
    }
    #endregion

    #region State machine

    /// <summary>
    /// State machine for the client. Each assignment, even of the same value, reruns its case, and
    /// every case either sets or clears the watchdog deadline, so each state transition decides how
    /// long the client may stay in the new state.
    /// </summary>
    ClientState clientState
    {
        get
        {
            return _clientState;
        }
        set
        {
            if (DebuggerLog.GlobalLog)
                Debug.Log("State: " + value);
            
            _clientState = value;

            switch (_clientState)
            {
                case ClientState.None:
                    EnableWatchDog(20);
                    ChangeStatusMsg(MessageTextID.Msg_Empty, false);
                    EnableInput();
                    break;
                case ClientState.SearchingLobby:
                    DisableWatchDog();
                    ChangeStatusMsg(MessageTextID.Msg_SearchingForLobby, true);
                    if (statusBar != null)
                        statusBar.ShowButton();
                    EnableInput();
                    break;
                case ClientState.WaitingForOpponent:
                    DisableWatchDog();
                    ChangeStatusMsg(MessageTextID.Msg_Empty, false);
                    break;
                case ClientState.Connecting:
                    readySignalArrived = false;
                    gameInProgess = true;
                    EnableWatchDog(20);
                    DisableInput();
                    break;
                case ClientState.Connected:
                    readySignalArrived = false;
                    EnableWatchDog(20);
                    break;
                case ClientState.EnteringLobby:
                    EnableWatchDog(20);
                    DisableInput();
                    ChangeStatusMsg(MessageTextID.Msg_JoiningGame, true);
                    break;
                case ClientState.WarmupLevel:
                    EnableWatchDog(20);
                    break;
                // Both lobby-creation states get 10 s to reach OnLobbyEnter; if no transition
                // happens first, LateUpdate's watchdog check raises the connection-closed error.
                case ClientState.CreatingLobby:
                case ClientState.CreatingPrivateLobby:
                    EnableWatchDog(10);
                    if (statusBar != null)
                        statusBar.ShowButton();
                    EnableInput();
                    ChangeStatusMsg(MessageTextID.Msg_CreatingGame, true);
                    break;
                // Waiting for the ready signal, playing and the opponent presentation can last
                // indefinitely, so the watchdog is off and the status message is hidden.
                case ClientState.WaitingForReady:
                case ClientState.Playing:
                case ClientState.Presentation:
                    ChangeStatusMsg(MessageTextID.Msg_Empty, false);
                    DisableWatchDog();
                    break;
                default:
                    DisableWatchDog();
                    break;
            }
        }
    }

    /// <summary>
    /// Read-only view for other classes; changes from outside go through setClientState or the
    /// public flow methods.
    /// </summary>
    public ClientState ClientState { get { return _clientState; } }

    /// <summary>
    /// Writes the backing field, so no watchdog, status message or input change happens, unlike
    /// ResetState.
    /// </summary>
    public void ClearClientStateAfterError()
    {
        _clientState = ClientState.None;
    }
    #endregion

    #region Setters / getters
    public bool IsPrivateLobby
    {
        get
        {
            return isPrivateLobby;
        }
    }

    public bool ImLobbyOwner
    {
        get
        {
            return imLobbyOwner;
        }
    }

    /// <summary>
    /// Notifies the scene on every call, even when the value does not change.
    /// </summary>
    public void SetLobbyOwner(bool imowner)
    {
        imLobbyOwner = imowner;
        if (multiplayerScene != null)
        {
            multiplayerScene.OnLobbyOwnerChanged(imLobbyOwner);
        }
    }

    /// <summary>
    /// Passes through to steamNetwork, so it needs steamNetwork to be assigned.
    /// </summary>
    public int GetLobbyMaxCount
    {
        get
        {
            return (steamNetwork.GetLobbyMemberMaxCount());
        }

    }
    #endregion

    #region Multiplayer events
    /// <summary>
    /// Prepares the manager for a setup scene: installs the scene and status bar, clears the Steam
    /// wrapper reference, seeds the two free slots and builds the SearchGame (20 s) and KickTimer
    /// (15 s) timers, whose expiry calls OnLobbyTimer.
    /// </summary>
    public void Initialize(IMultiplayerScene scene, MultiplayerMessagePanel statusBar)
    {
        if (DebuggerLog.Multiplayer)
            Debug.Log("Initialize");

        currentSceneType = SceneType.Loading;
        SetMultiplayerSetupScene(scene, statusBar);
        steamNetwork = null;

        lobbyMemberByIds = new Dictionary<int, ulong>();
        // Both slots start free (Steam ID 0). UpdateLobbyMemberId only fills keys that already
        // exist, which caps the lobby at these two slots.
        lobbyMemberByIds.Add(0, 0);
        lobbyMemberByIds.Add(1, 0);

        lobbyTimers = new Dictionary<LobbyTimerType, LobbyTimer>();
        lobbyTimers.Add(LobbyTimerType.SearchGame, new LobbyTimer(LobbyTimerType.SearchGame, 20, OnLobbyTimer));
        lobbyTimers.Add(LobbyTimerType.KickTimer, new LobbyTimer(LobbyTimerType.KickTimer, 15, OnLobbyTimer));

        // Hands the search timer to the scene so it can display its progress.
        multiplayerScene.SetSearchGameTime(lobbyTimers[LobbyTimerType.SearchGame]);

        // OnLobbyInvite stores the invited lobby before reloading the menu; a nonzero id makes
        // this setup join that lobby once Steam is ready.
        if (InviteLobbyID > 0)
        {
            StartCoroutine(WasInvited(InviteLobbyID));
        }
    }

    /// <summary>
    /// Goes through the setter, so None's side effects run: status message hidden, input enabled,
    /// watchdog set.
    /// </summary>
    public void ResetState()
    {
        if (DebuggerLog.Multiplayer)
            Debug.Log("ResetState");

        clientState = ClientState.None;
    }

    /// <summary>
    /// Clears the error flag and the in-progress flag but leaves clientState untouched.
    /// </summary>
    public void Reset()
    {
        ClearErrorVisble();
        gameInProgess = false;
    }

    public void OnRankChanged()
    {
        if (DebuggerLog.Multiplayer)
            Debug.Log("OnRankChanged");

        if (multiplayerScene != null)
        {
            multiplayerScene.UpdatePlayerRankAndSkill();
        }
    }

    /// <summary>
    /// Rebuilds the character-select UI from lobby state: clears leftMembers, reloads members,
    /// shows the open slot to the owner, and for each member refreshes the avatar and applies its
    /// ready state and chosen character.
    /// </summary>
    public void OnMultiplayerCharacterSelectShow()
    {
        if (DebuggerLog.Multiplayer)
            Debug.Log("OnMultiplayerCharacterSelectShow");

        if (statusBar != null)
	        statusBar.HideStatusMsg();

        leftMembers.Clear();
        Reset();
        RefreshLobbyMembers();

        if (ImLobbyOwner)
        {
            if (multiplayerScene != null)
                multiplayerScene.ShowOpenSlot();
        }
        // Stays true for an empty member list, so the kick-timer display below is only resumed
        // when at least one known member is not ready.
        bool allReady = true;
        foreach (var member in lobbyMembers.Values)
        {
            if (member != null)
            {
                if(multiplayerScene != null)
                {
                    multiplayerScene.RefreshPlayerAvatar(member.playerId);
                    multiplayerScene.ShowAvatarPanel(member.playerId);
                }
                if (member.ready)
                {
                    ReplaceCharacter(member.playerId, member.charId);
                    if(multiplayerScene != null)
                        multiplayerScene.ChangePlayerState(member.playerId, ReadyState.Ready);
                }
                else
                {
                    allReady = false;
                    if (multiplayerScene != null)
                        multiplayerScene.ChangePlayerState(member.playerId, ReadyState.NotReady);
                }
            }
        }
        if (!allReady && lobbyTimers[LobbyTimerType.KickTimer].IsActive())
        {
            // Converts remaining time into a 0..1 fraction for the scene. Example: timeOut 15 and
            // CurrentTime() 5 give time 10, and InverseLerp(0, 15, 10) is about 0.67.
            float time = lobbyTimers[LobbyTimerType.KickTimer].timeOut - lobbyTimers[LobbyTimerType.KickTimer].CurrentTime();
            time = Mathf.InverseLerp(0, lobbyTimers[LobbyTimerType.KickTimer].timeOut, time);
            if (multiplayerScene != null)
                multiplayerScene.StartTimer(LobbyTimerType.KickTimer, lobbyTimers[LobbyTimerType.KickTimer].timeOut, time);
        }

        // Only acts in WaitingForReady; it may close the lobby and start the connection when
        // everyone is ready.
        CheckAllPlayersReady();
    }

    /// <summary>
    /// Leaving the select screen keeps the lobby only while a match connection is being set up
    /// (Connecting or Connected); in any other state the client leaves the lobby and hides the
    /// status bar.
    /// </summary>
    public void OnMultiplayerSelectHide()
    {
        if (DebuggerLog.Multiplayer)
            Debug.Log("OnMultiplayerSelectHide");

        if (clientState != ClientState.Connecting && clientState != ClientState.Connected)
        {
            LeaveLobby(true);
        }
    }

    public bool OpponentReady 
    {
        get { return opponentReady; }
        set { opponentReady = value; }
    }

    /// <summary>
    /// On Android the local player becomes lobby owner when its participant ID equals the first
    /// entry of GetConnectedParticipants; ownership decides who sends first in WaitForOpponent.
    /// </summary>
    public void SignalReady()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            var participants = GooglePlayGames.PlayGamesPlatform.Instance.RealTime.GetConnectedParticipants();
            SetLobbyOwner(participants[0].ParticipantId == GooglePlayGames.PlayGamesPlatform.Instance.RealTime.GetSelf().ParticipantId);
        }
        if (DebuggerLog.GlobalLog)
            Debug.Log("---------------SIGNALREADY----------------");
        StartCoroutine(WaitForOpponent());
    }

    /// <summary>
    /// Two-way ready handshake over Google Play, with input disabled while waiting. The owner sends
    /// 'R' first and waits; the other side waits for that 'R' and replies with its own, which ends
    /// the owner's wait. opponentReady is set from outside through the OpponentReady property, and
    /// it is cleared after the wait so the next round needs a fresh signal. The first argument of
    /// SendMessageToAll asks for reliable delivery.
    /// </summary>
    IEnumerator WaitForOpponent()
    {
        GameGUI.Instance.DisableInput();
        if (ImLobbyOwner)
        {
            data[0] = (byte) ('R');
            GooglePlayGames.PlayGamesPlatform.Instance.RealTime.SendMessageToAll(true, data);
        }

        while (!opponentReady)
        {
            yield return null;
        }

        opponentReady = false;

        if (!ImLobbyOwner)
        {
            data[0] = (byte) ('R');
            GooglePlayGames.PlayGamesPlatform.Instance.RealTime.SendMessageToAll(true, data);
        }
        GameGUI.Instance.EnableInput();
        PrepareNewGame();
    }

    /// <summary>
    /// Called when a level finishes loading, with behaviour chosen by state. In Connected the
    /// status bar is hidden, the watchdog re-armed for 20 s, and members who left during the load
    /// are recorded as dead. In None a pending error is shown again and the lobby is left; without
    /// a pending error BackFromMultiplayerOnError runs.
    /// </summary>
    public void OnLevelInitialized(bool onScene)
    {
        if (DebuggerLog.GlobalLog)
            Debug.Log("OnLevelInitialized!   ClientState: " + ClientState);

        switch (clientState)
        {
            case ClientState.Connected:
                {
					if (statusBar != null)
						statusBar.HideStatusMsg();

					EnableWatchDog(20);
                    if (ImLobbyOwner)
                    {
                        ChangeStatusMsg(MessageTextID.Msg_WaitingForPlayer, false);
                    }

                        // Members who left while the level was loading are in leftMembers only, so
                        // their deaths are applied here to let game-over logic count them.
                        foreach (var leftMember in leftMembers.Values)
                    {
                        OnPlayerDied(leftMember.playerId, leftMember.steamID.m_SteamID);
                    }
                }
                break;
            case ClientState.None:
                // ShowErrorMessage sets isErrorVisible and switches the state to None through
                // LeaveLobby, so an error raised before a scene load is shown again here on the
                // new status bar.
                if (isErrorVisible)
                {
                    HideWarmups();
                    if (statusBar != null)
                        statusBar.ShowErrorMessage(errorMsg);
                    OnGameError();
                    LeaveLobby(true);
                }
                else
                {
                    BackFromMultiplayerOnError();
                }   
                break;
            default:
                break;
        }
    }

    public void UpdateLobbyLevelID(int levelId)
    {
        if (DebuggerLog.Multiplayer)
            Debug.Log("UpdateLobbyLevelID " + levelId);		
    }

    /// <summary>
    /// Sends tag 'D' with the difficulty as one byte; the cast keeps the low 8 bits, so 260 would
    /// arrive as 4. Nothing is sent off Android.
    /// </summary>
    public void UpdateLobbyDifficulty(int difficulty)	
    {
        if (DebuggerLog.Multiplayer)
            Debug.Log("UpdateLobbyDifficulty " + difficulty);

        data [0] = (byte) ('D');
        data [1] = (byte) difficulty;

        if (Application.platform == RuntimePlatform.Android) {
        	GooglePlayGames.PlayGamesPlatform.Instance.RealTime.SendMessageToAll (true, data);
		}
    }

    /// <summary>
    /// Join flow for an invite. It waits two frames so the new scene can finish setting up, enters
    /// EnteringLobby (20 s watchdog), then polls every frame until SteamManager reports it is
    /// initialized. If that takes past the deadline, LateUpdate raises the timeout error, whose
    /// LeaveLobby call runs StopAllCoroutines and ends this coroutine.
    /// </summary>
    IEnumerator WasInvited(ulong lobbyId)
    {
        if (DebuggerLog.Multiplayer)
            Debug.Log("WasInvited " + lobbyId);

        yield return null;
        yield return null;

        DisableInput();

        var lobby = new CSteamID (lobbyId);
        if (DebuggerLog.Multiplayer)
            Debug.Log("WasInvited to lobby: " + lobby.m_SteamID);

        clientState = ClientState.EnteringLobby;

        do
        {
            yield return null;
        } while (!SteamManager.Initialized);

        JoinLobby(lobby);
    }

    /// <summary>
    /// Steam lobby ID from a pending invite; 0 means none. LobbyEnter and CreatingPrivateLobby
    /// handling reset it to 0.
    /// </summary>
    public ulong InviteLobbyID { get;  set; }

    /// <summary>
    /// Returns false when the slot is free or holds no known member. Slot ids other than the seeded
    /// 0 and 1 make the dictionary lookup throw KeyNotFoundException.
    /// </summary>
    public bool IsPlayerReady(int playerId)
    {
        if (DebuggerLog.Multiplayer)
            Debug.Log("IsPlayerReady " + playerId);

        var member = GetLobbyMemberById(playerId);
        if(member != null)
        {
            return member.ready;
        }

        return false;
    }

    /// <summary>
    /// Linear scan of leftMembers by slot id; slot ids are not unique across left members, so any
    /// match counts.
    /// </summary>
    public bool IsMemberLeft(int playerId)
    {
        if (DebuggerLog.Multiplayer)
            Debug.Log("IsMemberLeft " + playerId);

        var left = false;
        foreach (var member in leftMembers.Values)
        {
            if (member != null && member.playerId == playerId)
            {
                left = true;
                break;
            }
        }
        return left;
    }

    public string GetLocalPlayerName()
    {
      return Social.localUser.userName;
    }

    /// <summary>
    /// Frees the slot by writing the free marker 0; the member record itself stays in lobbyMembers
    /// or leftMembers.
    /// </summary>
    void ClearLobbyMember(int playerId)
    {
        lobbyMemberByIds[playerId] = 0;
    }

    /// <summary>
    /// Replaces the member dictionary, resets the scene's avatar validity and frees both slots,
    /// checking for each key so it also works before Initialize seeded them.
    /// </summary>
    void ClearLobbyMembers()
    {
        lobbyMembers = new Dictionary<ulong, LobbyMember>();
        lobbyMembers.Clear();
        if(multiplayerScene != null)
            multiplayerScene.ResetValidAvatars();
        for (var i = 0; i < 2; ++i)
        {
            if (lobbyMemberByIds.ContainsKey(i))
                lobbyMemberByIds[i] = 0;
        }
    }

    /// <summary>
    /// Gives a member a stable slot. A Steam ID already in the map keeps its slot. A new ID takes
    /// the first free slot in enumeration order, but slot 0 is only handed to the local Steam ID.
    /// Example with {0:0, 1:0}: opponent O arrives first, slot 0 is skipped because O is not local,
    /// and O gets slot 1; the local player then gets slot 0.
    /// </summary>
    public void UpdateLobbyMemberId(LobbyMember member)
    {
        int id = -1;
        if (!lobbyMemberByIds.ContainsValue(member.steamID.m_SteamID))
        {
            foreach (var entry in lobbyMemberByIds)
            {
                if (entry.Value == 0)
                {
					if (entry.Key == 0 && steamNetwork.GetSteamID() != member.steamID.m_SteamID)
						continue;

					id = entry.Key;
					if (DebuggerLog.Multiplayer)
						Debug.LogWarning("UpdateLobbyMemberId-> New member in dictonary! Id: " + id);
					break;
                }
            }
        }
        else
        {
            foreach (var entry in lobbyMemberByIds)
            {
                if (entry.Value == member.steamID.m_SteamID)
                {
                    id = entry.Key;
                    if (DebuggerLog.Multiplayer)
                        Debug.LogWarning("UpdateLobbyMemberId-> Found member in dictonary! Id: " + id);
                    break;
                }
            }
        }

        // With no free slot id stays -1 and the member keeps whatever playerId it already had.
        if (id >= 0)
        {
            member.playerId = id;
            lobbyMemberByIds[id] = member.steamID.m_SteamID;
        }
    }

    /// <summary>
    /// Builds a fresh LobbyMember from the Steam member data keys written by UpdateLobbyMemberData.
    /// Each key that is missing or fails to parse clears isValid but does not stop the rest from
    /// loading; the parse failures leave their field at the TryParse default of 0 or false.
    /// </summary>
    LobbyMember RefreshLobbyMember(CSteamID steamID)
    {
        LobbyMember member = new LobbyMember();
        member.steamID = steamID;
        member.name = steamNetwork.GetLobbyMemberData(steamID, "Name");
        if (string.IsNullOrEmpty(member.name))
        {
            if (DebuggerLog.Multiplayer)
                Debug.LogWarning("Member name is empty!");
            member.isValid = false;
        }

        if (!int.TryParse(steamNetwork.GetLobbyMemberData(steamID, "charId"), out member.charId))
        {
            if (DebuggerLog.Multiplayer)
                Debug.LogWarning("Member charId id is invalid!");
            member.isValid = false;
        }
        if (!int.TryParse(steamNetwork.GetLobbyMemberData(steamID, "levelId"), out member.levelId))
        {
            if (DebuggerLog.Multiplayer)
                Debug.LogWarning("Member levelId id is invalid!");
            member.isValid = false;
        }
        if (!int.TryParse(steamNetwork.GetLobbyMemberData(steamID, "skill"), out member.skill))
        {
            if (DebuggerLog.Multiplayer)
                Debug.LogWarning("Member skill id is invalid!");
            member.isValid = false;
        }
        if (!int.TryParse(steamNetwork.GetLobbyMemberData(steamID, "rank"), out member.rank))
        {
            if (DebuggerLog.Multiplayer)
                Debug.LogWarning("Member rank id is invalid!");
            member.isValid = false;
        }
        if (!int.TryParse(steamNetwork.GetLobbyMemberData(steamID, "best"), out member.best))
        {
            if (DebuggerLog.Multiplayer)
                Debug.LogWarning("Member best id is invalid!");
            member.isValid = false;
        }
        if (!int.TryParse(steamNetwork.GetLobbyMemberData(steamID, "wins"), out member.wins))
        {
            if (DebuggerLog.Multiplayer)
                Debug.LogWarning("Member wins id is invalid!");
            member.isValid = false;
        }
        // bool.TryParse accepts the "True"/"False" text produced by bool.ToString in
        // UpdateLobbyMemberData, ignoring case.
        if (!bool.TryParse(steamNetwork.GetLobbyMemberData(steamID, "ready"), out member.ready))
        {
            if (DebuggerLog.Multiplayer)
                Debug.LogWarning("Member readu id is invalid!");
            member.isValid = false;
        }

        if (DebuggerLog.Multiplayer)
            Debug.Log("Refresh lobby member: " + member.name + ", ready: " + member.ready + ", isValid: " + member.isValid);

        return member;
    }

    /// <summary>
    /// If the saved elapsed time already reached the timeout, the timer restarts from one frame's
    /// delta instead of firing at once; otherwise the saved time is passed as the fast-forward
    /// value so the search resumes where it was paused.
    /// </summary>
    public void ResumeAutoSearchTimer()
    {
        if (lastElapsedSearchTimer >= Saver.AUTOSEARCH_TIMEOUT)
        {
            lastElapsedSearchTimer = Time.unscaledDeltaTime;
        }
        StartTimer(LobbyTimerType.SearchGame, Saver.AUTOSEARCH_TIMEOUT, lastElapsedSearchTimer);
    }

    /// <summary>
    /// Saves how far the search timer had run before stopping it, so ResumeAutoSearchTimer can
    /// continue from there.
    /// </summary>
    public void PauseAutoSearchTimer()
    {
        lastElapsedSearchTimer = lobbyTimers[LobbyTimerType.SearchGame].ElapsedTime;
        StopTimer(LobbyTimerType.SearchGame);
    }

    /// <summary>
    /// Replaces the stored record with a freshly read one (a new object, so references to the old
    /// record no longer track it), assigns its slot, and refreshes name, rank and skill in the UI
    /// only when the data was complete. Returns the new record even when invalid.
    /// </summary>
    public LobbyMember RefreshAndSetLobbyMember(CSteamID steamID)
    {
        var member = RefreshLobbyMember(steamID);

        if (lobbyMembers.ContainsKey(steamID.m_SteamID))
        {
            lobbyMembers[steamID.m_SteamID] = member;
        }
        else
        {
            lobbyMembers.Add(steamID.m_SteamID, member);
        }
        UpdateLobbyMemberId(lobbyMembers[steamID.m_SteamID]);

        if (member.isValid && multiplayerScene != null)
        {
            multiplayerScene.RefreshPlayerName(member.playerId);
            multiplayerScene.RefreshPlayerRank(member.playerId);
            multiplayerScene.RefreshPlayerSkill(member.playerId);
        }

        return member;
    }

    /// <summary>
    /// Same refresh and slot assignment as RefreshAndSetLobbyMember, but reports through the return
    /// value whether the member's data was complete.
    /// </summary>
    public bool RefreshAndValidateLobbyMember(CSteamID steamID)
    {
        var member = RefreshLobbyMember(steamID);

        if (lobbyMembers.ContainsKey(steamID.m_SteamID))
        {
            lobbyMembers[steamID.m_SteamID] = member;
        }
        else
        {
            lobbyMembers.Add(steamID.m_SteamID, member);
        }
        UpdateLobbyMemberId(lobbyMembers[steamID.m_SteamID]);

        if (member.isValid)
        {
            if(multiplayerScene != null)
            {
                multiplayerScene.RefreshPlayerName(member.playerId);
                multiplayerScene.RefreshPlayerRank(member.playerId);
                multiplayerScene.RefreshPlayerSkill(member.playerId);
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// Starts a new, empty lobbyMembers dictionary and reports a count of zero to the scene.
    /// success is never set to false here, so the saved search time is always cleared and
    /// CheckReadyState runs, which only acts in WaitingForReady.
    /// </summary>
    public bool RefreshLobbyMembers()
    {
        if (DebuggerLog.Multiplayer)
            Debug.Log ("RefreshLobbyMembers ");
        
        lobbyMembers = new Dictionary<ulong, LobbyMember>();
        var success = true;

        var numMembers = 0;

        if (multiplayerScene != null)
                multiplayerScene.OnLobbyMembersRefreshed(numMembers);
        

        if (success)
        {
            lastElapsedSearchTimer = 0f;
            CheckReadyState();
        }

        return success;
    }

    void RefreshMemberInfo(LobbyMember member)
    {
        if (multiplayerScene != null)
        {
            multiplayerScene.RefreshPlayerName(member.playerId);
            multiplayerScene.RefreshPlayerRank(member.playerId);
            multiplayerScene.RefreshPlayerSkill(member.playerId);
        }
    }
    #endregion

    #region Getters

    /// <summary>
    /// Static teardown that does nothing if no instance exists; it leaves the lobby keeping the
    /// status message visible, then detaches the scene and status bar.
    /// </summary>
    public static void Sepuku()
    {
        if(instance != null)
        {
            instance.LeaveLobby(false);
            instance.SetLoadingScene();
        }
    }

    public CSteamID GetLobbyByIndex(int id)
    {
        return steamNetwork.GetLobbyByIndex(id);
    }

    /// <summary>
    /// Looks in the active members first, then in members who left mid-game; returns null if the
    /// Steam ID is in neither.
    /// </summary>
    public LobbyMember GetLobbyMember(ulong steamId)
    {
        if (lobbyMembers.ContainsKey(steamId))
        {
            return lobbyMembers[steamId];
        }

        if (leftMembers.ContainsKey(steamId))
        {
            return leftMembers[steamId];
        }

        return null;
    }

    /// <summary>
    /// Slot id to Steam ID to record. A free slot maps to Steam ID 0, which normally finds no
    /// record, so the result is null.
    /// </summary>
    public LobbyMember GetLobbyMemberById(int playerId)
    {
        return GetLobbyMember(lobbyMemberByIds[playerId]);
    }

	public void ClearErrorVisble()
	{
        isErrorVisible = false;
	}
	
    /// <summary>
    /// Raises the connection-lost error once: the isErrorVisible check stops repeats, and
    /// ShowErrorMessage's LeaveLobby moves the state to None, which LateUpdate then ignores. Music
    /// stops, tracing input is disabled and Time.timeScale is set to 0; nothing here restores the
    /// time scale.
    /// </summary>
    public void OnNetworkTimeOut()
    {
        if (isErrorVisible)
            return;

        if (clientState != ClientState.None)
        {
            if (DebuggerLog.Multiplayer)
                Debug.LogWarning("The connection closed unexpectedly");

            NoteEmitter.Instance.musicAudioSource.Stop();

            TraceCollider.Instance.DisableInput();

            Time.timeScale = 0;
            ShowErrorMessage(MessageTextID.Err_ConnectionClosedUnexpectedly);
        }
    }

    public float RoundStartTime
    {
        get
        {
            return roundStartTime;
        }
    }

    #endregion

    #region Lobby and member events

    void SendStartGame()
    {
        StartCoroutine(DelayStartGame());
    }

    /// <summary>
    /// Tells peers to start over P2P, then waits 50 ms before starting locally. WaitForSeconds
    /// follows Time.timeScale, so with a time scale of 0 the coroutine does not resume.
    /// </summary>
    IEnumerator DelayStartGame()
    {
        SendP2PPacket(new BaseServerMessage(GameNetworkMessage.StartGame));
        yield return new WaitForSeconds(50f * 0.001f);
        PrepareNewGame();
    }

    bool ShouldSendPlayerUpdate()
    {
        return false;
    }

    /// <summary>
    /// Only sends during Playing: tag 'P' followed by the command as one byte, through Google Play
    /// on Android.
    /// </summary>
    public void SendPlayerUpdateMessage(PlayerUpdateCommand command)
    {
        if (clientState == ClientState.Playing)
        {
            if (DebuggerLog.Multiplayer)
                Debug.Log("SendPlayerUpdateMessage " + command);

            data [0] = (byte) ('P');
            data [1] = (byte) command;

            if (Application.platform == RuntimePlatform.Android) {
            	GooglePlayGames.PlayGamesPlatform.Instance.RealTime.SendMessageToAll (true, data);
			}
        }
    }

    /// <summary>
    /// Tag 'M' followed by the message value as one byte; the receiving side presumably routes it
    /// to OnGameNetworkMessage, which handles PlayAgain and NextLevel.
    /// </summary>
    public void SendNetworkMessage(GameNetworkMessage message)
    {
        data [0] = (byte) ('M');
        data [1] = (byte) message;

        if (Application.platform == RuntimePlatform.Android) {
        	GooglePlayGames.PlayGamesPlatform.Instance.RealTime.SendMessageToAll (true, data);
		}
    }

    /// <summary>
    /// Reliable P2P PlayerDead message to every lobby member other than the local player.
    /// </summary>
    void SendDeathMessage()
    {
        if (DebuggerLog.Multiplayer)
            Debug.Log("SendDeathMessage!");

        var msg = new BaseServerMessage(GameNetworkMessage.PlayerDead);
        SendP2PPacket(msg);
    }


    /// <summary>
    /// Fills the id field with 1, the opponent slot.
    /// </summary>
    public void SendRoundEndMessageToOtherPlayer(float advantage, int score, int stars, int accuracy, int comboAmount, int notesCatched)
    {
        SendRoundEndMessage(1, advantage, score, stars, accuracy, comboAmount, notesCatched);
    }

    /// <summary>
    /// Serializes the end-of-round figures into the shared data field, so later letter-tagged sends
    /// write into this array instead of the original 20-byte one. Nothing is sent off Android.
    /// </summary>
    public void SendRoundEndMessage(ulong id, float advantage, int score, int stars, int accuracy, int comboAmount, int notesCatched)
    {
        if (DebuggerLog.Multiplayer)
            Debug.Log("SendRoundEndMessage!");

        var msg = new EndGameMessage(id, advantage, score, stars, accuracy, comboAmount, notesCatched);
        data = msg.ToBytes();

        if (Application.platform == RuntimePlatform.Android) {
        	GooglePlayGames.PlayGamesPlatform.Instance.RealTime.SendMessageToAll (true, data);
		}
    }

    /// <summary>
    /// Syncs the local ready flag in one direction only: when the UI says the local player is ready
    /// but the slot-0 record does not, the record is marked ready. A UI that says not ready never
    /// clears a ready record.
    /// </summary>
    void CheckIsReadyValid()
    {
        var member = GetLobbyMemberById(0);
        if (member != null)
        {
            if (multiplayerScene != null && member.ready != multiplayerScene.IsLocalPlayerReady())
            {
                if (multiplayerScene.IsLocalPlayerReady())
                {
                    UpdateLobbyMemberReadyData(true);
                    member.ready = true;
                }
            }
        }
    }

	/// <summary>
	/// With valid true only complete records are counted; with valid false every record counts.
	/// &amp;&amp; binds tighter than ||, so the condition reads (valid &amp;&amp; isValid) ||
	/// !valid.
	/// </summary>
	public int GetMembersCount(bool valid = true)
	{
		int playersCount = 0;

		foreach (var member in lobbyMembers.Values)
		{
			if (valid && member.isValid || !valid)
				playersCount++;
			
		}

		return playersCount;
	}

    /// <summary>
    /// Owner-only button logic. Ready becomes PlayNow when Steam reports at least two members and
    /// every known record is ready; PlayNow falls back to Ready when someone is not ready or fewer
    /// than two members remain. An empty record list counts as all ready.
    /// </summary>
    void CheckPlayNow()
    {
        if (multiplayerScene != null)
        {
            if (multiplayerScene.PlayerReadyState() == ReadyState.Ready)
            {
                var count = steamNetwork.GetNumLobbyMembers();
                if(count >= 2)
                {
                    bool allReady = true;
                    foreach (var member in lobbyMembers.Values)
                    {
                        if (!member.ready)
                        {
                            allReady = false;
                        }
                    }

                    if (allReady)
                    {
                        multiplayerScene.ChangePlayerState(0, ReadyState.PlayNow);
                    }
                }
                
            }
            else if (multiplayerScene.PlayerReadyState() == ReadyState.PlayNow)
            {
                var count = steamNetwork.GetNumLobbyMembers();
                if (count >= 2)
                {
                    bool allReady = true;
                    foreach (var member in lobbyMembers.Values)
                    {
                        if (!member.ready)
                        {
                            allReady = false;
                        }
                    }

                    if (!allReady)
                    {
                        multiplayerScene.ChangePlayerState(0, ReadyState.Ready);
                    }
                }
                else
                {
                    multiplayerScene.ChangePlayerState(0, ReadyState.Ready);
                }
               
            }
        }
    }

    /// <summary>
    /// Non-owner counterpart: only falls back from PlayNow to Ready when fewer than two members
    /// remain.
    /// </summary>
    void CheckNotPlayNow()
    {
        if (multiplayerScene != null)
        {
            if (multiplayerScene.PlayerReadyState() == ReadyState.PlayNow)
            {
                var count = steamNetwork.GetNumLobbyMembers();
                if(count < 2)
                {
                    multiplayerScene.ChangePlayerState(0, ReadyState.Ready);
                }
            }
        }
    }

    /// <summary>
    /// Per-frame driver, skipped entirely in None. Order: watchdog, message-silence handling,
    /// per-state ready checks, then the lobby timers, so timer callbacks see the state after this
    /// frame's checks.
    /// </summary>
    void LateUpdate()
    {
        if (clientState == ClientState.None)
            return;

        // An expired watchdog ends the frame's work here so no further checks run against a state
        // the timeout is about to tear down.
        if (CheckWatchDog())
        {
            OnNetworkTimeOut();
            return;
        }

        // Outside multiplayer, after the game finished and while searching, silence is expected,
        // so the clock is kept fresh and neither timeout below can fire.
        if (Saver.Instance.Mode != GameMode.Multiplayer
            || ClientState == ClientState.GameFinished
            || ClientState == ClientState.SearchingLobby)
        {
            LastMessageTime = Time.unscaledTime;
        }

		// Keep-alive: after 3 s of silence the Android owner sends a one-byte 'C' message. Sending
		// does not refresh LastMessageTime, so it repeats every frame until something else
		// refreshes it. Example: last message at 10.0 s means a send each frame from 13.0 s on.
		if (LastMessageTime + 3f < Time.unscaledTime && ImLobbyOwner && Application.platform == RuntimePlatform.Android) {
			GooglePlayGames.PlayGamesPlatform.Instance.RealTime.SendMessageToAll (true, new byte [] { (byte)'C' });
		}

        // After 20 s of silence a running match is frozen with the connection error, the Google
        // Play room is left on Android, and the clock is reset so this fires at most once per 20 s
        // window.
        if (LastMessageTime + 20f < Time.unscaledTime)
        {
            if (ClientState == ClientState.Playing)
            {
                NoteEmitter.Instance.musicAudioSource.Stop();

                TraceCollider.Instance.DisableInput();

                Time.timeScale = 0;
                ShowErrorMessage(MessageTextID.Err_ConnectionClosedUnexpectedly);
            }
            if (Application.platform == RuntimePlatform.Android)
            {
                GooglePlayGames.PlayGamesPlatform.Instance.RealTime.LeaveRoom();
            }
            LastMessageTime = Time.unscaledTime;
        }

        if (ClientState == ClientState.GameFinished)
        {
            LastMessageTime = Time.unscaledTime;
        }

        switch (clientState)
        {
            case ClientState.Playing:
                break;
            // While waiting for ready, the local ready flag is reconciled before checking if
            // everyone is ready; the owner also updates the PlayNow button.
            case ClientState.WaitingForReady:
                CheckIsReadyValid();
                CheckAllPlayersReady();
                if (ImLobbyOwner)
                    CheckPlayNow();
                break;
            case ClientState.WaitingForOpponent:
                CheckIsReadyValid();
                if (ImLobbyOwner)
                    CheckPlayNow();
                break;
            default:
                break;
        }

        // Timers are ticked last; an expiring timer calls OnLobbyTimer from inside this loop.
        foreach (var timer in lobbyTimers.Values)
        {
            timer.Tick();
        }
    }

    void WaitForP2PPacket()
    {

    }

    /// <summary>
    /// Incoming game-flow messages; only PlayAgain and NextLevel are forwarded to the scene, and
    /// the scene reference is used without a null check.
    /// </summary>
    public void OnGameNetworkMessage(GameNetworkMessage message)
    {
		switch (message)
		{
		case GameNetworkMessage.PlayAgain:
			multiplayerScene.OnMultiplayerPlayAgain();
			break;
		case GameNetworkMessage.NextLevel:
			multiplayerScene.OnMultiplayerNextLevel();
			break;
		default:
			break;
		}
    }

/// <summary>
/// Throttled to one unreliable ping per second of unscaled time.
/// </summary>
protected void SendPing()
    {
        if (Time.unscaledTime > nextPingTime)
        {
            SendP2PPacketUnreliable(new BaseServerMessage(GameNetworkMessage.Ping));
            nextPingTime = Time.unscaledTime + 1;
        }
    }

    /// <summary>
    /// Clears timers and the ready flag and resets the select screen before switching to Playing,
    /// then starts the warmup. Reached from both WaitForOpponent and DelayStartGame.
    /// </summary>
    public void PrepareNewGame()
    {
        if (DebuggerLog.Multiplayer)
            Debug.Log("PrepareNewGame");

        StopAllTimers();
        UpdateLobbyMemberReadyData(false);

        if (multiplayerScene != null)
            multiplayerScene.ResetSelectScreen();

        clientState = ClientState.Playing;
        if (multiplayerScene != null)
            multiplayerScene.StartWarmup();
    }

    /// <summary>
    /// Enters Playing, clears the ready flag and resets the ping schedule and round start time,
    /// both in unscaled time, then either runs the game-over check or enables input and reports the
    /// start.
    /// </summary>
    public void StartGame()
    {
        if (DebuggerLog.Multiplayer)
            Debug.Log("StartGame");

        clientState = ClientState.Playing;
        UpdateLobbyMemberReadyData(false);

        nextPingTime = Time.unscaledTime + 1;
        roundStartTime = Time.unscaledTime;

        if(IsGameOver())
        {
            CheckGameOver();
        }
        else
        {
            EnableInput();
            MultiplayerGameStarted();
        }
    }

    /// <summary>
    /// Asks the scene to refresh avatars for each member whose data was complete.
    /// </summary>
    public void GameEnded()
    {
        if (DebuggerLog.Multiplayer)
            Debug.Log("GameEnded");

        if (multiplayerScene != null)
        {
            foreach (var validMember in lobbyMembers.Values)
            {
                if (validMember.isValid)
                {
                    multiplayerScene.CheckAvatarsToRefresh(validMember.playerId);
                }
            }
        }
    }


    /// <summary>
    /// With a lobby, publishes the saved skill and rank as Steam member data and mirrors them into
    /// the slot-0 record before refreshing the UI; without a lobby only the UI is refreshed.
    /// </summary>
    public void UpdateRankAndSkill()
    {
        if (DebuggerLog.Multiplayer)
            Debug.Log("UpdateRankAndSkill");

        if (steamNetwork.IsLobbyExist)
        {
            var skill = Saver.Instance.LastSkill;
            var rank = Saver.Instance.LastRank;

            steamNetwork.SetLobbyMemberData("skill", skill.ToString());
            steamNetwork.SetLobbyMemberData("rank", rank.ToString());

            var member = GetLobbyMemberById(0);
            if (member != null)
            {
                member.skill = skill;
                member.rank = rank;
            }

            if (multiplayerScene != null)
            {
                multiplayerScene.RefreshPlayerRank(0);
                multiplayerScene.RefreshPlayerSkill(0);
            }
        }
        else
        {
            multiplayerScene.RefreshPlayerRank(0);
            multiplayerScene.RefreshPlayerSkill(0);
        }
    }

    /// <summary>
    /// Publishes the new rank and shows the change from the last snapshot. Example: memberRanks[0]
    /// = 12 and a new rank of 9 give oldRank - rank = 3; without a snapshot the change shown is 0.
    /// </summary>
    public void UpdateRank()
    {
        var rank = Saver.Instance.LastRank;
        steamNetwork.SetLobbyMemberData("rank", rank.ToString());

        var member = GetLobbyMemberById(0);
        if (member != null)
        {
            member.rank = rank;
        }

        int oldRank = rank;
        if (memberRanks.ContainsKey(0))
        {
            oldRank = memberRanks[0];
        }
        if (multiplayerScene != null)
        {
            multiplayerScene.RefreshPlayerRank(0);
            multiplayerScene.UpdateRankChange(0, oldRank - rank);
        }
    }


    #endregion

    #region Multiplayer actions

    /// <summary>
    /// The state is set before the request so OnLobbyEnter accepts the entry and the 10 s watchdog
    /// covers the wait.
    /// </summary>
    public void CreateLobby()
    {
        if (DebuggerLog.Multiplayer)
            Debug.Log("CreateLobby");

        StopAllPresentationCoroutines();
        clientState = ClientState.CreatingLobby;
        steamNetwork.CreateLobby(ELobbyType.k_ELobbyTypePublic);
    }

    /// <summary>
    /// Friends-only lobby; LobbyEnter reads the CreatingPrivateLobby state to set isPrivateLobby.
    /// </summary>
    public void CreatePrivateLobby()
    {
        StopAllPresentationCoroutines();
        clientState = ClientState.CreatingPrivateLobby;
        steamNetwork.CreateLobby(ELobbyType.k_ELobbyTypeFriendsOnly);
    }

    /// <summary>
    /// Steam applies lobby-list filters to the next RequestLobbyList call, so they are added right
    /// before it: same version string, at most 50 results, default distance. Results arrive in
    /// OnLobbyMatchList.
    /// </summary>
    public void SearchGames(bool repeatForver = false)
    {
        repeatSearchForever = repeatForver;
        if (DebuggerLog.Multiplayer)
            Debug.Log("SearchGames");

        clientState = ClientState.SearchingLobby;

        SteamMatchmaking.AddRequestLobbyListStringFilter("Version", Saver.VERSION_STRING, ELobbyComparison.k_ELobbyComparisonEqual);
        SteamMatchmaking.AddRequestLobbyListResultCountFilter(50);
        SteamMatchmaking.AddRequestLobbyListDistanceFilter(ELobbyDistanceFilter.k_ELobbyDistanceFilterDefault);
        steamNetwork.RequestLobbyList();
    }

    /// <summary>
    /// Separate two-byte buffer for character-id messages, so they do not disturb the shared data
    /// buffer.
    /// </summary>
    byte[] _chId = new byte[2];

    /// <summary>
    /// Sends tag 'I' plus the character id as one byte on Android, replacing ids outside 0..15 with
    /// 0. Example: charId 20 is sent as 0, and -1 becomes byte 255 and is also sent as 0. The
    /// slot-0 record keeps the unchanged charId.
    /// </summary>
    public void UpdateLobbyCharID(int charId)
    {
        _chId[0] = (byte) ('I');
        _chId[1] = (byte) charId;

        if (Application.platform == RuntimePlatform.Android) {
            if (charId < 0 || charId > 15 || _chId[1] > 15)
            {
                if (DebuggerLog.GlobalLog)
                    Debug.LogWarningFormat("Incorrect char id: {0}, {1}", charId, _chId[1]);                
                _chId[1] = 0;
            }

            if (DebuggerLog.GlobalLog)
                Debug.LogWarningFormat("Sending: {0}", _chId[1]); 				
			GooglePlayGames.PlayGamesPlatform.Instance.RealTime.SendMessageToAll(true, _chId);
		}

        var member = GetLobbyMemberById(0);
        if (member != null)
        {
            member.charId = charId;
        }
    }

    /// <summary>
    /// Tag 'S' plus the stage id as one byte, Android only.
    /// </summary>
    public void UpdateLobbyStageId(int id)
    {
        data[0] = (byte) ('S');
        data[1] = (byte) id;

        if (Application.platform == RuntimePlatform.Android)
        {
            GooglePlayGames.PlayGamesPlatform.Instance.RealTime.SendMessageToAll(true, data);
        }
    }

    /// <summary>
    /// Android counterpart of SearchGames: asks Google Play for a quick game; results go to the
    /// supplied listener.
    /// </summary>
    public void AndroidSearchGames(uint minGameOpponents, uint maxGameOpponents, uint gameVariant,GoogleGameListener gameListiner, bool repeatForver = false)
    {
        repeatSearchForever = repeatForver;
        if (DebuggerLog.Multiplayer)
            Debug.Log("SearchGames");
        clientState = ClientState.SearchingLobby;
        if (Application.platform == RuntimePlatform.Android){
			GooglePlayGames.PlayGamesPlatform.Instance.RealTime.CreateQuickGame(minGameOpponents, maxGameOpponents, gameVariant,gameListiner);
				}
    }

    /// <summary>
    /// Handles the opponent quitting. The Google Play room is left first. During a match, input is
    /// disabled, the save is deleted and the loading screen is shown on the way back to the
    /// multiplayer menu. If the lobby screen is open in the multiplayer menu scene the same reload
    /// runs, so both branches can start a fade.
    /// </summary>
    public void ChickenedOut()
    {
        PlayGamesPlatform.Instance.RealTime.LeaveRoom();

        if(CharSelScene == null)
            CharSelScene = FindObjectOfType(typeof(CharacterSelectScene)) as CharacterSelectScene;

        if (ClientState == ClientState.Playing)
        {
            TraceCollider.Instance.DisableInput();

            Saver.Instance.sceneToLoad = (int)Enums.LevelIndex.MultiplayerMenu;
            FredericSaveGame.DeleteSaveGame();
            Fade.Instance.StartFade(Fade.FadeMode.Out, false, () =>
            {
                SceneLoader.Instance.LoadLevelAsync((int)Enums.GameScene.LoadingScreen, false, null);
            }, 0f);
        }

        if (CharSelScene.currentScreen == CharacterSelectScene.MultiplayerScreen.Lobby)
        {
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == (int)Enums.LevelIndex.MultiplayerMenu)
            {
                Saver.Instance.sceneToLoad = (int)Enums.LevelIndex.MultiplayerMenu;
                Fade.Instance.StartFade(Fade.FadeMode.Out, false, () =>
                {
                    SceneLoader.Instance.LoadLevelAsync((int)Enums.GameScene.LoadingScreen, false, null);
                }, 0f);
            }
        }
    }

    /// <summary>
    /// Returning to None also sets the 20 s watchdog, which LateUpdate does not check in None, and
    /// switches the select scene back to its menu screen.
    /// </summary>
    public void StopSearchingGames()
    {
        clientState = ClientState.None;

        if (CharSelScene == null)
            CharSelScene = FindObjectOfType(typeof(CharacterSelectScene)) as CharacterSelectScene;
        CharSelScene.currentScreen = CharacterSelectScene.MultiplayerScreen.Menu;
    }

    /// <summary>
    /// Stops any opponent presentation and enters EnteringLobby before joining, so OnLobbyEnter
    /// accepts the result.
    /// </summary>
    void JoinLobby(CSteamID lobby)
    {
        if (DebuggerLog.Multiplayer)
            Debug.Log("JoinLobby " + lobby.m_SteamID);

        StopAllPresentationCoroutines();
        clientState = ClientState.EnteringLobby;
        steamNetwork.JoinLobby(lobby);
    }

    /// <summary>
    /// Full teardown of lobby state: scene reset, member and player lists cleared, timers and every
    /// coroutine on this component stopped, watchdog off, ownership dropped, level and difficulty
    /// defaults restored, P2P sessions closed, and finally the state set to None.
    /// </summary>
    public void OnLeaveLobby(bool hideStatusBar)
    {
        if (DebuggerLog.Multiplayer)
            Debug.Log("OnLeaveLobby " + hideStatusBar);

        if (multiplayerScene != null)
        {
            multiplayerScene.ResetSelectScreen();
        }
        lobbyMembers.Clear();
        connectedPlayers.Clear();
        deadPlayers.Clear();
        leftMembers.Clear();

        StopAllTimers();
        StopAllPresentationCoroutines();

        StopAllCoroutines();
        DisableWatchDog();
        gameInProgess = false;
        SetLobbyOwner(false);
        currentLevelID = 0;
        difficulty = 1;
        HideWarmups();

        // True hides the status message and the opponent panel; false keeps the message on screen,
        // which ShowErrorMessage relies on, and only hides the button.
        if (hideStatusBar)
        {
	        if (statusBar != null)
				statusBar.HideStatusMsg();
	        HideAvatarPanels();
        }
        else
        {
            if (statusBar != null)
                statusBar.HideButton();
        }
        CloseP2PSessionWithAllUsers();

        if (multiplayerScene != null)
            multiplayerScene.StopTimer();

        clientState = ClientState.None;
    }
	
    /// <summary>
    /// Public entry for leaving; all work happens in OnLeaveLobby.
    /// </summary>
    public void LeaveLobby(bool hideStatusBar)
    {
        OnLeaveLobby(hideStatusBar);
    }

    /// <summary>
    /// Timers are stopped before Steam's invite overlay opens so no search or kick fires while the
    /// player picks a friend.
    /// </summary>
    public void InviteFriend()
    {
        if (DebuggerLog.Multiplayer)
            Debug.Log("InviteFriend");

        StopAllTimers();
        steamNetwork.InviteFriendToLobby();
    }

    public Texture2D GetPlayerAvatar(int playerId)
    {
        if(playerId == 0)
            return null;
        return null;
    }

    public Texture2D GetUserAvatar(CSteamID steamID)
    {
        return steamNetwork.GetUserAvatar(steamID);
    }

    /// <summary>
    /// Slot 0 reads the local saved skill; other slots read the lobby record and return -1 when
    /// there is none.
    /// </summary>
    public int GetPlayerSkill(int playerId)
    {
        if (playerId == 0)
            return Saver.Instance.LastSkill;

        LobbyMember member = GetLobbyMemberById(playerId);
        return (member == null ? -1 : member.skill);
    }

    public int GetPlayerRank(int playerId)
    {
        if (playerId == 0)
            return Saver.Instance.LastRank;

        var member = GetLobbyMemberById(playerId);
        return (member == null ? -1 : member.rank);
    }

    /// <summary>
    /// Slot 0 returns the saved multiplayer character; every other slot returns Player2Figure as an
    /// int.
    /// </summary>
    public int GetPlayerCharId(int playerId)
    {
        if (playerId == 0)
        {
            return Saver.Instance.LastMultiPlayerID;
        }
        return (int)Player2Figure;
    }

    /// <summary>
    /// Slot 0 uses the platform user name; other slots fall back to "?" when no record exists.
    /// </summary>
    public string GetPlayerName(int playerId)
    {
        if (playerId == 0)
            return GetLocalPlayerName();

        LobbyMember member = GetLobbyMemberById(playerId);
        return (member == null ? "?" : member.name);
    }

    /// <summary>
    /// Raw slot value, 0 when the slot is free; throws for slot ids that were never seeded.
    /// </summary>
    public ulong GetPlayerSteamID(int playerId)
    {
        return lobbyMemberByIds[playerId];
    }

    public CSteamID GetSteamID
    {
        get
        {
            return SteamUser.GetSteamID();
        }
    }
    #endregion

    #region Error actions

    /// <summary>
    /// Leaves the lobby first, keeping the status message, so the state is None before the error is
    /// flagged. isErrorVisible then blocks repeated timeout and P2P errors and makes
    /// OnLevelInitialized show the message again after a scene load. Without a status bar the text
    /// goes to the log.
    /// </summary>
    public void ShowErrorMessage(MessageTextID msgId)
    {
        LeaveLobby(false);

        isErrorVisible = true;

        errorMsg = messages[(int)msgId];

        if (statusBar != null)
            statusBar.ShowErrorMessage(errorMsg);
        else
            Debug.LogWarning(errorMsg);

        OnGameError();

    }

    /// <summary>
    /// Acknowledging an error during a search also ends the search; in every case the stored error
    /// is cleared.
    /// </summary>
    public void OnErrorButtonOk()
    {
        if (clientState == ClientState.SearchingLobby)
        {
            clientState = ClientState.None;
            StopAllTimers();
        }
        ResetErrorMessage();
    }

    public void ResetErrorMessage()
    {
        isErrorVisible = false;
        errorMsg = string.Empty;
    }

    public void ConnectionFailed()
    {
        LeaveLobby(false);
    }
    #endregion

    #region Main game methods

    /// <summary>
    /// Stops timers, marks the match over and applies the skill change for the given result.
    /// </summary>
    public void EndOfMatch(bool iWin)
    {
        StopAllTimers();
        gameInProgess = false;
        CalculateEloChange(iWin);
    }

    /// <summary>
    /// Quitting a running match counts as a loss with a doubled rating change.
    /// </summary>
    public void ExitFromGame()
    {
        if (gameInProgess)
        {
            CalculateEloChange(false, 2);
        }
    }

    /// <summary>
    /// Elo update with K = 64 times mult. Expected scores come from 10^(skill/400). Example: 1200
    /// against 1000 gives 1000 and 316.2, so E1 ≈ 0.76 and E2 ≈ 0.24; a win moves the skills by +15
    /// and -15, while a forfeit with mult 2 moves them by -97 and +97. Only the local skill is
    /// saved.
    /// </summary>
    public void CalculateEloChange(bool win, int mult = 1)
    {
        var p1Estimate = 0f;
        var p2Estimate = 0f;
        var p1Score = 0f;
        var p2Score = 0f;

        var p1Pow = Mathf.Pow(10, myLastSkill / 400f);
        var p2Pow = Mathf.Pow(10, oppLastSkill / 400f);
        var p1Estimate0 = p1Pow / (p1Pow + p2Pow);
        var p2Estimate0 = p2Pow / (p1Pow + p2Pow);

        if (win)
        {
            p1Score = 1f;
            p2Score = 0f;
        }
        else
        {
            p1Score = 0f;
            p2Score = 1f;
        }

        p1Estimate = 64f * mult * (p1Score - p1Estimate0);
        p2Estimate = 64f * mult * (p2Score - p2Estimate0);

        myLastSkill += Mathf.RoundToInt(p1Estimate);
        oppLastSkill += Mathf.RoundToInt(p2Estimate);

        Saver.Instance.UpdatePlayerSkill(myLastSkill);
        player1Skill = myLastSkill.ToString();
        player2Skill = oppLastSkill.ToString();

        multiplayerScene.UpdateSkillChange(0, Mathf.RoundToInt(p1Estimate));
        multiplayerScene.UpdateSkillChange(1, Mathf.RoundToInt(p2Estimate));
    }

    void OnApplicationQuit()
    {
        QuitGame();
    }

    public void QuitGame()
    {
	}
	
	/// <summary>
	/// Skips the kick timer and forces the match to start through CheckStartGame.
	/// </summary>
	public void PlayGameNow()
	{
        if (DebuggerLog.Multiplayer)
            Debug.Log("PlayGameNow");

        DisableInput();
        StopTimer(LobbyTimerType.KickTimer);
        CheckStartGame();
	}
    #endregion

    #region Multiplayer methods

	/// <summary>
	/// Called once everyone is ready: the select screen switches to images, the state becomes
	/// Connecting (in-progress flag, 20 s watchdog), and only the owner prepares a new game.
	/// </summary>
	void ConnectPlayers()
    {
        if (DebuggerLog.Multiplayer)
            Debug.Log("ConnectPlayers");

        StopAllTimers();

        if (multiplayerScene != null)
            multiplayerScene.ChangePlayersToImage();

        clientState = ClientState.Connecting;
        if (ImLobbyOwner)
        {
            OnNewGame();
        }
    }

    /// <summary>
    /// winnerId -1 means no winner yet; OnGameEnd overwrites it.
    /// </summary>
    void OnNewGame()
    {
        if (DebuggerLog.Multiplayer)
            Debug.Log("OnNewGame");

        deadPlayers.Clear();

        StopAllTimers();

        winnerId = -1;
    }

    /// <summary>
    /// Copies skill and rank of every active member, then of every left member, into the slot-keyed
    /// snapshots; a left member sharing a slot id with an active one overwrites it.
    /// </summary>
    void RefreshSkillAndRanks()
	{
        if (DebuggerLog.Multiplayer)
            Debug.Log("RefreshSkillAndRanks");

		foreach (var member in lobbyMembers.Values)
		{
			if (memberSkills.ContainsKey(member.playerId))
			{
				memberSkills [member.playerId] = member.skill;
			}
			else
			{
				memberSkills.Add(member.playerId, member.skill);
			}
			
			if (memberRanks.ContainsKey(member.playerId))
			{
				memberRanks [member.playerId] = member.rank;
			}
			else
			{

				memberRanks.Add(member.playerId, member.rank);
			}
		}
		foreach (var member in leftMembers.Values)
		{
			if (memberSkills.ContainsKey(member.playerId))
			{
				memberSkills [member.playerId] = member.skill;
			}
			else
			{
				memberSkills.Add(member.playerId, member.skill);
			}

			if (memberRanks.ContainsKey(member.playerId))
			{
				memberRanks [member.playerId] = member.rank;
			}
			else
			{

				memberRanks.Add(member.playerId, member.rank);
			}
		}
	}

	/// <summary>
	/// Only counts check-ins during Connecting; a duplicate Steam ID is not added twice, but each
	/// call still runs CheckStartGame.
	/// </summary>
	void OnNewGamePlayerConnected(ulong steamId)
    {
        if (DebuggerLog.Multiplayer)
            Debug.Log("OnNewGamePlayerConnected " + steamId);

        if (clientState == ClientState.Connecting)
        {
            if (!connectedPlayers.Contains(steamId))
            {
                connectedPlayers.Add(steamId);
            }

            CheckStartGame();
        }
    }

    /// <summary>
    /// Switches to Playing without waiting for any count of connected players, hides the status
    /// message and asks the scene to load the world.
    /// </summary>
    void CheckStartGame()
    {
        if (DebuggerLog.Multiplayer)
            Debug.Log("CheckStartGame");

        clientState = ClientState.Playing;
        ChangeStatusMsg(MessageTextID.Msg_Empty, false);

        if (multiplayerScene != null)
            multiplayerScene.LoadWorld();       
    }

    public int GetWorldId()
    {
        return currentLevelID;
    }

    /// <summary>
    /// Walks slot ids 0 to Count - 1, which matches the seeded keys 0 and 1, and collects the
    /// character id of each occupied slot that has a record.
    /// </summary>
    public List<int> GetPlayerIdsList()
    {
        List<int> charIds = new List<int>();
        for (int i = 0; i < lobbyMemberByIds.Count; ++i)
        {
            if (lobbyMemberByIds[i] > 0)
            {
                LobbyMember member = GetLobbyMemberById(i);
                if (member != null)
                {
                    charIds.Add(member.charId);
                }
            }
        }

        return charIds;
    }

	/// <summary>
	/// Publishes the ready data before refreshing so the local record and Steam agree, then re-runs
	/// the ready check.
	/// </summary>
	public void OnPlayerReady() 
    {
        if (DebuggerLog.Multiplayer)
            Debug.Log("OnPlayerReady");

        UpdateLobbyMemberOnReadyData();
        RefreshLobbyMembers();
        CheckReadyState();
    }

	public void CheckReadyState() 
    {
        if (clientState == ClientState.WaitingForReady)
        {
            CheckKickTimerStart();

            CheckAllPlayersReady();
        }
    }

	/// <summary>
	/// Publishes the local profile as Steam member data for RefreshLobbyMember to read. "ready" is
	/// published as the negation of resetChar, so LobbyEnter's call with true writes "False".
	/// "best" uses the selected multiplayer level in the multiplayer menu and the current level
	/// elsewhere.
	/// </summary>
	void UpdateLobbyMemberData(bool resetChar)
    {
        steamNetwork.SetLobbyMemberData("Name", SteamFriends.GetPersonaName());
        steamNetwork.SetLobbyMemberData("charId", Saver.Instance.LastMultiPlayerID.ToString());
        steamNetwork.SetLobbyMemberData("levelId", Saver.Instance.LastMultiLevelID.ToString());
        steamNetwork.SetLobbyMemberData("skill", Saver.Instance.LastSkill.ToString());
        steamNetwork.SetLobbyMemberData("rank", Saver.Instance.LastRank.ToString());

        if (Saver.currentBuildLevel == Enums.LevelIndex.MultiplayerMenu)
                steamNetwork.SetLobbyMemberData("best",
                    Saver.Instance.GetLevelBestResult(Saver.Instance.LastMultiLevelID).ToString());
                else
                    steamNetwork.SetLobbyMemberData("best",
                    Saver.Instance.GetLevelBestResult((int)Saver.currentLevel).ToString());

            steamNetwork.SetLobbyMemberData("wins", Saver.Instance.MultiplayerWins.ToString());
            steamNetwork.SetLobbyMemberData("ready", (!resetChar).ToString());

    }

    /// <summary>
    /// Only logs; the ready flag is written to Steam by UpdateLobbyMemberData and
    /// UpdateLobbyMemberOnReadyData.
    /// </summary>
    void UpdateLobbyMemberReadyData(bool state)
    {
        if (DebuggerLog.Multiplayer)
            Debug.Log("UpdateLobbyMemberReadyData " + state);
    }

	/// <summary>
	/// Writes character, level and ready "True" to Steam and mirrors character and ready into the
	/// slot-0 record.
	/// </summary>
	void UpdateLobbyMemberOnReadyData()
    {
        if (DebuggerLog.Multiplayer)
            Debug.Log("UpdateLobbyMemberOnReadyData");

        steamNetwork.SetLobbyMemberData("charId", Saver.Instance.LastMultiPlayerID.ToString());
        steamNetwork.SetLobbyMemberData("levelId", Saver.Instance.LastMultiLevelID.ToString());
        steamNetwork.SetLobbyMemberData("ready", true.ToString());

        var member = GetLobbyMemberById(0);
        if (member != null)
        {
            member.charId = Saver.Instance.LastMultiPlayerID;
            member.ready = true;
        }
    }

    /// <summary>
    /// Once everyone is ready the lobby is made private so searches stop finding it; OpenLobby
    /// restores the type from isPrivateLobby.
    /// </summary>
    void CloseLobby()
    {
        if (steamNetwork.IsLobbyExist)
        {
            if (DebuggerLog.Multiplayer)
                Debug.Log("CloseLobby");

            SteamMatchmaking.SetLobbyType(steamNetwork.Lobby, ELobbyType.k_ELobbyTypePrivate);
        }
    }

    void OpenLobby()
    {
        if(steamNetwork.IsLobbyExist)
        {
            if (DebuggerLog.Multiplayer)
                Debug.Log("OpenLobby");

            if (isPrivateLobby)
            {
                SteamMatchmaking.SetLobbyType(steamNetwork.Lobby, ELobbyType.k_ELobbyTypeFriendsOnly);
            }
            else
            {
                SteamMatchmaking.SetLobbyType(steamNetwork.Lobby, ELobbyType.k_ELobbyTypePublic);
            }
        }
    }

	/// <summary>
	/// Lobby-wide keys set by the owner. "Version" must equal Saver.VERSION_STRING to pass the
	/// SearchGames filter, and joiners parse "Stage" and "Difficulty" in LobbyEnter and
	/// OnLobbyDataUpdate.
	/// </summary>
	void UpdateLobbyData()
    {
        steamNetwork.SetLobbyData("SteamID", steamNetwork.GetSteamID().ToString());
        steamNetwork.SetLobbyData("Stage", Saver.Instance.LastMultiLevelID.ToString());
        this.SteamNetwork.SetLobbyData("Difficulty", ((int)Saver.Instance.difficulty).ToString());
        steamNetwork.SetLobbyData("Version", Saver.VERSION_STRING);
    }

    void ResetAvatarPanels()
    {
        if (multiplayerScene != null)
        {
            multiplayerScene.ResetPlayerAvatarPanel(0);
            multiplayerScene.ResetPlayerAvatarPanel(1);
        }
    }

    /// <summary>
    /// Only the opponent's panel (slot 1) is hidden; the local panel stays.
    /// </summary>
    void HideAvatarPanels()
    {
        if (multiplayerScene != null)
        {
            multiplayerScene.HideAvatarPanel(1, false);
        }
    }

    /// <summary>
    /// Snapshots the local saved skill and rank under slot 0.
    /// </summary>
    void RefreshMySkillDictionary()
    {
        if (!memberSkills.ContainsKey(0))
        {
            memberSkills.Add(0, Saver.Instance.LastSkill);
        }
        else
        {
            memberSkills[0] = Saver.Instance.LastSkill;
        }


        if (!memberRanks.ContainsKey(0))
        {
            memberRanks.Add(0, Saver.Instance.LastRank);
        }
        else
        {
            memberRanks[0] = Saver.Instance.LastRank;
        }
    }


	/// <summary>
	/// A negative delay, the default, waits one frame; any other value waits 0.5 s of scaled time.
	/// Then the online player-select screen is shown.
	/// </summary>
	IEnumerator ReloadDelay(float delay = -1)
    {
        if (DebuggerLog.GlobalLog)
            Debug.Log("ReloadDelay");

        if (delay < 0)
        {
            yield return null;
        }
        else
        {
            yield return new WaitForSeconds(0.5f);
        }

        if (multiplayerScene != null)
            multiplayerScene.ShowOnlinePlayerSelectScreen();
    }

	public void SetLobbyMemberLimit(int count, bool checkLobby)
    {
        steamNetwork.SetLobbyMemmberMaxCount(count);
        if(!checkLobby)
            return;
    }

    /// <summary>
    /// Runs after Steam confirms the client entered a lobby. Common part: clears leftover match
    /// state, publishes the local profile as not ready, rebuilds member and slot data and snapshots
    /// the local skill. The owner branch then configures the lobby, while a joiner adopts the
    /// lobby's stage and difficulty.
    /// </summary>
    public void LobbyEnter()
    {
        deadPlayers.Clear();
        leftMembers.Clear();
        connectedPlayers.Clear();

        if (multiplayerScene != null)
            multiplayerScene.StopTimer();

        currentLevelID = 0;

        Reset();

        memberSkills.Clear();
        memberRanks.Clear();

        UpdateLobbyMemberData(true);

        ClearLobbyMembers();
	
        RefreshLobbyMembers();
        RefreshMySkillDictionary();

        if (multiplayerScene != null)
            multiplayerScene.RefreshPlayerAvatarPanel(0);

        // Owner: caps the lobby at two members, decides privacy from the creation state and
        // publishes lobby data. Alone in a public lobby with auto-search allowed, it keeps the
        // search timer running, so OnSearchGameTimer can still find another lobby while this one
        // waits.
        if (steamNetwork.IamLobbyOwner) {
            SetLobbyOwner (true);
            SetLobbyMemberLimit (2, false);

            if (clientState == ClientState.CreatingPrivateLobby) {
                isPrivateLobby = true;
                InviteLobbyID = 0;
            } else {
                isPrivateLobby = false;
            }

            UpdateLobbyData ();

            if (steamNetwork.GetNumLobbyMembers () == 1) {
                clientState = ClientState.WaitingForOpponent;

                if (!isPrivateLobby && !Saver.Instance.DontAutosearchLobbies)
        {
            ResumeAutoSearchTimer ();
        }
            }
            StartCoroutine (ReloadDelay ());
        } else {
            SetLobbyOwner (false);
            // Joiner: a missing or unparsable "Stage" or "Difficulty" means the lobby cannot be
            // set up locally, so the client leaves it.
            InviteLobbyID = 0;

            if (!int.TryParse (steamNetwork.GetLobbyData ("Stage"), out currentLevelID)) {
                if (DebuggerLog.Multiplayer)
                    Debug.Log ("Failed on parse Lobby World! Leaving lobby...");
                LeaveLobby (false);
                return;
            }

            if (!int.TryParse (steamNetwork.GetLobbyData ("Difficulty"), out difficulty)) {
                if (DebuggerLog.Multiplayer)
                    Debug.Log ("Failed on parse lobby Difficulty! Leaving lobby...");
                LeaveLobby (false);
                return;
            }

            PlaySfx (MulitplayerSFX.Connected);
            if (multiplayerScene != null) {
                multiplayerScene.SelectStage (currentLevelID);
                multiplayerScene.SelectDifficulty (difficulty);
            }
            Saver.Instance.LastMultiLevelID = currentLevelID;
            Saver.Instance.difficulty = (Enums.Difficulty)difficulty;

            // Starts the data wait for every member other than the local player.
            foreach (var member in lobbyMembers.Values) {
                if (member.steamID.m_SteamID != steamNetwork.GetSteamID ()) {
                    WaitForOpponentData (member.steamID.m_SteamID);
                }
            }

            StartCoroutine (ReloadDelay ());
        }
    }

    /// <summary>
    /// Handles a member leaving while a lobby exists. Ownership is re-read from Steam first, since
    /// the owner may have been the one who left. In the setup scene, Connected uses the in-game
    /// path, and any other state cleans up the slot. Outside the setup scene the member is kept as
    /// left, and counts as dead in Playing, WarmupLevel and Connected.
    /// </summary>
    public void MemberLeft(ulong steamId)
    {
        if (steamNetwork.IsLobbyExist)
        {
            var wasOwner = imLobbyOwner;
            SetLobbyOwner(steamNetwork.IamLobbyOwner);

            PlaySfx(MulitplayerSFX.Disconnected);

            var member = GetLobbyMember(steamId);
            if (instance.currentSceneType == SceneType.MultiplayerSetup)
            {
                switch (clientState)
                {
                    case ClientState.Connected:
                        OnMemberLeftInGame(steamId);
                        break;
                    default:
                        if (statusBar != null)
                            statusBar.HideStatusMsg();
                        if (multiplayerScene != null && member != null)
                        {
                            multiplayerScene.HideAvatarPanel(member.playerId, true);
                            multiplayerScene.ResetSlot(member.playerId);
                        }
                        // When the opponent leaves, the local player's ready flag is dropped and
                        // published so a new opponent cannot start a match against a stale ready
                        // state.
                        if (member != null && member.playerId == 1)
                        {
                            var member0 = GetLobbyMemberById(0);
                            if (member0 != null)
                            {
                                member0.ready = false;
                                steamNetwork.SetLobbyMemberData("ready", member0.ready.ToString());
                            }
                            if (multiplayerScene != null)
                                multiplayerScene.ChangePlayerState(0, ReadyState.NotReady);
                        }
                        OnMemberLeft(steamId);
                        if (multiplayerScene != null)
                        {
                            foreach (var validMember in lobbyMembers.Values)
                            {
                                multiplayerScene.ReplaceCharacter(validMember.playerId, validMember.charId);
                            }
                        }
                        if (multiplayerScene != null)
                            multiplayerScene.RefreshPlayerInfo(false);

                        StopTimer(LobbyTimerType.KickTimer);
                        // A client that has just become owner gets the open-slot UI; OpenLobby
                        // below lets searches find the lobby again.
                        if (!wasOwner)
                        {
                            if (ImLobbyOwner && multiplayerScene != null)
                                multiplayerScene.ShowOpenSlot();
                        }
                        if (imLobbyOwner)
                        {
                            CheckPlayNow();
                        }
                        else
                        {
                            CheckNotPlayNow();
                        }
                        if (imLobbyOwner)
                        {
                            OpenLobby();
                        }
                        EnableInput();
                        break;
                }
            }
            else
            {
                switch (clientState)
                {
                    case ClientState.Playing:
                        OnMemberLeftInGame(steamId);
                        if (member != null) OnPlayerDied(member.playerId, member.steamID.m_SteamID);
                        break;
                    case ClientState.WarmupLevel:
                        OnMemberLeftInGame(steamId);
                        if (member != null) OnPlayerDied(member.playerId, member.steamID.m_SteamID);
                        break;
                    case ClientState.GameFinished:
                        OnMemberLeftInGame(steamId);
                        break;
                    case ClientState.Connected:
                        OnMemberLeftInGame(steamId);
                        if (member != null) OnPlayerDied(member.playerId, member.steamID.m_SteamID);
                        // If this client became owner during Connected, it takes over sending the
                        // start signal.
                        if (!wasOwner && imLobbyOwner)
                        {
                            SendStartGame();
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Full removal of a member before a match. The record is looked up before its slot is freed
    /// because the slot id comes from the record, and all coroutines and timers on this component
    /// are stopped.
    /// </summary>
    void OnMemberLeft(ulong steamId)
    {
        StopOpponentPresentation(steamId);

        StopAllCoroutines();
        StopAllTimers();

        CloseP2PSessionWithUser(steamId);

        var member = GetLobbyMember(steamId);
        if (member != null)
        {
            ClearLobbyMember(member.playerId);
        }

        RefreshLobbyMembers();
    }

    /// <summary>
    /// Keeps a copy of a member who left during a match, marked ready and valid so readiness checks
    /// and lookups still treat them as a finished participant. Only the first leave is recorded;
    /// their slot is freed and their P2P session closed.
    /// </summary>
    void OnMemberLeftInGame(ulong steamId)
    {
        StopOpponentPresentation(steamId);

        CloseP2PSessionWithUser(steamId);

        if (!leftMembers.ContainsKey(steamId) && lobbyMembers.ContainsKey(steamId))
        {
            LobbyMember member = new LobbyMember(lobbyMembers[steamId]);
            member.ready = true;
            member.isValid = true;
            leftMembers.Add(steamId, member);
            ClearLobbyMember(member.playerId);
        }
        RefreshLobbyMembers();
    }

    /// <summary>
    /// Ignores the local player's own entry; for anyone else it stops timers, plays the connect
    /// sound and starts loading their data.
    /// </summary>
    public void MemberEntered(ulong steamId)
    {
        if (steamNetwork.IsLobbyExist)
        {
            StopAllTimers();
            if (steamId != steamNetwork.GetSteamID() )
            {
	            PlaySfx(MulitplayerSFX.Connected);
				if (statusBar != null)
					statusBar.HideButton();

                WaitForOpponentData(steamId);
            }
            
        }
    }

    public int GetNumLobbyMembers() {
        return steamNetwork.GetNumLobbyMembers();
    }

    void ReplaceCharacter(int playerId, int charId)
    {
        if (multiplayerScene != null)
            multiplayerScene.ReplaceCharacter(playerId, charId);
    }

    /// <summary>
    /// Refreshes first, then starts the data wait for every non-local member found.
    /// </summary>
    public void WaitForAllOpponentsData()
    {
        RefreshLobbyMembers();
        foreach (var member in lobbyMembers.Values)
        {
            if (member.steamID.m_SteamID != steamNetwork.GetSteamID())
            {
                WaitForOpponentData(member.steamID.m_SteamID);
            }
        }
    }

    /// <summary>
    /// With a record, moves to Presentation (watchdog off) and asks the scene to fetch the
    /// opponent's data; without one, goes straight to WaitingForReady.
    /// </summary>
    public void WaitForOpponentData(ulong steamId)
    {
        RefreshLobbyMembers();

        var member = GetLobbyMember(steamId);
        if (member != null)
        {
            clientState = ClientState.Presentation;

            var playerId = member.playerId;

            if (multiplayerScene != null)
            {
                multiplayerScene.RefreshPlayerAvatar(playerId);
                multiplayerScene.WaitForOpponentData(playerId, steamId);
            }
        }
        else
        {
            clientState = ClientState.WaitingForReady;
        }

    }

    /// <summary>
    /// Applies an opponent's loaded data to the UI and snapshots their skill and rank by slot. It
    /// only runs with a lobby of at least two members and ignores the local Steam ID.
    /// </summary>
    public void OnOpponentDataReceived(ulong steamId)
    {
        if (steamNetwork.IsLobbyExist && steamNetwork.GetNumLobbyMembers() > 1)
        {
            var member = GetLobbyMember(steamId);
            if (member != null && member.steamID.m_SteamID != steamNetwork.GetSteamID())
            {
                var playerId = member.playerId;
                if(member.charId >= 0)
                {
                    ReplaceCharacter(playerId, member.charId);
                }

                if (member.ready)
                {
                    if (multiplayerScene != null)
                        multiplayerScene.ChangePlayerState(member.playerId, ReadyState.Ready);
                }
                else
                {
                    if (multiplayerScene != null)
                        multiplayerScene.ChangePlayerState(member.playerId, ReadyState.NotReady);
                }

                if (multiplayerScene != null)
                    multiplayerScene.ShowAvatarPanel(member.playerId);

                if (!memberSkills.ContainsKey(member.playerId))
                {
                    memberSkills.Add(member.playerId, member.skill);
                }
                else
                {
                    memberSkills[member.playerId] = member.skill;
                }

                if (!memberRanks.ContainsKey(member.playerId))
                {
                    memberRanks.Add(member.playerId, member.rank);
                }
                else
                {
                    memberRanks[member.playerId] = member.rank;
                }
                StartPresentation(steamId);

            }
        }
    }

    /// <summary>
    /// There is no separate presentation step: if the record exists it goes straight to
    /// OnPresentationEnded.
    /// </summary>
    void StartPresentation(ulong opponentId)
    {
        var member = GetLobbyMember(opponentId);
        if (member != null)
        {
            OnPresentationEnded(opponentId);
        }
    }

    void StopOpponentPresentation(ulong opponentId)
    {
        var member = GetLobbyMember(opponentId);
        if (member != null)
        {
            if (multiplayerScene != null)
                multiplayerScene.StopWaitingForOpponentData(member.playerId);
        }
    }

    /// <summary>
    /// Loops over slot ids from 1 up to but not including 2, so only the opponent slot's data wait
    /// is stopped; slot 0 is the local player.
    /// </summary>
    void StopAllPresentationCoroutines()
    {
        if (multiplayerScene != null)
        {
            for (var i = 1; i < 2; i++)
            {
                multiplayerScene.StopWaitingForOpponentData(i);
            }
        }
    }

    /// <summary>
    /// The record is fetched before the refresh, so the avatar is refreshed for the slot the member
    /// had when the presentation ended.
    /// </summary>
    public void OnPresentationEnded(ulong opponentId)
    {
        var member = GetLobbyMember(opponentId);
        RefreshLobbyMembers();
        if (member != null)
        {
            var playerId = member.playerId;
            if (multiplayerScene != null)
                multiplayerScene.RefreshPlayerAvatar(playerId);
            if (multiplayerScene != null)
                multiplayerScene.RefreshPlayerInfo(true);
        }
        else
        {
            if (multiplayerScene != null)
                multiplayerScene.RefreshPlayerInfo(false);
        }

        CheckAllPlayersReady();
    }

    /// <summary>
    /// Compares Steam's live member count with the configured maximum.
    /// </summary>
    bool IsLobbyFull()
    {
        return steamNetwork.GetNumLobbyMembers() == steamNetwork.GetLobbyMemberMaxCount();
    }

    void CheckKickTimerStart()
    {
	}

    #endregion

    #region Steamworks callbacks
    public void OnFavoritesListChanged(FavoritesListChanged_t pCallback)
    {
    }

    /// <summary>
    /// Accepting an invite leaves any current lobby, stores the lobby ID and reloads the
    /// multiplayer menu through the loading screen; Initialize starts WasInvited for a nonzero
    /// InviteLobbyID.
    /// </summary>
    public void OnLobbyInvite(LobbyInvite_t pCallback)
    {
        if (steamNetwork.IsLobbyExist)
        {
            steamNetwork.LeaveLobby();
        }

        InviteLobbyID = pCallback.m_ulSteamIDLobby;

        Saver.Instance.sceneToLoad = (int)Enums.LevelIndex.MultiplayerMenu;
        SceneLoader.Instance.Show();
        SceneLoader.Instance.LoadLevelAsync((int)Enums.GameScene.LoadingScreen, false, null);
    }

    /// <summary>
    /// Steam's lobby-enter result. A successful entry is only accepted while creating or entering a
    /// lobby; otherwise the client leaves again. A failed public creation or join shows the
    /// matching error; other states show nothing.
    /// </summary>
    public void OnLobbyEnter(LobbyEnter_t pCallback, EChatRoomEnterResponse enterStatus)
    {

        if (enterStatus == EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess)
        {
            if (clientState != ClientState.CreatingLobby
                && clientState != ClientState.EnteringLobby
                && clientState != ClientState.CreatingPrivateLobby
				)
            {
                steamNetwork.LeaveLobby();
                return;
            }

            // When Steam reports a different lobby than the one stored, the stored one is left and
            // the wrapper is updated to the reported ID.
            if (steamNetwork.Lobby.m_SteamID != pCallback.m_ulSteamIDLobby)
            {
                steamNetwork.LeaveLobby();
                steamNetwork.UpdateLobbySteamID(pCallback.m_ulSteamIDLobby);
            }

            if (DebuggerLog.Multiplayer)
                Debug.Log("OnEnterLobby: " + pCallback.m_ulSteamIDLobby);

            LobbyEnter();
        }
        else
        {
            if (clientState == ClientState.CreatingLobby)
                ShowErrorMessage(MessageTextID.Err_FailedToCreateLobby);
            else if (clientState == ClientState.EnteringLobby)
                ShowErrorMessage(MessageTextID.Err_FailedToEnterLobby);
        }
    }

    /// <summary>
    /// Lobby and member data changes. Failed updates are ignored. When the changed ID equals the
    /// lobby ID, lobby-wide data changed and a non-owner syncs stage, difficulty and slot count.
    /// Any other non-local ID is a member update.
    /// </summary>
    public void OnLobbyDataUpdate(LobbyDataUpdate_t pCallback)
    {    
		if (pCallback.m_bSuccess == 0)
        {
            return;
        }

        if (steamNetwork.Lobby.m_SteamID == pCallback.m_ulSteamIDMember)
        {
			if (!ImLobbyOwner)
            {
                int id = -1;
                if(int.TryParse(steamNetwork.GetLobbyData("Stage"), out id))
                {
                    if (id != currentLevelID)
                    {
                        if (DebuggerLog.Multiplayer)
                            Debug.LogWarning("UPDATE NEW WORLD: " + id);
                        currentLevelID = id;
                        Saver.Instance.LastMultiLevelID = currentLevelID;
                        if (multiplayerScene != null)
                            multiplayerScene.SelectStage(currentLevelID);
                    }
                    Saver.Instance.LastMultiLevelID = currentLevelID;
                }

                int dif = -1;
                if(int.TryParse(steamNetwork.GetLobbyData("Difficulty"), out dif))
                {
                    if (dif != difficulty)
                    {
                        if (DebuggerLog.Multiplayer)
                            Debug.LogWarning("UPDATE DIFFICULTY: " + dif);
                        difficulty = dif;
                        Saver.Instance.difficulty = (Enums.Difficulty)difficulty;
                        if (multiplayerScene != null)
                            multiplayerScene.SelectDifficulty(difficulty);
                    }
                    Saver.Instance.difficulty = (Enums.Difficulty)difficulty;
                }

                // Passes the lobby's member limit to the scene, which the owner sets to 2 in
                // LobbyEnter.
                var newSlots = steamNetwork.GetLobbyMemberMaxCount();

                if (multiplayerScene != null)
                    multiplayerScene.OnMemberCountChange(newSlots);
            }
        }
        else if (pCallback.m_ulSteamIDMember != steamNetwork.GetSteamID())
		{
            // The old character, skill and rank are captured before refreshing, because the
            // refresh replaces the record with a new object. For a member seen for the first time
            // the captured values equal the new ones, so no change is detected.
            var member = GetLobbyMember(pCallback.m_ulSteamIDMember);
            int charId = -1, skill = -1, rank = -1;
            if (member == null)
            {
                RefreshLobbyMembers();

                member = GetLobbyMember(pCallback.m_ulSteamIDMember);
                if (member == null)
                {
                    if (DebuggerLog.Multiplayer)
                        Debug.LogWarning("MEMBER IS NULL");
                    return;
                }
                else
                {
                    charId = member.charId;
                    skill = member.skill;
                    rank = member.rank;
                }
            }
            else
            {
                charId = member.charId;
                skill = member.skill;
                rank = member.rank;

                member = RefreshAndSetLobbyMember(member.steamID);
            }

            if (member.ready)
			{
                if (multiplayerScene != null)
                    multiplayerScene.ChangePlayerState(member.playerId, ReadyState.Ready);
			}

            // The character is only swapped when it changed; a negative id is treated as no
            // choice.
            if(member.charId >= 0 && member.charId != charId)
            {
                ReplaceCharacter(member.playerId, member.charId);
            }

            if ((rank >= 0 && rank != member.rank) ||
                (skill >= 0 && skill != member.skill))
            {
                CheckRankSkillUpdate(member);
            }

			CheckAllPlayersReady();
		}
    }

    public void StopAllTimers()
    {
    }

    /// <summary>
    /// Ignored while the timer already runs. A positive timeOut replaces the stored duration,
    /// fastForward goes to LobbyTimer.Start, and the scene display always starts from 0.
    /// </summary>
    public void StartTimer(LobbyTimerType timerType, float timeOut = -1, float fastForward = -1)
    {
        if (!lobbyTimers[timerType].IsActive())
        {
            if (timeOut > 0)
            {
                lobbyTimers[timerType].SetTimeOut(timeOut);
            }
            lobbyTimers[timerType].Start(fastForward);
            if (multiplayerScene != null)
                multiplayerScene.StartTimer(timerType, lobbyTimers[timerType].timeOut, 0);
        }
    }

    /// <summary>
    /// Only the kick timer has a scene display to clear.
    /// </summary>
    public void StopTimer(LobbyTimerType timerType)
    {
        lobbyTimers[timerType].Stop();
        if (timerType == LobbyTimerType.KickTimer && multiplayerScene != null) 
            multiplayerScene.StopTimer();
    }

    public void OnLobbyTimer(LobbyTimerType timerType)
    {
        if (DebuggerLog.Multiplayer)
            Debug.Log("OnTimer: " + timerType);

        switch(timerType)
        {
            case LobbyTimerType.SearchGame:
                OnSearchGameTimer();
                break;
            case LobbyTimerType.KickTimer:
                OnKickTimer();
                break;
        }
    }

    /// <summary>
    /// Restarts the search while still searching or while waiting alone in an owned lobby; the
    /// saved elapsed time is reset so the next resume starts fresh.
    /// </summary>
    void OnSearchGameTimer()
    {
        lastElapsedSearchTimer = 0;
        if (clientState == ClientState.SearchingLobby || clientState == ClientState.WaitingForOpponent)
        {
            StopTimer(LobbyTimerType.SearchGame);
            SearchGames();
        }
    }

    /// <summary>
    /// A negative delay waits one frame; otherwise it waits delay seconds of scaled time before
    /// searching.
    /// </summary>
    IEnumerator SearchGamesDelayed(float delay = -1)
    {
        if (delay < 0)
        {
            yield return null;
        }
        else
        {
            yield return new WaitForSeconds(delay);
        }

        SearchGames();
    }

    /// <summary>
    /// Kicks the local player with a timeout error only when everything still holds: setup scene,
    /// record not ready, lobby exists, state WaitingForReady.
    /// </summary>
    void OnKickTimer()
    {
        if (DebuggerLog.Multiplayer)
            Debug.Log("OnKickTimer");

        if (instance.currentSceneType == SceneType.MultiplayerSetup)
        {
            var member = GetLobbyMemberById(0);
            if (member != null && !member.ready && steamNetwork.IsLobbyExist && clientState == ClientState.WaitingForReady)
            {
                ShowErrorMessage(MessageTextID.Err_Timeout);
            }
        }
    }

    public void OnPlayerUpdate(PlayerUpdateMessage msg, int playerId)
    {
        multiplayerScene.OnPlayerUpdate(msg, playerId);
    }

    int winnerId;
    /// <summary>
    /// The winner's slot id comes from the active records; an unknown Steam ID leaves winnerId
    /// unchanged (-1 after OnNewGame). The scene reference is used without a null check.
    /// </summary>
    public void OnGameEnd(ulong winnerSteamId, EndGameMessage msg, bool notify = true)
    {
        if (lobbyMembers.ContainsKey(winnerSteamId))
        {
           winnerId = lobbyMembers[winnerSteamId].playerId;
        }

        clientState = ClientState.GameFinished;
        multiplayerScene.OnGameEnded(msg);
    }

    public int GetWinnerID
    {
        get { return winnerId; }
    }

    public bool IsGameOver()
    {
        return false;
    }

    public void PlayerLeft()
    {
        if (multiplayerScene != null)
            multiplayerScene.OnPlayerLeft();
    }

    /// <summary>
    /// Peers are told first, then the state becomes Died, which falls to the setter's default case
    /// and disables the watchdog, and the death is recorded under slot 0.
    /// </summary>
    public void PlayerDied()
    {
        SendDeathMessage();
        clientState = ClientState.Died;

        OnPlayerDied(0, steamNetwork.GetSteamID());
    }

    /// <summary>
    /// Deaths are deduplicated by Steam ID; the scene is notified on every call.
    /// </summary>
    void OnPlayerDied(int playerId, ulong steamId)
    {
        if (!deadPlayers.Contains(steamId))
        {
            deadPlayers.Add(steamId);
        }

        if (multiplayerScene != null)
            multiplayerScene.OnPlayerLeft();

        CheckGameOver();
    }

    void CheckGameOver()
    {
    }

    /// <summary>
    /// Applies the result with a win when slot 0 won, lets the owner log the level, waits 0.6 s of
    /// scaled time and refreshes the members.
    /// </summary>
    IEnumerator WaitForGameEnd()
    {
        RefreshLobbyMembers();

            EndOfMatch(GetWinnerID == 0);

            if (ImLobbyOwner)
            {
                UpdateLobbyLevelID(Saver.Instance.LastMultiLevelID);
            }

            yield return new WaitForSeconds(0.6f);

            RefreshLobbyMembers();
    }

    /// <summary>
    /// Sets up the end screen: checks rank and skill for active and left members, rebuilds the
    /// member data and stops the kick timer when no one is ready. A kick timer still running has
    /// its remaining fraction shown, computed as in OnMultiplayerCharacterSelectShow.
    /// </summary>
    public void OnMultiplayerEndScreenShow()
    {
        foreach (var member in lobbyMembers.Values)
        {
            CheckRankSkillUpdate(member);
        }
        foreach (var member in leftMembers.Values)
        {
            CheckRankSkillUpdate(member);
        }

        ClearLobbyMembers();
        RefreshLobbyMembers();

        var anyReady = false;
        foreach (var member in lobbyMembers.Values)
        {
            if (member.ready)
            {
                anyReady = true;
                break;
            }
        }
        if (!anyReady)
        {
            StopTimer(LobbyTimerType.KickTimer);
        }
        if (lobbyTimers[LobbyTimerType.KickTimer].IsActive())
        {
            var time = lobbyTimers[LobbyTimerType.KickTimer].timeOut - lobbyTimers[LobbyTimerType.KickTimer].CurrentTime();
            time = Mathf.InverseLerp(0, lobbyTimers[LobbyTimerType.KickTimer].timeOut, time);
            if (multiplayerScene != null)
                multiplayerScene.StartTimer(LobbyTimerType.KickTimer, lobbyTimers[LobbyTimerType.KickTimer].timeOut, time);
        }

    }

    void CheckRankSkillUpdate(LobbyMember member)
    {
    }

    /// <summary>
    /// In WaitingForReady with every known record ready (an empty list also counts), the lobby is
    /// closed to searches and the kick timer stopped. The owner then starts connecting; the other
    /// client only switches the UI.
    /// </summary>
    void CheckAllPlayersReady()
    {
        if(clientState == ClientState.WaitingForReady)
        {
            var allReady = true;
            foreach (var member in lobbyMembers.Values)
            {
                if (!member.ready)
                {
                    allReady = false;
                }
            }

            if(allReady)
            {
                CloseLobby();
                StopTimer(LobbyTimerType.KickTimer);
                if (ImLobbyOwner)
                {
                    if (clientState == ClientState.WaitingForReady)
                    {
                        ConnectPlayers();
                    }
                }
                else
                {
                    if (clientState == ClientState.WaitingForReady && multiplayerScene != null)
                        multiplayerScene.ChangePlayersToImage();
                }
            }
        }
    }

    /// <summary>
    /// Steam reports the member change as flags; the cast is matched against single values, so a
    /// combination of flags reaches no case.
    /// </summary>
    public void OnLobbyChatUpdate(LobbyChatUpdate_t pCallback)
    {
        switch ((EChatMemberStateChange)pCallback.m_rgfChatMemberStateChange)
        {
            case EChatMemberStateChange.k_EChatMemberStateChangeEntered:
                MemberEntered(pCallback.m_ulSteamIDUserChanged);
                break;
            case EChatMemberStateChange.k_EChatMemberStateChangeDisconnected:
            case EChatMemberStateChange.k_EChatMemberStateChangeLeft:
            case EChatMemberStateChange.k_EChatMemberStateChangeKicked:
                MemberLeft(pCallback.m_ulSteamIDUserChanged);
                break;
        }
    }

    public void OnLobbyChatMsg(LobbyChatMsg_t pCallback)
    {
    }

    public void OnLobbyGameCreated(LobbyGameCreated_t pCallback)
    {
        if (DebuggerLog.GlobalLog)
            Debug.Log("OnLobbyCreated");
    }

    /// <summary>
    /// Returns the first valid lobby in the results that is not the current lobby, or Nil. Example:
    /// with 3 results where index 0 is the own lobby and index 1 is valid, index 1 is returned. The
    /// reset at the end of each pass keeps a rejected ID from being returned.
    /// </summary>
    CSteamID FindLobby(uint count)
    {
        var steamID = CSteamID.Nil;
        for (int i = 0; i < count; i++)
        {
            steamID = steamNetwork.GetLobbyByIndex(i);
            if (steamID.IsValid())
            {
                if (steamID.m_SteamID != steamNetwork.Lobby.m_SteamID)
                {
                    break;
                }
            }

            steamID = CSteamID.Nil;
        }

        return steamID;
    }

    /// <summary>
    /// Search results only act while still in SearchingLobby. A match leaves any current lobby and
    /// joins the found one; an I/O failure, zero results or no usable lobby falls through to
    /// GameNotFound.
    /// </summary>
    public void OnLobbyMatchList(LobbyMatchList_t pCallback, bool bIOFailure)
    {
        if (!bIOFailure && pCallback.m_nLobbiesMatching > 0)
        {
            var count = pCallback.m_nLobbiesMatching;
            if (count > 0 && clientState == ClientState.SearchingLobby)
            {
                var steamID = FindLobby(count);
                if (steamID.IsValid())
                {
                    StopAllPresentationCoroutines();
                    if (steamNetwork.IsLobbyExist)
                    {
                        steamNetwork.LeaveLobby();
                    }

                    clientState = ClientState.EnteringLobby;

                    if(statusBar != null)
                        statusBar.HideButton();

                    steamNetwork.JoinLobby(steamID);
                }
                else
                {
                    GameNotFound();
                }
            }
        }
        else
        {
            if (clientState == ClientState.SearchingLobby)
            {
                GameNotFound();
            }
        }
    }

    /// <summary>
    /// No lobby found. An owner alone in its lobby goes back to waiting and resumes auto-search
    /// unless disabled. Without a lobby the search resumes unless disabled, or always when
    /// repeatSearchForever is set. An owner whose lobby has two members does nothing.
    /// </summary>
    public void GameNotFound()
    {
        if (DebuggerLog.Multiplayer)
            Debug.Log("Lobby not found!");

        if (steamNetwork.IsLobbyExist)
        {
            if (steamNetwork.GetNumLobbyMembers() == 1)
            {
                ChangeStatusMsg(MessageTextID.Msg_Empty, false);
                    clientState = ClientState.WaitingForOpponent;

                    if (!Saver.Instance.DontAutosearchLobbies)
                    {
                        ResumeAutoSearchTimer();
                    }
            }
        }
        else
        {
			if (!Saver.Instance.DontAutosearchLobbies || repeatSearchForever) {
				ResumeAutoSearchTimer();
            }
        }
    }

    public void OnLobbyKicked(LobbyKicked_t pCallback)
    {
    }

    /// <summary>
    /// On success nothing happens here; the entry itself arrives through OnLobbyEnter. Failures map
    /// to specific messages, and results not listed show no error.
    /// </summary>
    public void OnLobbyCreated(LobbyCreated_t pCallback, bool bIOFailure)
    {
        if (!bIOFailure && pCallback.m_eResult == EResult.k_EResultOK)
        {
        }
        else
        {
            switch (pCallback.m_eResult)
            {
                case EResult.k_EResultOK:
                    ShowErrorMessage(MessageTextID.Err_FailedToCreateLobby);
                    break;
                case EResult.k_EResultNoConnection:
                    ShowErrorMessage(MessageTextID.Err_SteamHasNoConnection);
                    break;
                case EResult.k_EResultTimeout:
                    ShowErrorMessage(MessageTextID.Err_ServersDidntRespond);
                    break;
                case EResult.k_EResultFail:
                    ShowErrorMessage(MessageTextID.Err_UnknownInternal);
                    break;
                case EResult.k_EResultAccessDenied:
                    ShowErrorMessage(MessageTextID.Err_NoRightsToCreateLobby);
                    break;
                case EResult.k_EResultLimitExceeded:
                    ShowErrorMessage(MessageTextID.Err_TooManyLobbies);
                    break;
            }
        }
    }

    public void OnFavoritesListAccountsUpdated(FavoritesListAccountsUpdated_t pCallback)
    {
    }

    /// <summary>
    /// Joining through the Steam overlay leaves any current lobby first.
    /// </summary>
    public void OnGameLobbyJoinRequested(GameLobbyJoinRequested_t pCallback)
    {
        if (steamNetwork.IsLobbyExist)
        {
            steamNetwork.LeaveLobby();
        }

        JoinLobby(pCallback.m_steamIDLobby);
    }
    #endregion

    #region P2P

    /// <summary>
    /// Broadcasts to every other lobby member except notSendTo. All sends are attempted; the result
    /// is false if any one failed.
    /// </summary>
    public bool SendP2PPacket(BaseServerMessage message, CSteamID notSendTo)
    {
        bool ret = true;
        foreach (var member in lobbyMembers.Values)
        {
            if (member.steamID.m_SteamID != steamNetwork.GetSteamID()
                && notSendTo.m_SteamID != member.steamID.m_SteamID)
            {
                if (!SendP2PPacket(member.steamID, message))
                    ret = false;
            }
        }

        return ret;
    }

     public bool SendP2PPacket(BaseServerMessage message)
    {
        bool ret = true;
        foreach (var member in lobbyMembers.Values)
        {
            if (member.steamID.m_SteamID != steamNetwork.GetSteamID())
            {
                if (!SendP2PPacket(member.steamID, message))
                    ret = false;
            }
        }

        return ret;
    }

    /// <summary>
    /// A peer is remembered only after a successful send, so its session can be closed on leave.
    /// </summary>
    public bool SendP2PPacket(CSteamID _steamIDRemote, BaseServerMessage message)
    {
        var ret = SendP2PPacket(_steamIDRemote, message.ToBytes());
        if (ret)
        {
            if (!steamIDRemote.Contains(_steamIDRemote))
            {
                steamIDRemote.Add(_steamIDRemote);
            }
        }
        return ret;
    }

    /// <summary>
    /// Reliable delivery on channel 0.
    /// </summary>
    public bool SendP2PPacket(CSteamID steamIDRemote, byte[] data)
    {
        return SteamNetworking.SendP2PPacket(steamIDRemote, data, (uint)data.Length, EP2PSend.k_EP2PSendReliable, 0);
    }

    /// <summary>
    /// Unreliable broadcast to every other member. Unlike the reliable path it does not record
    /// peers in steamIDRemote.
    /// </summary>
    public bool SendP2PPacketUnreliable(BaseServerMessage message)
    {
        bool ret = true;
        foreach (var member in lobbyMembers.Values)
        {
            if (member.steamID.m_SteamID != steamNetwork.GetSteamID())
            {
                if (!SendP2PPacketUnreliable(member.steamID, message))
                    ret = false;
            }
        }

        return ret;
    }

    public bool SendP2PPacketUnreliable(CSteamID steamIDRemote, BaseServerMessage message)
    {
        return SendP2PPacketUnreliable(steamIDRemote, message.ToBytes());
    }

    public bool SendP2PPacketUnreliable(CSteamID steamIDRemote, byte[] data)
    {
        return SteamNetworking.SendP2PPacket(steamIDRemote, data, (uint)data.Length, EP2PSend.k_EP2PSendUnreliable, 0);
    }

    /// <summary>
    /// Closes and forgets the session for one Steam ID, and drops that ID from connectedPlayers.
    /// </summary>
    void CloseP2PSessionWithUser(ulong steamID)
    {
        if (DebuggerLog.Multiplayer)
            Debug.Log(string.Format("CloseP2PSessionWithUser {0}", steamID));
        var index = -1;
        for (var i = 0; i < steamIDRemote.Count; i++)
        {
            if (steamIDRemote[i].m_SteamID == steamID)
            {
                index = i;
                steamNetwork.CloseP2PSessionWithUser(steamIDRemote[i]);
                break;
            }
        }

        if (index >= 0)
        {
            steamIDRemote.RemoveAt(index);
        }

        if (connectedPlayers.Contains(steamID))
            connectedPlayers.Remove(steamID);
    }

    /// <summary>
    /// Closes every tracked session, then clears both tracking lists.
    /// </summary>
    void CloseP2PSessionWithAllUsers()
    {
        if (DebuggerLog.Multiplayer)
            Debug.Log("CloseP2PSessionWithAllUsers");
        for (var i = 0; i < steamIDRemote.Count; i++)
        {
            steamNetwork.CloseP2PSessionWithUser(steamIDRemote[i]);
        }
        steamIDRemote.Clear();
        connectedPlayers.Clear();
    }

    /// <summary>
    /// An accepted session request records the peer so it can be closed later.
    /// </summary>
    public void OnP2PSessionRequest(P2PSessionRequest_t pCallback)
    {
        if (DebuggerLog.Multiplayer)
            Debug.LogWarning("OnP2PSessionRequest " + pCallback.m_steamIDRemote);

        if (steamNetwork.AcceptP2PSessionWithUser(pCallback.m_steamIDRemote))
        {
            if (DebuggerLog.Multiplayer)
                Debug.LogWarning("AcceptP2PSessionWithUser " + pCallback.m_steamIDRemote);
            if (!steamIDRemote.Contains(pCallback.m_steamIDRemote))
            {
                steamIDRemote.Add(pCallback.m_steamIDRemote);
            }
        }

    }

    /// <summary>
    /// Only failures with a tracked peer raise the error, and only once while an error is visible;
    /// all sessions are closed before the error is shown.
    /// </summary>
    public void OnP2PSessionConnectFail(P2PSessionConnectFail_t pCallback)
    {
        if (DebuggerLog.Multiplayer)
            Debug.LogWarning("OnP2PSessionConnectFail " + pCallback.m_steamIDRemote + ", error code " + pCallback.m_eP2PSessionError);

        if (steamIDRemote.Contains(pCallback.m_steamIDRemote))
        {
            if (isErrorVisible)
                return;

            if (DebuggerLog.Multiplayer)
                Debug.LogWarning("The connection closed unexpectedly");

            CloseP2PSessionWithAllUsers();
            ShowErrorMessage(MessageTextID.Err_ConnectionClosedUnexpectedly);
        }
    }

    #endregion

    #region Sound
    /// <summary>
    /// Maps the multiplayer sound ids to the game's sound effects; unlisted values play nothing.
    /// </summary>
    public void PlaySfx(MulitplayerSFX sfxType)
    {
        switch(sfxType)
        {
            case MulitplayerSFX.Connected:
                Saver.Instance.PlaySFX(Enums.SFX.Connected);
                break;
            case MulitplayerSFX.Disconnected:
                Saver.Instance.PlaySFX(Enums.SFX.Disconnected);
                break;
            case MulitplayerSFX.WarmUpTick:
                Saver.Instance.PlaySFX(Enums.SFX.WarmUpTick);
                break;
            case MulitplayerSFX.WarmUpGo:
                Saver.Instance.PlaySFX(Enums.SFX.WarmUpGo);
                break;
        }
    }
    #endregion

    #region Scene

    /// <summary>
    /// Installs the setup scene's UI targets and clears the saved search time so the next resume
    /// starts fresh.
    /// </summary>
    public void SetMultiplayerSetupScene(IMultiplayerScene scene, MultiplayerMessagePanel status)
    {
        currentSceneType = SceneType.MultiplayerSetup;
        multiplayerScene = scene;
        lastElapsedSearchTimer = 0;
        statusBar = status;
    }

    /// <summary>
    /// Detaches the scene and status bar so calls guarded by null checks stop touching UI during
    /// loading.
    /// </summary>
    public void SetLoadingScene()
    {
        currentSceneType = SceneType.Loading;
        multiplayerScene = null;
        statusBar = null;
    }

    public void SetGameScene(IMultiplayerScene scene, MultiplayerMessagePanel status)
    {
        currentSceneType = SceneType.Scene;
        multiplayerScene = scene;
        statusBar = status;
    }

    /// <summary>
    /// The warmup level gets a 20 s watchdog.
    /// </summary>
    public void GameSceneLoaded()
    {
        clientState = ClientState.WarmupLevel;
    }

    /// <summary>
    /// Goes through the property setter, so the state's watchdog, status and input side effects
    /// run.
    /// </summary>
    public void setClientState(ClientState state)
    {
        clientState = state;
    }
    #endregion

    /// <summary>
    /// MemberLeft and OnKickTimer compare currentSceneType against MultiplayerSetup to choose the
    /// lobby-screen behaviour.
    /// </summary>
    public enum SceneType
    {
        Loading,
        MultiplayerSetup,
        Scene
    }
}
