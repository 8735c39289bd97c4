/*
 * Runs the in-game HUD and end-of-round flow of a note-catching level played to music, for one
 * player or two networked players. Gameplay code elsewhere calls the score, combo, queue and
 * advantage methods, and those methods update plain counters and fields. Each frame, LateUpdate
 * eases the multiplier and advantage bars toward those fields, handles a pending pause request and
 * checks the special-event trigger. In two-player mode each local advantage change is sent to the
 * peer as the opposite command, and DispatchNetworkMessage applies incoming commands without
 * echoing them back. When the music ends, ShowStatistics branches into the one-player popup
 * sequence or the two-player summary exchange. Write and Read persist the round state in one fixed
 * field order so a level can be resumed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine.EventSystems;

/// <summary>
/// Scene singleton MonoBehaviour that owns the round's HUD state and end screens; through
/// ISaveGameSupport its counters and bar positions are saved and restored mid-level.
/// </summary>
public class GameGUI : MonoBehaviour, ISaveGameSupport
{
	/// <summary>
	/// Guards Initialize so its body runs once, even though Awake, Start and the Instance getter
	/// all call it.
	/// </summary>
	protected bool _initialized = false;
	
    /// <summary>
    /// Round phase. Play and Pause swap through PauseGameNow and ShowToPlayersPausePopup. End is
    /// set when statistics are shown, and neither toggle has a case for it, so pausing does nothing
    /// after the round ends.
    /// </summary>
    public enum GameState
    {
        Play,
        Pause,
        End
    }
	
	public GameState gameState;
    public MultiplayerGameScene multiplayerScene;

    public MultiplayerMessagePanel messagePanel;

    /// <summary>
    /// Index into specialBackgroungs for the next special animation; FigureSpecialCoroutine
    /// advances it after each special and wraps it to 0 after the last entry.
    /// </summary>
    private int currentSpecialBackground = 0;
	
	/// <summary>
	/// Raw score before the difficulty multiplier; scoreToSave is derived from it when the round
	/// ends.
	/// </summary>
	private int totalScore = 0;
    
	/// <summary>
	/// Queued notes counted since the last multiplier step; IncreaseQueueNoteCount restarts it at 0
	/// each time it reaches queueNoteLimit, and ResetMultiplier clears it.
	/// </summary>
	private int queueNoteCount = 0;
	private readonly int queueNoteLimit = 10;
	
	public Animation totalScoreAnimationComponent;
	public SpriteText totalScoreSpriteText;
	
	public Animation bonusScoreAnimationComponent;
	public SpriteText bonusScoreSpriteText;
	
	public Animation perfectBounsAnimationComponent;
	public Animation excellentBonusAnimationComponent;
	
	public Sprite advantageGreenBar;
    public Transform advantagePointer;
    /// <summary>
    /// Player's share of the advantage bar, kept between 0 and 1 by the step methods, which skip a
    /// step rather than overshoot. 0.5 is even, and a value above 0.5 counts as a win in
    /// ShowOnePlayerStatistics, ShowTwoPlayersStatistcis and ShowPopup.
    /// </summary>
    public float advantagePercent = 0.5f;
    /// <summary>
    /// Step sizes for one increase and one decrease; SetOnePlayerGame and SetTwoPlayersGame
    /// overwrite some or all of these defaults from the difficulty and the level's note count.
    /// </summary>
    float advantageUpPercent = 0.01f;
    float advantageDownPercent = 0.02f;
    /// <summary>
    /// Cached local position of advantagePointer; only x changes, mapped linearly from
    /// advantagePercent onto minX..maxX. With the defaults, 0.5 gives -13.45 + 26.9 * 0.5 = 0 and
    /// 0.75 gives 6.725.
    /// </summary>
    Vector3 advantagePointerLPosition = new Vector3(0f, 0f, -0.25f);
    float advantagePointerMinX = -13.45f;
    float advantagePointerMaxX = 13.45f;
    /// <summary>
    /// Lerp speed used in LateUpdate. At 1, each frame closes Time.deltaTime of the remaining gap,
    /// about 1/60 of it at 60 frames per second. It is 0 while Time.timeScale is 0, so the bars
    /// hold still during a pause.
    /// </summary>
    float advantageLerpSpeed = 1f;

    public Sprite multiplierOrangeBar;
    /// <summary>
    /// Indicator meshes for multiplier steps 2 to 5. IncreaseMultiplier enables entry
    /// multiplierValue - 2, so the array needs at least four entries.
    /// </summary>
    public MeshRenderer[] multiplierXOnArray;
    /// <summary>
    /// Score multiplier from 1 to multiplierMaxValue. It rises one step per queueNoteLimit queued
    /// notes and goes back to 1 in ResetMultiplier.
    /// </summary>
    public int multiplierValue = 1;
    private readonly int multiplierMaxValue = 5;

    public Camera uiCamera;

    public MultiplayerAvatarPanel[] avatars;

    /// <summary>
    /// Target fill of the orange bar for each multiplier value. Read, Start and LateUpdate look it
    /// up with multiplierValue, so a value outside 1..5 throws KeyNotFoundException.
    /// </summary>
    readonly Dictionary<int, float> multiplierProgressDict = new Dictionary<int, float> { { 1, 0.2f }, { 2, 0.4f }, { 3, 0.6f }, { 4, 0.8f }, { 5, 1.0f } };
    float multiplierLerpSpeed = 1f;

    public Button playPauseButton;

    public Transform pausePopup;
    public Transform multiplayerPausePopup;

    public Transform winPopup;
    public GameObject winChopin;
    public GameObject loseChopin;

    public Transform losePopup;
    public MeshRenderer[] losePopupStars;

    /// <summary>
    /// End-of-round counters. Accuracy is caughtNoteAmount / releasedNoteAmount * 100, rounded and
    /// clamped to 0..100, so 45 caught of 60 released gives 75. bonusAmount counts bonus releases
    /// and can raise Saver.Instance.HighestCombo.
    /// </summary>
    int releasedNoteAmount = 0;
    int caughtNoteAmount = 0;
    int bonusAmount = 0;

    /// <summary>
    /// Visibility of the multiplayer pause popup, flipped by PauseMultiplayerGame; that popup does
    /// not change Time.timeScale.
    /// </summary>
    bool multiplayerPausePopupVisible = false;

    public Transform[] specialsEvents;
    public Camera cameraUI;
    
    public SingleplayerSummary singlePlayerSummary;
    public MultiplayerSummary multiplayerSummary;
    
    public EventSystem eventSystem;
    public Physics2DRaycaster physics2DRaycaster;
    
    public Fade fadeScript;
	
	/// <summary>
	/// First figure on each side in Scene.Instance. In the special animations, figure1 is the
	/// attacker when the local player wins and the victim when the opponent does.
	/// </summary>
	public BaseFigure figure1 { 
		get {
			return Scene.Instance.figure1[0];
		}
	}
	public BaseFigure figure2 { 
		get {
			return Scene.Instance.figure2[0];
		}
	}
	
	/// <summary>
	/// Every figure on each side; FigureSpecialCoroutine damages the whole array that holds the
	/// victim.
	/// </summary>
	public BaseFigure[] figures1 {
		get {
			return Scene.Instance.figure1;
		}
	}

	
	public BaseFigure[] figures2 {
		get {
			return Scene.Instance.figure2;
		}
	}
	
	public Special[] specialBackgroungs { 
		get {
			return NoteEmitter.Instance.specialBackgroungs;
		}
	}
	
	public GameObject[] SpecialCovers { 
		get {
			return NoteEmitter.Instance.specialCovers;
		}
	}

	/// <summary>
	/// Achievement progress counters; Write saves them, so progress carries over when a level is
	/// resumed.
	/// </summary>
	int perfectCount = 0;
	int goldCount = 0;
	int maestroChain = 0;

	/// <summary>
	/// Set when the matching achievement unlocks; saved and restored with the other state.
	/// </summary>
	bool goldA = false;
	bool excellentA = false;
	bool comboA = false;
	
	/// <summary>
	/// Stays true until the opponent's special fires in GenerateEventOnePlayer. DisplayWinPopup
	/// reads it in single-player mode to set Saver.Instance.OpponentWonSpecial.
	/// </summary>
	bool invictible = true;
	
	/// <summary>
	/// Set by the first one-player end-screen action, so next, play again and main menu together
	/// run at most one action. Only Read assigns it here besides those actions, so after one press
	/// the others return early.
	/// </summary>
	bool actionChoosen = false;

	/// <summary>
	/// Made non-interactive in Start past build index 55 outside multiplayer.
	/// </summary>
	public GameObject[] nextButtons;


    #region ISaveGameSupport implementation

    public bool CanWrite()
    {
        return true;
    }

    /// <summary>
    /// Serializes round state. Read must take the values back in exactly this order and with the
    /// same types, so a field added here needs a matching read at the same position.
    /// </summary>
    public void Write(GameBinaryWriter writer)
    {
		//state
		writer.Write(perfectCount);
		writer.Write(goldCount);
		writer.Write(maestroChain);
		
		writer.Write(goldA);
		writer.Write(excellentA);
		writer.Write(comboA);
		
		writer.Write(invictible);
		
		writer.Write(actionChoosen);
		
		writer.Write(currentSpecialBackground);
		
		writer.Write(totalScore);

        writer.Write(queueNoteCount);

        writer.Write(advantagePercent);
        writer.Write(advantageUpPercent);
        writer.Write(advantageDownPercent);
        writer.Write(advantagePointerLPosition);
        writer.Write(advantagePointerMinX);
        writer.Write(advantagePointerMaxX);
        writer.Write(advantageLerpSpeed);

        writer.Write(multiplierValue);
        writer.Write(multiplierLerpSpeed);

		// The displayed score text is stored apart from totalScore and Read restores it word for
		// word.
		writer.Write(totalScoreSpriteText.Text);
	}

    /// <summary>
    /// Restores state in Write's order, then snaps the bars and pointer to the loaded values.
    /// </summary>
    public void Read(GameBinaryReader reader)
    {
		//state
        perfectCount = reader.ReadInt32();
        goldCount = reader.ReadInt32();
        maestroChain = reader.ReadInt32();

        goldA = reader.ReadBoolean();
        excellentA = reader.ReadBoolean();
        comboA = reader.ReadBoolean();
		
        invictible = reader.ReadBoolean();

        actionChoosen = reader.ReadBoolean();

        currentSpecialBackground = reader.ReadInt32();

        totalScore = reader.ReadInt32();

        queueNoteCount = reader.ReadInt32();

        advantagePercent = reader.ReadSingle();
        advantageUpPercent= reader.ReadSingle();
        advantageDownPercent= reader.ReadSingle();
        advantagePointerLPosition= reader.ReadVector3();
        advantagePointerMinX= reader.ReadSingle();
        advantagePointerMaxX= reader.ReadSingle();
        advantageLerpSpeed= reader.ReadSingle();

        multiplierValue = reader.ReadInt32();
        multiplierLerpSpeed = reader.ReadSingle();

        totalScoreSpriteText.Text = reader.ReadString();

        // Pushes the restored values to the visuals at once, so the first frames after a load do
        // not ease slowly from stale bar positions.
        advantagePointerLPosition.x = advantagePointerMinX + (advantagePointerMaxX - advantagePointerMinX) * advantagePercent;

        // The multiplier bar's stored fill must be set before ProgressBar is called, because
        // LateUpdate later reads progressBar as the starting point of its lerp.
        multiplierOrangeBar.progressBar[(int)Sprite.ProgressDirection.Top] = multiplierProgressDict[multiplierValue];
        multiplierOrangeBar.ProgressBar(Sprite.ProgressDirection.Top, multiplierOrangeBar.progressBar[(int)Sprite.ProgressDirection.Top]);

        advantageGreenBar.progressBar[(int)Sprite.ProgressDirection.Right] = advantagePercent;
        advantageGreenBar.ProgressBar(Sprite.ProgressDirection.Right, advantageGreenBar.progressBar[(int)Sprite.ProgressDirection.Right]);
        advantagePointer.localPosition = advantagePointerLPosition;
    }

    /// <summary>
    /// Sets which layers the 2D raycaster reports pointer events for.
    /// </summary>
    public void SetPhysicsLayer(int layerMask)
    {
        physics2DRaycaster.eventMask = layerMask;
    }

    public void SetInputSystemActive(bool state)
    {
    }

    public void InitializeAfterLoad()
    {
    }
    #endregion
	
	/// <summary>
	/// Lazy singleton. On first access it searches the scene for a GameGUI, runs Initialize on it
	/// and caches it. While none exists it returns null and searches again on the next call.
	/// </summary>
	public static GameGUI Instance {
        get {
			if(instance==null)
			{
				instance = (GameGUI) FindObjectOfType(typeof(GameGUI));
				if(instance==null) return null; 
				instance.Initialize();
			}		
			return instance;
		}
    }
	
	private static GameGUI instance = null;

    /// <summary>
    /// playerId indexes avatars directly, so it must be a valid index into that array.
    /// </summary>
    public void UpdateSkillChange(int playerId, int skillChange)
    {
        avatars[playerId].UpdateSkillChange(skillChange);
    }

    /// <summary>
    /// Awake sets the singleton through Initialize before any scene object's Start runs. It then
    /// sizes the canvas and falls back to a scene search when multiplayerScene is not assigned in
    /// the inspector.
    /// </summary>
    void Awake()
    {
        Initialize();
        AdjustCanvasSize();

        if (multiplayerScene == null)
            multiplayerScene = FindObjectOfType<MultiplayerGameScene>();        
    }

    /// <summary>
    /// Fits the camera's RectTransform to its orthographic view: height is twice orthographicSize
    /// and width is height times aspect, so size 5 at 16:9 gives 10 by about 17.78 units.
    /// </summary>
    void AdjustCanvasSize()
    {
        float height = 2f * cameraUI.orthographicSize;
        float width = height * cameraUI.aspect;

        RectTransform rt = cameraUI.GetComponent<RectTransform>();	

        rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
        rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
    }

    /// <summary>
    /// Caches Fade.Instance and sets instance to this, so the first GameGUI to initialize becomes
    /// the singleton however it was reached.
    /// </summary>
    private void Initialize() 
    {
		if(_initialized) return;
		_initialized = true;

        fadeScript = Fade.Instance;

        instance = this;
    }

	/// <summary>
	/// Unlocks the achievement exactly on the third gold catch; later catches only keep counting.
	/// </summary>
	public void goldCatch()
	{
		goldCount++;
		if (goldCount == 3)
		{
			goldA = true;
			Platform.Current.UnlockGooglePlayAchievement(Achievements.GoldDigger);
		}
	}

	/// <summary>
	/// Clears both the local chain used for achievements and the combo tracked by GameStats.
	/// </summary>
	public void resetCombo()
	{
		maestroChain = 0;
		GameStats.Instance.ResetCombo();
	}

	/// <summary>
	/// The equality checks at 50 and 100 make each unlock call happen once per unbroken chain;
	/// resetCombo sets the chain back to 0.
	/// </summary>
	public void addToCombo()
	{
		GameStats.Instance.AddToCombo();
		maestroChain++;
		if (maestroChain == 50)
		{
			excellentA = true;
			Platform.Current.UnlockGooglePlayAchievement(Achievements.MasterOfTheNotes);
		}
		else if (maestroChain == 100)
		{
			comboA = true;
			Platform.Current.UnlockGooglePlayAchievement(Achievements.CCCCOMBO_BREAKER);
		}
	}

	/// <summary>
	/// This check uses &gt;=, so the unlock call repeats on every perfect note from the third on.
	/// </summary>
	public void IncreasePerfectNoteCount()
	{
		perfectCount++;
		if (perfectCount >= 3)
			Platform.Current.UnlockGooglePlayAchievement(Achievements.OCD);
	}

    /// <summary>
    /// Runs after Awake. It publishes this object to NoteEmitter, resets the multiplier without
    /// changing advantage, and collapses every popup and summary to zero scale. It hides the
    /// special backgrounds and covers, applies the mode's setup, snaps the bars to their starting
    /// values, then fades in.
    /// </summary>
    IEnumerator Start()
    {
        Initialize();

        NoteEmitter.gameUIInstance = instance;

        ResetMultiplier(false);

        // Zero x and y scale hides a popup while it stays active, so the keyframe scale animations
        // can later grow it to 1.
        var popupStartSize = new Vector3(0f, 0f, 1f);


        pausePopup.gameObject.SetActive(true);
        pausePopup.localScale = popupStartSize;
        multiplayerPausePopup.localScale = popupStartSize;
        winPopup.localScale = popupStartSize;
        losePopup.localScale = popupStartSize;
        
        multiplayerSummary.transform.localScale = popupStartSize;
        singlePlayerSummary.transform.localScale = popupStartSize;

        multiplayerSummary.gameObject.SetActive(false);
        singlePlayerSummary.gameObject.SetActive(false);

        winChopin.SetActive(false);
        loseChopin.SetActive(false);

        messagePanel.gameObject.SetActive(false);

		uiCamera.enabled = true;
		
		GameObject go = GameObject.FindGameObjectWithTag("SpecialCamera");
        if (go != null && go.GetComponent<Camera>() != null)
            go.GetComponent<Camera>().enabled = true;

        for (int i = 0; i < specialBackgroungs.Length; i++)
        {
            specialBackgroungs[i].gameObject.SetActive(false);
        }

		initAchievement();
		
        SetSpecialCoversVisible(false);

        // The setup methods derive step sizes from advantagePercent, so they see its starting
        // value, 0.5 unless the inspector changes it.
        switch (Saver.Instance.Mode)
        {
            case GameMode.SinglePlayer:
            case GameMode.ChapterSelect:             
                SetOnePlayerGame();
                break;

            case GameMode.Multiplayer:               
                SetTwoPlayersGame();
                break;
        }

        advantagePointerLPosition.x = advantagePointerMinX + (advantagePointerMaxX - advantagePointerMinX) * advantagePercent;

        multiplierOrangeBar.progressBar[(int)Sprite.ProgressDirection.Top] = multiplierProgressDict[multiplierValue];
        multiplierOrangeBar.ProgressBar(Sprite.ProgressDirection.Top, multiplierOrangeBar.progressBar[(int)Sprite.ProgressDirection.Top]);

        advantageGreenBar.progressBar[(int)Sprite.ProgressDirection.Right] = advantagePercent;
        advantageGreenBar.ProgressBar(Sprite.ProgressDirection.Right, advantageGreenBar.progressBar[(int)Sprite.ProgressDirection.Right]);
        advantagePointer.localPosition = advantagePointerLPosition;

        // Past build index 55, outside multiplayer, the next buttons become non-interactive.
        if (Application.loadedLevel > 55 && Saver.Instance.Mode != GameMode.Multiplayer)
            for (int i = 0; i < nextButtons.Length; i++)
                nextButtons[i].GetComponent<GUIButton>().interactable = false;

        // Two frames pass between preparing and starting the fade-in; OnFadeFinished runs when the
        // fade completes.
        PrepareFade(Fade.FadeMode.In);
		yield return 0;
		yield return 0;
		StartFade(Fade.FadeMode.In, true, OnFadeFinished);
    }

    /// <summary>
    /// In multiplayer, the emitter is told the game is ready only once the fade-in has finished.
    /// </summary>
    void OnFadeFinished()
    {
		if (Saver.Instance.Mode == GameMode.Multiplayer)
			NoteEmitter.Instance.OnGameReady();
    }

    /// <summary>
    /// Prepares the shared Fade instance before Start calls StartFade.
    /// </summary>
    void PrepareFade(Fade.FadeMode mode, bool resume = false)
    {
        fadeScript.Prepare(Fade.FadeMode.In, resume);
    }

    /// <summary>
    /// _fadeCounter counts pending fade completions. StartFade sets it to 1 and onFin runs the
    /// stored callback when it reaches 0, so each StartFade fires its callback once. A new
    /// StartFade replaces any callback still pending.
    /// </summary>
    Action _fadeAction;
    int _fadeCounter = 0;

    /// <summary>
    /// inputLocked mirrors whether the EventSystem is off. pauseRequest is set by the pause button
    /// and Escape and consumed in LateUpdate. endOfMusicReceived and EndGameReady track the
    /// two-player end-of-round handshake.
    /// </summary>
    bool inputLocked = false;
    bool pauseRequest = false;
    public bool endOfMusicReceived = false;
    public bool EndGameReady = false;

    /// <summary>
    /// The running pause popup animation. Each toggle stops it before building a new one, so a show
    /// and a hide never drive the same popup at once.
    /// </summary>
    SequenceKeyFrame pausePopupSeqKeyFrame;

    public void StartFade(Fade.FadeMode mode, bool resume = false, Action onFinished = null)
    {
		_fadeAction = onFinished;
		_fadeCounter = 1;

        fadeScript.StartFade(mode, resume, onFin);
    }

    void onFin()
    {
		_fadeCounter--;
		if (_fadeCounter == 0)
		{
			if(_fadeAction != null) _fadeAction();
		}
    }

    void AttachInput()
    {
    }

    /// <summary>
    /// Toggling the EventSystem switches all UI input on or off at once; trace input is gated
    /// separately through TraceCollider.
    /// </summary>
    public void EnableInput()
    {
        eventSystem.enabled = true;
		inputLocked = false;
    }

    public void DisableInput()
    {
        eventSystem.enabled = false;
		inputLocked = true;
    }

    /// <summary>
    /// Stores the chosen screen setup in Saver.
    /// </summary>
    void padButton_Click(Button source)
    {
        Saver.Instance.SetDisplayConfig(WiiUDisplayMode.GamePadOnly);
    }

    void tvpadButton_Click(Button source)
    {
        Saver.Instance.SetDisplayConfig(WiiUDisplayMode.GamePadAndTV);
    }

    void displayButton_Click(Button source)
    {
    }

	/// <summary>
	/// Public entry points for UI buttons; each action routes by Saver.Instance.peer to its
	/// one-player or two-player form.
	/// </summary>
	public void OnPlayPauseButtonPressed()
	{
		PlayPauseButtonAction();
	}
	
    public void OnNextButtonPressed()
    {
        NextButtonAction();
    }
	
	public void OnMenuButtonPressed()
	{
		MainMenuButtonAction();
	}
	
	public void OnPlayAgainButtonAction()
	{
		PlayAgainButtonAction();
	}

    void MainMenu_Input(Button source)
    {
        MainMenuButtonAction();
    }

    void PlayAgain_Input(Button source)
    {
        PlayAgainButtonAction();
    }

    void Next_Input(Button source)
    {
        NextButtonAction();
    }

    /// <summary>
    /// Derives advantage steps from the level's note count. With advantagePercent 0.5 and 100 Easy
    /// notes, up is 0.5 / 100 * 2 = 0.01 and down is 0.005, so 50 increases take the bar from 0.5
    /// to 1. Normal, Hard and Chopin keep the default down step. Avatars are hidden in one-player
    /// mode.
    /// </summary>
    void SetOnePlayerGame()
    {
        switch (Saver.Instance.difficulty)
        {
            case Enums.Difficulty.Easy:                
                advantageUpPercent = advantagePercent / NoteEmitter.Instance.noteAmount[(int)Enums.Difficulty.Easy] * 2f;
                advantageDownPercent = advantagePercent / NoteEmitter.Instance.noteAmount[(int)Enums.Difficulty.Easy];
                break;

            case Enums.Difficulty.Normal:                   
                advantageUpPercent = advantagePercent / NoteEmitter.Instance.noteAmount[(int)Enums.Difficulty.Normal] * 2f;
                break;

            case Enums.Difficulty.Hard:                
                advantageUpPercent = advantagePercent / NoteEmitter.Instance.noteAmount[(int)Enums.Difficulty.Hard] * 2f;
                break;

            case Enums.Difficulty.Chopin:                
                advantageUpPercent = advantagePercent / NoteEmitter.Instance.noteAmount[(int)Enums.Difficulty.Chopin];
                break;
        }
        for (var i = 0; i < avatars.Length; i++)
        {
            avatars[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Clears the end-of-music flag, shows the pause button and keeps the summary buttons off until
    /// the round ends. For every difficulty it sets up and down steps to equal values. A local
    /// change and the peer's opposite change therefore move by the same amount, and the two bars
    /// stay mirrored except when a step is skipped at 0 or 1.
    /// </summary>
    void SetTwoPlayersGame()
    {
		endOfMusicReceived = false;
		
        playPauseButton.gameObject.SetActive(true);

        multiplayerSummary.SetButtonsEnabled(false);

        // The two avatar backgrounds always get opposite values, with avatars[0] true on the lobby
        // owner.
        avatars[0].SetBackgroundColor(multiplayerScene.multiManager.ImLobbyOwner ? true : false);
        avatars[1].SetBackgroundColor(multiplayerScene.multiManager.ImLobbyOwner ? false : true);

        switch (Saver.Instance.difficulty)
        {
            case Enums.Difficulty.Easy:                
                advantageUpPercent = advantagePercent / NoteEmitter.Instance.noteAmount[(int)Enums.Difficulty.Easy];
                advantageDownPercent = advantagePercent / NoteEmitter.Instance.noteAmount[(int)Enums.Difficulty.Easy];
                break;

            case Enums.Difficulty.Normal:            
                advantageUpPercent = advantagePercent / NoteEmitter.Instance.noteAmount[(int)Enums.Difficulty.Normal];
                advantageDownPercent = advantagePercent / NoteEmitter.Instance.noteAmount[(int)Enums.Difficulty.Normal];
                break;

            case Enums.Difficulty.Hard:
                // Hard and Chopin double the step; with 200 notes that is 0.5 / 200 * 2 = 0.005
                // per change.
                advantageUpPercent = advantagePercent / NoteEmitter.Instance.noteAmount[(int)Enums.Difficulty.Hard] * 2f;
                advantageDownPercent = advantagePercent / NoteEmitter.Instance.noteAmount[(int)Enums.Difficulty.Hard] * 2f;
                break;

            case Enums.Difficulty.Chopin:                
                advantageUpPercent = advantagePercent / NoteEmitter.Instance.noteAmount[(int)Enums.Difficulty.Chopin] * 2f;
                advantageDownPercent = advantagePercent / NoteEmitter.Instance.noteAmount[(int)Enums.Difficulty.Chopin] * 2f;
                break;
        }

        multiplayerSummary.ClearValues();
		

        for (var i = 0; i < avatars.Length; i++)
        {
            avatars[i].gameObject.SetActive(true);
        }
    }

    public void StartBroadcastingData()
    {
    }

    public void StopBroadcastingData()
    {
    }

    /// <summary>
    /// Decodes a raw packet whose first four bytes hold the event code, read with BitConverter in
    /// the machine's byte order; a null packet or one shorter than four bytes is dropped. Each
    /// advantage event calls both the server and client helpers, and each helper returns unless
    /// Saver.Instance.peer matches, so only one of them acts.
    /// </summary>
    void DataReceived(byte[] data)
    {
        if (data == null || data.Length < 4)
            return;

        var networkEvent = System.BitConverter.ToInt32(data, 0);

        switch (networkEvent)
        {
            // On the client, the decrease helper adds and the increase helper subtracts, so
            // DECREASE_ADVANTAGE lowers the server's value and raises the client's.
            case (int)NetworkEvents.DECREASE_ADVANTAGE:
                DecreaseServerAdventage(false);
                DecreaseClientAdventage(false);
                break;

            case (int)NetworkEvents.INCREASE_ADVANTAGE:
                IncreaseServerAdventage(false);
                IncreaseClientAdventage(false);
                break;

            case (int)NetworkEvents.SEND_EVENT:
                break;

            case (int)NetworkEvents.SHOW_PAUSE_POPUP:
                ShowToPlayersPausePopup();
                break;

            case (int)NetworkEvents.NEXT_BUTTON_PRESSED:
                NextTwoPlayersButtonAction(false);
                break;

            case (int)NetworkEvents.PLAY_AGAIN_BUTTON_PRESSED:
                PlayAgainTwoPlayersButtonAction(false);
                break;

            // WON_SPECIAL plays figure1 attacking figure2, and LOST_SPECIAL plays the reverse.
            case (int)NetworkEvents.WON_SPECIAL:
                StartCoroutine(FigureSpecialCoroutine(figure1, figure2));
                break;

            case (int)NetworkEvents.LOST_SPECIAL:
                StartCoroutine(FigureSpecialCoroutine(figure2, figure1));
                break;
        }
    }
	
	/// <summary>
	/// Applies commands from the peer. Advantage commands call the public methods with
	/// networkSource true so nothing is sent back; sending would make the two devices bounce the
	/// change between them without end.
	/// </summary>
	public void DispatchNetworkMessage(PlayerUpdateMessage message)
	{
		switch(message.command)
			{
			case PlayerUpdateCommand.DecreaseAdvantage:
				OnNetworkDecreaseAdvantage();
				break;
			
			case PlayerUpdateCommand.IncreaseAdvantage:
				OnNetworkIncreaseAdvantage();
				break;
			
			case PlayerUpdateCommand.Event:
				break;
			
			case PlayerUpdateCommand.Pause:
				OnNetworkPause();
				break;
			
			case PlayerUpdateCommand.PlayNext:
				OnNetworkPlayNext();
				break;
			
			case PlayerUpdateCommand.PlayAgain:
				OnNetworkPlayAgain();
				break;
			
			case PlayerUpdateCommand.WonAttack:
				OnNetworkWonAttack();
				break;
			
			case PlayerUpdateCommand.LostAttack:
				OnNetworkLostAttack();
				break;

			case PlayerUpdateCommand.EndOfMusic:
				OnEndOfMusic();
				break;
			}
		
	}
	
	/// <summary>
	/// Records that the music end was seen, and a non-owner forwards EndOfMusic to the owner.
	/// Statistics appear from whichever of this method and ShowStatistics runs second: here if the
	/// local state is already End, there if this flag is already set.
	/// </summary>
	public void OnEndOfMusic()
	{
		endOfMusicReceived = true;
		if (!multiplayerScene.multiManager.ImLobbyOwner)
        {
			if (DebuggerLog.GlobalLog) Debug.Log("Not owner, sent update");
			multiplayerScene.SendPlayerUpdate(PlayerUpdateCommand.EndOfMusic);
		}
		
		if (gameState == GameState.End)
        {
			if (DebuggerLog.GlobalLog) Debug.Log("Show Two PLayer Statistics");
            ShowTwoPlayersStatistcis();
        }
	}
	
	void OnNetworkWonAttack()
	{
		StartCoroutine(FigureSpecialCoroutine(figure1, figure2));
	}
	
	void OnNetworkLostAttack()
	{
		StartCoroutine(FigureSpecialCoroutine(figure2, figure1));
	}
	
	
	void OnNetworkPlayAgain()
	{
	}
	
	
	void OnNetworkPlayNext()
	{
	}
	
	
	void OnNetworkPause()
	{
	}
	
	
	void OnNetworkIncreaseAdvantage()
	{
		IncreaseAdvantage(true);
	}
	
	
	void OnNetworkDecreaseAdvantage()
	{
		DecreaseAdvantage(true);
	}

    /// <summary>
    /// Each helper applies one step only when this device's peer role matches and the result stays
    /// within 0..1.
    /// </summary>
    void IncreaseServerAdventage(bool sendData)
    {
        if (Saver.Instance.peer != Enums.Peer.Server)
            return;

        if (advantagePercent + advantageUpPercent <= 1f)
            advantagePercent += advantageUpPercent;
    }

    void DecreaseServerAdventage(bool sendData)
    {
        if (Saver.Instance.peer != Enums.Peer.Server)
            return;

        if (advantagePercent - advantageDownPercent >= 0f)
            advantagePercent -= advantageDownPercent;
    }

    void IncreaseClientAdventage(bool sendData)
    {
        if (Saver.Instance.peer != Enums.Peer.Client)
            return;

        if (advantagePercent - advantageDownPercent >= 0f)
            advantagePercent -= advantageDownPercent;
    }

    void DecreaseClientAdventage(bool sendData)
    {
        if (Saver.Instance.peer != Enums.Peer.Client)
            return;

        if (advantagePercent + advantageUpPercent <= 1f)
            advantagePercent += advantageUpPercent;
    }

    /// <summary>
    /// Same Play and Pause toggle as PauseGameNow, triggered by a SHOW_PAUSE_POPUP packet. It does
    /// not check that music is playing and does not record timeSamples.
    /// </summary>
    void ShowToPlayersPausePopup()
    {
        switch (gameState)
        {
            case GameState.Play:
                gameState = GameState.Pause;
                if (pausePopupSeqKeyFrame != null)
                    Animate.Instance.StopKeyFrame(pausePopupSeqKeyFrame);
                NoteEmitter.Instance.musicAudioSource.Pause();
                Time.timeScale = 0f;
                pausePopup.gameObject.SetActive(true);
                pausePopupSeqKeyFrame =
                new SequenceKeyFrame(0, 
                    new SimultaneousKeyFrame(1,
                        new NPScaleToLocalX(2, pausePopup, 1f, 0.5f, Ease.EaseOutBounce),
                        new NPScaleToLocalY(3, pausePopup, 1f, 0.5f, Ease.EaseOutBounce)
                        )
                    );
                Animate.Instance.StartKeyFrame(pausePopupSeqKeyFrame);
                break;

            case GameState.Pause:
                gameState = GameState.Play;
                if (pausePopupSeqKeyFrame != null)
                    Animate.Instance.StopKeyFrame(pausePopupSeqKeyFrame);
                pausePopupSeqKeyFrame =
                new SequenceKeyFrame(0,
                    new SimultaneousKeyFrame(1,
                        new NPScaleToLocalX(2, pausePopup, 0f, 0.5f, Ease.EaseInBack),
                        new NPScaleToLocalY(3, pausePopup, 0f, 0.5f, Ease.EaseInBack)
                        ),
                        new InvokeDelagate(4, PausePopupAnimationFinished)
                    );
                Animate.Instance.StartKeyFrame(pausePopupSeqKeyFrame);
                break;
        }
    }

    /// <summary>
    /// Computes the final score and stars, fills the local half of the summary, sends the same
    /// numbers to the peer and posts the leaderboard score. It then starts ShowPopup, which waits
    /// for the peer's numbers. The endgame record and the defeat achievement count a win as
    /// advantagePercent above 0.5.
    /// </summary>
    public void ShowTwoPlayersStatistcis()
    {
		// scoreToSave is the raw score times the difficulty's multiplier, rounded; 12000 points
		// with a multiplier of 1.5 gives 18000.
		scoreToSave = Mathf.RoundToInt((float)totalScore * Saver.Instance.difficultyMultiplier[(int)Saver.Instance.difficulty]);

        // One star for each rankPercent threshold met by the raw score's percentage of the
        // difficulty's maximum. With thresholds 30, 60 and 90, 7000 of 10000 points is 70 percent
        // and passes two. The stars are added to starCountToSave rather than replacing it.
        for (var i = 0; i < Saver.Instance.rankPercent.Length; i++)
            if ((float)totalScore / (float)NoteEmitter.Instance.maxScoreValue[(int)Saver.Instance.difficulty] * 100f >= Saver.Instance.rankPercent[i])
                starCountToSave++;

        multiplayerSummary.gameObject.SetActive(true);

        int accuracy = Mathf.Clamp(Mathf.RoundToInt((float)caughtNoteAmount / (float)releasedNoteAmount * 100f), 0, 100);

        multiplayerSummary.SetValuesPlayer1(scoreToSave, starCountToSave, accuracy, bonusAmount, caughtNoteAmount);
        multiplayerScene.SendRoundEndMessage(advantagePercent, scoreToSave, starCountToSave, accuracy, bonusAmount, caughtNoteAmount);
		
		MyScore = scoreToSave;
		PostScoreToLeaderBoard();
		
		StartCoroutine(ShowPopup());
		
		Saver.Instance.RegisterMultiplayerEndgame(advantagePercent > 0.5f, Saver.Instance.Player2Figure, starCountToSave, Saver.currentLevel);

        if (advantagePercent > 0.5f)
        {
           if(Saver.Instance.Player2Figure == Enums.Figure.Frederic || Saver.Instance.Player2Figure == Enums.Figure.FunkyChopin)
			{
				Platform.Current.UnlockGooglePlayAchievement(Achievements.DefeatFrederic);
			}
        }
		

		if (Saver.Instance.HasMultiStarsAchieved(3, 3)) {
			Platform.Current.UnlockGooglePlayAchievement(Achievements.TreeStarsTreeLevels);
		}
		
		if (Saver.Instance.HasDefeatedDifferentFiguresCount(15)) {
			Platform.Current.UnlockGooglePlayAchievement(Achievements.DefeatAllPeople);
		}
		
		if (Saver.Instance.HasDefeatedOnDifferentStages(13)) {
			Platform.Current.UnlockGooglePlayAchievement(Achievements.WinEveryStage);
		}
		
		 NoteEmitter.Instance.musicAudioSource.Stop();
    }
	
	/// <summary>
	/// Polls once a second until the peer's numbers arrive through OnGameEnded or
	/// MultiplayerManager.Instance.ChickenOut is set, then marks this client finished.
	/// </summary>
	IEnumerator ShowPopup()
	{
		while(!EndGameReady && !MultiplayerManager.Instance.ChickenOut)
        {
			yield return new WaitForSeconds(1f);
		}
		MultiplayerManager.Instance.setClientState(ClientState.GameFinished);

        // Settles a tie toward the lobby owner. At exactly 0.5 the owner steps up to 0.51 with a
        // 0.01 step, which counts as a win, while the other side steps down to 0.49. Each call
        // also sends the opposite command to the peer.
        if(advantagePercent <= 0.5f && advantagePercent >= 0f && MultiplayerManager.Instance.ImLobbyOwner)
            IncreaseAdvantage(false);

        if (advantagePercent <= 0.5f && advantagePercent >= 0f && !MultiplayerManager.Instance.ImLobbyOwner)
            DecreaseAdvantage(false);

        bool win;

        // Both branches show the matching figure after 0.4 seconds and start the score keyframe
        // about 4.5 seconds later; only the win branch plays the Musicality sound.
        if (advantagePercent > 0.5f)
        {
			winKeyFrame =
			new SequenceKeyFrame(0,
			new DelayKeyframe(6, 0.4f),
			new InvokeDelagate(7, DisplayWinChopin),
			new DelayKeyframe(11, 4.5f),
			new GUIScoreKeyFrame(12, 1));
			Animate.Instance.StartKeyFrame(winKeyFrame);
            
			win = true;
			Saver.Instance.PlaySFX(Enums.SFX.Musicality);
        }
        else
        {
			winKeyFrame =
			new SequenceKeyFrame(0,
			new DelayKeyframe(6, 0.4f),
			new InvokeDelagate(7, DisplayLostChopin),
			new DelayKeyframe(11, 4.5f),
			new GUIScoreKeyFrame(12, 1));
			Animate.Instance.StartKeyFrame(winKeyFrame);
			
			win = false;
        }
		
		// After three seconds the summary is scaled to full size. Its buttons are enabled for the
		// lobby owner only, unless ChickenOut is set. Input returns, a 20-second timeout starts,
		// and the match result goes to MultiplayerManager.
		yield return new WaitForSeconds(3f);
		
		if (!MultiplayerManager.Instance.ChickenOut) {
			multiplayerSummary.SetButtonsEnabled(multiplayerScene.multiManager.ImLobbyOwner);
		}
		multiplayerSummary.transform.localScale = new Vector3(1f, 1f, 1f);
		
		EnableInput();
		
		multiplayerSummary.ResumeTimeout(20f);
		
		MultiplayerManager.Instance.EndOfMatch(win);
	
	}
	
	int MyScore {get; set;}
	int OppScore {get; set;}
	
	/// <summary>
	/// Receives the peer's end-of-round numbers for the second half of the summary; setting
	/// EndGameReady releases the wait loop in ShowPopup.
	/// </summary>
	public void OnGameEnded(float advantage, int score, int stars, int accuracy, int comboAmount, int notesCatched)
	{
		EnableInput();
		
		multiplayerSummary.SetValuesPlayer2(score, stars, accuracy, comboAmount, notesCatched);
        multiplayerSummary.SetButtonsEnabled(multiplayerScene.multiManager.ImLobbyOwner);
		OppScore = score;
		
		EndGameReady = true;
		
		if(DebuggerLog.GlobalLog) Debug.LogWarning(string.Format("{0} vs {1}", advantagePercent, advantage));
	}

    /// <summary>
    /// Each listed build index posts scoreToSave to its own leaderboard, and other indices post
    /// nothing. Index 55 also unlocks NotEvenAScratch when Saver.Instance.OpponentWonSpecial is
    /// false. GrandComposer needs at least 95 percent of the Chopin difficulty's maximum, so a
    /// maximum of 100000 needs 95000.
    /// </summary>
    void PostScoreToLeaderBoard()
    {
        switch (Application.loadedLevel)
        {
            case 5:
                Platform.Current.ReportGooglePlayScore(Leaderboard.France, scoreToSave);
				break;
            case 45:
                Platform.Current.ReportGooglePlayScore(Leaderboard.Ireland, scoreToSave);
                break;
            case 10:
                Platform.Current.ReportGooglePlayScore(Leaderboard.Jamaica, scoreToSave);
                break;
            case 25:
                Platform.Current.ReportGooglePlayScore(Leaderboard.Japan, scoreToSave);
                break;
            case 30:
                Platform.Current.ReportGooglePlayScore(Leaderboard.Bollywood, scoreToSave);
                break;
            case 35:
                Platform.Current.ReportGooglePlayScore(Leaderboard.Istanbul, scoreToSave);
                break;
            case 40:
                Platform.Current.ReportGooglePlayScore(Leaderboard.Moscow, scoreToSave);
                break;
            case 20:
                Platform.Current.ReportGooglePlayScore(Leaderboard.NewYork, scoreToSave);
                break;
            case 50:
                Platform.Current.ReportGooglePlayScore(Leaderboard.Warsaw, scoreToSave);
                break;
            case 55:
                Platform.Current.ReportGooglePlayScore(Leaderboard.Warsaw2, scoreToSave);
				if ( !Saver.Instance.OpponentWonSpecial ) {
					
                    Platform.Current.UnlockGooglePlayAchievement(Achievements.NotEvenAScratch);
                }
                break;
            case 15:
                Platform.Current.ReportGooglePlayScore(Leaderboard.WildWildWest, scoreToSave);
                break;
            case 59:
                Platform.Current.ReportGooglePlayScore(Leaderboard.JapanBonus, scoreToSave);
                break;
            case 61:
                Platform.Current.ReportGooglePlayScore(Leaderboard.JapanBonusMariachi, scoreToSave);
                break;
            case 63:
                Platform.Current.ReportGooglePlayScore(Leaderboard.JapanBonusWitchDoctor, scoreToSave);
                break;
        }

        if (scoreToSave >= NoteEmitter.Instance.maxScoreValue[(int)Enums.Difficulty.Chopin] * 0.95f)
		{
            Platform.Current.UnlockGooglePlayAchievement(Achievements.GrandComposer);
		}
	}
	
	/// <summary>
	/// A non-owner first forwards the choice to the owner. The watchdog is disabled before the
	/// scene change, input is cut, the in-level save is deleted, and the Loading scene is requested
	/// only after the fade-out completes.
	/// </summary>
	public void OnMultiplaterMenuConfirmed()
    {
        if (!multiplayerScene.multiManager.ImLobbyOwner)
            multiplayerScene.SendNetworkMessage(GameNetworkMessage.MultiplayerMenu);
		
		multiplayerScene.multiManager.DisableWatchDog();
		multiplayerScene.multiManager.SetLoadingScene();
        multiplayerScene.BackToMenu();

        DisableInput();
		TraceCollider.Instance.DisableInput();
		
		Saver.Instance.sceneToLoad = (int)Enums.LevelIndex.MultiplayerMenu;
		FredericSaveGame.DeleteSaveGame();
		Fade.Instance.StartFade(Fade.FadeMode.Out, false, () => {
			SceneLoader.Instance.LoadLevelAsync((int)Enums.LevelIndex.Loading, false);
		});
	}

    /// <summary>
    /// Leaves the Google Play real-time room at once. After the fade-out it calls
    /// MultiplayerManager.Sepuku, then loads the Loading scene with the multiplayer menu as target.
    /// </summary>
    public void OnMultiplayerMenuButtonPressed()
    {
		multiplayerSummary.PauseTimeout();
		
        PlayGamesPlatform.Instance.RealTime.LeaveRoom();

        DisableInput();
        TraceCollider.Instance.DisableInput();
        Fade.Instance.StartFade(Fade.FadeMode.Out, false, () => {
			MultiplayerManager.Sepuku();
			Saver.Instance.sceneToLoad = (int)Enums.LevelIndex.MultiplayerMenu;
			SceneLoader.Instance.LoadLevelAsync((int)Enums.LevelIndex.Loading, false);
		});
    }
	
	/// <summary>
	/// Same sequence as the menu confirmation, but it reloads the current level through
	/// Saver.currentBuildLevel.
	/// </summary>
	public void OnMultiplayerPlayAgainConfirmed()
    {
        if (!multiplayerScene.multiManager.ImLobbyOwner)
            multiplayerScene.SendNetworkMessage(GameNetworkMessage.PlayAgain);

        multiplayerScene.NextScene();
		multiplayerScene.multiManager.DisableWatchDog();
		multiplayerScene.multiManager.SetLoadingScene();
		
		DisableInput();
		TraceCollider.Instance.DisableInput();
		
		Saver.Instance.sceneToLoad = (int)Saver.currentBuildLevel;
		FredericSaveGame.DeleteSaveGame();
		Fade.Instance.StartFade(Fade.FadeMode.Out, false, () => {
			SceneLoader.Instance.LoadLevelAsync((int)Enums.LevelIndex.Loading, false);
		});
    }
    /// <summary>
    /// Sends the request and freezes the summary timeout and input; the scene does not change here.
    /// </summary>
    public void OnMultiplayerPlayAgainButtonPressed()
    {
        multiplayerScene.SendNetworkMessage(GameNetworkMessage.PlayAgain);
		multiplayerSummary.PauseTimeout();
		DisableInput();
    }
	
	/// <summary>
	/// Picks the level after the current one in Enums.FredericLevel order, with two jumps:
	/// JapanBonusWitchDoctor yields the level one past France, and Ireland yields the one past
	/// Warsaw. Saver.level2buildIndex_multi then maps that level to a build index.
	/// </summary>
	public Enums.LevelIndex GetNextMultiplayerLevel()
	{
		var fredericLevel = Saver.currentLevel;
		
		switch (Saver.currentLevel)
		{
			case Enums.FredericLevel.JapanBonusWitchDoctor:
				fredericLevel = Enums.FredericLevel.France;
				break;
			case Enums.FredericLevel.Ireland:
				fredericLevel = Enums.FredericLevel.Warsaw;
				break;
		}
		
		fredericLevel += 1;
		return (Enums.LevelIndex)Saver.level2buildIndex_multi((int)fredericLevel);
	}

    /// <summary>
    /// Only the lobby owner advances when the presentation times out, so the request is sent from
    /// one side only.
    /// </summary>
    public void OnMultiplayerPresentationTimeout()
    {
        if (multiplayerScene.multiManager.ImLobbyOwner)
            OnMultiplayerNextButtonPressed();
    }
	
	/// <summary>
	/// Sends the request and freezes the summary timeout and input, mirroring the play-again
	/// request.
	/// </summary>
	public void OnMultiplayerNextButtonPressed()
    {
        multiplayerScene.SendNetworkMessage(GameNetworkMessage.NextLevel);
		multiplayerSummary.PauseTimeout();
		DisableInput();
    }
	
    /// <summary>
    /// Same sequence as the other confirmations, with the target taken from
    /// GetNextMultiplayerLevel.
    /// </summary>
    public void OnMultiplayerNextConfirmed()
    {
        if (!multiplayerScene.multiManager.ImLobbyOwner)
            multiplayerScene.SendNetworkMessage(GameNetworkMessage.NextLevel);

        multiplayerScene.NextScene();
		multiplayerScene.multiManager.DisableWatchDog();
		multiplayerScene.multiManager.SetLoadingScene();
		
		DisableInput();
		TraceCollider.Instance.DisableInput();
		
		Saver.Instance.sceneToLoad = (int)GetNextMultiplayerLevel();
		FredericSaveGame.DeleteSaveGame();
		Fade.Instance.StartFade(Fade.FadeMode.Out, false, () => {
			SceneLoader.Instance.LoadLevelAsync((int)Enums.LevelIndex.Loading, false);
		});
    }
	
    /// <summary>
    /// Chooses the next scene from this device's peer role, then loads it.
    /// </summary>
    void NextTwoPlayersButtonAction(bool sendData)
    {
		int level = Application.loadedLevel;
		
        switch (Saver.Instance.peer)
        {
			case Enums.Peer.Server:
				if (DebuggerLog.GlobalLog)
				{
					if (DebuggerLog.GlobalLog) Debug.Log("SERVER: ");
					if (DebuggerLog.GlobalLog) Debug.Log("Application.loadedLevel: " + level);
				}
                // The server moves two build indices forward when it has finished the next level
                // and the current index is below 58; otherwise it goes back to France. From index
                // 20 it checks buildIndex2level(21) and would load 22.
                if (level < 58 && Saver.Instance.IsLevelFinished(Saver.buildIndex2level(level + 1)))
                    Saver.Instance.sceneToLoad += 2;
                else
                    Saver.Instance.sceneToLoad = (int)Enums.LevelIndex.France;
				break;
			
			case Enums.Peer.Client:
				if (DebuggerLog.GlobalLog)
				{
					if (DebuggerLog.GlobalLog) Debug.Log("CLIENT: ");
					if (DebuggerLog.GlobalLog) Debug.Log("Application.loadedLevel: " + level);
				}
				// The client checks the next level against serverFinishedLevel instead of its own
				// progress.
				if (level < 58 && Saver.buildIndex2level(level + 1) <= Saver.Instance.serverFinishedLevel)
                    Saver.Instance.sceneToLoad += 2;
                else
                    Saver.Instance.sceneToLoad = (int)Enums.LevelIndex.France;
                break;
        }

        TwoPlayersLoadLevel();
    }

    /// <summary>
    /// Replays the level by setting the current build index as the target.
    /// </summary>
    void PlayAgainTwoPlayersButtonAction(bool sendData)
    {
        Saver.Instance.sceneToLoad = Application.loadedLevel;

        TwoPlayersLoadLevel();
    }

    /// <summary>
    /// Clears the peer role before loading the main menu.
    /// </summary>
    void MainMenuTwoPlayersButtonAction()
    {
        Saver.Instance.sceneToLoad = (int)Enums.LevelIndex.MainMenu;
        Saver.Instance.peer = Enums.Peer.None;

        TwoPlayersLoadLevel();
    }

    /// <summary>
    /// Deletes the in-level save and disconnects the emitter's extension events before requesting
    /// the Loading scene.
    /// </summary>
    void TwoPlayersLoadLevel()
    {
        FredericSaveGame.DeleteSaveGame();
        NoteEmitter.Instance.DisconnectGKExtensionEvents();
        SceneLoader.Instance.LoadLevelAsync((int)Enums.LevelIndex.Loading, false);
    }

    /// <summary>
    /// Deletes the in-level save, then shows the results for the current mode. In multiplayer the
    /// two-player summary appears only once end-of-music has arrived; otherwise OnEndOfMusic shows
    /// it later.
    /// </summary>
    public void ShowStatistics()
    {
        FredericSaveGame.DeleteSaveGame();

        switch (Saver.Instance.Mode)
        {
            case GameMode.SinglePlayer:
            case GameMode.ChapterSelect:
                ShowOnePlayerStatistics();
                break;

            case GameMode.Multiplayer:
                gameState = GameState.End;

                playPauseButton.gameObject.SetActive(false);
                TraceCollider.Instance.DisableInput();

                DisableInput();
                multiplayerScene.OnMusicEnded();
                if (endOfMusicReceived)
                    ShowTwoPlayersStatistcis();
                break;
        }
    }
	
	void NextButtonAction()
	{
		switch (Saver.Instance.peer)
        {
            case Enums.Peer.None:
                NextOnePlayerButtonAction();
                break;
           default:
                NextTwoPlayersButtonAction(true);
                break;
        }
	}
	
	void PlayAgainButtonAction()
	{
		switch (Saver.Instance.peer)
        {
            case Enums.Peer.None:
                PlayAgainOnePlayerButtonAction();
                break;

            default:
                PlayAgainTwoPlayersButtonAction(true);
                break;
		}
	}

    void MainMenuButtonAction()
    {
		switch (Saver.Instance.peer)
        {
            case Enums.Peer.None:
                MainMenuOnePlayerButtonAction();
                break;

            default:
                MainMenuTwoPlayersButtonAction();
                break;
        }
	}


    /// <summary>
    /// Called when a special event is due; the mode picks the handler.
    /// </summary>
    public void GenerateEvent()
    {
        if (Saver.Instance.Mode == GameMode.Multiplayer)
            GenerateEventTwoPlayers();
        else
            GenerateEventOnePlayer();
    }
	
    public void IncreaseReleasedNoteAmount()
    {
        releasedNoteAmount++;
    }

    public void IncreaseCaughtNoteAmount()
    {
        caughtNoteAmount++;
    }

    public void IncreaseBonusAmount()
    {
        bonusAmount++;
    }

    /// <summary>
    /// Updates the number, plays its animation and reports the total to GameStats. Pass combo false
    /// to keep the points out of the combo score, as the 1000-point special bonus does.
    /// </summary>
    public void IncreaseTotalScore(int additionalScore, bool combo = true)
    {
        totalScore += additionalScore;
        totalScoreSpriteText.Text = totalScore.ToString();		
		totalScoreAnimationComponent.Play();
		
		GameStats.Instance.SetTotalScore(totalScore);
		if(combo) 
			GameStats.Instance.AddComboScore(additionalScore);
    }

    /// <summary>
    /// Raises this side's advantage by one step if the result stays at or below 1. In multiplayer,
    /// a local change sends DecreaseAdvantage so the peer moves its own bar the other way.
    /// </summary>
    public void IncreaseAdvantage(bool networkSource = false)
    {
        if (advantagePercent + advantageUpPercent <= 1f)
            advantagePercent += advantageUpPercent;

        if (!networkSource && Saver.Instance.Mode == GameMode.Multiplayer)
            multiplayerScene.SendPlayerUpdate(PlayerUpdateCommand.DecreaseAdvantage);
    }

    /// <summary>
    /// Lowers advantage by one step if the result stays at or above 0; in multiplayer, a local
    /// change sends IncreaseAdvantage to the peer.
    /// </summary>
    public void DecreaseAdvantage(bool networkSource = false)
    {
        if (advantagePercent - advantageDownPercent >= 0f)
            advantagePercent -= advantageDownPercent;

        if (!networkSource && Saver.Instance.Mode == GameMode.Multiplayer)
		{
            multiplayerScene.SendPlayerUpdate(PlayerUpdateCommand.IncreaseAdvantage);
		}
       
    }

    /// <summary>
    /// Stops at multiplierMaxValue. Going from 1 to 2 lights entry 0, and going from 4 to 5 lights
    /// entry 3.
    /// </summary>
    public void IncreaseMultiplier()
    {
        if (multiplierValue == multiplierMaxValue)
            return;

        multiplierValue++;
        multiplierXOnArray[multiplierValue - 2].enabled = true;
    }

    /// <summary>
    /// Clears the combo, multiplier, queue count and indicators. Unless decreaseAdvantage is false,
    /// as in Start, it also costs one advantage step.
    /// </summary>
    public void ResetMultiplier(bool decreaseAdvantage = true)
    {
        resetCombo();
		
		multiplierValue = 1;
        queueNoteCount = 0;

        for (var i = 0; i < multiplierXOnArray.Length; i++)
            multiplierXOnArray[i].enabled = false;

        if (decreaseAdvantage)
            DecreaseAdvantage(false);
    }

    /// <summary>
    /// Every tenth call raises the multiplier and restarts the count. Each call also raises
    /// advantage and, in multiplayer, sends the opposite command to the peer.
    /// </summary>
    public void IncreaseQueueNoteCount()
    {
        queueNoteCount++;

        if (queueNoteCount == queueNoteLimit)
        {
            IncreaseMultiplier();
            queueNoteCount = 0;
        }
        
        IncreaseAdvantage(false);
    }

	
    /// <summary>
    /// Both bonus methods count the bonus, show the score and return the bonus clip's length, so a
    /// caller can wait until the animation ends.
    /// </summary>
    public float ReleasePerfectBonusScore(int score)
    {
        IncreaseBonusAmount();
		
		bonusScoreSpriteText.Text = score.ToString();
		
        perfectBounsAnimationComponent.Play();
		bonusScoreAnimationComponent.Play();
        return bonusScoreAnimationComponent.clip.length;
    }

    public float ReleaseExcellentBonusScore(int score)
    {
        IncreaseBonusAmount();
		
		bonusScoreSpriteText.Text = score.ToString();
		
        excellentBonusAnimationComponent.Play();
		bonusScoreAnimationComponent.Play();
        return bonusScoreAnimationComponent.clip.length;
    }

    /// <summary>
    /// Only sets a flag; LateUpdate performs the toggle once per frame, so several presses in one
    /// frame collapse into one toggle.
    /// </summary>
    private void PlayPauseButtonAction()
    {
		if(DebuggerLog.GlobalLog) Debug.Log("Request");
		pauseRequest = true;
    }
	
	/// <summary>
	/// Only starts a pause. From Pause it logs and ignores the call, and from End PauseGameNow does
	/// nothing.
	/// </summary>
	public void PauseGame(bool pauseSignal = false)
	{
		if (gameState != GameState.Pause)
		{
			if (DebuggerLog.GlobalLog) Debug.Log("Sending to PauseGameNow with immediate response");
			PauseGameNow(pauseSignal);
		}
		else
			if (DebuggerLog.GlobalLog) Debug.Log("Ignoring PauseGame request, current state: " + gameState);
	}

    /// <summary>
    /// Music sample position recorded at pause; -1 means none is held.
    /// </summary>
    int __timeSamples = -1;

    public int timeSamples {
		get {
			return __timeSamples;
		}
		set {
			__timeSamples = value;
		}
	}
    /// <summary>
    /// Swaps Play and Pause and animates the single-player pause popup.
    /// </summary>
    public void PauseGameNow(bool pauseSignal = false)
    {
		// Ignores the request while in Play if the music is not playing, such as before it starts
		// or after it finishes.
		if (gameState == GameState.Play && ! NoteEmitter.Instance.musicAudioSource.isPlaying)
			return;
		if (DebuggerLog.GlobalLog) Debug.Log("PauseGameNow: " + pauseSignal + ", currentState: " + gameState);
        switch (gameState)
        {
            case GameState.Play:
                pausePopup.gameObject.SetActive(true);
                gameState = GameState.Pause;
                if (pausePopupSeqKeyFrame != null)
                    Animate.Instance.StopKeyFrame(pausePopupSeqKeyFrame);
				
                // Stops scaled time for gameplay. Resuming depends on the hide animation reaching
                // PausePopupAnimationFinished, which sets timeScale back to 1.
                Time.timeScale = 0f;
				
				timeSamples = NoteEmitter.Instance.musicAudioSource.timeSamples;
                NoteEmitter.Instance.musicAudioSource.Pause();
				
                pausePopupSeqKeyFrame =
                new SequenceKeyFrame(0,
                    new SimultaneousKeyFrame(1,
                        new NPScaleToLocalX(2, pausePopup, 1f, 0.5f, Ease.EaseOutBounce),
                        new NPScaleToLocalY(3, pausePopup, 1f, 0.5f, Ease.EaseOutBounce)
                        )
                    );
                Animate.Instance.StartKeyFrame(pausePopupSeqKeyFrame);
                break;

            case GameState.Pause:
                gameState = GameState.Play;
                if (pausePopupSeqKeyFrame != null)
                    Animate.Instance.StopKeyFrame(pausePopupSeqKeyFrame);
                    
                pausePopupSeqKeyFrame =
                new SequenceKeyFrame(0,
                    new SimultaneousKeyFrame(1,
                        new NPScaleToLocalX(2, pausePopup, 0f, 0.5f, Ease.EaseInBack),
                        new NPScaleToLocalY(3, pausePopup, 0f, 0.5f, Ease.EaseInBack)
                        ),
                        new InvokeDelagate(4, PausePopupAnimationFinished)
                    );
                Animate.Instance.StartKeyFrame(pausePopupSeqKeyFrame);
                break;
        }
    }

    /// <summary>
    /// Final step of the hide animation: restores time, hides the popup, clears the recorded sample
    /// position and restarts the music source.
    /// </summary>
    private void PausePopupAnimationFinished(int id, object param)
    {
		if(DebuggerLog.GlobalLog) Debug.LogWarning("------------------------------------> Play Music");
        Time.timeScale = 1f;
        pausePopup.gameObject.SetActive(false);
		if (timeSamples >= 0)
			timeSamples = -1;
        NoteEmitter.Instance.musicAudioSource.Play();
    }

    SequenceKeyFrame nextButtonKeyFrame;

    /// <summary>
    /// Guarded by actionChoosen, so only the first one-player end action of a round runs.
    /// </summary>
    private void NextOnePlayerButtonAction()
    {
		if (actionChoosen)
			return;
		
		actionChoosen = true;		
		
        // Only a finished, won round below build index 57 builds a new sequence. It targets
        // loadedLevel + 2, fades out, flags the stats view for removal, then loads.
        if (gameState == GameState.End && advantagePercent > 0.5f)
        {       
            if (Application.loadedLevel < 57)
            {	
				Saver.Instance.sceneToLoad = Application.loadedLevel + 2;
				nextButtonKeyFrame =
				new SequenceKeyFrame(0, 
				    new SceneFadeKeyFrame(1, Fade.FadeMode.Out),
						   new InvokeDelagate(55, DisableStatsView),
				                   new InvokeDelagate(5, OnePlayerLoadLevel)
				);
            }
        }
		
		Animate.Instance.StartKeyFrame(nextButtonKeyFrame);
    }
	
	
	/// <summary>
	/// Only sets the flag that SetCamerasEnable reads when cameras are switched off.
	/// </summary>
	void DisableStatsView(int id, object param)
	{
		wantDisableStatsView = true;
	}
	
	bool wantDisableStatsView = false;

	
    /// <summary>
    /// Restores GameStats' earlier mode, then loads. For build indices below 50 it first moves the
    /// globe and sets the scene that follows it.
    /// </summary>
    void OnePlayerLoadLevel(int id, object param)
    {
		GameStats.Instance.RevertStatsMode();

        if (Application.loadedLevel < 50)
        {
            // Maps build indices 5, 10 and so on up to 45 to globe positions 0 to 8, and any other
            // index to 0.
            switch (Application.loadedLevel)
            {
                case 5:                                 
                    Globe.MoveTo(0);
                    break;
                case 10:                                    
                    Globe.MoveTo(1);
                    break;
                case 15:                                    
                    Globe.MoveTo(2);
                    break;
                case 20:                                    
                    Globe.MoveTo(3);
                    break;
                case 25:                                    
                    Globe.MoveTo(4);
                    break;
                case 30:                                    
                    Globe.MoveTo(5);
                    break;
                case 35:                                
                    Globe.MoveTo(6);
                    break;
                case 40:                                    
                    Globe.MoveTo(7);
                    break;
                case 45:                                    
                    Globe.MoveTo(8);
                    break;
                default:
                    Globe.MoveTo(0);
                    break;
            }

            // One past the target; after leaving build index 10 with sceneToLoad 12, this is 13.
            Saver.Instance.sceneAfterMovieAndGlobe = Saver.Instance.sceneToLoad + 1;
			FredericSaveGame.DeleteSaveGame();
            SceneLoader.Instance.LoadLevelAsync((int)Enums.LevelIndex.Loading, false);
        }
        else
        {
			FredericSaveGame.DeleteSaveGame();
            SceneLoader.Instance.LoadLevelAsync((int)Enums.LevelIndex.Loading, false);
		}
    }

    /// <summary>
    /// Cuts trace input and fades out; OnPlayAgainFadeFin reloads the current build index once the
    /// fade finishes.
    /// </summary>
    private void PlayAgainOnePlayerButtonAction()
    {
		if (actionChoosen)
			return;
		
		actionChoosen = true;		
		
		TraceCollider.Instance.DisableInput();
		StartFade(Fade.FadeMode.Out, false, OnPlayAgainFadeFin);
    }
	
	void OnPlayAgainFadeFin()
	{
		Saver.Instance.sceneToLoad = Application.loadedLevel;
		FredericSaveGame.DeleteSaveGame();
		SceneLoader.Instance.LoadLevelAsync((int)Enums.LevelIndex.Loading, false);
	}

    /// <summary>
    /// Same fade-then-load pattern as play again, with the main menu as target.
    /// </summary>
    private void MainMenuOnePlayerButtonAction()
    {
		if (actionChoosen)
			return;
		
		actionChoosen = true;
		TraceCollider.Instance.DisableInput();
		
		StartFade(Fade.FadeMode.Out, false, OnMainMenuFadeFin);
    }

	void OnMainMenuFadeFin()
		{
			Saver.Instance.sceneToLoad = (int)Enums.LevelIndex.MainMenu;
			FredericSaveGame.DeleteSaveGame();
			SceneLoader.Instance.LoadLevelAsync((int)Enums.LevelIndex.Loading, false);
		}
	
    private void GoToFacebook()
    {
    }
    private void GoToTwitter()
    {
    }

    void WriteStats(Enums.Difficulty difficulty, float totalScore, float scoreToSave, int stars, int bonusNotes, int notesLeft)
    {
	}
	
    /// <summary>
    /// Hides the pause button, computes scoreToSave and stars the same way as the two-player path,
    /// and records the level result with win meaning advantagePercent above 0.5. It then sets End
    /// and starts the win or lose keyframe sequence, stopping the music.
    /// </summary>
    void ShowOnePlayerStatistics()
    {
		if (DebuggerLog.GlobalLog) Debug.Log ("ShowOnePlayerStatistics: " + advantagePercent);
        playPauseButton.gameObject.SetActive(false);

        scoreToSave = Mathf.RoundToInt((float)totalScore * Saver.Instance.difficultyMultiplier[(int)Saver.Instance.difficulty]);
		
	
        for (var i = 0; i < Saver.Instance.rankPercent.Length; i++) {
			if ((float)totalScore / (float)NoteEmitter.Instance.maxScoreValue[(int)Saver.Instance.difficulty] * 100f >= Saver.Instance.rankPercent[i])
                starCountToSave++;
		}
		if(DebuggerLog.GlobalLog) Debug.Log("STAAAARS " + starCountToSave + " , " + totalScore + ", " + scoreToSave);


        Saver.Instance.SetLevelResults(Saver.Instance.difficulty, (int)Saver.currentLevel, advantagePercent > 0.5f, scoreToSave, starCountToSave, true);

        gameState = GameState.End;

        WriteStats(Saver.Instance.difficulty, totalScore, scoreToSave, starCountToSave, GameStats.Instance.GetBonusCount(), GameStats.Instance.GetNotesLeft());


        // The win sequence fades out, switches GameStats to statistics, plays the finisher movie
        // for loadedLevel + 1, shows the winning figure and fades back in. It then shows the win
        // popup and the score.
        if (advantagePercent > 0.5f)
        {
			winKeyFrame =
			new SequenceKeyFrame(0,
						    new SceneFadeKeyFrame(1, Fade.FadeMode.Out),
						    new DelayKeyframe(2, 0.1f),
							new InvokeDelagate(33, SwitchToStats),
						    new FinisherMovieKeyFrame(3, Application.loadedLevel + 1),
							new DelayKeyframe(4, 0.1f),
							new InvokeDelagate(7, DisplayWinChopin),
							new SceneFadeKeyFrame(5, Fade.FadeMode.In),
							new DelayKeyframe(8, 0.5f),
							new InvokeDelagate(10, DisplayWinPopup),
							new DelayKeyframe(11, 4.5f),
							new GUIScoreKeyFrame(12, 0));
			Animate.Instance.StartKeyFrame(winKeyFrame);
			
            NoteEmitter.Instance.musicAudioSource.Stop();
        }
        else   
        {
			// The lose sequence stays in the scene: it shows the losing figure, then the lose
			// popup, then the score.
			winKeyFrame =
			new SequenceKeyFrame(0,
			new DelayKeyframe(6, 0.4f),
			new InvokeDelagate(7, DisplayLostChopin),
			new DelayKeyframe(8, 0.5f),
			new InvokeDelagate(10, DisplayLosePopup),
			new DelayKeyframe(11, 4.5f),
			new GUIScoreKeyFrame(12, 1));
			Animate.Instance.StartKeyFrame(winKeyFrame);
			
            NoteEmitter.Instance.musicAudioSource.Stop();
        }
    }
	
	/// <summary>
	/// Saves GameStats' current mode so RevertStatsMode can restore it, then switches to
	/// statistics.
	/// </summary>
	public void SwitchToStats(int id, object param)
	{
		GameStats.Instance.SaveStatsMode();
		GameStats.Instance.SetStatsMode(StatsMode.Statistics);
	}
	
	/// <summary>
	/// At build index 50 neither figure is shown; elsewhere only the winning one is shown.
	/// </summary>
	void DisplayWinChopin(int id = 1, object param = null)
    {

		if(Application.loadedLevel != 50)
		{	
			winChopin.SetActive(true);
        	loseChopin.SetActive(false);
		}
		else
		{
			winChopin.SetActive(false);
			loseChopin.SetActive(false);
		}
    }

    /// <summary>
    /// Outside build index 50, shows only the losing figure and plays the Lost sound.
    /// </summary>
    void DisplayLostChopin(int id = 1, object param = null)
    {
		if(Application.loadedLevel != 50)
		{	
			winChopin.SetActive(false);
			loseChopin.SetActive(true);

			if(Application.loadedLevel != 50) Saver.Instance.PlaySFX(Enums.SFX.Lost);
		}
		else
		{
			winChopin.SetActive(false);
			loseChopin.SetActive(false);
		}
    }
	
	void initAchievement() {
	}
	
    /// <summary>
    /// Stops the music, unlocks achievements, updates saved totals and fills the summary. It then
    /// shows the win popup after a 3-second delay and starts the summary presentation when that
    /// animation ends.
    /// </summary>
    void DisplayWinPopup(int id, object param)
    {

        //Achievements -------------------------------------------------
		NoteEmitter.Instance.musicAudioSource.Stop();
		// Level-finish achievements unlock only in single-player and chapter-select modes.
		bool shouldUnlockAchievement = Saver.Instance.Mode == GameMode.SinglePlayer || Saver.Instance.Mode == GameMode.ChapterSelect;

        // In single-player mode, a special fired by the opponent during the round is recorded in
        // Saver before the build index 55 check reads it.
        if(!invictible && Saver.Instance.Mode == GameMode.SinglePlayer)        
        {
			Saver.Instance.OpponentWonSpecial = true;
		}
		
        switch (Application.loadedLevel) {
			case 5: 	// France
				if(shouldUnlockAchievement)	{
					Platform.Current.UnlockGooglePlayAchievement(Achievements.Finish_France);
				}
                break;
            case 45:    // Ireland
				if(shouldUnlockAchievement)	{
   					Platform.Current.UnlockGooglePlayAchievement(Achievements.Finish_Ireland);
				}
                break;
            case 10:    // Jamaica
				if(shouldUnlockAchievement)	{
                    Platform.Current.UnlockGooglePlayAchievement(Achievements.Finish_Jamaica);
				}
                break;
            case 25:    // Japan
				if(shouldUnlockAchievement)	{
                    Platform.Current.UnlockGooglePlayAchievement(Achievements.Finish_Japan);
				}
                break;
            case 30:    // Bollywood
				if(shouldUnlockAchievement)	{
                    Platform.Current.UnlockGooglePlayAchievement(Achievements.Finish_Bollywood);
				}
                break;
            case 35:    // Istanbul
				if(shouldUnlockAchievement)	{
                    Platform.Current.UnlockGooglePlayAchievement(Achievements.Finish_Istanbul);
				}
                break;
            case 40:    // Moscow
				if(shouldUnlockAchievement)	{
                    Platform.Current.UnlockGooglePlayAchievement(Achievements.Finish_Moscow);
				}
                break;
            case 20:    // New York
				if(shouldUnlockAchievement)	{
                    Platform.Current.UnlockGooglePlayAchievement(Achievements.Finish_NewYork);
				}
                break;
            case 50:    // Warsaw I
				if(shouldUnlockAchievement)	{
                    Platform.Current.UnlockGooglePlayAchievement(Achievements.Finish_Warsaw);
				}
                break;
			
            // The Warsaw II difficulty achievements build on each other: Normal unlocks one, Hard
            // two and Chopin three. NotEvenAScratch does not depend on the mode.
            case 55:    // Warsaw II
				if(shouldUnlockAchievement)	{
                    Platform.Current.UnlockGooglePlayAchievement(Achievements.Finish_Warsaw2);
                }
				if ( !Saver.Instance.OpponentWonSpecial ) {
                    Platform.Current.UnlockGooglePlayAchievement(Achievements.NotEvenAScratch);
                }
				switch (Saver.Instance.difficulty)
				{
				case Enums.Difficulty.Normal:
					if(shouldUnlockAchievement)	{
                        Platform.Current.UnlockGooglePlayAchievement(Achievements.SaviourOfTheWorld);
					}
					break;
				case Enums.Difficulty.Hard:
					if(shouldUnlockAchievement)	{
                        Platform.Current.UnlockGooglePlayAchievement(Achievements.SaviourOfTheWorld);
                        Platform.Current.UnlockGooglePlayAchievement(Achievements.SaviourOfHumankind);
					}
					break;
				case Enums.Difficulty.Chopin:
					if(shouldUnlockAchievement)	{
                        Platform.Current.UnlockGooglePlayAchievement(Achievements.SaviourOfTheWorld);
                        Platform.Current.UnlockGooglePlayAchievement(Achievements.SaviourOfHumankind);
                        Platform.Current.UnlockGooglePlayAchievement(Achievements.FredericChopin);
					}
					break;
				default:
					break;
				}
				
                break;
            case 15:    // Wild, Wild West
				if(shouldUnlockAchievement)	{
                    Platform.Current.UnlockGooglePlayAchievement(Achievements.Finish_WildWildWest);
				}
				break;
        }
        
		if (scoreToSave >= NoteEmitter.Instance.maxScoreValue[(int)Enums.Difficulty.Chopin] * 0.95f)
		{
            Platform.Current.UnlockGooglePlayAchievement(Achievements.GrandComposer);
		}
		
		
		// Reports the campaign total for the current difficulty only when it is positive.
		int campaignScore = Saver.Instance.GetCampainScore(Saver.Instance.difficulty);
		
		if(campaignScore > 0)
			Platform.Current.ReportGooglePlayScore(Leaderboard.Campaign, campaignScore);
		
		// Caught notes, highest bonus count and the track length add to saved lifetime totals.
		Saver.Instance.NotesCatched = Saver.Instance.NotesCatched + caughtNoteAmount;
		
		
        if(bonusAmount > Saver.Instance.HighestCombo)        
            Saver.Instance.HighestCombo = bonusAmount;
        
		
		Saver.Instance.TimePlayed = Saver.Instance.TimePlayed + NoteEmitter.Instance.musicAudioSource.clip.length;

		
        singlePlayerSummary.SetValues(totalScore, scoreToSave, starCountToSave, Mathf.Clamp(Mathf.RoundToInt((float)caughtNoteAmount / (float)releasedNoteAmount * 100f), 0, 100), bonusAmount, caughtNoteAmount);
        
		if (Application.loadedLevel != 50) Saver.Instance.PlaySFX(Enums.SFX.Musicality);
        winPopup.gameObject.SetActive(true);
        // Waits 3 seconds, then scales the popup up with a bounce; the sequence object is also
        // what StartOnePlayerScorePresentation waits on.
        winLosePopupSeqKeyFrame =
        new SequenceKeyFrame(0,
            new DelayKeyframe(1, 3f),
            new SimultaneousKeyFrame(2,
                new NPScaleToLocalX(3, winPopup, 1f, 0.5f, Ease.EaseOutBounce),
                new NPScaleToLocalY(4, winPopup, 1f, 0.5f, Ease.EaseOutBounce)
                )
            );
            
		StartCoroutine(StartOnePlayerScorePresentation(winLosePopupSeqKeyFrame));
    }
	
	/// <summary>
	/// Waits for the popup keyframe to finish before showing the summary at full scale and starting
	/// its presentation.
	/// </summary>
	IEnumerator StartOnePlayerScorePresentation(IAnimateKeyFrame keyFrame)
	{
		yield return new WaitForKeyFrame(keyFrame);
		singlePlayerSummary.gameObject.SetActive(true);
		singlePlayerSummary.transform.localScale = new Vector3(1f, 1f, 1f);
		singlePlayerSummary.StartPresentation();
	}

    void LoadNextLevel() {
        NextButtonAction();
    }

    /// <summary>
    /// Sets End, updates saved totals, fills the summary and scales up the lose popup after 3
    /// seconds. It switches GameStats to statistics before that animation and starts the score
    /// keyframe after it.
    /// </summary>
    public void DisplayLosePopup(int id, object param)
    {
        gameState = GameState.End;

        Saver.Instance.NotesCatched = Saver.Instance.NotesCatched + caughtNoteAmount;

        if(bonusAmount > Saver.Instance.HighestCombo)        
            Saver.Instance.HighestCombo = bonusAmount;

        singlePlayerSummary.SetValues(totalScore, scoreToSave, starCountToSave, Mathf.Clamp(Mathf.RoundToInt((float)caughtNoteAmount / (float)releasedNoteAmount * 100f), 0, 100), bonusAmount, caughtNoteAmount);

        losePopup.gameObject.SetActive(true);
		winLosePopupSeqKeyFrame =
        new SequenceKeyFrame(0,
            new DelayKeyframe(1, 3f),
			new InvokeDelagate(33, SwitchToStats),
            new SimultaneousKeyFrame(2,
                new NPScaleToLocalX(3, losePopup, 1f, 0.5f, Ease.EaseOutBounce),
                new NPScaleToLocalY(4, losePopup, 1f, 0.5f, Ease.EaseOutBounce)
                ),
			new GUIScoreKeyFrame(-1, 1));

        StartCoroutine(StartOnePlayerScorePresentation(winLosePopupSeqKeyFrame));
    }

    /// <summary>
    /// When ahead, it shows the special prompt for eventDisplayTime seconds. If the prompt times
    /// out, HideEvent runs with false and no special fires; LateUpdate can trigger the special
    /// earlier. When behind, the opponent's special plays at once and invictible becomes false.
    /// </summary>
    void GenerateEventOnePlayer()
    {
        if (advantagePercent > 0.5f)
        {
			specialEventSeqKeyFrame =
			new SequenceKeyFrame(0,
				new SimultaneousKeyFrame(1,
				   new ScaleToLocalX(2, specialsEvents[0], 1f, 0.5f, Ease.EaseOutBounce),
					new ScaleToLocalY(3, specialsEvents[0], 1f, 0.5f, Ease.EaseOutBounce)
				),
				new DelayKeyframe(4, eventDisplayTime[Saver.Instance.difficulty]),
				new InvokeDelagate(5, HideEvent, false)
			);
			
            Animate.Instance.StartKeyFrame(specialEventSeqKeyFrame);
			specialEventGenerated = true;
        }
        else
        {
			if (figure1 != null && figure2 != null)
	        	StartCoroutine(FigureSpecialCoroutine(figure2, figure1));
			
            invictible = false;
        }
    }
	
	SequenceKeyFrame winKeyFrame;
	SequenceKeyFrame winLosePopupSeqKeyFrame;

	int scoreToSave = 0;
	int starCountToSave = 0;
	
	SequenceKeyFrame specialEventSeqKeyFrame;
	
    /// <summary>
    /// Shows the prompt only on the side that is ahead; exactly even, or behind, does nothing on
    /// this device.
    /// </summary>
    void GenerateEventTwoPlayers()
    {
        if (Mathf.Approximately(advantagePercent, 0.5f))
            return;

		if (advantagePercent > 0.5f)
        {
			specialEventSeqKeyFrame =
			new SequenceKeyFrame(0,
				new SimultaneousKeyFrame(1,
				   new ScaleToLocalX(2, specialsEvents[0], 1f, 0.5f, Ease.EaseOutBounce),
					new ScaleToLocalY(3, specialsEvents[0], 1f, 0.5f, Ease.EaseOutBounce)
				),
				new DelayKeyframe(4, eventDisplayTime[Saver.Instance.difficulty]),
				new InvokeDelagate(5, HideEvent, false)
			);
			
            Animate.Instance.StartKeyFrame(specialEventSeqKeyFrame);
			specialEventGenerated = true;
        }
    }

    bool specialEventGenerated = false;
    /// <summary>
    /// Seconds the special prompt stays up per difficulty; a difficulty missing here would throw on
    /// lookup.
    /// </summary>
    readonly Dictionary<Enums.Difficulty, float> eventDisplayTime = new Dictionary<Enums.Difficulty, float>
    {
        { Enums.Difficulty.Easy, 3f},
		{ Enums.Difficulty.Normal, 3f},
        { Enums.Difficulty.Hard, 2f},
        { Enums.Difficulty.Chopin, 1f}
    };

    /// <summary>
    /// Hides the prompt. With releaseSpecial true the local special fires. In multiplayer with
    /// false, WonAttack is sent, and on receiving it the peer plays its figure1 attacking figure2.
    /// </summary>
    void HideEvent(int id, object releaseSpecial)
    {		
        specialEventGenerated = false;
        specialsEvents[0].localScale = new Vector3(0f, 0f, 1f);
        
        if (Saver.Instance.Mode == GameMode.Multiplayer)
        {
            if ((bool)releaseSpecial)
            {
				HideEventTwoPlayers();
            }
            else
            {
                multiplayerScene.SendPlayerUpdate(PlayerUpdateCommand.WonAttack);
            }
        }
        else
        {
            if ((bool)releaseSpecial)
                HideEventOnePlayer();
        }
    }
	
	/// <summary>
	/// Awards 1000 points outside the combo score and plays figure1 attacking figure2 when both
	/// figures exist.
	/// </summary>
	void HideEventOnePlayer()
	{

		ScoreEmitter.Instance.IncreaseTotalScore(1000, false);
		
		if(figure1 !=null && figure2 != null)
			StartCoroutine(FigureSpecialCoroutine(figure1, figure2));
	}
	
	/// <summary>
	/// Awards the same points, plays the local special and sends LostAttack, which makes the peer
	/// play its figure2 attacking figure1.
	/// </summary>
	void HideEventTwoPlayers()
	{
		
		ScoreEmitter.Instance.IncreaseTotalScore(1000, false);

        StartCoroutine(FigureSpecialCoroutine(figure1, figure2));
        multiplayerScene.SendPlayerUpdate(PlayerUpdateCommand.LostAttack);
	}
	
    void SetSpecialCoversVisible(bool state)
    {
        for (var i = 0; i < SpecialCovers.Length; i++)
            SpecialCovers[i].SetActive(state);
    }

    bool isPlayingSpecial = false;
	
	public bool IsPlayingSpecial
	{
		get
		{
			return isPlayingSpecial;
		}
	}

    /// <summary>
    /// Plays one special at a time; a request that arrives while another plays is dropped. It shows
    /// covers when displayMode is TVOnly, shows the current background and turns off the camera
    /// named GamePad2DCamera while it runs. It waits for the attack and hit durations the figures
    /// return and damages every figure on the victim's side. Then it restores everything and moves
    /// to the next background.
    /// </summary>
    IEnumerator FigureSpecialCoroutine(BaseFigure attacker, BaseFigure victim)
    {
		if(DebuggerLog.NoteEmitter) Debug.Log("FigureSpecialCoroutine: " + attacker.name + " vs " + victim.name);
		
        if (isPlayingSpecial)
		{
            yield break;
		}
		
		isPlayingSpecial = true;

		if (Saver.Instance.displayMode == WiiUDisplayMode.TVOnly)
			SetSpecialCoversVisible(true);
		
		specialBackgroungs[currentSpecialBackground].gameObject.SetActive(true);		
		specialBackgroungs[currentSpecialBackground].animation.Play();

        Camera cam = null;
		for(int i = 0; i < Camera.allCameraCount; i++)
		{
			if (Camera.allCameras[i].name.Equals("GamePad2DCamera"))
                cam = Camera.allCameras[i];
		}

        if (cam != null)
            cam.enabled = false;

        yield return new WaitForSeconds(attacker.ReleaseAttack());
		yield return new WaitForSeconds(victim.ReleaseHit());
        
        // The victim's side is found by comparing with figure1, so passing figure1 as victim
        // damages figures1 and anything else damages figures2.
        var figs = victim == figure1 ? figures1 : figures2;
        for (var i = 0; i < figs.Length; i++)
            figs[i].Damage();

        if (cam != null)
            cam.enabled = true;
		
		specialBackgroungs[currentSpecialBackground].animation.Stop();
		specialBackgroungs[currentSpecialBackground].gameObject.SetActive(false);

        // Cycles the backgrounds; with three entries the index goes 0, 1, 2, 0.
        if (currentSpecialBackground < specialBackgroungs.Length - 1)
        {            
            currentSpecialBackground += 1;
        }
        else        
            currentSpecialBackground = 0;
        
        SetSpecialCoversVisible(false);

		isPlayingSpecial = false;
    }
	
    /// <summary>
    /// Per-frame HUD work: triggers the special while the prompt is up, eases the bars, turns
    /// Escape into a pause request, handles that request, and keeps summary buttons off after a
    /// chicken-out.
    /// </summary>
    void LateUpdate()
    {
		if (specialEventGenerated)
		{
			// With the bot enabled the special fires on the first frame the prompt is up;
			// otherwise Space or a device acceleration above 1 on any axis fires it.
			if (Saver.Instance.enableBot || Input.GetKeyDown(KeyCode.Space) || Input.acceleration.x > 1f || Input.acceleration.y > 1f || Input.acceleration.z > 1f)
			{
				Animate.Instance.StopKeyFrame(specialEventSeqKeyFrame);
	            HideEvent(5, true);
			}
		}
		// Each bar moves a Time.deltaTime-sized fraction of its gap toward the target per frame
		// instead of jumping there.
		multiplierOrangeBar.ProgressBar(Sprite.ProgressDirection.Top, Mathf.Lerp(multiplierOrangeBar.progressBar[(int)Sprite.ProgressDirection.Top], multiplierProgressDict[multiplierValue], Time.deltaTime * multiplierLerpSpeed));
        advantageGreenBar.ProgressBar(Sprite.ProgressDirection.Right, Mathf.Lerp(advantageGreenBar.progressBar[(int)Sprite.ProgressDirection.Right], advantagePercent, Time.deltaTime * advantageLerpSpeed));
		
		advantagePointerLPosition.x = Mathf.Lerp(advantagePointerLPosition.x, advantagePointerMinX + (advantagePointerMaxX - advantagePointerMinX) * advantagePercent, Time.deltaTime * advantageLerpSpeed);
		advantagePointer.localPosition = advantagePointerLPosition;
		
        if (Input.GetKeyDown(KeyCode.Escape))
            PlayPauseButtonAction();

		// The flag is cleared before the toggle, so one request causes one toggle even if the
		// toggle raises another request.
		if (pauseRequest)
		{
			pauseRequest = false;
			if (Saver.Instance.Mode == GameMode.Multiplayer)
				PauseMultiplayerGame();
			else
				PauseGameNow();
		}
		
		//quitbutton
		if (MultiplayerManager.Instance.ChickenOut)
        {
            // This runs every frame, so it also undoes the button enabling in ShowPopup and
            // OnGameEnded once ChickenOut is set.
            multiplayerSummary.SetButtonsEnabled(false);
		}
    }
	
	/// <summary>
	/// Blocks further UI input, then reports the chicken-out to MultiplayerManager.
	/// </summary>
	public void OnChickenOutButtonPressed()
	{
		DisableInput();
		MultiplayerManager.Instance.ChickenedOut();
	}

    /// <summary>
    /// Toggles the multiplayer pause popup without stopping time or music, and does nothing while
    /// the message panel is visible. Opening it cuts trace input.
    /// </summary>
    void PauseMultiplayerGame()
    {
		if(messagePanel.IsVisible)
		{
			return;
		}
		
        if (pausePopupSeqKeyFrame != null)
            Animate.Instance.StopKeyFrame(pausePopupSeqKeyFrame);

        var popupEndSize = 1f;
        var popupEase = Ease.EaseOutBounce;

        // Hiding uses end scale 0 with EaseInBack, and showing uses 1 with EaseOutBounce.
        multiplayerPausePopupVisible = !multiplayerPausePopupVisible;

        if (!multiplayerPausePopupVisible)
        {
            popupEndSize = 0f;
            popupEase = Ease.EaseInBack;
        } else {
			// disable input when pausing
			TraceCollider.Instance.DisableInput();
		}
        
        multiplayerPausePopup.gameObject.SetActive(true);
        pausePopupSeqKeyFrame =
        new SequenceKeyFrame(0,
            new SimultaneousKeyFrame(1,
                new NPScaleToLocalX(2, multiplayerPausePopup, popupEndSize, 0.5f, popupEase),
                new NPScaleToLocalY(3, multiplayerPausePopup, popupEndSize, 0.5f, popupEase)
                ),
                new InvokeDelagate(4, (int id, object param) => {
					// The delegate gets the visibility captured when the sequence was built. It
					// re-enables trace input only when that value was true and the game is still
					// in Play.
					if ((bool)param && gameState == GameState.Play) {
						TraceCollider.Instance.EnableInput();
					}
				}, multiplayerPausePopupVisible)
            );

        Animate.Instance.StartKeyFrame(pausePopupSeqKeyFrame);
    }
	
	/// <summary>
	/// Plays a special on demand, with figure1 as attacker when isChopinAttacker is true.
	/// </summary>
	public void Cheat_ShowSpecial(bool isChopinAttacker) {
		if (isChopinAttacker)
			StartCoroutine(FigureSpecialCoroutine(figure1, figure2));
		else 
			StartCoroutine(FigureSpecialCoroutine(figure2, figure1));
	}
    
    /// <summary>
    /// Only a call that disables cameras after DisableStatsView has set the flag shows the scene
    /// loader.
    /// </summary>
    public void SetCamerasEnable(bool state)
    {
        if (!state && wantDisableStatsView)
        {  
			SceneLoader.Instance.Show();
	
        }
    }
	
	public void ShowScore(int mode)
	{
		StartCoroutine(ShowScoreCroroutine(mode));
	}
	
	bool _scoreinprogress = false;
	
	/// <summary>
	/// Marks score display in progress for one second of scaled time, which IsScoreShowInProgress
	/// reports.
	/// </summary>
	IEnumerator ShowScoreCroroutine(int mode)
    { 
        _scoreinprogress = true;
        yield return new WaitForSeconds(1f);
        _scoreinprogress = false;
    }
	
	public bool IsScoreShowInProgress {
        get {
			return _scoreinprogress;
		}
    }
	
    public void SetTVandDRC()
    {
    }
	
    public void SetTVOnly()
    {
    }
}
