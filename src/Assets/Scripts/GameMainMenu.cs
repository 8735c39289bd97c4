/*
 * Runs the game's front-end menu from one component that shows exactly one board from menuBoards
 * at a time and keeps currentBoard in step with it. Start subscribes the board buttons once, while
 * popup buttons are subscribed only while their popup is shown and are unsubscribed when it is
 * hidden. A typical handler pair such as MainButtonInput and MainButtonAction maps the tapped
 * collider to its array index, casts that index to the board's button enum and checks
 * currentBoard, so taps on hidden boards are dropped. Choices are written into Saver.Instance
 * (mode, difficulty, sceneToLoad), and LoaderScene then fades out and loads the loading level. The
 * two-player boards track peer IDs and build or read a three-integer settings packet.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Awake, Start and ConfigureDisplay each call the BaseCamerasConfig version first, so the base
/// camera setup runs before any menu work.
/// </summary>
public class GameMainMenu : BaseCamerasConfig {

    /// <summary>
    /// Indexed by MenuBackgrounds values, and DisplayBackground leaves only the slot of the chosen
    /// value active.
    /// </summary>
    public GameObject[] menuBackgrounds;
    /// <summary>
    /// Indexed by MenuBorads values. For example, menuBoards[12] is the one shown for
    /// ArenaChapterSelect. The two-player code also addresses slot 9 directly, which is the slot
    /// DisplayBoard uses for BTWiFiServer.
    /// </summary>
    public GameObject[] menuBoards;

    /// <summary>
    /// The order in every button array must match its board enum, because the handlers cast the
    /// tapped index to that enum. mainButtons[0] is Play and mainButtons[11] is DisplaySelect. An
    /// entry past the last enum member becomes an undefined enum value and falls to the default
    /// case, which in most Action methods throws UnityException.
    /// </summary>
    public BroadcastCollider[] mainButtons;
	public BroadcastCollider[] competitionButtons;
	public BroadcastCollider[] chapterSelectButtons;
	public BroadcastCollider[] creditsButtons;
	public BroadcastCollider[] helpButtons;
	public BroadcastCollider[] playButtons;
	public BroadcastCollider[] newGameDifficultyButtons;
    public BroadcastCollider[] movieSelectButtons;
    public BroadcastCollider[] btwifiTwoPlayersButtons;
    public BroadcastCollider[] btwifiServerButtons;
    public BroadcastCollider[] btwifiClientButtons;
    public BroadcastCollider[] btwifiChapterSelectButtons;
    public BroadcastCollider[] displayButtons;
    public BroadcastCollider[] InputOptionsButtons;

    /// <summary>
    /// SetContinueEnabled shows only the entry whose index equals the saved difficulty or level
    /// value and hides every other entry.
    /// </summary>
    public GameObject[] continueDifficulty;
    public GameObject[] continueLevels;
    public GameObject continueParent;
    /// <summary>
    /// Each of these calls PlayButtonAction(Continue) directly on InputBegan. Because of that, the
    /// Play-board guard inside PlayButtonAction still decides whether the tap does anything.
    /// </summary>
    public BroadcastCollider[] continueButtons;

    /// <summary>
    /// inClip is played when moving forward into a board or an action, and outClip when going back.
    /// </summary>
    public AudioSource audioSource;
    public AudioClip inClip;
    public AudioClip outClip;

    /// <summary>
    /// The member order is the slot order of menuBoards. A value at or past menuBoards.Length
    /// activates no board but still becomes currentBoard.
    /// </summary>
    enum MenuBorads
	{
		Main,
		Competition,
		ChapterSelect,
		Credits,
		Help,
		Play,
		NewGameDifficulty,
        MovieSelect,
        BTWiFiTwoPlayers,
        BTWiFiServer,
        BTWiFiClient,
        BTWiFiChapterSelect,
        ArenaChapterSelect,
        DisplaySelect,
        InputOptions
}

	/// <summary>
	/// The member order is the slot order of menuBackgrounds.
	/// </summary>
	enum MenuBackgrounds
	{

		Bkg0,
		Bkg1,
		Bkg2,
		Bkg3
	}

	/// <summary>
	/// Logo, GCL, GCA and Music have empty cases in MainButtonAction, so they only play inClip.
	/// Restore is hidden by Start and by DisplayMainBoard.
	/// </summary>
	enum MainBoardButtons
	{
 Play,
 BTWiFiTwoPlayers,
 Competition,
 ChapterSelect,
 Credits,
 Help,
 Logo,
 GCL,
 GCA,
 Music,
 Restore,
 DisplaySelect
 }

	enum CompetitionBoardButtons
	{
		Facebook,
		Twitter,
		Back,
        Link
    }

    enum ChapterSelectBoardButtons
    {
        MovieSelection,
        Back,
        Unlock
    }

    /// <summary>
    /// A button's index is also passed as the level number to Saver.level2buildIndex in single
    /// play, and to level2buildIndex_multi on the two-player board. JapanBonus, the last member,
    /// opens the arena chapter list instead of a difficulty popup.
    /// </summary>
    enum ChapterButtons
	{
		France,
        Jamaica,
        WildWest,
        NewYork,
        Japan,
        Bollywood,
        Istanbul,
        Moscow,
        Ireland,
        Warsaw1,
        Warsaw2,
        JapanBonus
    }

	/// <summary>
	/// Shared by the chapter, arena and two-player difficulty popups. The first four indexes are
	/// also cast to Enums.Difficulty when results are read. Back is last, which is why the popup
	/// fill loops stop at Length - 1.
	/// </summary>
	enum ChapterDifficultyPopupButtons
	{
		Easy,
		Normal,
		Hard,
		Chopin,
		Back
	}

	enum CreditsBoardButtons
	{
		Back
	}

	/// <summary>
	/// Public, and mapped to displayButtons by Array.IndexOf in GameMainMenu_DisplayInput.
	/// </summary>
	public enum DisplayButtons{
		Back,
		TVandDRC,
		DRConly
	}

	enum HelpBoardButtons
	{
		Previous,
		Next,
		Back
	}

    enum InputOptionsBoardButtons
    {
        Back
    }

    /// <summary>
    /// HelpBoard5 is the upper bound that SwitchSingleHelpBoard clamps to, and that bound hides the
    /// Next button.
    /// </summary>
    enum SingleHelpBoards
	{
		HelpBoard0,
		HelpBoard1,
		HelpBoard2,
		HelpBoard3,
		HelpBoard4,
        HelpBoard5,
    }

	/// <summary>
	/// Each index selects both a tappable item in singleHelp0Buttons and its popup in
	/// singleHelp0PopupButtons, so tapping item k opens popup k.
	/// </summary>
	enum SingleHelp0Buttons
	{
		Messages,
		Multiplier,
		Pause,
		PianoKeys,
		PowerIndicator,
		Score,
		Strings,
		SuperAttacks
	}

	/// <summary>
	/// Indexes playButtons. Continue is shown or hidden by SetContinueEnabled, and Unlock is hidden
	/// each time the Play board or the main board is displayed.
	/// </summary>
	enum PlayBoradButtons
	{
		Arena,
		NewGame,
		Continue,
		Back,
        Unlock
    }

	enum NewGameDifficultyBoardButtons
	{
		Easy,
		Normal,
		Hard,
		Chopin,
		Back
	}

    enum MovieSelectBoardButtons
    {
        Previous,
        Next,
        Back
    }

    enum BTWiFiTwoPlayersBoardButtons
    {
        CreateServer,
        Connect,
        Back
    }

    enum BTWiFiServerBoardButtons
    {
        Accept,
        Reject,
        Back
    }

    enum BTWiFiClientBoardButtons
    {
        Back
    }

    enum BTWiFiChapterSelectBoardButtons
    {
        Back
    }

    enum ArenaPadlockPopupButtons
    {
        Back
    }

    enum ArenaUnlockPopupButtons
    {
        Unlock,Back
    }

    /// <summary>
    /// Slot k selects peerIDList[k]. RedisplayAvailableServerButtons only enables slots below
    /// peerIDList.Count.
    /// </summary>
    enum AvailableServerButtons
    {
        Server0, Server1, Server2, Server3, Server4
    }

    enum BTWiFiChapterDifficultyPopupButtons
    {
        Easy,
        Normal,
        Hard,
        Back
    }

    /// <summary>
    /// Marked Serializable so Unity can show and store these groups as Inspector array elements.
    /// The same applies to the button groups below.
    /// </summary>
    [Serializable]
    public class MovieSelection
    {
        public Enums.LevelIndex buildIndex;
        public MovieButton[] movieButtons;
    }

    [Serializable]
    public class MovieButton
    {
        public Enums.LevelIndex buildIndex;
        public BroadcastCollider brodcastCollider;
        public MeshRenderer questionMark;
    }

    [Serializable]
    public class ChapterButton
    {
        public BroadcastCollider brodcastCollider;
        /// <summary>
        /// Active when the chapter is locked. Its state is always the inverse of the enable flag
        /// computed in SetChapterButtons, SetArenaChapterButtons or SetBTWiFiChapterButtons.
        /// </summary>
        public GameObject cover;
        public SpriteText text;       
    }

    [Serializable]
    public class ChapterPopupButton
    {
        public BroadcastCollider brodcastCollider;
        public GameObject[] stars;
        public SpriteText text;
    }

    [Serializable]
    public class ServerButton
    {
        public BroadcastCollider brodcastCollider;
        public MeshRenderer meshRenderer;
        public SpriteText text;
    }

    /// <summary>
    /// Decides which board's handlers accept input. Only DisplayBoard writes it, so every board
    /// change must go through DisplayBoard.
    /// </summary>
    MenuBorads currentBoard = MenuBorads.Main;

	MenuBackgrounds currentBackground = MenuBackgrounds.Bkg0;

    /// <summary>
    /// Static, so it keeps its value across scene loads within one run. Only the first Start sees
    /// it as true.
    /// </summary>
    public static bool firstRun=true;

    public Camera tvCamera;
    public Camera padCamera;
    public Fade fadeScript;
    public MenuPiano menuPiano;
    /// <summary>
    /// State of the two-finger cheat gesture. stageCount 0 means waiting for the second finger to
    /// go down, and 1 means waiting for it to lift. stageTime holds the time it went down, and
    /// totalStage counts the taps that passed the timing check.
    /// </summary>
    public int stageCount;
    public float stageTime;
    public int totalStage;

    public ChapterButton[] chapterButtons;
    public GameObject chapterDifficultyPopup;
    public ChapterPopupButton[] chapterDifficultyPopupButtons;

    public Animation creditsAnimation;

    public GameObject[] singleHelpBoards;
    /// <summary>
    /// Index of the help page on show. It is reset to HelpBoard0 by DisplayHelpBoard and moved only
    /// by SwitchSingleHelpBoard.
    /// </summary>
    SingleHelpBoards currentSingleHelpBoard;
    public BroadcastCollider[] singleHelp0Buttons;
    public BroadcastCollider[] singleHelp0PopupButtons;

    /// <summary>
    /// Snapshot of the display mode taken when the display board opens. On Back it is compared only
    /// to decide whether to log.
    /// </summary>
    WiiUDisplayMode saveDisplayMode;

    public ChapterButton[] arenaButtons;
    public GameObject arenaChapterSelectBack;
    public GameObject arenaChapterSelectUnlock;
    public GameObject arenaPadlockPopup;
    public BroadcastCollider[] arenaPadlockPopupButtons;
    public GameObject[] padlockDifficulty;
    public GameObject arenaUnlockPopup;
    public BroadcastCollider[] arenaUnlockPopupButtons;
    public GameObject arenaDifficultyPopup;
    public ChapterPopupButton[] arenaDifficultyPopupButtons;
    /// <summary>
    /// Chooses where the arena board's Back button leads: true goes to the Play board, false goes
    /// to chapter select.
    /// </summary>
    bool arenaReturnToPlay = true;

    public GameObject[] movieSelectBoards;
    public MovieSelection[] movieSelection;

    /// <summary>
    /// -1 means no finger is being tracked. UpdateCheats stores the first finger's ID here and
    /// ResetCheats clears it.
    /// </summary>
    public int pressedfingerID = -1;

    /// <summary>
    /// Set while a movie is chosen. MovieSelectionButtonInput and PlayMovie ignore input while it
    /// is set.
    /// </summary>
    bool movieChoosen = false;

    /// <summary>
    /// Static, so the movie page survives scene loads. DisplayMovieSelectBoard reopens it when
    /// Start takes the movieBackToMenuOverride path, while the chapter-select MovieSelection button
    /// resets it to 0.
    /// </summary>
    static int currentMovieSelectBoard = 0;

    public SpriteText btwifiNotification;

    /// <summary>
    /// Server peers seen by the client, without duplicates. A peer's position in the list fixes
    /// which server slot shows it.
    /// </summary>
    List<string> peerIDList = new List<string>();

    /// <summary>
    /// Peer that asked to join this server. Null or empty means none is pending, and while it is
    /// set further requests are ignored.
    /// </summary>
    string clientID;
    public SpriteText connectionRequested;
    public SpriteText connectionRequestedTitle;

    /// <summary>
    /// Server picked from the slots. DisplayBTWiFiClientBoard clears it, and ServerConnected,
    /// ServerDisconected and ServerConnectionFailed react only to this peer.
    /// </summary>
    string serverID;

    public ServerButton[] availableServerButtons;

    public ChapterButton[] btwifichapterButtons;
    public GameObject btwifiChapterDifficultyPopup;
    public ChapterPopupButton[] btwifiChapterDifficultyPopupButtons;

    /// <summary>
    /// Runs before any Start, so Saver data is ready by the time Start reads save and continue
    /// information. The scene loader overlay is hidden here.
    /// </summary>
    protected override void Awake (){
        base.Awake();

        Saver.Instance.Init ();
		SceneLoader.Instance.Hide ();
        fadeScript = Fade.Instance;
	}

    /// <summary>
    /// Runs the setup in order: check the save, show the main board, subscribe handlers, fill
    /// continue information, then pick the opening board and fade in.
    /// </summary>
    protected override void Start(){

        base.Start();

        // An invalid save game is deleted before any later step reads it.
        if (!FredericSaveGame.ValidateSaveGame())
        {
            FredericSaveGame.DeleteSaveGame();
        }

        if(firstRun)
        {
            firstRun = false;
        }

        // force is needed because currentBoard already starts as Main. Without it DisplayBoard
        // would return early and leave the boards as they were in the scene.
        DisplayBoard(MenuBorads.Main, true);

        // force is passed for the same reason, since currentBackground already starts as Bkg0.
        DisplayBackground(MenuBackgrounds.Bkg0, true);
		mainButtons [(int)MainBoardButtons.Restore].gameObject.SetActive (false); // restore
		chapterSelectButtons [(int)ChapterSelectBoardButtons.Unlock].gameObject.SetActive (false);
        mainButtons[(int)MainBoardButtons.Restore].gameObject.SetActive(false);

        // Subscriptions are made once here. Calling a Connect method again would add a second
        // handler, and one tap would then run its action twice.
        ConnectMainButtons();
		ConnectCompetitionButtons();
		ConnectChapterSelectButtons();
        ConnectChapterButtons();
        ConnectCreditsButtons();
		ConnectHelpButtons();
		ConnectPlayButtons();
		ConnectNewGameDifficultyButtons();
		ConnectSingleHelp0Buttons();
		ConnectSingleHelp0PopupButtons();
        ConnectMovieSelectButtons();
        ConnectMovieSelectionButtons();
        // Availability is applied after the movie handlers are attached. OnLevelResultsChanged
        // reapplies it later.
        SetMoviesSelection();

        ConnectBTWiFiTwoPlayersButtons();
        ConnectBTWiFiServerButtons();
        ConnectBTWiFiClientButtons();
        ConnectAvailableServerButtons();
        ConnectBTWiFiChapterSelectButtons();
        ConnectBTWiFiChapterButtons();
        ConnectArenaChapterSelectButtons();
        ConnectDisplayButtons();
        ConnectContinueButtons();
        ConnectInputOptionsButtons();

        UpdateContinueInfo();

        // Only prepares the fade-in. It actually starts from StartFadeDelayed, after the board
        // chosen below is in place.
        fadeScript.Prepare (Fade.FadeMode.In, false);
		// Each flag is cleared as soon as it is used, so the next menu load opens on the main
		// board again. The movie page reopens at the static currentMovieSelectBoard.
		if (Saver.Instance.movieBackToMenuOverride)
		{
			Saver.Instance.movieBackToMenuOverride = false;
			DisplayMovieSelectBoard();
		}
		else if (Saver.Instance.justBeatTheGame)
		{
			Saver.Instance.justBeatTheGame = false;
			DisplayCreditsBoard();
		}
        StartCoroutine(StartFadeDelayed());
		
	}

    private void ConnectInputOptionsButtons()
    {
        for (int i = 0; i < InputOptionsButtons.Length; i++)
        {
            InputOptionsButtons[i].Input += new BroadcastCollider.InputEventHandler(InputOptionsButtonInput);
        }
    }
    private void InputOptionsButtonClicked()
    {
        DisplayBoard(MenuBorads.InputOptions);
        DisplayBackground(MenuBackgrounds.Bkg0);
    }
    /// <summary>
    /// Maps the tapped collider to its index in InputOptionsButtons. Input is only acted on while
    /// the input-options board is current.
    /// </summary>
    private void InputOptionsButtonInput(InputPhase inputPhase, BroadcastCollider brodcastCollider)
    {
        if (currentBoard != MenuBorads.InputOptions)
            return;
        if (inputPhase == InputPhase.Began)
        {
            for (int i = 0; i < InputOptionsButtons.Length; i++)
            {
                if (InputOptionsButtons[i].Equals(brodcastCollider))
                {
                    InputOptionsButtonAction((InputOptionsBoardButtons)i);
                    break;
                }
            }
        }
    }
    private void InputOptionsButtonAction(InputOptionsBoardButtons button)
    {
        if (currentBoard != MenuBorads.InputOptions)
            return;
        switch (button)
        {
            // While MenuPiano is waiting for a key, Back only cancels that wait. A second Back
            // then leaves the board.
            case InputOptionsBoardButtons.Back:
                if (MenuPiano.Instance.waitingForInput)
                    MenuPiano.Instance.CancelInput();
                else
                    DisplayMainBoard();
                break;
            default:
                throw new UnityException("BUTTON IS MISSING");
        }
    }

    /// <summary>
    /// Each yield return 0 resumes on the next frame, so the fade-in starts two frames after Start
    /// finishes.
    /// </summary>
    IEnumerator StartFadeDelayed(){
		yield return 0;
		yield return 0;
		fadeScript.StartFade (Fade.FadeMode.In, false);
	}

    /// <summary>
    /// A continue level of Unknown hides the Continue button and its panel. Otherwise both are
    /// shown with the saved level and difficulty.
    /// </summary>
    void UpdateContinueInfo()
    {
        Enums.FredericLevel continueLvl = Saver.Instance.ContinueLevel;
        if (continueLvl == Enums.FredericLevel.Unknown)
        {
            SetContinueEnabled(false);
            return;
        }

        Enums.Difficulty dif = Saver.Instance.ContinueDifficulty;

        if (DebuggerLog.Loading)
        {
            Debug.Log("++++++++++ LVL : " + continueLvl + " , DIFF: " + dif);
        }

        SetContinueEnabled(true, continueLvl, dif);
    }

    /// <summary>
    /// lvl and diff are ignored when state is false. With diff cast to 2, only
    /// continueDifficulty[2] stays active, and continueLevels is filtered the same way.
    /// </summary>
    void SetContinueEnabled(bool state, Enums.FredericLevel lvl = Enums.FredericLevel.France, Enums.Difficulty diff = Enums.Difficulty.Easy)
    {
        if(!state)
        {
            continueParent.SetActive(false);
            playButtons[(int)PlayBoradButtons.Continue].gameObject.SetActive(false);
            return;
        }

        playButtons[(int)PlayBoradButtons.Continue].gameObject.SetActive(true);

        continueParent.SetActive(true);

        for (int i = 0; i < continueDifficulty.Length; i++)
        {
            continueDifficulty[i].SetActive((int)diff == i);
        }

        for (int i = 0; i < continueLevels.Length; i++)
        {
            continueLevels[i].SetActive((int)lvl == i);
        }
    }

    private void ConnectContinueButtons()
    {
        for (int i = 0; i < continueButtons.Length; i++)
            continueButtons[i].InputBegan += GameMainMenu_InputBegan;
    }

    /// <summary>
    /// Treats a tap on any continue panel element as the Play board's Continue button.
    /// </summary>
    void GameMainMenu_InputBegan()
    {
        PlayButtonAction(PlayBoradButtons.Continue);
    }

    /// <summary>
    /// Escape is acted on only while TraceCollider input is enabled, so it is ignored while
    /// LoaderScene has disabled input for the fade.
    /// </summary>
    void Update(){
		if (Input.GetKeyDown (KeyCode.Escape) && TraceCollider.Instance.IsEnabled) {
			// From any board other than Main and InputOptions, Escape returns to the main board,
			// even if a popup is open.
			if (currentBoard != MenuBorads.Main && currentBoard != MenuBorads.InputOptions)
				DisplayMainBoard ();
			else{
                if (currentBoard == MenuBorads.InputOptions)
                {
                    // On the input-options board, a first Escape cancels a pending key wait.
                    // Otherwise the mapping is saved and the main board is shown.
                    if (MenuPiano.Instance.waitingForInput)
                        MenuPiano.Instance.CancelInput();
                    else
                    {
                        MenuPiano.Instance.SaveInput();
                        DisplayMainBoard();
                    }
                }
                else
                {
                    if(DebuggerLog.GlobalLog)
                        Debug.Log ("QUIT APP");
                    // Escape on the main board quits the application.
                    Application.Quit();
                }
			}
		}

        // The cheat gestures are read only when the developer launch option is set.
        if (LaunchOptions.Instance.developer)
        {
            UpdateCheats();
        }
    }

    /// <summary>
    /// Works only while the credits board is shown; every frame on any other board resets the
    /// gesture state. There are two routes. With exactly three touches, one that began this frame
    /// toggles Saver.cheats, and Tab toggles it as well. Holding one finger and tapping a second
    /// finger three times, each tap lasting between 1.0 and 1.5 seconds, sets cheats on.
    /// </summary>
    void UpdateCheats()
    {
        if (currentBoard == MenuBorads.Credits)
        {
            // Counts touches that began minus touches that ended this frame among the three. A
            // positive count toggles cheats once, on that frame.
            int upCount = 0;
            if(Input.touchCount==3){
                for (int i = 0; i < Input.touchCount; ++i)
                {
                    switch (Input.GetTouch(i).phase)
                    {
                        case TouchPhase.Began:
                            upCount++;
                            break;
                        case TouchPhase.Ended:
                            upCount--;
                            break;
                    }                
                }
            }

            if (upCount > 0 || Input.GetKeyDown(KeyCode.Tab))
                Saver.cheats = !Saver.cheats;

            // Only one or two touches continue the hold-and-tap gesture. No touches, or three or
            // more, reset it.
            if (Input.touchCount>0 && Input.touchCount <= 2)
            {
                if (Input.touchCount == 1)
                {
                    if (pressedfingerID < 0)
                    {
                        pressedfingerID = Input.touches[0].fingerId;
                        if (DebuggerLog.GlobalLog)
                            Debug.Log("pressed id " + pressedfingerID);
                    }
                }
                else if (Input.touchCount == 2)
                {
                    // If both fingers landed on the same frame, the first touch becomes the held
                    // finger.
                    if (pressedfingerID < 0)
                    {
                        pressedfingerID = Input.touches[0].fingerId;
                    }
                    // The tapping finger is the first touch whose ID differs from the held finger.
                    int movingIndex = -1;
                    for (int i = 0; i < Input.touchCount; i++)
                    {
                        if (Input.touches[i].fingerId != pressedfingerID)
                        {
                            movingIndex = i;
                            break;
                        }
                    }

                    // No differing finger means both touches share the held ID. The gesture is
                    // abandoned.
                    if (movingIndex < 0)
                    {
                        if (DebuggerLog.GlobalLog)
                            Debug.Log("Wrong moving idx");
                        ResetCheats();
                        return;
                    }
                    // A tap begins only from stage 0. Its start time is recorded so the lift can
                    // be timed.
                    if (stageCount == 0 && Input.touches[movingIndex].phase == TouchPhase.Began)
                    {
                        stageTime = Time.time;
                        stageCount = 1;
                        if (DebuggerLog.GlobalLog)
                            Debug.Log("START " + totalStage);
                    }
                    else if (stageCount == 1 && Input.touches[movingIndex].phase == TouchPhase.Ended)
                    {
                        // Example: the second finger goes down at 10.0 and lifts at 11.2. The 1.2
                        // s lies inside 1.0 to 1.5, so totalStage goes up by one. A lift after 0.8
                        // s resets the whole gesture.
                        if (Time.time - stageTime > 1.0f && Time.time - stageTime < 1.5f)
                        {
                            stageCount = 0;
                            totalStage++;
                            if (DebuggerLog.GlobalLog)
                                Debug.Log("Total stage " + totalStage);

                            // totalStage > 2 is reached on the third good tap. Cheats are then
                            // turned on, not toggled, and the counters are cleared.
                            if (totalStage > 2)
                            {
                                Saver.cheats = true;
                                ResetCheats();
                            }

                        }
                        else
                        {
                            if (DebuggerLog.GlobalLog)
                                Debug.Log("Time error " + (Time.time - stageTime));

                            ResetCheats();
                        }
                    }
                }
            }
            else
            {
                ResetCheats();
            }
        }
        else
        {
            ResetCheats();
        }

    }

    /// <summary>
    /// Returns the gesture to its idle state, including forgetting the held finger.
    /// </summary>
    void ResetCheats()
    {
        stageCount = 0;
        stageTime = 0;
        totalStage = 0;
        pressedfingerID = -1;
    }

	/// <summary>
	/// Sets currentBoard, then activates only the menuBoards slot equal to the board's value. For
	/// example, Play is value 5, so menuBoards[5] is on and every other slot is off. Without force,
	/// asking for the current board changes nothing.
	/// </summary>
	void DisplayBoard (MenuBorads board, bool force =false)
	{

		if (!force && currentBoard == board)
			return;

		currentBoard = board;

		for (int i = 0; i < menuBoards.Length; i++) {

			if (i == (int)board) {
				menuBoards [i].SetActive (true);
			} else {
				menuBoards [i].SetActive (false);
			}
		}
	}
	
	/// <summary>
	/// Works like DisplayBoard, but for menuBackgrounds and currentBackground.
	/// </summary>
	void DisplayBackground (MenuBackgrounds background, bool force =false)
	{
		if (!force && currentBackground == background)
			return;

		currentBackground = background;

		for (int i = 0; i < menuBackgrounds.Length; i++) {
			
			if (i == (int)background) {
				menuBackgrounds [i].SetActive (true);
			} else {
				menuBackgrounds [i].SetActive (false);
			}
		}
	}
	
	void ConnectMainButtons ()
	{
 

 for (int i = 0; i < mainButtons.Length; i++) {
 mainButtons [i].Input += MainButtonInput;
 }

		
	}

	/// <summary>
	/// Cancels the delayed return scheduled by DisplayCreditsBoard. Without this, the timer could
	/// later pull the user back to Main from whatever board they had opened.
	/// </summary>
	void DisplayMainBoard ()
	{
		CancelInvoke("DisplayMainBoard");
		DisplayBoard (MenuBorads.Main, false);
		DisplayBackground (MenuBackgrounds.Bkg0);
		// Restore and both Unlock buttons are hidden again each time the main board is shown.
		mainButtons [(int)MainBoardButtons.Restore].gameObject.SetActive (false); // restore
		playButtons [(int)PlayBoradButtons.Unlock].gameObject.SetActive (false); ///reset progress
		chapterSelectButtons [(int)ChapterSelectBoardButtons.Unlock].gameObject.SetActive (false);///reset chapter select progress
    }

	/// <summary>
	/// Maps the tapped collider to its mainButtons index and runs the matching action on input
	/// began only.
	/// </summary>
	void MainButtonInput (InputPhase inputPhase, BroadcastCollider brodcastCollider)
	{
		if (currentBoard != MenuBorads.Main)
			return;

 if (inputPhase == InputPhase.Began) {
 for(int i=0;i<mainButtons.Length;i++){
 if(mainButtons[i].Equals (brodcastCollider)){
 		MainButtonAction ((MainBoardButtons)i);
 		break;
 		}
 		}
 }
 }
	
	/// <summary>
	/// inClip plays for every main button, including the ones whose case does nothing.
	/// </summary>
	void MainButtonAction (MainBoardButtons button)
	{
		if (currentBoard != MenuBorads.Main)
			return;

		audioSource.PlayOneShot (inClip);

		switch(button){

 case MainBoardButtons.Play:
 DisplayPlayBoard ();
 		break;

 case MainBoardButtons.BTWiFiTwoPlayers:
 DisplayBTWiFiTwoPlayersBoard ();
 		break;

		case MainBoardButtons.Competition:
			DisplayCompetitionBoard ();
			break;
			
		case MainBoardButtons.ChapterSelect:
			DisplayChapterSelectBoard ();
			break;

		case MainBoardButtons.Credits:
			DisplayCreditsBoard ();
			break;

		case MainBoardButtons.Help:
			DisplayHelpBoard ();
			break;

		case MainBoardButtons.Logo:
			break;

		case MainBoardButtons.GCL:
			break;

		case MainBoardButtons.GCA:
			break;

		case MainBoardButtons.Music:
			break;

            // The DisplaySelect button opens the input-options board, not the display-mode board.
            case MainBoardButtons.DisplaySelect:
                DisplayInputOptions();
                break;

		default:
			throw new UnityException ("BUTTON IS MISSING");
		}
	}

    private void DisplayInputOptions()
    {
        DisplayBoard(MenuBorads.InputOptions);
        DisplayBackground(MenuBackgrounds.Bkg0);
    }

    void ConnectCompetitionButtons ()
	{

 for (int i = 0; i < competitionButtons.Length; i++) {
 competitionButtons [i].Input += CompetitionButtonInput;
 }

		
	}

	void DisplayCompetitionBoard ()
	{
		DisplayBoard (MenuBorads.Competition);
		DisplayBackground (MenuBackgrounds.Bkg1);
	}

	void CompetitionButtonInput (InputPhase inputPhase, BroadcastCollider brodcastCollider)
	{

		if (currentBoard != MenuBorads.Competition)
			return;

 if (inputPhase == InputPhase.Began) {
 for(int i=0;i<competitionButtons.Length;i++){
 if(competitionButtons[i].Equals (brodcastCollider)){
 		CompetitionButtonAction ((CompetitionBoardButtons)i);
 		break;
 		}
 		}
 }
 }
	
	/// <summary>
	/// The link buttons open external pages through Application.OpenURL and play no sound. Back
	/// plays outClip and returns to the main board.
	/// </summary>
	void CompetitionButtonAction (CompetitionBoardButtons button)
	{
		if (currentBoard != MenuBorads.Competition)
			return;

		switch(button){
			
		case CompetitionBoardButtons.Facebook:
			Application.OpenURL ("http://facebook.com/pages/Example-Studio/000000000000000");
			break;
			
		case CompetitionBoardButtons.Twitter:
			Application.OpenURL ("http://twitter.com/examplestudio");
			break;
			
		case CompetitionBoardButtons.Back:
			audioSource.PlayOneShot (outClip);
			DisplayMainBoard ();
			break;
        case CompetitionBoardButtons.Link:
            Application.OpenURL("http://contest.example/game");
		    break;
        default:
            throw new UnityException("BUTTON IS MISSING");
        }
	}
	
	void ConnectChapterSelectButtons ()
	{

		for (int i = 0; i < chapterSelectButtons.Length; i++) {
			chapterSelectButtons [i].Input += ChapterSelectButtonInput;
		}
	}
	
	/// <summary>
	/// DisplayBoard must run first. HideChapterDifficultyPopup returns early unless currentBoard is
	/// already ChapterSelect, and an open popup would otherwise keep its handlers.
	/// </summary>
	void DisplayChapterSelectBoard ()
	{
		DisplayBoard (MenuBorads.ChapterSelect);
		DisplayBackground (MenuBackgrounds.Bkg0);

        HideChapterDifficultyPopup();
        chapterSelectButtons[(int)ChapterSelectBoardButtons.Unlock].gameObject.SetActive(false); ///reset chapter select progress
        // Refreshes which chapters are locked and their best scores each time the board is opened.
        SetChapterButtons();
	}
	
	void ChapterSelectButtonInput (InputPhase inputPhase, BroadcastCollider brodcastCollider)
	{

		if (currentBoard != MenuBorads.ChapterSelect)
			return;

        // While the difficulty popup is open, the board buttons underneath ignore taps.
        if (chapterDifficultyPopup.activeInHierarchy)
            return;
        
        if (inputPhase == InputPhase.Began)
        {
            for (int i = 0; i < chapterSelectButtons.Length; i++)
            {
                if (chapterSelectButtons[i].Equals(brodcastCollider))
                {
                    ChapterSelectButtonAction((ChapterSelectBoardButtons)i);
                    break;
                }
            }
        }
    }
	
	void ChapterSelectButtonAction (ChapterSelectBoardButtons button)
	{
		if (currentBoard != MenuBorads.ChapterSelect)
			return;

		switch(button){

        case ChapterSelectBoardButtons.MovieSelection:
            audioSource.PlayOneShot(inClip);
            // Movie selection always opens on its first page from here.
            currentMovieSelectBoard = 0;
            DisplayMovieSelectBoard();
            break;

		case ChapterSelectBoardButtons.Back:
			audioSource.PlayOneShot (outClip);
			DisplayMainBoard ();
			break;

            // Opens the arena chapter list with Back leading to chapter select, then shows the
            // unlock popup on top of it.
            case ChapterSelectBoardButtons.Unlock:
                DisplayArenaChapterSelect(false);
                DisplayArenaUnlockPopup();
                break;

            default:
                throw new UnityException("BUTTON IS MISSING");
		}
	}

    void ConnectChapterButtons()
    {
        for (int i = 0; i < chapterButtons.Length; i++)
        {
            chapterButtons[i].brodcastCollider.Input += ChapterButtonInput;
        }
    }

    void ChapterButtonInput(InputPhase inputPhase, BroadcastCollider brodcastCollider)
    {
        if (currentBoard != MenuBorads.ChapterSelect)
            return;

        if (chapterDifficultyPopup.activeInHierarchy)
            return;

        if (inputPhase == InputPhase.Began)
        {
            for (int i = 0; i < chapterButtons.Length; i++)
            {
                if (chapterButtons[i].brodcastCollider.Equals(brodcastCollider))
                {
                    ChapterButtonAction((ChapterButtons)i);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Records the chapter's scene in Saver before the popup opens, because the difficulty popup
    /// reads sceneToLoad to show scores and enabled difficulties.
    /// </summary>
    void ChapterButtonAction(ChapterButtons button)
    {
        if (currentBoard != MenuBorads.ChapterSelect)
            return;

        audioSource.PlayOneShot(inClip);
        Saver.Instance.Mode = GameMode.ChapterSelect;
        Saver.Instance.sceneToLoad = Saver.level2buildIndex((int)button);
        // The bonus chapter goes to the arena list. Passing false makes that list's Back button
        // return here.
        if (button == ChapterButtons.JapanBonus)
            DisplayArenaChapterSelect(false);
        else
            DisplayChapterDifficultyPopup();
    }

    /// <summary>
    /// Chapter i is enabled when i does not exceed the finished-level count, and the last button is
    /// always enabled. Example with 12 buttons and GetFinishedLevel() = 2: buttons 0 to 2 and 11
    /// are enabled, and 3 to 10 are covered.
    /// </summary>
    void SetChapterButtons()
    {
        for (int i = 0; i < chapterButtons.Length; i++)
        {
            bool enable = i <= Saver.Instance.GetFinishedLevel();
            if (chapterButtons.Length == i + 1)
                enable = true;

            // Turning off the collider stops taps on a locked chapter, and the cover shows it as
            // locked.
            chapterButtons[i].brodcastCollider.GetComponent<Collider>().enabled = enable;
            chapterButtons[i].cover.SetActive(!enable);
            // The best result is shown on every button, locked or not.
            chapterButtons[i].text.Text = Saver.Instance.GetLevelBestResult(i).ToString();
        }
    }

    /// <summary>
    /// Must be paired with DisconnectChapterDifficultyPopupButtons. Each call adds another handler,
    /// and removing a handler that is not attached has no effect.
    /// </summary>
    void ConnectChapterDifficultyPopupButtons()
    {
        for (int i = 0; i < chapterDifficultyPopupButtons.Length; i++)
        {
            chapterDifficultyPopupButtons[i].brodcastCollider.Input += ChapterDifficultyPopupButtonInput;
        }
    }

    void DisconnectChapterDifficultyPopupButtons()
    {
        for (int i = 0; i < chapterDifficultyPopupButtons.Length; i++)
        {
            chapterDifficultyPopupButtons[i].brodcastCollider.Input -= ChapterDifficultyPopupButtonInput;
        }
    }

    /// <summary>
    /// Subscribes the popup's buttons, then fills each difficulty row for the level in sceneToLoad.
    /// A difficulty whose scene Saver reports as not enabled has its button hidden.
    /// </summary>
    void DisplayChapterDifficultyPopup()
    {
        if (currentBoard != MenuBorads.ChapterSelect)
            return;

        ConnectChapterDifficultyPopupButtons();
        chapterDifficultyPopup.SetActive(true);
        // Stops before the last entry, which is Back and has no score. Example: with Easy, Normal,
        // Hard, Chopin and Back, i runs from 0 to 3.
        for (int i = 0; i < chapterDifficultyPopupButtons.Length - 1; i++)
        {
            chapterDifficultyPopupButtons[i].brodcastCollider.gameObject.SetActive(Saver.Instance.IsSceneEnabled((Enums.FredericLevel)Saver.buildIndex2level(Saver.Instance.sceneToLoad), (Enums.Difficulty)i));
            chapterDifficultyPopupButtons[i].text.Text = Saver.Instance.GetLevelResults((Enums.Difficulty)i, Saver.buildIndex2level(Saver.Instance.sceneToLoad)).score.ToString();
            for (int j = 0; j < chapterDifficultyPopupButtons[i].stars.Length; j++)
            {
                // Star j is lit when j is below starsCount. With starsCount 2 and three stars,
                // stars 0 and 1 are lit.
                chapterDifficultyPopupButtons[i].stars[j].SetActive(j < Saver.Instance.GetLevelResults((Enums.Difficulty)i, Saver.buildIndex2level(Saver.Instance.sceneToLoad)).starsCount);
            }
        }
    }

    /// <summary>
    /// Unsubscribes first so hidden popup buttons cannot fire. Does nothing unless the
    /// chapter-select board is current.
    /// </summary>
    void HideChapterDifficultyPopup()
    {
        if (currentBoard != MenuBorads.ChapterSelect)
            return;

        DisconnectChapterDifficultyPopupButtons();
        chapterDifficultyPopup.SetActive(false);
    }

    void ChapterDifficultyPopupButtonInput(InputPhase inputPhase, BroadcastCollider brodcastCollider)
    {
        if (currentBoard != MenuBorads.ChapterSelect)
            return;

        if (inputPhase == InputPhase.Began)
        {
            for (int i = 0; i < chapterDifficultyPopupButtons.Length; i++)
            {
                if (chapterDifficultyPopupButtons[i].brodcastCollider.Equals(brodcastCollider))
                {
                    ChapterDifficultyPopupButtonAction((ChapterDifficultyPopupButtons)i);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Each difficulty deletes the save game, sets the difficulty and ChapterSelect mode, then
    /// loads through LoaderScene. Back only closes the popup.
    /// </summary>
    void ChapterDifficultyPopupButtonAction(ChapterDifficultyPopupButtons button)
    {
        if (currentBoard != MenuBorads.ChapterSelect)
            return;

        switch (button)
        {
            case ChapterDifficultyPopupButtons.Easy:
                FredericSaveGame.DeleteSaveGame();
                Saver.Instance.difficulty = Enums.Difficulty.Easy;
                Saver.Instance.Mode = GameMode.ChapterSelect;
                LoaderScene();
                break;

            case ChapterDifficultyPopupButtons.Normal:
                FredericSaveGame.DeleteSaveGame();
                Saver.Instance.difficulty = Enums.Difficulty.Normal;
                Saver.Instance.Mode = GameMode.ChapterSelect;
                LoaderScene();
                break;

            case ChapterDifficultyPopupButtons.Hard:
                FredericSaveGame.DeleteSaveGame();
                Saver.Instance.difficulty = Enums.Difficulty.Hard;
                Saver.Instance.Mode = GameMode.ChapterSelect;
                LoaderScene();
                break;

            case ChapterDifficultyPopupButtons.Chopin:
                FredericSaveGame.DeleteSaveGame();
                Saver.Instance.difficulty = Enums.Difficulty.Chopin;
                Saver.Instance.Mode = GameMode.ChapterSelect;
                LoaderScene();
                break;

            case ChapterDifficultyPopupButtons.Back:
                audioSource.PlayOneShot(outClip);
                HideChapterDifficultyPopup();
                break;
        }
    }

	void ConnectCreditsButtons ()
	{
 		for (int i = 0; i < creditsButtons.Length; i++) {
 		creditsButtons [i].Input += CreditsButtonInput;
 		}
	}
	
	/// <summary>
	/// Plays the credits animation and schedules a return to the main board after the clip's
	/// length. For a 30 s clip the main board returns after 30 s, unless Back or another
	/// DisplayMainBoard call cancels the timer first.
	/// </summary>
	void DisplayCreditsBoard ()
	{
		DisplayBoard (MenuBorads.Credits);
		DisplayBackground (MenuBackgrounds.Bkg2);
        creditsAnimation.Play("Credits");
        Invoke("DisplayMainBoard", creditsAnimation["Credits"].clip.length);
	}
	
	void CreditsButtonInput (InputPhase inputPhase, BroadcastCollider brodcastCollider)
	{
		if (currentBoard != MenuBorads.Credits)
			return;

 		if (inputPhase == InputPhase.Began) {
 	for(int i=0;i<creditsButtons.Length;i++){
 	if(creditsButtons[i].Equals (brodcastCollider)){
 		CreditsButtonAction ((CreditsBoardButtons)i);
 		break;
 		}
 		}
 		}
 	}
	
	void CreditsButtonAction (CreditsBoardButtons button)
	{
		if (currentBoard != MenuBorads.Credits)
			return;

		audioSource.PlayOneShot (outClip);

		switch(button){
			
		case CreditsBoardButtons.Back:
                // Cancels the scheduled return before showing the main board now.
                CancelInvoke("DisplayMainBoard");
			    DisplayMainBoard ();
			    break;

		default:
			throw new UnityException ("BUTTON IS MISSING");
		}
	}
	
	void ConnectHelpButtons ()
	{

 for (int i = 0; i < helpButtons.Length; i++) {
 helpButtons [i].Input += HelpButtonInput;
 }

		
	}
	
	/// <summary>
	/// Always restarts on the first help page with every page-0 popup closed. Previous is hidden
	/// and Next is shown to match.
	/// </summary>
	void DisplayHelpBoard ()
	{
		DisplayBoard (MenuBorads.Help);
		DisplayBackground (MenuBackgrounds.Bkg3);

		singleHelpBoards [(int)SingleHelpBoards.HelpBoard0].SetActive (true);
		currentSingleHelpBoard = SingleHelpBoards.HelpBoard0;
		for (int i = 1; i < singleHelpBoards.Length; i++) {
			singleHelpBoards [i].SetActive (false);
		}

		for (int i = 0; i < singleHelp0PopupButtons.Length; i++) {
			singleHelp0PopupButtons [i].transform.parent.gameObject.SetActive (false);
		}

		helpButtons [(int)HelpBoardButtons.Previous].gameObject.SetActive (false);/// previous
		helpButtons [(int)HelpBoardButtons.Next].gameObject.SetActive (true); ///next
	}
	
	void HelpButtonInput (InputPhase inputPhase, BroadcastCollider brodcastCollider)
	{
		if (currentBoard != MenuBorads.Help)
			return;

 if (inputPhase == InputPhase.Began) {
 for(int i=0;i<helpButtons.Length;i++){
 if(helpButtons[i].Equals (brodcastCollider)){
 		HelpButtonAction ((HelpBoardButtons)i);
 		break;
 		}
 		}
 }
	}
	
	/// <summary>
	/// Back plays outClip and the paging buttons play inClip. The page change itself is in
	/// SwitchSingleHelpBoard.
	/// </summary>
	void HelpButtonAction (HelpBoardButtons button)
	{
		if (currentBoard != MenuBorads.Help)
			return;

		if (button != HelpBoardButtons.Back) {
			audioSource.PlayOneShot (inClip);
		} else {
			audioSource.PlayOneShot (outClip);
		}

		switch(button){
			
		case HelpBoardButtons.Previous:
			SwitchSingleHelpBoard (HelpBoardButtons.Previous);
			break;
			
		case HelpBoardButtons.Next:
			SwitchSingleHelpBoard (HelpBoardButtons.Next);
			break;
			
		case HelpBoardButtons.Back:
			DisplayMainBoard ();
			break;

		default:
			throw new UnityException ("BUTTON IS MISSING");
		}
	}

	void ConnectSingleHelp0Buttons ()
	{
 

 for (int i = 0; i < singleHelp0Buttons.Length; i++) {
 singleHelp0Buttons [i].Input += SingleHelp0ButtonInput;
 }

		
	}

	void SingleHelp0ButtonInput (InputPhase inputPhase, BroadcastCollider brodcastCollider)
	{
		// Page-0 items respond only while the help board is current and page 0 is the page on
		// show.
		if (currentBoard != MenuBorads.Help || currentSingleHelpBoard != SingleHelpBoards.HelpBoard0)
			return;

 if (inputPhase == InputPhase.Began) {
 for(int i=0;i<singleHelp0Buttons.Length;i++){
 if(singleHelp0Buttons[i].Equals (brodcastCollider)){
 		SingleHelp0ButtonAction ((SingleHelp0Buttons)i);
 		break;
 		}
 		}
 }
 }

	/// <summary>
	/// Opens the popup that matches the tapped item.
	/// </summary>
	void SingleHelp0ButtonAction (SingleHelp0Buttons button)
	{
		if (currentBoard != MenuBorads.Help || currentSingleHelpBoard != SingleHelpBoards.HelpBoard0)
			return;

		audioSource.PlayOneShot (inClip);
		DisplayHelp0Popup (button);
	}

    void ConnectSingleHelp0PopupButtons ()
	{
 

 // The loop runs to singleHelp0Buttons' length but indexes singleHelp0PopupButtons, so the two
 // arrays must have equal length.
 for (int i = 0; i < singleHelp0Buttons.Length; i++) {
 singleHelp0PopupButtons [i].Input += SingleHelp0PopupButtonInput;
 
 }

		
	}

 void SingleHelp0PopupButtonInput (InputPhase inputPhase, BroadcastCollider brodcastCollider)
 {
 if (currentBoard != MenuBorads.Help || currentSingleHelpBoard != SingleHelpBoards.HelpBoard0)
			return;

 if (inputPhase == InputPhase.Began) {
 for(int i=0;i<singleHelp0PopupButtons.Length;i++){
 if(singleHelp0PopupButtons[i].Equals (brodcastCollider)){
 SingleHelp0PopupButtonAction ((SingleHelp0Buttons)i);
 break;
 }
 }
 }
 }

 /// <summary>
 /// A popup closes by hiding the parent object of its own button.
 /// </summary>
 void SingleHelp0PopupButtonAction (SingleHelp0Buttons button)
 {
 if (currentBoard != MenuBorads.Help || currentSingleHelpBoard != SingleHelpBoards.HelpBoard0)
			return;

 audioSource.PlayOneShot (outClip);
 singleHelp0PopupButtons [(int)button].transform.parent.gameObject.SetActive (false);
 }

	/// <summary>
	/// Hides the current page, steps the index within HelpBoard0 to HelpBoard5, then shows the new
	/// page. Example: Next on HelpBoard4 moves to HelpBoard5 and hides Next, while Next on
	/// HelpBoard5 keeps HelpBoard5.
	/// </summary>
	void SwitchSingleHelpBoard (HelpBoardButtons direction)
	{
		singleHelpBoards [(int)currentSingleHelpBoard].SetActive (false);


		switch (direction) {
		
		case HelpBoardButtons.Next:
			if ((int)currentSingleHelpBoard < (int)SingleHelpBoards.HelpBoard5) { 
				currentSingleHelpBoard = (SingleHelpBoards)((int)currentSingleHelpBoard + 1);
			}
			
			break;
			
		case HelpBoardButtons.Previous:
			if ((int)currentSingleHelpBoard > 0) {
				currentSingleHelpBoard = (SingleHelpBoards)((int)currentSingleHelpBoard - 1);
			}
			break;
		}


		singleHelpBoards [(int)currentSingleHelpBoard].SetActive (true);

		if (currentSingleHelpBoard == SingleHelpBoards.HelpBoard5) {
			helpButtons [(int)HelpBoardButtons.Next].gameObject.SetActive (false);
		} else {
			helpButtons [(int)HelpBoardButtons.Next].gameObject.SetActive (true);
		}
		if (currentSingleHelpBoard == SingleHelpBoards.HelpBoard0) {
			helpButtons [(int)HelpBoardButtons.Previous].gameObject.SetActive (false);
		} else {
			helpButtons [(int)HelpBoardButtons.Previous].gameObject.SetActive (true);
		}
		
		// Returning to page 0 closes any popup that was left open there.
		if (currentSingleHelpBoard == SingleHelpBoards.HelpBoard0) {
			for (int i = 0; i < singleHelp0PopupButtons.Length; i++) {
				singleHelp0PopupButtons [i].transform.parent.gameObject.SetActive (false);
			}
		}
	}
	
	/// <summary>
	/// Exactly one page-0 popup is active afterwards: the one whose index matches the tapped item.
	/// </summary>
	void DisplayHelp0Popup (SingleHelp0Buttons popup)
	{
		for (int i = 0; i < singleHelp0Buttons.Length; i++) {
			if (i == (int)popup) {
				singleHelp0PopupButtons [i].transform.parent.gameObject.SetActive (true);
			} else {
				singleHelp0PopupButtons [i].transform.parent.gameObject.SetActive (false);
			}
		}
	}

    /// <summary>
    /// Saves the current display mode before the board opens, so Back can tell whether it changed.
    /// </summary>
    void DisplayDisplayBoard()
    {
        saveDisplayMode = Saver.Instance.displayMode;
        DisplayBoard(MenuBorads.DisplaySelect);
        DisplayBackground(MenuBackgrounds.Bkg0);
    }

    private void ConnectDisplayButtons()
    {
        for (int i = 0; i < displayButtons.Length; i++)
            displayButtons[i].Input += GameMainMenu_DisplayInput;
    }

    /// <summary>
    /// Finds the tapped button with Array.IndexOf, which returns -1 when it is absent. Unlike the
    /// board handlers, it does not check currentBoard.
    /// </summary>
    private void GameMainMenu_DisplayInput(InputPhase inputPhase, BroadcastCollider broadcastCollider)
    {
        if (inputPhase == InputPhase.Began)
        {
            int index = Array.IndexOf(displayButtons, broadcastCollider);
            if( index< 0 || index>= displayButtons.Length)
            {
                if(DebuggerLog.GlobalLog)
                    Debug.LogWarning(string.Format("Action button not in the list {0}", broadcastCollider.name), broadcastCollider);
                return;
            }

            DisplayMenuAction((DisplayButtons)index);
        }
    }

    void DisplayMenuAction(DisplayButtons displayButton)
    {
        switch (displayButton)
        {
            case DisplayButtons.Back:
                if (saveDisplayMode != Saver.Instance.displayMode)
                    if (DebuggerLog.GlobalLog)
                        Debug.Log("DISPLAY MODE CHANGED TO " + Saver.Instance.displayMode);

                audioSource.PlayOneShot(outClip);
                DisplayMainBoard();
                break;

            case DisplayButtons.TVandDRC:
                audioSource.PlayOneShot(outClip);
                // Each mode button applies its setting right away through Saver and stays on this
                // board.
                Saver.Instance.SetDisplayConfig(WiiUDisplayMode.GamePadAndTV);
                break;

            case DisplayButtons.DRConly:
                audioSource.PlayOneShot(outClip);
                Saver.Instance.SetDisplayConfig(WiiUDisplayMode.GamePadOnly);
                break;
        }
    }

	void ConnectPlayButtons ()
	{
 for (int i = 0; i < playButtons.Length; i++) {
 playButtons [i].Input += PlayButtonInput;
 }

	}
	
	/// <summary>
	/// Hides the Unlock button. The continue information is refreshed only when the save game fails
	/// validation.
	/// </summary>
	void DisplayPlayBoard ()
	{
		DisplayBoard (MenuBorads.Play);
		DisplayBackground (MenuBackgrounds.Bkg0);
		playButtons [(int)PlayBoradButtons.Unlock].gameObject.SetActive (false); ///reset progress

		if (!FredericSaveGame.ValidateSaveGame ()) {
			UpdateContinueInfo();
		}
	}
	
	void PlayButtonInput (InputPhase inputPhase, BroadcastCollider brodcastCollider)
	{
		// Taps on the Play board are ignored while any arena popup is open.
		if (currentBoard != MenuBorads.Play || arenaPadlockPopup.activeInHierarchy || arenaDifficultyPopup.activeInHierarchy || arenaUnlockPopup.activeInHierarchy)
			return;

 if (inputPhase == InputPhase.Began) {
 for(int i=0;i<playButtons.Length;i++){
 if(playButtons[i].Equals (brodcastCollider)){
 					PlayButtonAction ((PlayBoradButtons)i);
 					break;
 					}
 					}
 }
	}
	
	void PlayButtonAction (PlayBoradButtons button)
	{
		if (currentBoard != MenuBorads.Play || arenaPadlockPopup.activeInHierarchy || arenaDifficultyPopup.activeInHierarchy || arenaUnlockPopup.activeInHierarchy)
			return;

		switch(button){
			
		case PlayBoradButtons.Arena:
                audioSource.PlayOneShot(inClip);
                DisplayArenaChapterSelect(true);
            break;
			
		case PlayBoradButtons.NewGame: //New Game
			audioSource.PlayOneShot (inClip);
			DisplayNewGameDifficultyBoard();
			break;

		// A save game level above 0 resumes from it. For example, level 4 sets sceneToLoad to 3
		// and skips the intro. Otherwise play starts in single-player mode from the saved continue
		// level and difficulty, with the intro.
		case PlayBoradButtons.Continue:
			int lvl = FredericSaveGame.GetSaveGameLevel();
			if (lvl > 0)
			{
				if (DebuggerLog.GlobalLog)
					Debug.Log("Continue on level: " + lvl);

				Saver.Instance.sceneToLoad = lvl - 1;
				Saver.Instance.dontPlayIntro = true;

				LoaderScene();
			}
			else
			{
				Saver.Instance.dontPlayIntro = false;

				Saver.Instance.Mode = GameMode.SinglePlayer;
				Saver.Instance.difficulty = Saver.Instance.ContinueDifficulty;
				Saver.Instance.sceneToLoad = Saver.level2buildIndex((int)Saver.Instance.ContinueLevel);

				LoaderScene();
			}
			break;

        case PlayBoradButtons.Back:
            audioSource.PlayOneShot (outClip);
		    DisplayMainBoard ();
		    break;
		// Unlock opens the arena list with Back leading to Play, then shows the unlock popup.
		case PlayBoradButtons.Unlock:
			DisplayArenaChapterSelect(true);
			DisplayArenaUnlockPopup();
			break;
		default:
			throw new UnityException ("BUTTON IS MISSING");
        }
	}

    /// <summary>
    /// Subscribes the arena chapter buttons and the Back and Unlock objects, whose
    /// BroadcastCollider is found with GetComponent. The two null checks let either object be
    /// absent.
    /// </summary>
    void ConnectArenaChapterSelectButtons()
    {
        for (int i = 0; i < arenaButtons.Length; i++)
        {
            arenaButtons[i].brodcastCollider.Input += ArenaButtonInput;
            // Arena button i shows the best result of level i + JapanBonus. For example, button 1
            // reads the level after JapanBonus.
            arenaButtons[i].text.Text = Saver.Instance.GetLevelBestResult(i + (int)Enums.FredericLevel.JapanBonus).ToString();
        }
        if (arenaChapterSelectBack != null)
            (arenaChapterSelectBack.GetComponent(typeof(BroadcastCollider)) as BroadcastCollider).Input += ArenaButtonInput;
        if (arenaChapterSelectUnlock != null)
            (arenaChapterSelectUnlock.GetComponent(typeof(BroadcastCollider)) as BroadcastCollider).Input += ArenaButtonInput;
    }

    /// <summary>
    /// force re-applies the board even when it is already current. The background stays as the
    /// previous board left it. Every arena popup is closed, with its handlers removed, and Mode is
    /// set to ChapterSelect.
    /// </summary>
    void DisplayArenaChapterSelect(bool returnToPlay)
    {
        arenaReturnToPlay = returnToPlay;
        DisplayBoard(MenuBorads.ArenaChapterSelect, true);
        HideArenaPadlockPopup();
        HideArenaDifficultyPopup();
        HideArenaUnlockPopup();
        arenaChapterSelectUnlock.SetActive(false);
        Saver.Instance.Mode = GameMode.ChapterSelect;
        SetArenaChapterButtons();
    }

    /// <summary>
    /// Button 0 opens when Normal, Hard or Chopin has at least 9 finished levels. Button 1 needs
    /// Hard or Chopin, button 2 needs Chopin, and any further button is always open. Example:
    /// Normal 9, Hard 4, Chopin 0 leaves button 0 open and buttons 1 and 2 covered.
    /// </summary>
    void SetArenaChapterButtons()
    {
        for (int i = 0; i < arenaButtons.Length; i++)
        {
            bool enable;
            switch (i)
            {
                case 0:
                    enable = !(Saver.Instance.GetFinishedLevel(Enums.Difficulty.Normal) < 9 && Saver.Instance.GetFinishedLevel(Enums.Difficulty.Hard) < 9 && Saver.Instance.GetFinishedLevel(Enums.Difficulty.Chopin) < 9);
                    break;
                case 1:
                    enable = !(Saver.Instance.GetFinishedLevel(Enums.Difficulty.Hard) < 9 && Saver.Instance.GetFinishedLevel(Enums.Difficulty.Chopin) < 9);
                    break;
                case 2:
                    enable = Saver.Instance.GetFinishedLevel(Enums.Difficulty.Chopin) >= 9;
                    break;
                default:
                    enable = true;
                    break;
            }
            // Only the cover changes here. Locked buttons stay tappable and open the padlock popup
            // instead.
            arenaButtons[i].cover.SetActive(!enable);
            arenaButtons[i].text.Text = Saver.Instance.GetLevelBestResult(i + (int)Enums.FredericLevel.JapanBonus).ToString();
        }
    }

    /// <summary>
    /// Ignores taps while any arena popup is open. Locked arena buttons open the padlock popup for
    /// the difficulty that unlocks them. Open ones set sceneToLoad and open the difficulty popup.
    /// The Back and Unlock colliders are checked separately after the loop.
    /// </summary>
    void ArenaButtonInput(InputPhase inputPhase, BroadcastCollider brodcastCollider)
    {
        if (currentBoard != MenuBorads.ArenaChapterSelect || arenaDifficultyPopup.activeInHierarchy || arenaPadlockPopup.activeInHierarchy || arenaUnlockPopup.activeInHierarchy)
            return;

        if (inputPhase == InputPhase.Began)
        {
            for (int i = 0; i < arenaButtons.Length; i++)
            {
                if (arenaButtons[i].brodcastCollider.Equals(brodcastCollider))
                {
                    switch (i)
                    {
                        case 0:
                            // Uses the same rule as SetArenaChapterButtons, so a covered button
                            // always leads to the padlock popup.
                            if ((Saver.Instance.GetFinishedLevel(Enums.Difficulty.Normal) < 9 && Saver.Instance.GetFinishedLevel(Enums.Difficulty.Hard) < 9 && Saver.Instance.GetFinishedLevel(Enums.Difficulty.Chopin) < 9))
                                DisplayArenaPadlockPopup(Enums.Difficulty.Normal);
                            else
                            {
                                Saver.Instance.sceneToLoad = (int)Enums.LevelIndex.JapanBonus;
                                DisplayArenaDifficultyPopup();
                            }
                            break;
                        case 1:
                            if ((Saver.Instance.GetFinishedLevel(Enums.Difficulty.Hard) < 9 && Saver.Instance.GetFinishedLevel(Enums.Difficulty.Chopin) < 9))
                                DisplayArenaPadlockPopup(Enums.Difficulty.Hard);
                            else
                            {
                                Saver.Instance.sceneToLoad = (int)Enums.LevelIndex.JapanBonusMariaczi;
                                DisplayArenaDifficultyPopup();
                            }
                            break;
                        case 2:
                            if ((Saver.Instance.GetFinishedLevel(Enums.Difficulty.Chopin) < 9))
                                DisplayArenaPadlockPopup(Enums.Difficulty.Chopin);
                            else
                            {
                                Saver.Instance.sceneToLoad = (int)Enums.LevelIndex.JapanBonusWitchDoctor;
                                DisplayArenaDifficultyPopup();
                            }
                            break;
                    }
                    break;
                }
            }
            // Back leads to Play or to chapter select, depending on the flag set by
            // DisplayArenaChapterSelect.
            if (arenaChapterSelectBack != null && (arenaChapterSelectBack.GetComponent(typeof(BroadcastCollider)) as BroadcastCollider) == brodcastCollider)
            {
                if (arenaReturnToPlay)
                    DisplayPlayBoard();
                else
                    DisplayChapterSelectBoard();
            }
            if (arenaChapterSelectUnlock != null && (arenaChapterSelectUnlock.GetComponent(typeof(BroadcastCollider)) as BroadcastCollider) == brodcastCollider)
            {
                DisplayArenaUnlockPopup();
            }
        }
    }

    /// <summary>
    /// Shows only the padlock entry at index (int)difficulty - 1. For example, Hard shows the entry
    /// one below Hard's value. It then subscribes the popup's Back button.
    /// </summary>
    void DisplayArenaPadlockPopup(Enums.Difficulty difficulty)
    {
        for (int i = 0; i < padlockDifficulty.Length; i++)
        {
            padlockDifficulty[i].SetActive((int)difficulty-1==i);
        }
        arenaPadlockPopup.SetActive(true);
        ConnectArenaPadlockPopupButtons();
    }

    /// <summary>
    /// Removes the handlers before hiding. Removing handlers that are not attached does nothing, so
    /// this is safe to call when the popup is not open.
    /// </summary>
    void HideArenaPadlockPopup()
    {
        DisconnectAreanPadlockPopupButtons();
        arenaPadlockPopup.SetActive(false);
    }

    void ConnectArenaPadlockPopupButtons()
    {
        for (int i = 0; i < arenaPadlockPopupButtons.Length; i++)
        {
            arenaPadlockPopupButtons[i].Input += ArenaPadlockPopupButtonInput;
        }
    }
    void DisconnectAreanPadlockPopupButtons()
    {
        for (int i = 0; i < arenaPadlockPopupButtons.Length; i++)
        {
            arenaPadlockPopupButtons[i].Input -= ArenaPadlockPopupButtonInput;
        }
    }

    /// <summary>
    /// Responds only on the arena board. The popup's Back plays outClip and closes it.
    /// </summary>
    void ArenaPadlockPopupButtonInput(InputPhase inputPhase, BroadcastCollider brodcastCollider)
    {
        if (currentBoard != MenuBorads.ArenaChapterSelect)
            return;

        if (inputPhase == InputPhase.Began)
        {
            for (int i = 0; i < arenaPadlockPopupButtons.Length; i++)
            {
                if (arenaPadlockPopupButtons[i].Equals(brodcastCollider))
                {
                    ArenaPadlockPopupButtonAction((ArenaPadlockPopupButtons)i);
                    break;
                }
            }
        }
    }

    void ArenaPadlockPopupButtonAction(ArenaPadlockPopupButtons button)
    {
        if (currentBoard != MenuBorads.ArenaChapterSelect)
            return;

        switch (button)
        {
            case ArenaPadlockPopupButtons.Back:
                audioSource.PlayOneShot(outClip);
                HideArenaPadlockPopup();
                break;
            default:
                throw new UnityException("BUTTON IS MISSING");
        }
    }

    /// <summary>
    /// Subscribes on show. HideArenaUnlockPopup removes the handlers again.
    /// </summary>
    void DisplayArenaUnlockPopup()
    {
        arenaUnlockPopup.SetActive(true);
        ConnectArenaUnlockPopupButtons();
    }

    void HideArenaUnlockPopup()
    {
        DisconnectAreanUnlockPopupButtons();
        arenaUnlockPopup.SetActive(false);
    }

    void ConnectArenaUnlockPopupButtons()
    {
        for (int i = 0; i < arenaUnlockPopupButtons.Length; i++)
        {
            arenaUnlockPopupButtons[i].Input += ArenaUnlockPopupButtonInput;
        }
    }
    void DisconnectAreanUnlockPopupButtons()
    {
        for (int i = 0; i < arenaUnlockPopupButtons.Length; i++)
        {
            arenaUnlockPopupButtons[i].Input -= ArenaUnlockPopupButtonInput;
        }
    }

    void ArenaUnlockPopupButtonInput(InputPhase inputPhase, BroadcastCollider brodcastCollider)
    {
        if (currentBoard != MenuBorads.ArenaChapterSelect)
            return;

        if (inputPhase == InputPhase.Began)
        {
            for (int i = 0; i < arenaUnlockPopupButtons.Length; i++)
            {
                if (arenaUnlockPopupButtons[i].Equals(brodcastCollider))
                {
                    ArenaUnlockPopupButtonAction((ArenaUnlockPopupButtons)i);
                    break;
                }
            }
        }
    }

    void ArenaUnlockPopupButtonAction(ArenaUnlockPopupButtons button)
    {
        if (currentBoard != MenuBorads.ArenaChapterSelect)
            return;

        switch (button)
        {
            case ArenaUnlockPopupButtons.Back:
                audioSource.PlayOneShot(outClip);
                HideArenaUnlockPopup();
                break;

			// Disables input on the main camera's TraceCollider. UnlockFullGame enables it again.
			case ArenaUnlockPopupButtons.Unlock:
                audioSource.PlayOneShot(outClip);
				(Camera.main.GetComponent(typeof(TraceCollider)) as TraceCollider).DisableInput();
                break;

            default:
                throw new UnityException("BUTTON IS MISSING");
        }
    }


    /// <summary>
    /// Public entry point. status is only logged. On the arena board it refreshes the locks and
    /// closes the unlock popup, and on the main board it redraws it. It then re-enables
    /// TraceCollider input if it is disabled.
    /// </summary>
    public void UnlockFullGame(string status)
	{

        if (DebuggerLog.GlobalLog)
			Debug.Log ("UNLOCK FULL GAME " + status);

        switch (currentBoard)
        {
            case MenuBorads.ArenaChapterSelect:
                SetArenaChapterButtons();
                HideArenaUnlockPopup();
                break;
            case MenuBorads.Main:
                DisplayMainBoard();
                break;
        }

        
		if ((Camera.main.GetComponent (typeof(TraceCollider)) as TraceCollider).IsDisabled ()) {
			(Camera.main.GetComponent (typeof(TraceCollider)) as TraceCollider).EnableInput ();
		}
    }

    /// <summary>
    /// Subscribes the buttons and fills score and stars per difficulty for the level in
    /// sceneToLoad. Every difficulty button stays visible here. The last entry, Back, is skipped as
    /// in the chapter popup.
    /// </summary>
    void DisplayArenaDifficultyPopup()
    {
        arenaDifficultyPopup.SetActive(true);
        ConnectArenaDifficultyPopupButtons();
        for (int i = 0; i < arenaDifficultyPopupButtons.Length - 1; i++)
        {
            arenaDifficultyPopupButtons[i].text.Text = Saver.Instance.GetLevelResults((Enums.Difficulty)i, Saver.buildIndex2level(Saver.Instance.sceneToLoad)).score.ToString();
            for (int j = 0; j < arenaDifficultyPopupButtons[i].stars.Length; j++)
            {
                arenaDifficultyPopupButtons[i].stars[j].SetActive(j < Saver.Instance.GetLevelResults((Enums.Difficulty)i, Saver.buildIndex2level(Saver.Instance.sceneToLoad)).starsCount);
            }
        }
    }

    void HideArenaDifficultyPopup()
    {
		DisconnectArenaDifficultyPopupButtons();
		arenaDifficultyPopup.SetActive(false);
    }

    void ConnectArenaDifficultyPopupButtons()
    {
        for (int i = 0; i < arenaDifficultyPopupButtons.Length; i++)
        {
            arenaDifficultyPopupButtons[i].brodcastCollider.Input += ArenaDifficultyPopupButtonInput;
        }
    }
    void DisconnectArenaDifficultyPopupButtons()
    {
        for (int i = 0; i < arenaDifficultyPopupButtons.Length; i++)
        {
            arenaDifficultyPopupButtons[i].brodcastCollider.Input -= ArenaDifficultyPopupButtonInput;
        }
    }

    void ArenaDifficultyPopupButtonInput(InputPhase inputPhase, BroadcastCollider brodcastCollider)
    {
        if (currentBoard != MenuBorads.ArenaChapterSelect)
            return;

        if (inputPhase == InputPhase.Began)
        {
            for (int i = 0; i < arenaDifficultyPopupButtons.Length; i++)
            {
                if (arenaDifficultyPopupButtons[i].brodcastCollider.Equals(brodcastCollider))
                {
                    ArenaDifficultyPopupButtonAction((ChapterDifficultyPopupButtons)i);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Back returns before loading. Every other choice sets the difficulty and then falls through
    /// to delete the save game and load the scene already set in sceneToLoad.
    /// </summary>
    void ArenaDifficultyPopupButtonAction(ChapterDifficultyPopupButtons button)
    {
        if (currentBoard != MenuBorads.ArenaChapterSelect)
            return;

        switch (button)
        {
            case ChapterDifficultyPopupButtons.Easy:
                Saver.Instance.difficulty = Enums.Difficulty.Easy;
                break;
            case ChapterDifficultyPopupButtons.Normal:
                Saver.Instance.difficulty = Enums.Difficulty.Normal;
                break;
            case ChapterDifficultyPopupButtons.Hard:
                Saver.Instance.difficulty = Enums.Difficulty.Hard;
                break;
            case ChapterDifficultyPopupButtons.Chopin:
                Saver.Instance.difficulty = Enums.Difficulty.Chopin;
                break;
            case ChapterDifficultyPopupButtons.Back:
                audioSource.PlayOneShot(outClip);
                HideArenaDifficultyPopup();
                return;
        }

        FredericSaveGame.DeleteSaveGame();
        LoaderScene();
    }

	void ConnectNewGameDifficultyButtons ()
	{

 for (int i = 0; i < newGameDifficultyButtons.Length; i++) {
 newGameDifficultyButtons [i].Input += NewGameDifficultyButtonInput;
 }

		
	}
	
	void DisplayNewGameDifficultyBoard ()
	{
		DisplayBoard (MenuBorads.NewGameDifficulty);
		DisplayBackground (MenuBackgrounds.Bkg0);
		
	}
	
	void NewGameDifficultyButtonInput (InputPhase inputPhase, BroadcastCollider brodcastCollider)
	{
		if (currentBoard != MenuBorads.NewGameDifficulty)
			return;

 if (inputPhase == InputPhase.Began) {
 for(int i=0;i<newGameDifficultyButtons.Length;i++){
 if(newGameDifficultyButtons[i].Equals (brodcastCollider)){
 		NewGameDifficultyButtonAction ((NewGameDifficultyBoardButtons)i);
 		break;
 		}
 		}
 }
	}
	
	/// <summary>
	/// Each difficulty falls through to the shared start code below. Back returns to the Play board
	/// without loading.
	/// </summary>
	void NewGameDifficultyButtonAction (NewGameDifficultyBoardButtons button)
	{
		if (currentBoard != MenuBorads.NewGameDifficulty)
			return;
        
		switch (button) {

		case NewGameDifficultyBoardButtons.Easy:
			Saver.Instance.difficulty = Enums.Difficulty.Easy;
			break;

		case NewGameDifficultyBoardButtons.Normal:
			Saver.Instance.difficulty = Enums.Difficulty.Normal;
			break;
		case NewGameDifficultyBoardButtons.Hard:
			Saver.Instance.difficulty = Enums.Difficulty.Hard;
			break;
		case NewGameDifficultyBoardButtons.Chopin:
			Saver.Instance.difficulty = Enums.Difficulty.Chopin;
			break;

		case NewGameDifficultyBoardButtons.Back:
			audioSource.PlayOneShot (outClip);

			DisplayPlayBoard ();

			return;

		default:
			throw new UnityException ("BUTTON IS MISSING");
		}


		// A new game always starts single-player at France. The chosen difficulty and France are
		// also stored as the continue point, and the save game is deleted before loading.
		Saver.Instance.Mode = GameMode.SinglePlayer;
		Saver.Instance.ContinueDifficulty = Saver.Instance.difficulty;
		Saver.Instance.ContinueLevel = Enums.FredericLevel.France;
		Saver.Instance.sceneToLoad = Saver.level2buildIndex((int)Enums.FredericLevel.France);
		Saver.Instance.OpponentWonSpecial = false; //reset phase 2
		FredericSaveGame.DeleteSaveGame ();

		LoaderScene ();
	}

	void ConnectMovieSelectButtons ()
	{
 for (int i = 0; i < movieSelectButtons.Length; i++) {
 movieSelectButtons [i].Input += MovieSelectButtonInput;
 }

		
	}
	
	/// <summary>
	/// Shows only page currentMovieSelectBoard. Previous is shown when the page is above 0, and
	/// Next when it is below the last page. With 3 pages and page 2, Previous is on and Next is
	/// off.
	/// </summary>
	void DisplayMovieSelectBoard ()
	{
		DisplayBoard (MenuBorads.MovieSelect);
		DisplayBackground (MenuBackgrounds.Bkg0);

        for (int i = 0; i < movieSelectBoards.Length; i++)
        {
            movieSelectBoards[i].SetActive(false);
        }
        movieSelectBoards[currentMovieSelectBoard].SetActive(true);

        movieSelectButtons[(int)MovieSelectBoardButtons.Previous].gameObject.SetActive(currentMovieSelectBoard> 0);
        movieSelectButtons[(int)MovieSelectBoardButtons.Next].gameObject.SetActive(currentMovieSelectBoard < movieSelectBoards.Length-1);

    }
	
	void MovieSelectButtonInput (InputPhase inputPhase, BroadcastCollider brodcastCollider)
	{
		if (currentBoard != MenuBorads.MovieSelect)
			return;

 if (inputPhase == InputPhase.Began) {
 for(int i=0;i<movieSelectButtons.Length;i++){
 if(movieSelectButtons[i].Equals (brodcastCollider)){
 		MovieSelectButtonAction ((MovieSelectBoardButtons)i);
 		break;
 		}
 		}
 }
 }
	
	/// <summary>
	/// Back returns to chapter select, and Next or Previous change the page through
	/// SwitchMovieSelection.
	/// </summary>
	void MovieSelectButtonAction (MovieSelectBoardButtons button)
	{
		if (currentBoard != MenuBorads.MovieSelect)
			return;

		switch(button){

            case MovieSelectBoardButtons.Back:
                audioSource.PlayOneShot(outClip);
                DisplayChapterSelectBoard();
                break;

		case MovieSelectBoardButtons.Next:
                    audioSource.PlayOneShot(inClip);
                    SwitchMovieSelection(MovieSelectBoardButtons.Next);
                    break;
			
		    case MovieSelectBoardButtons.Previous:
                    audioSource.PlayOneShot(inClip);
                    SwitchMovieSelection(MovieSelectBoardButtons.Previous);
			break;
		}
	}

    /// <summary>
    /// Subscribes every movie button on every page to the same handler. The handler finds the
    /// tapped button by searching all pages.
    /// </summary>
    void ConnectMovieSelectionButtons()
    {
        for (int i = 0; i < movieSelection.Length; i++)
        {
            for (int j = 0; j < movieSelection[i].movieButtons.Length; j++)
            {
                movieSelection[i].movieButtons[j].brodcastCollider.Input += MovieSelectionButtonInput;
            }
        }
    }

    /// <summary>
    /// Page i is read as level i and button j as movie j. An available movie gets a working
    /// collider and mesh, and its question mark is hidden; an unavailable one is the reverse.
    /// </summary>
    void SetMoviesSelection()
    {
        for (int i = 0; i < movieSelection.Length; i++)
        {
            for (int j = 0; j < movieSelection[i].movieButtons.Length; j++)
            {
                bool enable;

                enable = Saver.Instance.GetMovieAvailability((Enums.FredericLevel)i, (Enums.LevelMovie)j);
                               
                if(DebuggerLog.GlobalLog)
                    Debug.Log(string.Format("Level {0} Movie {1}: {2}", (Enums.FredericLevel)i, (Enums.LevelMovie)j, enable));

                movieSelection[i].movieButtons[j].brodcastCollider.GetComponent<Collider>().enabled = enable;
                (movieSelection[i].movieButtons[j].brodcastCollider.GetComponent(typeof(MeshRenderer)) as MeshRenderer).enabled = enable;
                movieSelection[i].movieButtons[j].questionMark.enabled = !enable;
            }
        }
    }

    /// <summary>
    /// Ignores taps while a movie is chosen or when another board is on show. A tap on any movie
    /// button schedules FalseMovieChoosenFlag one second later.
    /// </summary>
    void MovieSelectionButtonInput(InputPhase inputPhase, BroadcastCollider brodcastCollider)
    {
        if (movieChoosen)
            return;

        if (currentBoard != MenuBorads.MovieSelect)
            return;

        if (inputPhase == InputPhase.Began)
        {
            for (int i = 0; i < movieSelection.Length; i++)
            {
                for (int j = 0; j < movieSelection[i].movieButtons.Length; j++)
                {
                    if (movieSelection[i].movieButtons[j].brodcastCollider.Equals(brodcastCollider))
                    {
                        Invoke("FalseMovieChoosenFlag", 1f);
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Marks a movie as chosen once. Later calls are ignored until the flag is cleared.
    /// </summary>
    void PlayMovie(Enums.LevelIndex buildIndex)
    {
        if (movieChoosen)
            return;

        movieChoosen = true;
    }

    /// <summary>
    /// Only acts while a movie is chosen. It clears the flag and re-enables input after 0.3 s, and
    /// starts unloading unused assets.
    /// </summary>
    void StopMovie()
    {
        if (!movieChoosen)
        {
            if (DebuggerLog.GlobalLog)
                Debug.Log("Not chosen");

            return;
        }

        Invoke("UnsetMovieChoosen", 0.3f);

        StartCoroutine(ResourceUnload());
    }

    IEnumerator ResourceUnload()
    {
        // Yielding the unload operation resumes the coroutine only once the unload has finished.
        yield return Resources.UnloadUnusedAssets();
    }

    void UnsetMovieChoosen()
    {
        movieChoosen = false;
        EnableInput();    
    }

    void EnableInput()
    {
        TraceCollider.Instance.EnableInput();
    }

    void DisableIntput()
    {
        TraceCollider.Instance.DisableInput();
    }

    /// <summary>
    /// Starts the menu audio at volume 0 and fades the screen in. The one-shot FadeFinished handler
    /// then calls StopMovie.
    /// </summary>
    void MovieFinishedPlaying(bool success, bool stopped)
    {
        audioSource.volume = 0.0f;
        audioSource.Play();
        fadeScript.FadeFinished += fadeScript_FadeFinishedAfterMovie;
        fadeScript.StartFade(Fade.FadeMode.In, false);
    }

    void fadeScript_FadeFinishedAfterMovie(Fade fade, Fade.FadeMode mode)
    {
        // Unsubscribes itself first, so a later fade does not call StopMovie again.
        fadeScript.FadeFinished -= fadeScript_FadeFinishedAfterMovie;

        StopMovie();
    }

    void FalseMovieChoosenFlag()
    {
        movieChoosen = false;
    }

    /// <summary>
    /// Moves one page within 0 to the last page, then shows or hides Previous and Next for the new
    /// page. Previous on page 0 keeps page 0.
    /// </summary>
    void SwitchMovieSelection(MovieSelectBoardButtons button)
    {
        if (currentBoard != MenuBorads.MovieSelect)
            return;

        switch (button)
        {

            case MovieSelectBoardButtons.Previous:
                if (currentMovieSelectBoard > 0)
                {
                    movieSelectBoards[currentMovieSelectBoard].SetActive(false);
                    currentMovieSelectBoard--;
                    movieSelectBoards[currentMovieSelectBoard].SetActive(true);
                }
                break;

            case MovieSelectBoardButtons.Next:
                if (currentMovieSelectBoard < movieSelectBoards.Length - 1)
                {
                    movieSelectBoards[currentMovieSelectBoard].SetActive(false);
                    currentMovieSelectBoard++;
                    movieSelectBoards[currentMovieSelectBoard].SetActive(true);
                }
                break;
        }

        if (currentMovieSelectBoard == 0)
        {
            movieSelectButtons[(int)MovieSelectBoardButtons.Previous].gameObject.SetActive(false);
        }
        else
        {
            movieSelectButtons[(int)MovieSelectBoardButtons.Previous].gameObject.SetActive(true);
        }
        if (currentMovieSelectBoard == movieSelectBoards.Length - 1)
        {
            movieSelectButtons[(int)MovieSelectBoardButtons.Next].gameObject.SetActive(false);
        }
        else
        {
            movieSelectButtons[(int)MovieSelectBoardButtons.Next].gameObject.SetActive(true);
        }
    }

    void ConnectBTWiFiTwoPlayersButtons()
    {
        for (int i = 0; i < btwifiTwoPlayersButtons.Length; i++)
		{
			btwifiTwoPlayersButtons[i].Input += BTWiFiTwoPlayersButtonInput;
		}
    }
    /// <summary>
    /// The notification text is shown here. Back on this board hides it again.
    /// </summary>
    void DisplayBTWiFiTwoPlayersBoard()
    {
		DisplayBoard(MenuBorads.BTWiFiTwoPlayers);
        DisplayBackground(MenuBackgrounds.Bkg0);

		btwifiNotification.gameObject.SetActive(true);
        btwifiNotification.Text = "MAKE SURE THAT BLUETOOTH IS ENABLED";
	}

    void BTWiFiTwoPlayersButtonInput(InputPhase inputPhase, BroadcastCollider brodcastCollider)
    {

        if (currentBoard != MenuBorads.BTWiFiTwoPlayers)
			return;

		if (inputPhase == InputPhase.Began) {
			for(int i=0;i<btwifiTwoPlayersButtons.Length;i++){
				if(btwifiTwoPlayersButtons[i].Equals (brodcastCollider)){
					BTWiFiTwoPlayersButtonAction ((BTWiFiTwoPlayersBoardButtons)i);
					break;
				}
			}
		}
	}
	
    /// <summary>
    /// CreateServer opens the server board in waiting state, Connect opens the server list, and
    /// Back returns to the main board.
    /// </summary>
    void BTWiFiTwoPlayersButtonAction (BTWiFiTwoPlayersBoardButtons button)
    {
		if (currentBoard != MenuBorads.BTWiFiTwoPlayers)
			return;

        switch(button)
        {
            case BTWiFiTwoPlayersBoardButtons.CreateServer:
				audioSource.PlayOneShot(inClip);
                DisplayBTWiFiServerBoard(true);
                break;

            case BTWiFiTwoPlayersBoardButtons.Connect:
				audioSource.PlayOneShot(inClip);
				DisplayBTWiFiClientBoard();
                break;

            case BTWiFiTwoPlayersBoardButtons.Back:
    			audioSource.PlayOneShot (outClip);
    			btwifiNotification.gameObject.SetActive(false);
    			DisplayMainBoard ();
    			break;
		}
	}

	void ConnectBTWiFiServerButtons()
	{

		for (int i = 0; i < btwifiServerButtons.Length; i++) {
			btwifiServerButtons[i].Input += BTWiFiServerButtonInput;
		}
	}

	/// <summary>
	/// Clears any pending request first. startServer true also sets the waiting text; false keeps
	/// whatever notification is current.
	/// </summary>
	void DisplayBTWiFiServerBoard(bool startServer)
	{
		DisplayBoard(MenuBorads.BTWiFiServer);
		DisplayBackground(MenuBackgrounds.Bkg0);

		HideServerBoardContent();

		if(startServer) {
			btwifiNotification.Text = "WAITING FOR CONNECTION...";
		}
	}

	void BTWiFiServerButtonInput (InputPhase inputPhase, BroadcastCollider brodcastCollider)
	{

		if (currentBoard != MenuBorads.BTWiFiServer)
			return;
		
		if (inputPhase == InputPhase.Began) {
			for(int i=0;i<btwifiServerButtons.Length;i++){
				if(btwifiServerButtons[i].Equals (brodcastCollider)){
					BTWiFiServerButtonAction ((BTWiFiServerBoardButtons)i);
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Reject drops the pending client and goes back to waiting. Back leaves two-player mode
	/// through DisconnectBTWiFiServer.
	/// </summary>
	void BTWiFiServerButtonAction (BTWiFiServerBoardButtons button)
	{

		if (currentBoard != MenuBorads.BTWiFiServer)
			return;

		switch(button){

		case BTWiFiServerBoardButtons.Accept:
		    audioSource.PlayOneShot (inClip);
			break;
			
		case BTWiFiServerBoardButtons.Reject:
		    audioSource.PlayOneShot (inClip);
			HideServerBoardContent();
			btwifiNotification.Text = "WAITING FOR CONNECTION...";
			break;

		case BTWiFiServerBoardButtons.Back:
		    audioSource.PlayOneShot (outClip);
			DisconnectBTWiFiServer();
			break;
		}
	}

	/// <summary>
	/// Accepts only the first request. The peer becomes clientID, and slot 9 of menuBoards, the
	/// BTWiFiServer slot, is made active.
	/// </summary>
	void ConnectionRequested(string peerID)
	{
		if (!string.IsNullOrEmpty (clientID))
			return;

		clientID = peerID;
		connectionRequestedTitle.Text = "REQUEST FROM:";
		btwifiNotification.Text = "CONNECTION REQUEST...";
		menuBoards [9].SetActive (true);
	}

	/// <summary>
	/// Only the pending client counts. Once connected, the server goes to two-player chapter select
	/// and records its role as Server.
	/// </summary>
	void ClientConnected(string peerID)
    {
		if (!peerID.Equals (clientID))
			return;

        DisplayBTWiFiChapterSelectBoard();
		Saver.Instance.peer = Enums.Peer.Server;
    }

	/// <summary>
	/// Disconnection or failure of the pending client shows a message and clears the request
	/// through HideServerBoardContent.
	/// </summary>
	void ClientDisconected(string peerID)
    {
		if (!peerID.Equals (clientID))
			return;

        btwifiNotification.Text = "CLIENT DISCONECTED...";
		HideServerBoardContent();
    }
	
	void ClientConnectionFailed(string peerID)
    {
		if (!peerID.Equals (clientID))
			return;

        btwifiNotification.Text = "CONNECTION FAILED...";
		HideServerBoardContent();
    }

	/// <summary>
	/// Ignored when no client is pending.
	/// </summary>
	void ServerSessionLost()
	{
		if (string.IsNullOrEmpty (clientID))
			return;

		btwifiNotification.Text = "SESSION LOST...";
		HideServerBoardContent();
	}

	/// <summary>
	/// On the server board it hides slot 9, shows Back and clears clientID so a new request is
	/// accepted. On the two-player chapter board it returns to the server board without changing
	/// the notification. On other boards it does nothing.
	/// </summary>
	void HideServerBoardContent()
	{
		switch (currentBoard) {

		case MenuBorads.BTWiFiServer:
			menuBoards[9].SetActive(false);
			btwifiServerButtons[(int)BTWiFiServerBoardButtons.Back].gameObject.SetActive(true);
			clientID = string.Empty;
			break;

		case MenuBorads.BTWiFiChapterSelect:
			DisplayBTWiFiServerBoard(false);
			break;

		default:
			return;
		}
	}

	/// <summary>
	/// Drops the peer role and returns to the two-player start board.
	/// </summary>
	void DisconnectBTWiFiServer()
	{
		Saver.Instance.peer = Enums.Peer.None;
		DisplayBTWiFiTwoPlayersBoard();
	}

	/// <summary>
	/// Writes three 32-bit integers in order: difficulty, sceneToLoad and an adjusted
	/// finished-level count. ClientDataReceived reads the same order. The stream is disposed at the
	/// end of the using block. The save game is then deleted and the scene loaded.
	/// </summary>
	void BrodcastData()
	{
		using (MemoryStream stream = new MemoryStream ()) {
			using (BinaryWriter writer = new BinaryWriter (stream)) {

				writer.Write ((int)Saver.Instance.difficulty);
				writer.Write (Saver.Instance.sceneToLoad);
				// The finished count is reduced by one unless it is 0. For example, 5 is written
				// as 4, and 0 stays 0.
				if(Saver.Instance.GetFinishedLevel () == 0) {
					writer.Write (Saver.Instance.GetFinishedLevel ());
				} else {
					writer.Write (Saver.Instance.GetFinishedLevel () - 1);
				}
			}
		}

		FredericSaveGame.DeleteSaveGame ();
		LoaderScene ();
	}
	
    void ConnectBTWiFiClientButtons()
	{
		for (int i = 0; i < btwifiClientButtons.Length; i++) {
			btwifiClientButtons[i].Input += BTWiFiClientButtonInput;
		}
	}

	/// <summary>
	/// Resets the list slots and serverID so a new search starts with no server chosen.
	/// </summary>
	void DisplayBTWiFiClientBoard()
	{
		DisplayBoard(MenuBorads.BTWiFiClient);
		DisplayBackground(MenuBackgrounds.Bkg0);

		HideAvailableServerButtons();

		btwifiNotification.Text = "SEARCHING FOR SERVERS...";

		serverID = string.Empty;
	}

	void BTWiFiClientButtonInput (InputPhase inputPhase, BroadcastCollider brodcastCollider)
	{

		if (currentBoard != MenuBorads.BTWiFiClient)
			return;
		
		if (inputPhase == InputPhase.Began) {
			for(int i=0;i<btwifiClientButtons.Length;i++){
				if(btwifiClientButtons[i].Equals (brodcastCollider)){
					BTWiFiClientButtonAction ((BTWiFiClientBoardButtons)i);
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Back forgets the discovered peers and the peer role, then returns to the two-player start
	/// board.
	/// </summary>
	void BTWiFiClientButtonAction (BTWiFiClientBoardButtons button)
	{
		if (currentBoard != MenuBorads.BTWiFiClient)
			return;

        switch (button)
        {
			case BTWiFiClientBoardButtons.Back:
            {
				audioSource.PlayOneShot (outClip);

				peerIDList.Clear ();

				Saver.Instance.peer = Enums.Peer.None;

				DisplayBTWiFiTwoPlayersBoard();
            }
			break;
        }
    }

    void ConnectAvailableServerButtons()
	{
		for (int i = 0; i < availableServerButtons.Length; i++) {
			availableServerButtons[i].brodcastCollider.Input += AvailableServerButtonInput;
		}
	}

	void AvailableServerButtonInput (InputPhase inputPhase, BroadcastCollider brodcastCollider)
	{

		if (currentBoard != MenuBorads.BTWiFiClient)
			return;
		
		if (inputPhase == InputPhase.Began) {
			for(int i=0;i<availableServerButtons.Length;i++){
				if(availableServerButtons[i].brodcastCollider.Equals (brodcastCollider)){
					AvailableServerButtonAction ((AvailableServerButtons)i);
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Takes the peer ID at the slot's position. The slot is only enabled when that position is
	/// below peerIDList.Count. The list is then hidden while waiting for the server.
	/// </summary>
	void AvailableServerButtonAction (AvailableServerButtons button)
	{

		if (currentBoard != MenuBorads.BTWiFiClient)
			return;
		
		audioSource.PlayOneShot (inClip);

		switch(button){

		case AvailableServerButtons.Server0:
			serverID = peerIDList[0];
			break;

		case AvailableServerButtons.Server1:
			serverID = peerIDList[1];
			break;

		case AvailableServerButtons.Server2:
			serverID = peerIDList[2];
			break;

		case AvailableServerButtons.Server3:
			serverID = peerIDList[3];
			break;

		case AvailableServerButtons.Server4:
			serverID = peerIDList[4];
			break;
		}

		HideAvailableServerButtons ();
		btwifiNotification.Text = "WAITING FOR SERVER...";
	}

	/// <summary>
	/// Adds the peer once and rebuilds the slots. Ignored unless the client board is current.
	/// </summary>
	void PeerAvailable(string peerID)
	{
		if (currentBoard != MenuBorads.BTWiFiClient)
			return;

		if (!peerIDList.Contains (peerID)) {
			peerIDList.Add (peerID);
		}

		RedisplayAvailableServerButtons ();
	}

	/// <summary>
	/// Removes the peer and rebuilds the slots. List.Remove does nothing when the ID is not in the
	/// list.
	/// </summary>
	void PeerUnavailable (string peerID)
	{

		if (currentBoard != MenuBorads.BTWiFiClient)
			return;

		if (peerID.Contains (peerID)) {
			peerIDList.Remove (peerID);
		}

		RedisplayAvailableServerButtons ();
	}

	/// <summary>
	/// Disables every slot's collider and mesh and clears its text.
	/// </summary>
	void HideAvailableServerButtons ()
	{
		for(int i=0; i<availableServerButtons.Length; i++) {
            availableServerButtons[i].brodcastCollider.GetComponent<Collider>().enabled = false;
            availableServerButtons[i].meshRenderer.enabled = false;
            availableServerButtons[i].text.Text = string.Empty;
		}
	}

	/// <summary>
	/// Enables the first min(peerIDList.Count, slots) slots. With 3 peers and 5 slots, slots 0 to 2
	/// are usable and 3 and 4 stay hidden.
	/// </summary>
	void RedisplayAvailableServerButtons ()
	{

		if (currentBoard != MenuBorads.BTWiFiClient)
			return;

		HideAvailableServerButtons ();

		for(int i=0; i<availableServerButtons.Length; i++) {
			if (i < peerIDList.Count) {
                availableServerButtons[i].brodcastCollider.GetComponent<Collider>().enabled = true;
                availableServerButtons[i].meshRenderer.enabled = true;
            } else {
				break;
			}
		}
	}

	/// <summary>
	/// Only the chosen server counts. Once connected, this side records its role as Client.
	/// </summary>
	void ServerConnected(string peerID)
	{
		if (!peerID.Equals(serverID))
			return;

		Saver.Instance.peer = Enums.Peer.Client;
	}
	
	void ServerDisconected(string peerID)
	{
		if (!peerID.Equals(serverID))
			return;

		btwifiNotification.Text = "SERVER DISCONNECTED";
	}
	
	void ServerConnectionFailed(string peerID)
	{
		if (!peerID.Equals(serverID))
			return;

		btwifiNotification.Text = "CONNECTION FAILED";
	}

	void ClientSessionLost()
	{
		btwifiNotification.Text = "SESSION LOST";
	}
	
	/// <summary>
	/// Reads difficulty, sceneToLoad and the server's finished-level count in the order
	/// BrodcastData writes them. It then deletes the save game and loads. BinaryReader.ReadInt32
	/// throws EndOfStreamException when fewer than 4 bytes remain, so data shorter than 12 bytes
	/// stops before loading.
	/// </summary>
	void ClientDataReceived(byte[] data)
	{
		using(MemoryStream stream = new MemoryStream(data)) {
			using(BinaryReader reader = new BinaryReader(stream)) {
				Saver.Instance.difficulty = (Enums.Difficulty)reader.ReadInt32();
				Saver.Instance.sceneToLoad = reader.ReadInt32();
				Saver.Instance.serverFinishedLevel = reader.ReadInt32();
			}
		}

		FredericSaveGame.DeleteSaveGame ();
		LoaderScene ();
	}

	void ConnectBTWiFiChapterSelectButtons()
	{
		for (int i = 0; i < btwifiChapterSelectButtons.Length; i++) {
			btwifiChapterSelectButtons[i].Input += BTWiFiChapterSelectButtonInput;
		}
	}

	/// <summary>
	/// As with chapter select, DisplayBoard must run before the hide call, because the hide returns
	/// early unless this board is current.
	/// </summary>
	void DisplayBTWiFiChapterSelectBoard()
	{
		DisplayBoard(MenuBorads.BTWiFiChapterSelect);
		DisplayBackground(MenuBackgrounds.Bkg0);

		HideBTWiFiChapterDifficultyPopup();

		SetBTWiFiChapterButtons();
	}

	void BTWiFiChapterSelectButtonInput(InputPhase inputPhase, BroadcastCollider brodcastCollider)
	{

		if (currentBoard != MenuBorads.BTWiFiChapterSelect)
			return;

        if (btwifiChapterDifficultyPopup.activeInHierarchy)
            return;

        if (inputPhase == InputPhase.Began)
        {
            for (int i = 0; i < btwifiChapterSelectButtons.Length; i++)
            {
                if (btwifiChapterSelectButtons[i].Equals(brodcastCollider))
                {
                    BTWiFiChapterSelectButtonAction((BTWiFiChapterSelectBoardButtons)i);
                    break;
                }
            }
        }
	}

	void BTWiFiChapterSelectButtonAction(BTWiFiChapterSelectBoardButtons button)
	{
		if (currentBoard != MenuBorads.BTWiFiChapterSelect)
			return;

        switch (button)
        {
            case BTWiFiChapterSelectBoardButtons.Back:
                audioSource.PlayOneShot (outClip);
                DisconnectBTWiFiServer();
                break;
            default:
                throw new UnityException("BUTTON IS MISSING");
		}
	}

	void ConnectBTWiFiChapterButtons()
    {
        for (int i = 0; i < btwifichapterButtons.Length; i++)
        {
            btwifichapterButtons[i].brodcastCollider.Input += BTWiFiChapterButtonInput;
        }
    }

	void BTWiFiChapterButtonInput(InputPhase inputPhase, BroadcastCollider brodcastCollider)
	{

		if (currentBoard != MenuBorads.BTWiFiChapterSelect)
			return;
		
		if (btwifiChapterDifficultyPopup.activeInHierarchy)
			return;
		
		if (inputPhase == InputPhase.Began)
		{
			for (int i = 0; i < btwifichapterButtons.Length; i++)
			{
				if (btwifichapterButtons[i].brodcastCollider.Equals(brodcastCollider))
				{
					BTWiFiChapterButtonAction((ChapterButtons)i);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Uses the two-player build index mapping for the chapter, then opens the difficulty popup.
	/// </summary>
	void BTWiFiChapterButtonAction(ChapterButtons button)
    {
        if (currentBoard != MenuBorads.BTWiFiChapterSelect)
            return;

        audioSource.PlayOneShot(inClip);
        Saver.Instance.sceneToLoad = Saver.level2buildIndex_multi((int)button);
		DisplayBTWiFiChapterDifficultyPopup ();
	}

    /// <summary>
    /// Chapter 0 is always open, and chapter i &gt; 0 opens when i is at most GetFinishedLevel() -
    /// 1. With 3 finished levels, chapters 0 to 2 are open.
    /// </summary>
    void SetBTWiFiChapterButtons()
	{
		for (int i = 0; i < btwifichapterButtons.Length; i++) {
			bool enable;
			if(i==0)
				enable = true;
			else
				enable= i <= Saver.Instance.GetFinishedLevel () - 1;

			btwifichapterButtons[i].brodcastCollider.GetComponent<Collider>().enabled = enable;
			btwifichapterButtons[i].cover.SetActive(!enable);
			btwifichapterButtons[i].text.Text = Saver.Instance.GetLevelBestResult (i).ToString();
		}
	}

	void ConnectBTWiFiChapterDifficultyPopupButtons()
	{
		for (int i = 0; i < btwifiChapterDifficultyPopupButtons.Length; i++)
		{
			btwifiChapterDifficultyPopupButtons[i].brodcastCollider.Input += BTWiFiChapterDifficultyPopupButtonInput;
		}
	}
	
	void DisconnectBTWiFiChapterDifficultyPopupButtons()
	{
		for (int i = 0; i < btwifiChapterDifficultyPopupButtons.Length; i++)
		{
			btwifiChapterDifficultyPopupButtons[i].brodcastCollider.Input -= BTWiFiChapterDifficultyPopupButtonInput;
		}
	}

	/// <summary>
	/// Fills score and stars for each difficulty row except the last, Back. The rows are left
	/// visible.
	/// </summary>
	void DisplayBTWiFiChapterDifficultyPopup()
	{
		if (currentBoard != MenuBorads.BTWiFiChapterSelect)
			return;

		ConnectBTWiFiChapterDifficultyPopupButtons();
		btwifiChapterDifficultyPopup.SetActive(true);
		for (int i = 0; i < btwifiChapterDifficultyPopupButtons.Length - 1; i++)
		{
			btwifiChapterDifficultyPopupButtons[i].text.Text = Saver.Instance.GetLevelResults((Enums.Difficulty)i, Saver.buildIndex2level(Saver.Instance.sceneToLoad)).score.ToString();
			for (int j = 0; j < btwifiChapterDifficultyPopupButtons[i].stars.Length; j++)
			{
				btwifiChapterDifficultyPopupButtons[i].stars[j].SetActive(j < Saver.Instance.GetLevelResults((Enums.Difficulty)i, Saver.buildIndex2level(Saver.Instance.sceneToLoad)).starsCount);
			}
		}
	}
	
	void HideBTWiFiChapterDifficultyPopup()
	{
		if (currentBoard != MenuBorads.BTWiFiChapterSelect)
			return;

		DisconnectBTWiFiChapterDifficultyPopupButtons();
		btwifiChapterDifficultyPopup.SetActive(false);
	}

	void BTWiFiChapterDifficultyPopupButtonInput(InputPhase inputPhase, BroadcastCollider brodcastCollider)
	{
		if (currentBoard != MenuBorads.BTWiFiChapterSelect)
			return;
		
		if (inputPhase == InputPhase.Began)
		{
			for (int i = 0; i < btwifiChapterDifficultyPopupButtons.Length; i++)
			{
				if (btwifiChapterDifficultyPopupButtons[i].brodcastCollider.Equals(brodcastCollider))
				{
					BTWiFiChapterDifficultyPopupButtonAction((ChapterDifficultyPopupButtons)i);
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Each difficulty choice stores the difficulty and goes straight to BrodcastData, which
	/// deletes the save game and loads. Back closes the popup.
	/// </summary>
	void BTWiFiChapterDifficultyPopupButtonAction(ChapterDifficultyPopupButtons button)
	{
		if (currentBoard != MenuBorads.BTWiFiChapterSelect)
			return;

		switch (button)
		{
		case ChapterDifficultyPopupButtons.Easy:
			Saver.Instance.difficulty = Enums.Difficulty.Easy;
			BrodcastData();
			break;
		case ChapterDifficultyPopupButtons.Normal:
			Saver.Instance.difficulty = Enums.Difficulty.Normal;
			BrodcastData();
			break;
		case ChapterDifficultyPopupButtons.Hard:
			Saver.Instance.difficulty = Enums.Difficulty.Hard;
			BrodcastData();
			break;
		case ChapterDifficultyPopupButtons.Chopin:
			Saver.Instance.difficulty = Enums.Difficulty.Chopin;
			BrodcastData();
			break;
		case ChapterDifficultyPopupButtons.Back:
			audioSource.PlayOneShot(outClip);
			HideBTWiFiChapterDifficultyPopup();
			break;
		}
	}


    /// <summary>
    /// Public refresh after results change. Only a chapter board that is on show is redrawn, but
    /// movie availability is always reapplied.
    /// </summary>
    public void OnLevelResultsChanged()
    {
        if (currentBoard == MenuBorads.ChapterSelect)
            SetChapterButtons();
		if (currentBoard == MenuBorads.BTWiFiChapterSelect)
			SetBTWiFiChapterButtons();

        SetMoviesSelection();
    }
    
    public override void ConfigureDisplay(WiiUDisplayMode mode)
    {
        base.ConfigureDisplay(mode);
    }

    public void SetCamerasEnable(bool state)
    {
        return;
    }

	/// <summary>
	/// The shared exit for every game start. Input is disabled so no other menu action can run
	/// during the fade, then the screen fades out with OnFadeFinished as the callback.
	/// </summary>
	private void LoaderScene()
	{	
		TraceCollider.Instance.DisableInput ();
		fadeScript.StartFade (Fade.FadeMode.Out, false, OnFadeFinished);
	}
	/// <summary>
	/// After the fade, shows the loader overlay and loads the loading level asynchronously. The
	/// level actually wanted is left in Saver.Instance.sceneToLoad.
	/// </summary>
	private void OnFadeFinished()
	{
		SceneLoader.Instance.Show ();
		SceneLoader.Instance.LoadLevelAsync ((int)Enums.LevelIndex.Loading);
	}
}
