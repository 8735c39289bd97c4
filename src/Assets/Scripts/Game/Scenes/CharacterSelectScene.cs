/*
 * Drives the multiplayer character select scene: the menu, the connection to a Google Play Games
 * real-time room, and the two-player lobby where each side picks a figure, stage and difficulty.
 * Awake builds a figure-to-button map and the starting selection; Start hands the scene to the
 * MultiplayerManager singleton and shows the menu. The join and invite buttons start coroutines
 * that poll GameListiner until a room connects, pick the lobby owner and peer role, then switch to
 * the lobby screen. Once in the lobby, the button callbacks and manager callbacks keep selectors,
 * highlight images, faces and colours in step. LoadWorld and the back button hand off to the
 * loading screen through a fade.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using GooglePlayGames;

public class CharacterSelectScene : MonoBehaviour, IMultiplayerScene
{
    /// <summary>
    /// Starts at Owner, the enum's first value, so OnLobbyOwnerChanged recolours only once the
    /// local player turns out to be a member.
    /// </summary>
    private SelectionScheme scheme;

    //Enum for screens:
    public enum MultiplayerScreen
    {
        Menu,
        Lobby,
        Join,
        Invite,
        Create
    };

    public GoogleGameListener GameListiner = new GoogleGameListener();

    /// <summary>
    /// Player ids whose avatar is counted as valid; CheckAvatarsToRefresh calls RefreshPlayerAvatar
    /// for any id missing here.
    /// </summary>
    private List<int> isValidAvatar = new List<int>();

    public GUI_Camera guiCamera;
    public StageSelect stageSelect;
    public DifficultySelect difficultySelect;
    public Image[] selectImages;
    public Image[] focusImages;
    public Image[] leftFaces;
    public Image[] rightFaces;
    public UIButtonBase[] buttons;
    public UIButtonBase[] selectedButtons;
    public int[] selectedButtonIndex;
    public UIButtonBase highlightedButton;
    public RectTransform[] faceParentTransforms;
    public MultiplayerPlayerSelector[] playerSelectors;
    public AutoSearchButton autoSearchButton;

    public GameObject buttonsParent;
    public GameObject bkg;

    /// <summary>
    /// Maps each figure to its slot in buttons, so a figure id received from the lobby or save data
    /// can be turned back into a button.
    /// </summary>
    private Dictionary<Enums.Figure, int> figureToButtonIndexDict;
    /// <summary>
    /// Per player, the figure value whose face was last shown, so UpdatePlayerSelection can hide it
    /// before showing the new one. The array starts at zero.
    /// </summary>
    private int[] prevSelection;
    public Color lobbyOwnerColor;
    public Color lobbyMembeColor;
    public Color lobbyOwnerColorPressed;
    public Color lobbyMemberColorPressed;
    public GameObject menuParent;
    /// <summary>
    /// Index 0 is the pressed colour and index 1 the normal highlight colour. Awake and
    /// OnLobbyOwnerChanged both replace the array.
    /// </summary>
    [SerializeField]
    public Color[] playerFocusColors = new Color[] {Color.white, Color.white};
    [HideInInspector]
    public MultiplayerScreen currentScreen = MultiplayerScreen.Menu;        //Which screen to show; defaults to the main menu.
    /// <summary>
    /// Backing field for SetOpponentReady.
    /// </summary>
    private bool _setOpponentReady;								
    [HideInInspector]
    public MultiplayerManager multiManager;
    public GoogleMultiplayerManager gmultiManager;

    public MultiplayerAvatarPanel[] avatarPanel;
    public MultiplayerMessagePanel statusBar;

    /// <summary>
    /// Hides every highlight, selection and face image and builds figureToButtonIndexDict; a
    /// duplicate figure among buttons makes Dictionary.Add throw. Player 0 starts on the saved
    /// figure and player 1 on Jarry; a saved id with no button throws KeyNotFoundException. The
    /// per-player arrays are sized by selectImages, but indexes 0 and 1 are written directly, so
    /// two entries are needed.
    /// </summary>
    private void Awake()
    {
        for(int i = 0; i < focusImages.Length; i++)
        {
            focusImages[i].enabled = false;
        }
        for(int i = 0; i < selectImages.Length; i++)
        {
            selectImages[i].enabled = false;
        }
        figureToButtonIndexDict = new Dictionary<Enums.Figure, int>();
        for (int i = 0; i < buttons.Length; i++)
        {
            figureToButtonIndexDict.Add(buttons[i].figure, i);
        }
        for(int i = 0; i < leftFaces.Length; i++)
        {
            leftFaces[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < rightFaces.Length; i++)
        {
            rightFaces[i].gameObject.SetActive(false);
        }
        prevSelection = new int[selectImages.Length];
        selectedButtons = new UIButtonBase[selectImages.Length];
        selectedButtonIndex = new int[selectImages.Length];
        selectedButtonIndex[0] = figureToButtonIndexDict[(Enums.Figure)Saver.Instance.LastMultiPlayerID];
        selectedButtonIndex[1] = figureToButtonIndexDict[Enums.Figure.Jarry];
        selectedButtons[0] = buttons[selectedButtonIndex[0]];
        selectedButtons[1] = buttons[selectedButtonIndex[1]];
        // Selectors are initialized before ChangePlayerState because that call reads their ready
        // state; Unavailable makes IsPreviewAvailable false, which hides each player's select and
        // focus images.
        for(int i = 0; i < playerSelectors.Length; i++)
        {
            playerSelectors[i].Initialize((PlayerID)i);
            ChangePlayerState(i, ReadyState.Unavailable);
        }
        playerSelectors[0].InitCharId(Saver.Instance.LastMultiPlayerID);
        playerFocusColors = new Color[] { lobbyOwnerColorPressed, lobbyOwnerColor };
        // The selection is drawn here, before Start runs, so UpdateSelection must not depend on
        // multiManager.
        UpdateSelection();
        UpdateResolution();
    }


    /// <summary>
    /// multiManager is first assigned here, after Awake, so manager-dependent methods only work
    /// once Start has run.
    /// </summary>
    private void Start()
    {
        multiManager = MultiplayerManager.Instance;
        multiManager.Initialize(this, statusBar);
        for (int i = 0; i < avatarPanel.Length; i++)
        {
            avatarPanel[i].MyAwake();
        }

        SetScreen(MultiplayerScreen.Menu);
    }

    protected void ShowMenu(bool state)
    {
        menuParent.SetActive(state);
    }

    /// <summary>
    /// Player 0's selector is always passed true as its second argument and player 1's false.
    /// Hiding the lobby also hides the auto-search button, but showing it leaves that button to
    /// OnLobbyMembersRefreshed.
    /// </summary>
    protected void ShowLobby(bool state)
    {
        playerSelectors[0].SetVisible(state, true);
        playerSelectors[1].SetVisible(state, false);

        stageSelect.SetVisible(state);
        difficultySelect.SetVisible(state);

        for (int i = 0; i < faceParentTransforms.Length; i++)
        {
            faceParentTransforms[i].gameObject.SetActive(state);
        }
        for (int i = 0; i < selectImages.Length; i++)
        {
            selectImages[i].gameObject.SetActive(state);
        }
        for (int i = 0; i < focusImages.Length; i++)
        {
            focusImages[i].gameObject.SetActive(state);
        }
        buttonsParent.SetActive(state);
        bkg.SetActive(state);
        if (!state)
        {
            autoSearchButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Change the lobby screen to the right mode
    /// </summary>
    public void SetScreen(MultiplayerScreen screen)
    {
        currentScreen = screen;
        // Only Menu, Join and Lobby change visibility. Invite and Create just record
        // currentScreen. Join shows the same layout as Menu.
        switch (screen)
        {
            case MultiplayerScreen.Menu:
                ShowLobby(false);
                ShowMenu(true);
                break;
            case MultiplayerScreen.Join:
                ShowLobby(false);
                ShowMenu(true);
                break;
            case MultiplayerScreen.Lobby:
                ShowLobby(true);
                ShowMenu(false);
                break;
        }
    }

    /// <summary>
    /// Setting true puts the opponent's ready button into Waiting. Setting false only stores the
    /// flag.
    /// </summary>
    public bool SetOpponentReady
    {
        get
        {
            return _setOpponentReady;
        }
        set
        {
            _setOpponentReady = value;
            if (value)
            {
                playerSelectors[1].SetReadyButtonState(ReadyState.Waiting);
            }
        }
    }

    /// <summary>
    /// Marks the screen as Join before the search starts, which stops Update from refreshing
    /// LastMessageTime.
    /// </summary>
    public void OnJoinLobbyButtonPressed()
    {
        currentScreen = MultiplayerScreen.Join;
        StartCoroutine(WaitForConnection());
    }

    /// <summary>
    /// On Android, being sent to the background tells the manager the local player has left.
    /// </summary>
    private void OnApplicationPause(bool pause)
    {
        if (pause && Application.platform == RuntimePlatform.Android)
        {
            MultiplayerManager.Instance.ChickenedOut();
        }
    }

    /// <summary>
    /// Starts a search for one opponent (minimum 1, maximum 1, variant 0), then polls every 3
    /// seconds until GameListiner reports Connected. The first connected participant is taken as
    /// lobby owner. Only the owner pushes the saved stage and difficulty and becomes the Server
    /// peer; the other side stays Client. Both sides then push their saved figure and open the
    /// lobby.
    /// </summary>
    private IEnumerator WaitForConnection()
    {
        multiManager.AndroidSearchGames(1, 1, 0, GameListiner, false);
        MultiplayerManager.Instance.ChickenOut = false;

        while (!GameListiner.Connected)
        {
            yield return new WaitForSeconds(3.0f);
        }

        Saver.Instance.Mode = GameMode.Multiplayer;
        List<GooglePlayGames.BasicApi.Multiplayer.Participant> participants = PlayGamesPlatform.Instance.RealTime.GetConnectedParticipants();
        multiManager.SetLobbyOwner(participants[0].ParticipantId == PlayGamesPlatform.Instance.RealTime.GetSelf().ParticipantId);
        multiManager.setClientState(ClientState.WaitingForOpponent);
        Saver.Instance.peer = Enums.Peer.Client;

        if (multiManager.ImLobbyOwner)
        {
            multiManager.UpdateLobbyStageId(Saver.Instance.LastMultiLevelID);
            multiManager.UpdateLobbyDifficulty((int)Saver.Instance.difficulty);
            Saver.Instance.peer = Enums.Peer.Server;
        }

        multiManager.UpdateLobbyCharID(Saver.Instance.LastMultiPlayerID);
		ShowOnlinePlayerSelectScreen();

        // Waits a second after the lobby opens before moving player 0's focus image onto the
        // selected button and marking it highlighted.
        yield return new WaitForSeconds(1.0f);
        focusImages[0].transform.position = selectedButtons[0].transform.position;
        highlightedButton = selectedButtons[0];

        yield break;
    }

    /// <summary>
    /// While the menu is shown, LastMessageTime is set to the current unscaled time every frame. It
    /// stops advancing once another screen is chosen.
    /// </summary>
    public void Update()
    {
        if (currentScreen == MultiplayerScreen.Menu)
        {
            MultiplayerManager.Instance.LastMessageTime = Time.unscaledTime;
        }
    }

    /// <summary>
    /// Redraws the opponent's selection from selectedButtons[1] before refreshing its selector with
    /// the received figure and recording it on the manager.
    /// </summary>
    public void UpdateOpponent(int charId)
    {
        UpdatePlayerSelection(1);
        playerSelectors[1].RefreshPlayer(charId);
        multiManager.Player2Figure = (Enums.Figure)charId;
    }

    /// <summary>
    /// On Android, opens the inbox so the player can accept a room invitation with GameListiner as
    /// listener. The same polling coroutine as the invite flow then waits for the connection.
    /// </summary>
    public void OnShowInvitationsButtonPressed()
    {
        MultiplayerManager.Instance.setClientState(ClientState.SearchingLobby);
        if (Application.platform == RuntimePlatform.Android)
        {
            PlayGamesPlatform.Instance.RealTime.AcceptFromInbox(GameListiner);
        }
        StartCoroutine(WaitForInviteConnection());
    }

    /// <summary>
    /// Asks for an invitation screen for exactly one opponent. WaitForInviteConnection then follows
    /// the same owner and peer rules as WaitForConnection.
    /// </summary>
    public void OnInviteFriendButtonPressed()
    {
        currentScreen = MultiplayerScreen.Invite;
        MultiplayerManager.Instance.setClientState(ClientState.SearchingLobby);
        if (Application.platform == RuntimePlatform.Android)
        {
            PlayGamesPlatform.Instance.RealTime.CreateWithInvitationScreen(1, 1, 0, GameListiner);
        }
        StartCoroutine(WaitForInviteConnection());
    }

    /// <summary>
    /// Same steps as WaitForConnection after the poll, except it hides player 0's focus image and
    /// opens the lobby at once, without the one-second delay.
    /// </summary>
    private IEnumerator WaitForInviteConnection()
    {
        MultiplayerManager.Instance.ChickenOut = false;
        MultiplayerManager.Instance.setClientState(ClientState.SearchingLobby);
        while (!GameListiner.Connected)
        {
            yield return new WaitForSeconds(3.0f);
        }
        Saver.Instance.Mode = GameMode.Multiplayer;
        List<GooglePlayGames.BasicApi.Multiplayer.Participant> participants = PlayGamesPlatform.Instance.RealTime.GetConnectedParticipants();
        multiManager.SetLobbyOwner(participants[0].ParticipantId == PlayGamesPlatform.Instance.RealTime.GetSelf().ParticipantId);
        multiManager.setClientState(ClientState.WaitingForOpponent);
        Saver.Instance.peer = Enums.Peer.Client;

        if (multiManager.ImLobbyOwner)
        {
            multiManager.UpdateLobbyStageId(Saver.Instance.LastMultiLevelID);
            multiManager.UpdateLobbyDifficulty((int)Saver.Instance.difficulty);
            Saver.Instance.peer = Enums.Peer.Server;
        }

        multiManager.UpdateLobbyCharID(Saver.Instance.LastMultiPlayerID);
        focusImages[0].GetComponent<Image>().enabled = false;
        ShowOnlinePlayerSelectScreen();
    }

    /// <summary>
    /// A call back when the user clicks on the "show leaderboard" button.
    /// Use platform specific code to show leaderboards
    /// </summary>
    public void OnLeaderboardButtonPressed()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            Social.ShowLeaderboardUI();
			
        }
    }

    public void OnStartFadeFinished()
    {
        MultiplayerManager.Instance.OnLevelInitialized(false);
    }

    /// <summary>
    /// Shifts the two face pivots apart on narrow screens. The aspect is clamped to the saved range
    /// and turned into a 0..1 factor, so the offset runs from 0.015 at the minimum aspect to 0 at
    /// the maximum. At the midpoint the offset is 0.0075, giving pivots of 0.5075 for the left face
    /// and 0.4925 for the right.
    /// </summary>
    private void UpdateResolution()
    {
        float aspect = guiCamera.cam.aspect;
        aspect = Mathf.Clamp(aspect, Saver.ASPECT_MIN, Saver.ASPECT_MAX);
        float lerpFactor = ((aspect - (Saver.ASPECT_MIN)) / (Saver.ASPECT_MAX - Saver.ASPECT_MIN));
        float pixelOffset = Mathf.Lerp(0.015f, 0f, lerpFactor);
        Vector2 pivot = faceParentTransforms[0].pivot;
        pivot.x = 0.5f + pixelOffset;
        faceParentTransforms[0].pivot = pivot;
        pivot = faceParentTransforms[1].pivot;
        pivot.x = 0.5f - pixelOffset;
        faceParentTransforms[1].pivot = pivot;
    }

    // Make sure that both the faces and focus images are in the current position.
    public void UpdateSelection()
    {
        for (int i = 0; i < selectedButtons.Length; i++)
        {
            UpdatePlayerSelection(i);
        }
    }

    /// <summary>
    /// With no selected button, only the selection image is hidden. Otherwise the selection image
    /// moves onto the button, and the face for the previously shown figure is turned off before the
    /// new one is turned on. The left set is used for player 0 and the right set for player 1.
    /// selectedButtonIndex and the face index use the figure's numeric value, not the button's
    /// slot.
    /// </summary>
    public void UpdatePlayerSelection(int i)
    {
        if (selectedButtons[i] == null)
        {
            selectImages[i].enabled = false;
            return;
        }
        selectImages[i].enabled = true;
        selectImages[i].transform.position = selectedButtons[i].transform.position;
        switch (i)
        {
            case 0:
                if (prevSelection[i] >= 0)
                {
                    leftFaces[prevSelection[i]].gameObject.SetActive(false);
                }
                selectedButtonIndex[i] = (int)selectedButtons[i].figure;
                leftFaces[selectedButtonIndex[i]].gameObject.SetActive(true);
                focusImages[i].transform.position = selectedButtons[i].transform.position;
                break;
            case 1:
                if (prevSelection[i] >= 0)
                {
                    rightFaces[prevSelection[i]].gameObject.SetActive(false);
                }
                selectedButtonIndex[i] = (int)selectedButtons[i].figure;
                rightFaces[selectedButtonIndex[i]].gameObject.SetActive(true);
                focusImages[i].transform.position = selectedButtons[i].transform.position;
                break;
        }
        // Stored after the faces change, so the next call turns off the face shown now.
        prevSelection[i] = (int)selectedButtons[i].figure;
    }

    public void OnLobbyOwnerChanged(bool imLobbyOwner)
    {
        // Recolours only when the scheme does not match the new role, so repeated calls with the
        // same role skip straight to UpdateSelection.
        if ((imLobbyOwner && scheme == SelectionScheme.Memeber) || (!imLobbyOwner && scheme == SelectionScheme.Owner))
        {
            if (DebuggerLog.Multiplayer)
            {
                Debug.Log("OnLobbyOwnerChanged " + imLobbyOwner);
            }
            scheme = imLobbyOwner ? SelectionScheme.Owner : SelectionScheme.Memeber;
            Color playerColor = imLobbyOwner ? lobbyOwnerColor : lobbyMembeColor;
            Color opponentColor = imLobbyOwner ? lobbyMembeColor : lobbyOwnerColor;
            // The local player's pressed and normal highlight colours follow the role; the
            // opponent's colours are set directly on its images below.
            playerFocusColors = imLobbyOwner ? new Color[] { lobbyOwnerColorPressed, lobbyOwnerColor } : new Color[] { lobbyMemberColorPressed, lobbyMembeColor };
            focusImages[0].color = playerColor;
            focusImages[1].color = opponentColor;

            avatarPanel[0].background.color = playerColor;
            avatarPanel[1].background.color = opponentColor;

            playerSelectors[0].readyButtonSelectedImage.color = playerColor;
            playerSelectors[1].readyButtonSelectedImage.color = opponentColor;

            // The same role colours are reused at lower alpha: 0.3 for the selection images and
            // 0.24 for the avatar panel gradients.
            playerColor.a = 0.3f;
            opponentColor.a = 0.3f;
            selectImages[0].color = playerColor;
            selectImages[1].color = opponentColor;

            playerColor.a = 0.24f;
            opponentColor.a = 0.24f;

            avatarPanel[0].gradient.color = playerColor;
            avatarPanel[1].gradient.color = opponentColor;
        }
        UpdateSelection();
    }

    /// <summary>
    /// Hides player 0's focus image when the button losing highlight is the highlighted one, or
    /// when nothing is highlighted. Leaving any other button keeps the focus where it is.
    /// </summary>
    public void OnButtonNormal(UIButtonBase button, Enums.Figure figure)
    {
        if (highlightedButton == button)
        {
            highlightedButton = null;
            focusImages[0].enabled = false;
            focusImages[0].color = playerFocusColors[1];
        }
        else if (highlightedButton == null)
        {
            focusImages[0].enabled = false;
            focusImages[0].color = playerFocusColors[1];
        }
    }

    public void OnButtonHighlighted(UIButtonBase button, Enums.Figure figure)
    {
        focusImages[0].enabled = true;
        focusImages[0].transform.position = button.transform.position;
        focusImages[0].color = playerFocusColors[1];
        highlightedButton = button;
    }

    /// <summary>
    /// True for any ready state other than Unavailable, Waiting and OpenSlot. The result controls
    /// whether a player's face and highlight images show and whether a press changes their figure.
    /// </summary>
    public bool IsPreviewAvailable(int playerId)
    {
        return playerSelectors[playerId].ReadyState != ReadyState.Unavailable && playerSelectors[playerId].ReadyState != ReadyState.Waiting && playerSelectors[playerId].ReadyState != ReadyState.OpenSlot;
    }

    /// <summary>
    /// Returns the figure of the button after the given figure's button, wrapping from the last to
    /// the first. With buttons for figures A, B and C, passing C's id finds slot 2, the last one,
    /// wraps to 0 and returns A's value. An unknown id logs a warning and returns 0.
    /// </summary>
    private int GetNextFigure(int figureId)
    {
        if (!figureToButtonIndexDict.ContainsKey((Enums.Figure)figureId))
        {
            if (DebuggerLog.GlobalLog)
            {
                Debug.LogWarningFormat("Incorrect figure {0}", figureId);
            }
            return 0;
        }
        UIButtonBase baseButton = buttons[figureToButtonIndexDict[(Enums.Figure)figureId]];
        int index = System.Array.IndexOf(buttons, baseButton);
        if (index == buttons.Length - 1)
        {
            index = 0;
        }
        else
        {
            index++;
        }
        return (int)buttons[index].figure;
    }

    /// <summary>
    /// When player 1's new figure matches player 0's current figure, the clash is resolved by
    /// moving one side to the next figure. The owner changes player 1 and returns without updating
    /// the selection. A member changes its own player 0, announces the new figure to the lobby, and
    /// then carries on.
    /// </summary>
    public void UpdateFaces(int playerId, int currentPlayerId)
    {
        int otherPlayerId = 1 - playerId;
        int newFigureId = GetNextFigure(currentPlayerId);
        if (playerId == 1 && currentPlayerId == playerSelectors[otherPlayerId].CurrentPlayerID)
        {
            if (multiManager.ImLobbyOwner)
            {
                ReplaceCharacter(playerId, newFigureId);
                return;
            }
            else
            {
                ReplaceCharacter(otherPlayerId, newFigureId);
                multiManager.UpdateLobbyCharID(newFigureId);
            }
        }
        // A figure with no button throws here. Reselecting the figure already chosen changes
        // nothing.
        UIButtonBase button = buttons[figureToButtonIndexDict[(Enums.Figure)currentPlayerId]];
        if (selectedButtons[playerId] == button)
        {
            return;
        }
        focusImages[playerId].enabled = true;
        focusImages[playerId].transform.position = button.transform.position;
        highlightedButton = button;
        selectedButtons[playerId] = button;
        UpdatePlayerSelection(playerId);
    }

    /// <summary>
    /// The press is ignored when the opponent selector rejects the figure, or when it is already
    /// player 0's selection. The focus image moves and takes the pressed colour in every other
    /// case. The selection, manager figure and lobby figure change only while player 0's preview is
    /// available.
    /// </summary>
    public void OnPressed(UIButtonBase button)
    {
        if(!playerSelectors[1].Validate(button.figure))
        {
            return;
        }

        if (selectedButtons[0] == button)
        {
            return;
        }

        focusImages[0].enabled = true;
        focusImages[0].transform.position = button.transform.position;
        focusImages[0].color = playerFocusColors[0];
        highlightedButton = button;
        if (IsPreviewAvailable(0))
        {
            multiManager.Player1Figure = button.figure;
            selectedButtons[0] = button;
            UpdatePlayerSelection(0);
            multiManager.UpdateLobbyCharID((int)button.figure);
            playerSelectors[0].RefreshPlayer((int)button.figure);
        }
    }

    /// <summary>
    /// Hides player 0's focus image and sets it to fully transparent white.
    /// </summary>
    public void OnDisabled(UIButtonBase button, Enums.Figure figure)
    {
        focusImages[0].enabled = false;
        focusImages[0].color = new Color(1f, 1f, 1f, 0f);
    }

    //Refreshing player panels on chnage
    public void RefresInGUIPlayerAvatarPanel(int playerId)
    {
    }

    public void ResetInGUIPlayerAvatarPanel(int playerId)
    {
    }
    public void RefreshPlayerAvatarPanel(int playerId)
    {
    }

    /// <summary>
    /// Removes the player from isValidAvatar so a later CheckAvatarsToRefresh retries its avatar,
    /// clears the panel's fields, and hides both panel and selector.
    /// </summary>
    public void ResetPlayerAvatarPanel(int playerId)
    {
        ResetValidAvatar(playerId);
        ResetPlayerAvatar(playerId);
        ResetPlayerName(playerId);
        ResetSkill(playerId);
        ResetRank(playerId);
        avatarPanel[playerId].Hide();
        playerSelectors[playerId].Hide();
        if (playerId == 0)
        {
            RefreshPlayerAvatarPanel(0);
        }
    }

    public void ShowAvatarPanel(int playerId)
    {
        avatarPanel[playerId].Show();
        playerSelectors[playerId].Show();
    }

    /// <summary>
    /// Turns the local ready button on or off. If it is turned off while the player is Ready, the
    /// player falls back to NotReady.
    /// </summary>
    public void RefreshPlayerInfo(bool state)
    {
        if (DebuggerLog.GlobalLog)
        {
            Debug.Log("RefreshPlayerInfo: " + state);
        }
        playerSelectors[0].EnableReadyButton(state);

        if (!state)
        {
            if (PlayerReadyState() == ReadyState.Ready)
            {
                ChangePlayerState(0, ReadyState.NotReady);
            }
        }
    }

    public void HideAvatarPanel(int playerId, bool hideNow = false)
    {
        if (hideNow)
        {
            avatarPanel[playerId].Hide();
            playerSelectors[playerId].Hide();
        }
        else
        {
            avatarPanel[playerId].Hide();
            playerSelectors[playerId].Hide();
        }
    }
    public void HideAllAvatarPanels()
    {
        for (int i = 0; i < avatarPanel.Length; i++)
        {
            avatarPanel[i].Hide();
            playerSelectors[i].Hide();
        }
    }

    // The device can't download some avatars so it it will try to repeat in the diff places all "avatar" methods are called.
    public void CheckAvatarsToRefresh(int playerId)
    {
        if (!isValidAvatar.Contains(playerId))
        {
            RefreshPlayerAvatar(playerId);
        }
    }

    public void ResetValidAvatars()
    {
        isValidAvatar.Clear();
    }

    public void ResetValidAvatar(int playerId)
    {
        if (isValidAvatar.Contains(playerId))
        {
            isValidAvatar.Remove(playerId);
        }
    }

    /// <summary>
    /// Fills panel 0 from the manager's local user data and from the rank and skill stored in
    /// Saver.
    /// </summary>
    public void RefreshUserAvatarPanel()
    {
        Texture2D avatarTexture = multiManager.GetUserAvatar(multiManager.GetSteamID);
        avatarPanel[0].SetAvatarTexture(avatarTexture);
        avatarPanel[0].RefreshName(multiManager.GetLocalPlayerName(), multiManager.GetSteamID.m_SteamID);
        avatarPanel[0].RefreshRank(Saver.Instance.LastRank);
        avatarPanel[0].RefreshSkill(Saver.Instance.LastSkill);
    }

    public Texture GetPlayerAvatarTexture(int playerId)
    {
        return avatarPanel[playerId].GetPlayerAvatarTexture();
    }

    /// <summary>
    /// Asks the manager to update rank and skill before reading them back into the local player's
    /// panel.
    /// </summary>
    public void UpdatePlayerRankAndSkill()
    {
        multiManager.UpdateRankAndSkill();
        RefreshPlayerRank(0);
        RefreshPlayerSkill(0);
    }

    public Texture2D GetAvatarTexture(int playerId)
    {
        return null;
    }

    //Refresh a selected player's panel
    public void RefreshPlayerAvatar(int playerId)
    {
    }

    public void RefreshPlayerRank(int playerId)
    {
        int rank = multiManager.GetPlayerRank(playerId);
        avatarPanel[playerId].RefreshRank(rank);
    }

    public void RefreshPlayerSkill(int playerId)
    {
        int skill = multiManager.GetPlayerSkill(playerId);
        avatarPanel[playerId].RefreshSkill(skill);
    }

    public void RefreshPlayerName(int playerId)
    {
        string name = multiManager.GetPlayerName(playerId);
        avatarPanel[playerId].RefreshName(name, multiManager.GetPlayerSteamID(playerId));
    }

    public void ResetPlayerAvatar(int playerId)
    {
        avatarPanel[playerId].ResetAvatar();
    }

    public void ResetPlayerName(int playerId)
    {
        avatarPanel[playerId].ResetName();
    }

    public void ResetSkill(int playerId)
    {
        avatarPanel[playerId].ResetSkill();
    }

    public void ResetRank(int playerId)
    {
        avatarPanel[playerId].ResetRank();
    }

    /// <summary>
    /// Sets the ready button first, so IsPreviewAvailable checks the new state. That result then
    /// shows or hides the player's face, selection and focus images.
    /// </summary>
    public void ChangePlayerState(int playerId, ReadyState state)
    {
        playerSelectors[playerId].SetReadyButtonState(state);
        if (IsPreviewAvailable(playerId))
        {
            ShowFace(playerId, true);
            selectImages[playerId].gameObject.SetActive(true);
            focusImages[playerId].gameObject.SetActive(true);
        }
        else
        {
            ShowFace(playerId, false);
            selectImages[playerId].gameObject.SetActive(false);
            focusImages[playerId].gameObject.SetActive(false);
        }
    }
    public void ShowFace(int playerId, bool visible)
    {
    }

    public ReadyState PlayerReadyState()
    {
        return playerSelectors[0].ReadyState;
    }

    /// <summary>
    /// Opens the lobby with both players set to NotReady. A private lobby also triggers the friend
    /// invite. Player 0's focus image is hidden until a button is highlighted.
    /// </summary>
    public void ShowOnlinePlayerSelectScreen()
    {
        SetScreen(MultiplayerScreen.Lobby);
        for (int i = 0; i < playerSelectors.Length; i++)
        {
            playerSelectors[i].SetReadyButtonState(ReadyState.NotReady);
        }
        if (multiManager.IsPrivateLobby) { multiManager.InviteFriend(); }
        focusImages[0].GetComponent<Image>().enabled = false;
        multiManager.OnMultiplayerCharacterSelectShow();
    }

    public void StartLobbyTimer(int id)
    {
        playerSelectors[id].StartForceReadyTimeout();
    }

    /// <summary>
    /// Only the Autosearch timer type is handled. It resumes the auto-search button and clears
    /// DontAutosearchLobbies, ending the pause set in OnPlayPauseSearchGamesButtonPressed.
    /// </summary>
    public void StartTimer(LobbyTimerType type, float timeOut, float currentTime)
    {
        switch (type)
        {
            case LobbyTimerType.Autosearch:
                autoSearchButton.ResumeAutosearch();
                Saver.Instance.DontAutosearchLobbies = false;
                break;
        }
    }


    public void OnMemberCountChange(int count)
    {

    }

    public void ShowOpenSlot()
    {
    }
    public void ReplaceCharacter(int playerId, int charId)
    {
        playerSelectors[playerId].RefreshPlayer(charId);
    }

    /// <summary>
    /// Returns the slot to waiting and sets Waiting, which hides that player's face and highlight
    /// images.
    /// </summary>
    public void ResetSlot(int playerId)
    {
        playerSelectors[playerId].ResetSlotToWaiting();
        ChangePlayerState(playerId, ReadyState.Waiting);
    }

    /// <summary>
    /// Copies both players' figures from the manager and the saved stage into Saver. It also works
    /// out the build index to load before fading out. The watchdog is disabled and the manager is
    /// put into its loading state before the fade starts.
    /// </summary>
    public void LoadWorld()
    {
        if (DebuggerLog.GlobalLog)
        {
            Debug.LogWarning("------------------ LOADING MULTIPLAYER LEVEL:  " + (Enums.FredericLevel)Saver.Instance.LastMultiLevelID);
        }
        Saver.Instance.Mode = GameMode.Multiplayer;
        Saver.Instance.Player1Figure = (Enums.Figure)multiManager.GetPlayerCharId(0);
        Saver.Instance.Player2Figure = (Enums.Figure)multiManager.GetPlayerCharId(1);

        Saver.Instance.multiplayerLevel = (Enums.FredericLevel)Saver.Instance.LastMultiLevelID;
        Saver.Instance.sceneToLoad = Saver.level2buildIndex_multi((int)Saver.Instance.multiplayerLevel);
        multiManager.DisableWatchDog();
        multiManager.SetLoadingScene();
        Fade.Instance.StartFade(Fade.FadeMode.Out, false, OnFadeFinished, 0f, Fade.defaultDuration);
    }

    /// <summary>
    /// Runs when the fade-out ends and loads the loading screen scene; the target scene was
    /// recorded in Saver.sceneToLoad beforehand.
    /// </summary>
    private void OnFadeFinished()
    {
        SceneLoader.Instance.LoadLevelAsync((int)Enums.GameScene.LoadingScreen);
    }

    private IEnumerator FakeLevelLoad()
    {
        yield return new WaitForSeconds(5.0f);
    }
   
    public void ChangePlayersToImage()
    {
        for (int i = 0; i < playerSelectors.Length; i++)
        {
            playerSelectors[i].ChangePlayerToImage();
        }
    }

    public void StopTimer()
    {
        
    }

    public bool IsLocalPlayerReady()
    {
        return playerSelectors[0].ReadyState == ReadyState.Ready;
    }

    public void ResetSelectScreen()
    {
        OnLobbyLeave();
    }

    /// <summary>
    /// Puts the local player back to NotReady and the opponent slot back to Waiting.
    /// </summary>
    private void OnLobbyLeave()
    {
        playerSelectors[0].SetReadyButtonState(ReadyState.NotReady);
        playerSelectors[1].SetReadyButtonState(ReadyState.Waiting);
    }

    public void OnEndScreenMemberLeft(int playerId)
    {

    }

    public void RefreshEndAvatars()
    {
    }

    public void UpdateRankChange(int playerId, int rankChange)
    {

    }

    public void UpdateSkillChange(int playerId, int skillChange)
    {

    }

    public void OnPlayerEndReady(int playerId)
    {

    }

    public void StartWarmup()
    {
        if (DebuggerLog.Multiplayer)
        {
            Debug.Log("StartWarmup");
        }           
    }

    /// <summary>
    /// Only step 1 does anything: it tells the manager to start the game. Steps 0 and 2 do nothing.
    /// </summary>
    private void OnWarmupFinished(int step)
    {
        switch (step)
        {
            case 0:
                //Nothing    			
                break;
            case 1:
                multiManager.StartGame();
                //Actual start             
                break;
            case 2:
                break;
        }
    }

    /// <summary>
    /// Rank and skill are refreshed on the manager only while Saver is in multiplayer mode.
    /// </summary>
    private void OnRankUpdated(int newRank, int newSkill, int isGreater)
    {
        if (Saver.Instance.Mode == GameMode.Multiplayer)
        {
            multiManager.UpdateRank();
            multiManager.UpdateRankAndSkill();
        }
    }

    public void WaitForOpponentData(int playerId, ulong steamId)
    {
        playerSelectors[playerId].WaitForOpponentData(steamId);
    }

    public void StopWaitingForOpponentData(int playerId)
    {
        playerSelectors[playerId].StopWaitingForOpponentData();
    }

    public void SelectStage(int currentLevelID)
    {
        stageSelect.SelectStage(currentLevelID);
    }

    public void SelectDifficulty(int difficulty)
    {
        difficultySelect.SelectDifficulty(difficulty);
    }

    public void OnGameReady()
    {
        
    }

    public void OnPlayerUpdate(PlayerUpdateMessage msg, int playerId)
    {
        
    }

    public void SendPlayerUpdate(PlayerUpdateCommand command)
    {

    }

    /// <summary>
    /// On the menu, input is disabled and the scene fades out to OnFinished. On any other screen,
    /// Android leaves the current real-time room and the scene stays open.
    /// </summary>
    public void OnBackButtonPressed()
    {
        if (currentScreen == MultiplayerScreen.Menu)
        {
            GUI_Camera.Instance.DisableInput();
            Fade.Instance.StartFade(Fade.FadeMode.Out, false, OnFinished, 0f, Fade.defaultDuration);
            currentScreen = MultiplayerScreen.Menu;
        }
        else
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                PlayGamesPlatform.Instance.RealTime.LeaveRoom();
            }
        }
    }

    /// <summary>
    /// Sets the main menu as the scene to load and calls Sepuku on MultiplayerManager before the
    /// loading screen loads.
    /// </summary>
    private void OnFinished()
    {
        Saver.Instance.sceneToLoad = (int)Enums.GameScene.MainMenu;
        MultiplayerManager.Sepuku();
        SceneLoader.Instance.LoadLevelAsync((int)Enums.GameScene.LoadingScreen);
    }

    public void OnGameEnded(EndGameMessage msg)
    {

    }

    public void OnMultiplayerMenu()
    {

    }

    public void OnMultiplayerPlayAgain()
    {

    }

    public void OnMultiplayerNextLevel()
    {

    }

    public void OnPlayerLeft()
    {
    }

    public void OnGameError()
    {
        guiCamera.EnableInput();
    }

    /// <summary>
    /// Toggles auto-search. When paused, it resumes the manager's timer, and the flag is cleared
    /// later by StartTimer. Otherwise it pauses the timer and button and sets the flag so the next
    /// press resumes.
    /// </summary>
    public void OnPlayPauseSearchGamesButtonPressed()
    {
        if (Saver.Instance.DontAutosearchLobbies)
        {
            multiManager.ResumeAutoSearchTimer();
        }
        else
        {
            multiManager.PauseAutoSearchTimer();
            autoSearchButton.PauseAutosearch();
            Saver.Instance.DontAutosearchLobbies = true;
        }
    }


    public void SetSearchGameTime(LobbyTimer lobbyTimer)
    {
        autoSearchButton.SetLobbyTimer(lobbyTimer);
    }

    /// <summary>
    /// The auto-search button shows only when the local player is alone in a public lobby. Once two
    /// members are present, both selectors start their forced-ready timeout.
    /// </summary>
    public void OnLobbyMembersRefreshed(int validMembers)
    {
        autoSearchButton.SetVisible(validMembers == 1 && !multiManager.IsPrivateLobby);

        if (validMembers == 2)
        {
            playerSelectors[0].StartForceReadyTimeout();
            playerSelectors[1].StartForceReadyTimeout();
        }
    }

    /// <summary>
    /// Which colour set the local player uses: Owner colours for the lobby owner and member colours
    /// otherwise.
    /// </summary>
    private enum SelectionScheme
    {
        Owner,
        Memeber
    }
}
