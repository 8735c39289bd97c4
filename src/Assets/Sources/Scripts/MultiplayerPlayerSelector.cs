using UnityEngine;
using System.Collections;
using Steamworks;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

/// <summary>
/// One player slot in multiplayer character select. It holds the ready state, button and avatar,
/// and polls lobby data for its Steam user.
/// </summary>
public class MultiplayerPlayerSelector : MonoBehaviour
{
    public PlayerID playerId;

    public Text readyText;
    public UnityEngine.UI.Button readyButton;
    public MultiplayerAvatarPanel avatarPanel;
    public Image readyButtonSelectedImage;

    public CharacterSelectScene characterSelect;

    protected ReadyState readyState;

    private int currentPlayerId;
    private ulong steamId;
    private bool isPlaying;
    private bool dataRequest;

    /// <summary>
    /// Reused for every ready signal. Only the first byte is written here.
    /// </summary>
    private Byte[] data = new byte[2];

    public PlayerReadyButton readyButtonTimer;
    public MultiplayerManager multiManager;

    /// <summary>
    /// Clears steamId to 0 and starts in NotReady without updating the button visuals.
    /// </summary>
    public void Initialize(PlayerID playerId)
    {
        this.playerId = playerId;
        this.steamId = 0;
        this.multiManager = MultiplayerManager.Instance;
        readyState = ReadyState.NotReady;
    }

    #region\"Normal Mode"

    /// <summary> Gets or sets the player ReadyState. </summary>
    public ReadyState ReadyState
    {
        get
        {
            return readyState;
        }
        set
        {
            readyState = value;
        }
    }

    /// <summary> Gets the currently selected character id. </summary>
    public int CurrentPlayerID
    {
        get { return currentPlayerId; }
    }

    /// <summary> Gets the SteamID of the player in this slot. </summary>
    public ulong SteamId
    {
        get { return steamId; }
    }

    /// <summary> Changes the ReadyButton state looks to the given state. </summary>
    /// <param name="state"> The new state to set.</param>
    /// <returns> void.</returns>
    public void SetReadyButtonState(ReadyState state)
    {
        if (DebuggerLog.Multiplayer) { Debug.Log(string.Format("ChangePlayerState: {0} to {1}", playerId, state)); }
        readyState = state;

        // Only the local Player slot changes button interactability. PlayNow leaves the text alone
        // and just starts the game.
        switch (state)
        {
            case ReadyState.Ready:
                {
                    if (playerId == PlayerID.Player)
                    {
                        readyButton.interactable = true;
                    }
                    
                    readyText.text = "READY";
                    // Entering Ready or NotReady cancels the forced-ready countdown. Waiting
                    // leaves it running.
                    this.StopForceReadyTimeout();
                    break;
                }
            case ReadyState.NotReady:
                {
                    if (playerId == PlayerID.Player) { readyButton.interactable = true; readyButton.gameObject.SetActive(true); }
                    readyText.text = "NOT READY";
                    this.StopForceReadyTimeout();
                    break;
                }
            case ReadyState.Waiting:
                {
                    if (playerId == PlayerID.Player)
                    {
                        readyButton.interactable = false;
                    }
                    // Unlike interactability, Waiting hides the ready button on every slot.
                    readyButton.gameObject.SetActive(false);
                    readyText.text = "WAITING";
                    break;
                }
            case ReadyState.PlayNow:
                {
                    OnLocalPlayerPlayNow();
                    break;
                }
            default:
                {
                    // Every other state, including OpenSlot, shows UNAVAILABLE. A warning is
                    // logged for all but Unavailable.
                    if (state != ReadyState.Unavailable && DebuggerLog.GlobalLog) { Debug.LogWarning("Unsupported state: " + state); }
                    readyText.text = "UNAVAILABLE";
                    readyButton.interactable = false;
                    break;
                }
        }
    }
    

    private void OnLocalPlayerPlayNow()
    {
        MultiplayerManager.Instance.PlayGameNow();
    }
    

    /// <summary>
    /// Sets the ready state for each player.
    /// </summary>
    public void OnPlayerReadyButtonPressed(int playerId)
    {
        // Waiting disables and hides the button, so it cannot be pressed twice while this slot
        // waits.
        SetReadyButtonState(ReadyState.Waiting);

        StartCoroutine(WaitForOpponent());
    }

    private IEnumerator WaitForOpponent()
    {
        data[0] = (byte)'N';

        // The ready byte is only sent on Android, to every room participant through Play Games.
        if (Application.platform == RuntimePlatform.Android)
        {
            GooglePlayGames.PlayGamesPlatform.Instance.RealTime.SendMessageToAll(true, data);
        }

        characterSelect.StartLobbyTimer(1);

        // Polls each frame with no timeout of its own. The lobby timer started above is the only
        // limit.
        while (!MultiplayerManager.Instance.OpponentReady) { yield return null; }

        // The flag is cleared so the next round waits for a fresh signal.
        MultiplayerManager.Instance.OpponentReady = false;

        PlayGame();
    }

    public void Hide()
    {
    }

    public void Show()
    {
    }

    /// <summary>
    /// The slot passes through Waiting first. The local slot then ends in NotReady after its avatar
    /// and character are redrawn.
    /// </summary>
    public void Refresh()
    {
        SetReadyButtonState(ReadyState.Waiting);
        if (playerId == PlayerID.Player)
        {
            RefreshAvatar();
            RefreshPlayer();
            SetReadyButtonState(ReadyState.NotReady);
        }

        // Only the lobby owner marks slots with an id above 1 as open.
        if (MultiplayerManager.Instance.ImLobbyOwner)
        {
            if ((int)playerId > 1)
            {
                SetReadyButtonState(ReadyState.OpenSlot);
            }
        }
    }

    /// <summary> Changes the visibility of the player avatar and ready button.</summary>
    /// <param name="state"> The visibility of the player ready button.</param>
    /// <param name="avatarVisible"> The visibility of the player avatar.</param>
    /// <returns> void.</returns>
    public void SetVisible(bool state, bool avatarVisible)
    {
        // Showing the ready button forces the avatar on too. The whole GameObject follows
        // avatarVisible.
        if (state) { avatarVisible = true; }
        if (DebuggerLog.GlobalLog) { Debug.Log("SetVisible " + state + ", avatar " + avatarVisible); }
        this.gameObject.SetActive(avatarVisible);
        readyButton.gameObject.SetActive(state);
        readyText.transform.parent.gameObject.SetActive(state);
        avatarPanel.SetVisible(avatarVisible);
    }

    /// <summary> Updates the shown character from the selected character id.</summary>
    private void RefreshPlayer()
    {
        characterSelect.UpdateFaces((int)playerId, currentPlayerId);
    }

    /// <summary> Shows player avatar behind ready button.</summary>
    /// <returns> void.</returns>
    public void RefreshAvatar()
    {
        avatarPanel.Show();
    }

    public void InitCharId(int charId)
    {
        currentPlayerId = charId;
    }

    /// <summary>
    /// Called when opponent refreshes his character in Multiplayer Games.
    /// </summary>
    /// <param name="charId"></param>
    /// <returns></returns>
    public void RefreshPlayer(int charId)
    {
        // Negative ids are ignored and the current character is kept.
        if (charId < 0)
        {
            return;
        }

        currentPlayerId = charId;
        // Only the local slot saves its choice for later sessions.
        if (playerId == PlayerID.Player) { Saver.Instance.LastMultiPlayerID = charId; }
        RefreshPlayer();
    }

    /// <summary>
    /// Changes player image to be shown instead of slot snden text.
    /// </summary>
    /// <returns></returns>
    public void ChangePlayerToImage()
    {
    }

    /// <summary>
    /// Called when one of the players decline the match. Changes the state to Waiting instead of WaitingForReady.
    /// </summary>
    /// <returns></returns>
    public void ResetSlotToWaiting()
    {
    }
    #endregion

    public bool IsPlaying
    {
        get { return this.isPlaying; }
    }

    /// <summary>
    /// Wrapper method to call the coroutine to start getting data from the currently chosen player.
    /// </summary>
    /// <param name="steamId">The user's identification to users SteamID, which is what steam returns.</param>
    public void WaitForOpponentData(ulong steamId)
    {
        // steamId is stored before either path, so a start deferred to Update still polls the
        // right user.
        this.steamId = steamId;
        if (!gameObject.activeInHierarchy)
        {
            dataRequest = true;
        }
        else
        {
            StartCoroutine("WaitForData");
        }
    }
    /// <summary>
    /// Wrapper method to stop the coroutine that is getting data from the currently chosen player.
    /// </summary>
    public void StopWaitingForOpponentData()
    {
        // Also clears any deferred request, so Update cannot restart polling afterwards.
        StopCoroutine("WaitForData");
        isPlaying = false;
        dataRequest = false;
    }

    /// <summary>
    /// Coroutine that asks the MultiplayerManager for the the user's SteamID that we are hosting or clicked on to join.
    /// </summary>
    /// <returns></returns>
    private IEnumerator WaitForData()
    {
        // Get time and SteamUserID.
        CSteamID _steamID = new CSteamID(steamId);
        isPlaying = true;
        float startTime = Time.realtimeSinceStartup;

        // Loop until we get the new data refreshed and validated
        bool exit = false;
        // Polls once per frame until the manager reports the member valid. After 15 s of real
        // time, unaffected by timeScale, it leaves the lobby and stops.
        do
        {
            // Refresh new data and check is date refresh is valid or not.
            exit = multiManager.RefreshAndValidateLobbyMember(_steamID);

            // Check for time in case Steam gets buggy or something bad happened while fetching new data from his/her account.
            // In that case let's interrupt.
            float currTime = Time.realtimeSinceStartup - startTime;
            if (currTime > 15.0f)
            {
                if (DebuggerLog.GlobalLog) { Debug.LogError("TimeOut! Failed to refresh lobby member!"); }
                multiManager.LeaveLobby(false);
                break;
            }

            if (!exit)
            {
                // Yield return instruction for this coroutine while we refresh data.
                yield return null;
            }
        }
        while (!exit);

        // Coroutine ended, set the flag and let the MultiplayerManager know this coroutine has ended.
        isPlaying = false;
        // Reached both on success and after a timeout.
        multiManager.OnOpponentDataReceived(steamId);
    }

    void Update()
    {
        // The reason we do this in update is because we need to start the coroutine, but we cannot
        // call coroutines from a MonoBehaviour that is disabled state. So we refresh in Update because we are ensure
        // tha this object is enabled and able to run  coroutines.
        if (dataRequest)
        {
            dataRequest = false;
            StartCoroutine("WaitForData");
        }
    }

    /// <summary>
    /// While Ready or NotReady, a figure matching this slot's character is rejected. Character ids
    /// must line up with Enums.Figure values.
    /// </summary>
    public bool Validate(Enums.Figure figure)
    {
        if (readyState == ReadyState.Ready || readyState == ReadyState.NotReady)
        {
            return (figure != (Enums.Figure)currentPlayerId);
        }
        return true;
    }

    public void EnableReadyButton(bool state)
    {
        try
        {
            readyButton.interactable = state;
        }
        catch
        { }
    }

    public void StartForceReadyTimeout()
    {
        // When the countdown ends, PlayGame moves this slot to PlayNow.
        this.readyButtonTimer.StartTimer(Saver.MULTI_SETUP_TIMEOUT, PlayGame);
    }

    public void PlayGame()
    {
        this.SetReadyButtonState(ReadyState.PlayNow);
    }

    public void StopForceReadyTimeout()
    {
        this.readyButtonTimer.StopTimer();
    }

    public void OnForceReady()
    {
        // Only the local slot can be forced ready.
        if (this.playerId == PlayerID.Player) { this.OnPlayerReadyButtonPressed((int)this.playerId); }
    }

    public void RefreshPlayers(byte[] character)
    {
        // Requires a GoogleMultiplayerPlayerSelector on the same GameObject.
        StartCoroutine(gameObject.GetComponent<GoogleMultiplayerPlayerSelector>().RefreshCharacterTwoInfo(character));
    }
}
