/*
 * Keeps the player's progress and settings in one persistent singleton, saves them as a versioned
 * binary buffer, and reads and writes that buffer through Platform.Current file calls, either
 * inline or on a thread-pool worker tracked by _currentData. Resolving Instance runs Initialize,
 * which sets defaults and then loads the save file; if loading fails it writes fresh defaults.
 * Setters raise _isDirty so WritePrefsSynchonously can skip a write when nothing changed, and
 * GetPrefsSaveBuffer must write fields in exactly the order ImportVersion_03 reads them. After
 * each scene load it crops camera viewports to an aspect range and pushes the display mode to
 * every registered BaseCamerasConfig. It also maps build indexes to campaign levels, plays SFX and
 * draws a cheat GUI.
 */
using UnityEngine;
using System.IO;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class Saver : BaseCamerasConfig {
    /// <summary>
    /// ASPECT_MAX is 16/9 and ASPECT_MIN is 4/3 as floats; ResizeCameras pillarboxes screens wider
    /// than the first and letterboxes screens narrower than the second.
    /// </summary>
    public const float ASPECT_MAX = 1.7777778f;
    public const float ASPECT_MIN = 1.3333334f;
    public const float ASPECT_3ON2 = 1.5f;
    public const int MIN_MULTIPLAYER_GAMES = 5;
    public const float DEFAULT_AUDIO_VOL = 0.9f;
    public const float DEFAULT_SPATIAL_BLEND = 0f;
    public const float AUTOSEARCH_TIMEOUT = 10f;
    public const float MULTI_SETUP_TIMEOUT = 30f;
    public const float MULTI_SUMMARY_TIMEOUT = 20f;
    public const string VERSION_STRING = "v. 1.1";
    /// <summary>
    /// Sizes levelsData in ClearLevelsResults, one entry per campaign number 0..13, the same range
    /// level2buildIndex and stageToLevel use.
    /// </summary>
    public const int LEVEL_COUNT = 14;
    public const int SAVEGAME_VERSION_07 = 7;
    /// <summary>
    /// Written as the first int32 of every buffer; LoadPrefsBuffer throws on any other value, so
    /// raising it makes old files fail to load, and LoadSettings then overwrites them with
    /// defaults.
    /// </summary>
    public const int SAVEGAME_VERSION = SAVEGAME_VERSION_07;

    public CursorAutoHide autoHideScript;
    public Fade fadeScript;
    [System.NonSerialized]
    public int PlayerCount = 2;
    public AudioClip[] animSfx;
    /// <summary>
    /// Also forced back to GamePadOnly when a save is imported, whatever value the file holds.
    /// </summary>
    private WiiUDisplayMode _displayMode = WiiUDisplayMode.GamePadOnly;
    private KeyCode[] _keyboardControls;
    public static MultiplayerManager multiManager;
    public static RankUpdater rankUpdate;
    public static PlayersManager playersManager;
    private bool _isSaveDataLoaded;
    /// <summary>
    /// Cameras that get display-mode updates; entries destroyed with their scene are pruned in
    /// BroadcastCameraConfig and OnLevelWasLoaded.
    /// </summary>
    private List<BaseCamerasConfig> configurableCameras = new List<BaseCamerasConfig>();

    [HideInInspector]
    public int sceneToLoad = (int)Enums.LevelIndex.MainMenu;
    [HideInInspector]
    public Enums.Difficulty difficulty;
    public readonly float[] difficultyMultiplier = { 0.8f, 1f, 1.2f, 1.5f };
    public readonly int[] rankPercent = { 20, 40, 65 };
    /// <summary>
    /// Scene names to campaign numbers; FindStageByLevelName turns these into build indexes through
    /// level2buildIndex.
    /// </summary>
    public readonly Dictionary<string, int> levelNameToNumberDict = new Dictionary<string, int>() {
        { "France", 0 },
        { "Jamaica", 1 },
        { "WildWest", 2 },
        { "NewYork", 3 },
        { "Japan", 4 },
        { "Moscow", 5 },
        { "Bollywood", 6 },
        { "Istanbul", 7 },
        { "Ireland", 8 },
        { "Warsaw", 9 },
        { "Warsaw2", 10 },
        { "JapanBonus", 11 },
        { "JapanBonus Mariaczi", 12 },
        { "JapanBonus WitchDoctor", 13 }
    };
    public bool firstRun = true;

    /// <summary>
    /// Per-level results indexed by campaign number; ClearLevelsResults creates LEVEL_COUNT
    /// entries, while a loaded save uses the count stored in the file.
    /// </summary>
    protected LevelData[] levelsData;
    /// <summary>
    /// Unknown means there is nothing to continue; HasContinue tests for it.
    /// </summary>
    protected Enums.FredericLevel _continueLevel = Enums.FredericLevel.Unknown;
    protected Enums.Difficulty _continueDifficulty;
    private int lastSkill;
    private int lastRank;
    private int multiplayerGames;
    private int multiplayerWins;
    private int notesCatched;
    private int highestCombo;
    private float timePlayed;

    public GameMode Mode;
    public Enums.Figure Player1Figure;
    public Enums.Figure Player2Figure;
    public Enums.FredericLevel multiplayerLevel;
    [HideInInspector]
    public Enums.Peer peer;
    [HideInInspector]
    public int serverFinishedLevel;

    [System.NonSerialized]
    public bool showDebugUI;

    /// <summary>
    /// The pending save or read operation. While it is non-null, CommitPrefs and ReadPrefs refuse
    /// new requests; Update clears it once the operation stops working.
    /// </summary>
    private SaveGameData _currentData;
    [System.NonSerialized]
    public int sceneAfterMovieAndGlobe = -1;
    private float masterVolume;
    public AudioSource sfxAudioSource;
    public AudioClip[] clips;
    private int _vSyncCount;
    private int _antiAliasing;

    private static Saver instance = null;

    /// <summary>
    /// Lazily resolves the singleton: first any Saver already in the scene, otherwise a copy of the
    /// "Saver" prefab from Resources. Initialize runs on every resolution, but its static guard
    /// makes only the first call do any work.
    /// </summary>
    public static Saver Instance {
        get {
            if (instance == null) {
                instance = FindObjectOfType(typeof(Saver)) as Saver;
                if (instance == null) {
                    if (DebuggerLog.GlobalLog) {
                        Debug.Log("Saver.Instance: Instantiate");
                    }
                    GameObject saverObject = Instantiate(Resources.Load("Saver")) as GameObject;
                    saverObject.name = "Saver";
                    instance = saverObject.GetComponent<Saver>();
                }
                instance.Initialize();
            }
            return instance;
        }
    }

    /// <summary>
    /// Marks the save dirty only when the mode actually changes; it does not reconfigure cameras,
    /// which SetDisplayConfig does.
    /// </summary>
    public WiiUDisplayMode displayMode {
        get { return _displayMode; }
        set {
            if (_displayMode != value) {
                _isDirty = true;
            }
            _displayMode = value;
        }
    }

    /// <summary>
    /// The save is marked dirty unless old and new arrays have the same length and identical keys
    /// in every slot. For example, replacing {A, W} with {A, S} sets same to false, and a null on
    /// either side always counts as a change. The |= leaves an already dirty save dirty.
    /// </summary>
    public KeyCode[] KeyboardControls {
        get { return _keyboardControls; }
        set {
            bool same = false;
            if (_keyboardControls != null && value != null && _keyboardControls.Length == value.Length) {
                same = true;
                for (int i = 0; i < _keyboardControls.Length; i++) {
                    if (value[i] != _keyboardControls[i]) {
                        same = false;
                        break;
                    }
                }
            }
            _keyboardControls = value;
            isDirty |= !same;
        }
    }

    /// <summary>
    /// Runs once per process because of the static initialized flag. Platform is initialized before
    /// LoadSettings because loading reads through Platform.Current, and DontDestroyOnLoad keeps
    /// this object and its data alive across scene changes.
    /// </summary>
    private void Initialize() {
        if (initialized) {
            if (DebuggerLog.GlobalLog) {
                Debug.Log("Saver already initialized");
            }
            return;
        }
        multiManager = MultiplayerManager.Instance;
        rankUpdate = RankUpdater.Instance;
        Platform.InitializePlatform(gameObject);
        initialized = true;
        instance = this;
        dontPlayIntro = false;
        DontDestroyOnLoad(gameObject);
        LoadSettings();
    }

    public bool IsSaveDataLoaded {
        get { return _isSaveDataLoaded; }
        private set { _isSaveDataLoaded = value; }
    }

    /// <summary>
    /// Forwards to the cursor helper and returns this so callers can chain it after Instance, as
    /// onMovieLevelLoaded does.
    /// </summary>
    public Saver Init() {
        autoHideScript.Init();
        return this;
    }

    public bool dontPlayIntro { get; set; }
    public bool movieBackToMenuOverride { get; set; }
    public bool justBeatTheGame { get; set; }

    /// <summary>
    /// VSync and anti-aliasing come from PlayerPrefs rather than the binary save, falling back to
    /// the current quality values. They are applied before SetDefaults, so _vSyncCount and
    /// _antiAliasing copy the stored choices.
    /// </summary>
    private void LoadSettings() {
        if (DebuggerLog.GlobalLog) {
            Debug.Log("Saver startup");
        }
        QualitySettings.vSyncCount = PlayerPrefs.GetInt("Options_VSync", QualitySettings.vSyncCount);
        QualitySettings.antiAliasing = PlayerPrefs.GetInt("Options_AA", QualitySettings.antiAliasing);
        sceneToLoad = (int)Enums.LevelIndex.MainMenu;
        difficulty = Enums.Difficulty.Easy;
        peer = Enums.Peer.None;
        serverFinishedLevel = 0;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        SetDefaults();
        // If LoadPrefs throws and returns false, fields may already be partly overwritten, so
        // defaults are applied again and force-written so a file in the current format exists. The
        // data is then flagged as loaded because there is nothing left to wait for.
        if (!LoadPrefs()) {
            if (DebuggerLog.GlobalLog) {
                Debug.LogWarning("Error loading prefs");
            }
            SetDefaults();
            WritePrefsSynchonously(true);
            SetDataLoaded();
        }
        // Configures the cameras of the scene that is already open at startup, since no scene-load
        // callback has fired for it yet.
        OnLevelWasLoaded(0);
    }

    /// <summary>
    /// Pass force to re-broadcast even when the mode is unchanged, for example after new cameras
    /// appear.
    /// </summary>
    public void SetDisplayConfig(WiiUDisplayMode mode, bool force = false) {
        if (!force && mode == displayMode) {
            return;
        }
        displayMode = mode;
        BroadcastCameraConfig();
    }

    public bool CursorAutoHide {
        get { return autoHideScript.enabled; }
        set { autoHideScript.SetAutoHideEnabled(value); }
    }

    public float CursorHideInterval {
        get { return autoHideScript.autoHideInterval; }
        set { autoHideScript.autoHideInterval = value; }
    }

    public void HideCursor() {
        autoHideScript.HideCursor();
    }

    public void ShowCursor() {
        autoHideScript.ShowCursor();
    }

    /// <summary>
    /// Unity's null test is also true for destroyed components, so dead entries are removed, and i
    /// is stepped back so the element that moves into the freed slot is not skipped.
    /// </summary>
    public void BroadcastCameraConfig() {
        for (int i = 0; i < configurableCameras.Count; i++) {
            if (configurableCameras[i] == null) {
                configurableCameras.RemoveAt(i);
                i--;
            }
            else {
                configurableCameras[i].ConfigureDisplay(false);
            }
        }
    }

    /// <summary>
    /// Duplicates and null are ignored; a newly added camera is configured at once rather than
    /// waiting for the next broadcast.
    /// </summary>
    public void RegisterConfigurableCamera(BaseCamerasConfig bsc) {
        if (bsc != null && !configurableCameras.Contains(bsc)) {
            configurableCameras.Add(bsc);
            bsc.ConfigureDisplay(false);
        }
    }

    /// <summary>
    /// Resets timeScale so a pause from the previous scene does not carry over, then crops
    /// viewports and merges the scene's BaseCamerasConfig objects into the registry. If none are
    /// found it returns early, which also skips refreshing the SFX source and volume below.
    /// </summary>
    public override void OnLevelWasLoaded(int level) {
        if (DebuggerLog.GlobalLog) {
            Debug.Log("Saver::OnLevelWasLoaded: " + level);
        }
        Time.timeScale = 1f;
        base.OnLevelWasLoaded(level);
        ResizeCameras();

        BaseCamerasConfig[] sceneConfigs = FindObjectsOfType(typeof(BaseCamerasConfig)) as BaseCamerasConfig[];
        if (sceneConfigs == null || sceneConfigs.Length == 0) {
            if (DebuggerLog.GlobalLog) {
                Debug.LogWarning("BaseCameraConfig not found in scene " + SceneManager.GetActiveScene().buildIndex);
            }
            return;
        }

        for (int i = 0; i < configurableCameras.Count; i++) {
            // The bool conversion of a Unity object is false once it is destroyed, which catches
            // cameras from the unloaded scene.
            if (!configurableCameras[i]) {
                configurableCameras.RemoveAt(i);
                i--;
            }
        }
        for (int i = 0; i < sceneConfigs.Length; i++) {
            if (sceneConfigs[i] != null && !configurableCameras.Contains(sceneConfigs[i])) {
                configurableCameras.Add(sceneConfigs[i]);
            }
        }
        BroadcastCameraConfig();

        // The previous SFX source usually belonged to the unloaded scene, so it is looked up
        // again, and the saved master volume is reapplied to the listener.
        sfxAudioSource = FindSFXAudioSource();
        AudioListener.volume = MasterVolume;
    }

    public void OnResolutionChanged() {
        ResizeCameras();
        BroadcastCameraConfig();
    }

    /// <summary>
    /// Computes a viewport from the first camera and copies it to the other cameras. At 2560x1080
    /// (aspect 2.370), ratio = 2.370 / 1.778 = 1.333, so width becomes 0.75 and x becomes 0.125. At
    /// 1280x1024 (aspect 1.25), ratio = 0.9375, so height becomes 0.9375 and y becomes 0.03125.
    /// Centering with 1 - size assumes the first camera started with a full-screen rect.
    /// </summary>
    private void ResizeCameras() {
        Camera[] cameras = Camera.allCameras;
        if (cameras.Length == 0) {
            return;
        }
        // Drops any fixed aspect so the value follows the camera's current pixel size.
        cameras[0].ResetAspect();
        Rect rect = cameras[0].rect;
        if (cameras[0].aspect > ASPECT_MAX) {
            float ratio = cameras[0].aspect / ASPECT_MAX;
            rect.width = rect.width / ratio;
            rect.x = 0.5f * (1f - rect.width);
        }
        else if (cameras[0].aspect < ASPECT_MIN) {
            float ratio = cameras[0].aspect / ASPECT_MIN;
            rect.height = rect.height * ratio;
            rect.y = 0.5f * (1f - rect.height);
        }
        for (int i = 0; i < cameras.Length; i++) {
            // Cameras with the CleanCamera or FadeCamera tag, and the camera named
            // MenuPianoCamera, keep their own full rect.
            if (cameras[i].CompareTag("CleanCamera") || cameras[i].CompareTag("FadeCamera") || cameras[i].name.Equals("MenuPianoCamera")) {
                continue;
            }
            cameras[i].rect = rect;
        }
    }

    /// <summary>
    /// Example: "Moscow" maps to 5, and level2buildIndex gives 3 + 5 * 5 = 28, the Moscow1 row of
    /// stageToLevel. Unknown names fall back to France.
    /// </summary>
    public Enums.LevelIndex FindStageByLevelName(string levelName) {
        int level = 0;
        if (levelNameToNumberDict.TryGetValue(levelName, out level)) {
            return (Enums.LevelIndex)level2buildIndex(level);
        }
        return Enums.LevelIndex.France;
    }

    /// <summary>
    /// Resets every persisted field and marks the data dirty. Quality values are copied from
    /// QualitySettings, which LoadSettings has already set from PlayerPrefs.
    /// </summary>
    public void SetDefaults() {
        ClearLevelsResults();
        _displayMode = WiiUDisplayMode.GamePadOnly;
        _flags = SaveFlags.Default;
        _isDirty = true;
        _continueLevel = Enums.FredericLevel.Unknown;
        _continueDifficulty = Enums.Difficulty.Easy;
        _antiAliasing = QualitySettings.antiAliasing;
        _vSyncCount = QualitySettings.vSyncCount;
        lastSkill = 12000;
        lastRank = 0;
        lastMultiLevelID = 0;
        lastMultiPlayerId = 0;
        multiplayerGames = 0;
        multiplayerWins = 0;
        notesCatched = 0;
        timePlayed = 0f;
        masterVolume = 1f;
        highestCombo = 0;
        // Sixteen slots indexed by Enums.Figure in RegisterMultiplayerEndgame; a loaded save
        // replaces the array with whatever length the file stores.
        multiFigureDefeated = new bool[16];
        _keyboardControls = new KeyCode[] { KeyCode.A, KeyCode.W, KeyCode.S, KeyCode.E, KeyCode.D, KeyCode.R, KeyCode.F };
    }

    /// <summary>
    /// Both getter and setter clamp to the range Unknown..Warsaw2, so a raw value read from a file,
    /// or "next level" set after the final campaign level, is pulled down to Warsaw2. The setter
    /// marks the data dirty only when the value changes.
    /// </summary>
    public Enums.FredericLevel ContinueLevel {
        get {
            _continueLevel = (Enums.FredericLevel)Mathf.Clamp((int)_continueLevel, (int)Enums.FredericLevel.Unknown, (int)Enums.FredericLevel.Warsaw2);
            return _continueLevel;
        }
        set {
            if (value != _continueLevel) {
                _continueLevel = (Enums.FredericLevel)Mathf.Clamp((int)value, (int)Enums.FredericLevel.Unknown, (int)Enums.FredericLevel.Warsaw2);
                _isDirty = true;
            }
        }
    }

    public bool OpponentWonSpecial {
        get { return (_flags & SaveFlags.OpponentWonSpecial) == SaveFlags.OpponentWonSpecial; }
        set {
            SetFlagsEnabled(SaveFlags.OpponentWonSpecial, value);
        }
    }

    /// <summary>
    /// Builds the new mask from a copy and marks the data dirty only when the mask differs.
    /// Enabling a bit that is already set changes nothing and leaves the dirty state as it was.
    /// </summary>
    public void SetFlagsEnabled(SaveFlags flag, bool state) {
        SaveFlags flags = _flags;
        if (state) {
            flags |= flag;
        }
        else {
            flags &= ~flag;
        }
        if (flags != _flags) {
            _flags = flags;
            isDirty = true;
        }
    }

    public Enums.Difficulty ContinueDifficulty {
        get { return _continueDifficulty; }
        set {
            if (value != _continueDifficulty) {
                _isDirty = true;
            }
            _continueDifficulty = value;
        }
    }

    /// <summary>
    /// This setter and the statistic setters below mark the data dirty on every assignment, even
    /// when the value is unchanged.
    /// </summary>
    public int LastSkill {
        get { return lastSkill; }
        set {
            isDirty = true;
            lastSkill = value;
        }
    }

    public int LastRank {
        get { return lastRank; }
        set {
            isDirty = true;
            lastRank = value;
        }
    }

    public int MultiplayerGames {
        get { return multiplayerGames; }
        set {
            isDirty = true;
            multiplayerGames = value;
        }
    }

    public int MultiplayerWins {
        get { return multiplayerWins; }
        set {
            isDirty = true;
            multiplayerWins = value;
        }
    }

    public int NotesCatched {
        get { return notesCatched; }
        set {
            isDirty = true;
            notesCatched = value;
        }
    }

    public int HighestCombo {
        get { return highestCombo; }
        set {
            isDirty = true;
            highestCombo = value;
        }
    }

    public float TimePlayed {
        get { return timePlayed; }
        set {
            isDirty = true;
            timePlayed = value;
        }
    }

    public bool HasContinue {
        get { return ContinueLevel != Enums.FredericLevel.Unknown; }
    }

    /// <summary>
    /// France is always open. Any other level is open when the results stored at (int)scene - 1,
    /// the preceding level, report completion at this difficulty or better.
    /// </summary>
    public bool IsSceneEnabled(Enums.FredericLevel scene, Enums.Difficulty difficulty) {
        if (scene == Enums.FredericLevel.France) {
            return true;
        }
        return levelsData[(int)scene - 1].IsCompletedThisOrBetter(difficulty);
    }

    public bool GetMovieAvailability(Enums.FredericLevel scene, Enums.LevelMovie movie) {
        if ((int)scene < 0 || (int)scene >= levelsData.Length) {
            if (DebuggerLog.GlobalLog) {
                Debug.Log("OUT OF BOUNDS " + scene);
            }
        }
        // The Globe movie of a level depends on the preceding level having any completion, with
        // France always available; every other movie requires the level itself to be completed.
        if (movie == Enums.LevelMovie.Globe) {
            if (scene == Enums.FredericLevel.France) {
                return true;
            }
            return levelsData[(int)scene - 1].IsAnyCompleted();
        }
        return levelsData[(int)scene].IsAnyCompleted();
    }

    /// <summary>
    /// SetScore reports whether the stored result changed, and only then is the data marked dirty.
    /// In Campaign mode a finished level also moves ContinueLevel to levelNumber + 1, so finishing
    /// level 3 offers level 4 next.
    /// </summary>
    public void SetLevelResults(Enums.Difficulty difficulty, int levelNumber, bool finished, int score, int starsCount, bool save) {
        if (levelsData[levelNumber].SetScore(difficulty, finished, score, starsCount)) {
            _isDirty = true;
        }
        if (finished && Mode == GameMode.Campaign) {
            ContinueLevel = (Enums.FredericLevel)(levelNumber + 1);
            _isDirty = true;
        }
    }

    /// <summary>
    /// Results are stored per level in an array indexed by the difficulty's integer value.
    /// </summary>
    public LevelResults GetLevelResults(Enums.Difficulty difficulty, int levelNumber) {
        return levelsData[levelNumber].results[(int)difficulty];
    }

    /// <summary>
    /// Maps the active build index to a campaign number through stageToLevel, so build index 28
    /// (Moscow1) reads level 5 at the current difficulty. Indexes outside the table give 0.
    /// </summary>
    public int GetCurrentHighscore() {
        int buildIndex = SceneManager.GetActiveScene().buildIndex;
        if (buildIndex < 0 || buildIndex >= stageToLevel.Length) {
            if (DebuggerLog.GlobalLog) {
                Debug.LogWarning("Level out of bounds! " + buildIndex + " // " + stageToLevel.Length);
            }
            return 0;
        }
        return GetLevelResults(Instance.difficulty, stageToLevel[SceneManager.GetActiveScene().buildIndex]).score;
    }

    public int GetLevelBestResult(int levelNumber) {
        LevelResults best = levelsData[levelNumber].GetBestResult();
        return best.score;
    }

    /// <summary>
    /// Returns the first level not completed at this difficulty, or LEVEL_COUNT-sized
    /// levelsData.Length when all are done. If levels 0 to 2 are completed on Normal and level 3 is
    /// not, the result is 3.
    /// </summary>
    public int GetFinishedLevel(Enums.Difficulty difficulty) {
        for (int i = 0; i < levelsData.Length; i++) {
            if (!levelsData[i].IsCompleted(difficulty)) {
                return i;
            }
        }
        return levelsData.Length;
    }

    public int GetFinishedLevel() {
        for (int i = 0; i < levelsData.Length; i++) {
            if (!levelsData[i].IsAnyCompleted()) {
                return i;
            }
        }
        return levelsData.Length;
    }

    /// <summary>
    /// diff keeps the value from the last IsAnyCompleted call, so on an early return it belongs to
    /// the returned level. It stays -1 only when levelsData is empty.
    /// </summary>
    public int GetFinishedLevel(out int diff) {
        diff = -1;
        for (int i = 0; i < levelsData.Length; i++) {
            if (!levelsData[i].IsAnyCompleted(out diff)) {
                return i;
            }
        }
        return levelsData.Length;
    }

    public bool IsLevelFinished(int levelNumber) {
        return levelsData[levelNumber].IsAnyCompleted();
    }

    public bool IsLevelFinished(int levelNumber, Enums.Difficulty difficulty) {
        return levelsData[levelNumber].IsCompleted(difficulty);
    }

    /// <summary>
    /// Replaces all results with fresh LevelData; it does not touch the dirty flag itself.
    /// </summary>
    public void ClearLevelsResults() {
        levelsData = new LevelData[LEVEL_COUNT];
        for (int i = 0; i < levelsData.Length; i++) {
            levelsData[i] = new LevelData();
        }
    }

    public bool enableBot { get; set; }

    #region Cheat stuff
    /// <summary>
    /// OnGUI and CheatsUpdate do nothing while this is false; showDebugUI further gates the GUI and
    /// is toggled in CheatsUpdate.
    /// </summary>
    public static bool cheats = false;
    /// <summary>
    /// Immediate-mode GUI that is rebuilt on every GUI event and scaled up by 1.2 through
    /// zoomMatrix.
    /// </summary>
    void OnGUI() {
        if (!cheats) return;
        if (!showDebugUI) return;

        GUI.matrix = zoomMatrix;

        GUILayout.Label("Platform: " + Application.platform.ToString());

        if (GUILayout.Button("Touch enabled: " + Input.multiTouchEnabled.ToString())) {
            Input.multiTouchEnabled = !Input.multiTouchEnabled;
        }
        if (GUILayout.Button("Simulate: " + Input.simulateMouseWithTouches.ToString())) {
            Input.simulateMouseWithTouches = !Input.simulateMouseWithTouches;
        }

        // The label comes from buttonTextDict. When the bot is switched off, every piano key is
        // sent an end-of-input event so none is left held down.
        if (GUILayout.Button(buttonTextDict[enableBot])) {
            enableBot = !enableBot;

            if (!enableBot && Piano.Instance) {
                for (int i = 0; i < Piano.Instance.keys.Length; i++) {
                    Piano.Instance.Piano_Action(InputPhase.InputEnded, i);
                }
            }
        }       

        GUILayout.BeginHorizontal();
        if (GUILayout.Button("`Win Level")) {
            NoteEmitter.Instance.CheatFinish(1);
        }
        if (GUILayout.Button("Lose Level")) {
            NoteEmitter.Instance.CheatFinish(0);
        }
        if (GUILayout.Button("`End Level")) {
            NoteEmitter.Instance.CheatFinish(-1);
        }
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Win special")) {
            NoteEmitter.Instance.CheatSpecial(true);
        }
        if (GUILayout.Button("Lose special")) {
            NoteEmitter.Instance.CheatSpecial(false);
        }
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        if (GUILayout.Button("PL1 Next")) {
            Scene scene = FindObjectOfType<Scene>();
            if (scene != null) {
            }
        }
        if (GUILayout.Button("PL1 Prev")) {
            Scene scene = FindObjectOfType<Scene>();
            if (scene != null) {
            }
        }

        if (GUILayout.Button("PL2 Next")) {
            Scene scene = FindObjectOfType<Scene>();
            if (scene != null) {
            }
        }
        if (GUILayout.Button("PL2 Prev")) {
            Scene scene = FindObjectOfType<Scene>();
            if (scene != null) {
            }
        }
        GUILayout.EndHorizontal();

        // Level unlock rows appear only in the main menu. "Clear all" replaces results in memory
        // and tells the menus to refresh.
        if (SceneManager.GetActiveScene().buildIndex == (int)Enums.LevelIndex.MainMenu) {
            LayoutDifficulty(Enums.Difficulty.Easy);
            LayoutDifficulty(Enums.Difficulty.Normal);
            LayoutDifficulty(Enums.Difficulty.Hard);
            LayoutDifficulty(Enums.Difficulty.Chopin);

            if (GUILayout.Button("Clear all")) {
                ClearLevelsResults();
                NotifyMainMenu();
            }
        }
    }

    /// <summary>
    /// Shows the next level to finish at this difficulty. Once that index is past
    /// ParisHistoryQuatetixSpecial it shows ALL FINISHED; otherwise the button fakes a completion
    /// through Uncover and refreshes the menus.
    /// </summary>
    private void LayoutDifficulty(Enums.Difficulty difficulty) {
        GUILayout.BeginHorizontal();
        GUILayout.Label(difficulty.ToString());
        Enums.FredericLevel level = (Enums.FredericLevel)GetFinishedLevel(difficulty);
        if (level > Enums.FredericLevel.ParisHistoryQuatetixSpecial) {
            GUILayout.Label("ALL FINISHED");
        }
        else {
            // next level to finish
            if (GUILayout.Button(level.ToString())) {
                Uncover(difficulty, level);
                NotifyMainMenu();
            }
        }
        GUILayout.EndHorizontal();
    }

    readonly Dictionary<bool, string> buttonTextDict = new Dictionary<bool, string>() { { false, "Enable BOT" }, { true, "Disable BOT" } };
    Matrix4x4 zoomMatrix = Matrix4x4.Scale(Vector3.one * 1.2f);

    /// <summary>
    /// Campaign number of the active scene via stageToLevel; build index 49 (Warsaw1Movie1) gives
    /// 9, and non-level scenes give -1 cast to the enum.
    /// </summary>
    public static Enums.FredericLevel currentLevel {
        get {
            return (Enums.FredericLevel)buildIndex2level(SceneManager.GetActiveScene().buildIndex);
        }
    }
    public static Enums.LevelIndex currentBuildLevel {
        get {
            return (Enums.LevelIndex)SceneManager.GetActiveScene().buildIndex;
        }
    }

    protected bool[] multiFigureDefeated;

    /// <summary>
    /// Results are stored under the current difficulty field, and only a win marks the opponent
    /// figure as defeated.
    /// </summary>
    public void RegisterMultiplayerEndgame(bool haveWon, Enums.Figure figure, int stars, Enums.FredericLevel level) {
        levelsData[(int)level].SetMultiplayerResults(difficulty, haveWon, stars);
        if (haveWon) {
            multiFigureDefeated[(int)figure] = true;
        }
    }

    /// <summary>
    /// Counts the set entries; with defeats recorded for figures 0 and 2, asking for 2 returns true
    /// and asking for 3 returns false.
    /// </summary>
    public bool HasDefeatedDifferentFiguresCount(int count) {
        int numFigures = 0;
        for (int fig = 0; fig < multiFigureDefeated.Length; fig++) {
            if (multiFigureDefeated[fig]) {
                numFigures += 1;
            }
        }
        return numFigures >= count;
    }

    /// <summary>
    /// A stage counts once however many difficulties it was won at.
    /// </summary>
    public bool HasDefeatedOnDifferentStages(int stageCount) {
        int stagesWon = 0;
        for (int stage = 0; stage < levelsData.Length; stage++) {
            if (levelsData[stage].HasWonAtAnyDifficulty()) {
                stagesWon += 1;
            }
        }
        return stagesWon >= stageCount;
    }

    // how many stages were won with the required number of stars
    public bool HasMultiStarsAchieved(int stageCount, int minStars) {
        // With stageCount 2 and minStars 3, two levels reporting at least three multiplayer stars
        // are enough.
        int stagesWon = 0;
        for (int stage = 0; stage < levelsData.Length; stage++) {
            if (levelsData[stage].HasAtLeastMultiplayerStars(minStars)) {
                stagesWon += 1;
            }
        }
        return stagesWon >= stageCount;
    }

    /// <summary>
    /// Marks a level finished with a made-up result. Integer Random.Range excludes its upper bound,
    /// so a difficulty with integer value 2 scores 3000 to 6999 and earns 0 to 3 stars.
    /// </summary>
    void Uncover(Enums.Difficulty difficulty, Enums.FredericLevel level) {
        if (DebuggerLog.GlobalLog) {
            Debug.Log("Uncover " + difficulty + ", level " + level);
        }

        SetLevelResults(difficulty, (int)level, true, 1000 + 1000 * (int)difficulty + Random.Range(0, 4000), Random.Range(0, 4), false);
    }

    /// <summary>
    /// Static, so Initialize runs once per process even if another Saver object is resolved later.
    /// </summary>
    private static bool initialized = false;
    public static bool isOutsideInitialized = false;

    /// <summary>
    /// Either menu type may be absent from the scene; each one found is told to reload its
    /// displayed results.
    /// </summary>
    void NotifyMainMenu() {
        GameMainMenu gameMainMenu = FindObjectOfType<GameMainMenu>();
        if (gameMainMenu != null) {
            gameMainMenu.OnLevelResultsChanged();
        }

        MainMenu mainMenu = FindObjectOfType<MainMenu>();
        if (mainMenu != null) {
            mainMenu.OnLevelResultsChanged();
        }
    }

    /// <summary>
    /// Updates cheats management. Press Tab or three fingers down to enter cheats mode
    /// </summary>
    void CheatsUpdate() {
        // Among exactly three touches, each touch that began this frame adds one and each that
        // ended subtracts one, so a positive total means a fresh touch while three fingers are
        // down. Tab or this gesture toggles the debug UI, but only when the developer launch
        // option is set.
        int threeTouchEnds = 0;
        if (Input.touchCount == 3) {
            // three fingers downtouches were detected 
            for (int i = 0; i < Input.touchCount; i++) {
                switch (Input.GetTouch(i).phase) {
                    case TouchPhase.Began:
                        threeTouchEnds += 1;
                        break;
                    case TouchPhase.Ended:
                        threeTouchEnds -= 1;
                        break;
                }
            }
        }

        if (LaunchOptions.Instance.developer) {
            if (Input.GetKeyDown(KeyCode.Tab) || threeTouchEnds > 0) {
                showDebugUI = !showDebugUI;
            }
        }
    }
    #endregion

    #region design_setup
    /// <summary>
    /// Maps build index to campaign number, with -1 for scenes outside any level. Levels 0 to 10
    /// each take five consecutive indexes starting at 3, and the three special levels take two each
    /// starting at 58. The table must match the build order and the formulas in level2buildIndex
    /// and level2buildIndex_multi.
    /// </summary>
    [System.NonSerialized]
    readonly static int[] stageToLevel = {
        /* 00 Boot */                   -1,
        /* 01 Loading */                -1,
        /* 02 LevelSelect */            -1,
        /* 03 France1 */                0,
        /* 04 France1Movie1 */          0,
        /* 05 France1Movie2 */          0,
        /* 06 France1Outro */           0,
        /* 07 France1MiniGame */        0,
        /* 08 Jamaica1 */               1,
        /* 09 Jamaica1Movie1 */         1,
        /* 10 Jamaica1Movie2 */         1,
        /* 11 Jamaica1Outro */          1,
        /* 12 Jamaica1MiniGame */       1,
        /* 13 WildWest1 */              2,
        /* 14 WildWestMovie1 */         2,
        /* 15 WildWestMovie2 */         2,
        /* 16 WildWestOutro */          2,
        /* 17 WildWestMiniGame */       2,
        /* 18 NewYork1 */               3,
        /* 19 NewYorkMovie1 */          3,
        /* 20 NewYorkMovie2 */          3,
        /* 21 NewYorkOutro */           3,
        /* 22 NewYorkMiniGame */        3,
        /* 23 Japan1 */                 4,
        /* 24 Japan1Movie1 */           4,
        /* 25 Japan1Movie2 */           4,
        /* 26 Japan1Outro */            4,
        /* 27 Japan1MiniGame */         4,
        /* 28 Moscow1 */                5,
        /* 29 Moscow1Movie1 */          5,
        /* 30 Moscow1Movie2 */          5,
        /* 31 Moscow1Outro */           5,
        /* 32 Moscow1MiniGame */        5,
        /* 33 Bollywood1 */             6,
        /* 34 Bollywood1Movie1 */       6,
        /* 35 Bollywood1Movie2 */       6,
        /* 36 Bollywood1Outro */        6,
        /* 37 Bollywood1MiniGame */     6,
        /* 38  Istanbul1*/              7,
        /* 39  Istanbul1Movie1*/        7,
        /* 40  Istanbul1Movie2*/        7,
        /* 41  Istabul1Outro*/          7,
        /* 42  Istanbul1MiniGame*/      7,
        /* 43  Ireland1 */              8,
        /* 44  Ireland1Movie1 */        8,
        /* 45  Ireland1Movie2 */        8,
        /* 46  Ireland1Outro */         8,
        /* 47  Ireland1Minigame */      8,
        /* 48  Warsaw1 */               9,
        /* 49  Warsaw1Movie1 */         9,
        /* 50  Warsaw1Movie2 */         9,
        /* 51  Warsaw1Outro */          9,
        /* 52  Warsaw1MiniGame */       9,
        /* 53  Warsaw2 */               10,
        /* 54  Warsaw2Movie1 */         10,
        /* 55  Warsaw2Movie2 */         10,
        /* 56  Warsaw2Outro */          10,
        /* 57  Warsaw2MiniGame */       10,
        /* 58  JapanQuatetix1 */          11,
        /* 59  JapanQuatetix1Intro */     11,
        /* 60  JapanQuatetix2 */          12,
        /* 61  JapanQuatetix2Intro */     12,
        /* 62  JapanQuatetix3 */          13,
        /* 63  JapanQuatetix3Intro */     13,
        /* 64  TestFX */                -1,
        /* 65  WiiUDrcLobby */          -1
    };

    /// <summary>
    /// Convert a campaign level to a unity level that starts the game for that level
    /// </summary>
    /// <param name="level">levels from France (0) to ParisHistoryQuatetixSpecial (13)</param>
    public static int level2buildIndex(int level) {
        // Example: level 4 gives 3 + 20 = 23 (Japan1), and level 12 gives 58 + 2 = 60
        // (JapanQuatetix2). Any other value logs a warning and returns 3.
        if (level >= 0 && level <= 10) {
            // 11 campaign levels of equal structure, level scene is at levelIndex+0
            return 3 + level * 5;
        }
        else if (level >= 11 && level <= 13) {
            // 3 memorial special levels 
            return 58 + (level - 11) * 2;
        }
        else {
            if (DebuggerLog.GlobalLog) {
                Debug.LogWarning("level2buildIndex: level out of bounds, returning france: " + level);
            }
            return 3;
        }
    }

    /// <summary>
    /// Convert a campaign level into movie index.
    /// </summary>
    /// <param name="level">Campaign level</param>
    /// <param name="movie">Number of the movie 1..3</param>
    public static Enums.LevelIndex movielevel2index(Enums.FredericLevel level, Enums.LevelMovie movie) {
        // Uses the five-scene stride with no range check, so only levels 0 to 10 land inside their
        // own block. For level 2, Globe gives 13, Finisher gives 16 and Outro gives 17.
        int _levelNum = 3 + ((int)level) * 5;
        switch (movie) {
            case Enums.LevelMovie.Finisher:
                _levelNum += 3;
                break;
            case Enums.LevelMovie.Outro:
                _levelNum += 4;
                break;
            default:
            case Enums.LevelMovie.Globe:
                break;
        }
        return (Enums.LevelIndex)_levelNum;
    }

    /// <summary>
    /// Convert a campaign level to a unity level that starts the game for that level
    /// </summary>
    /// <param name="level">levels from France (0) to ParisHistoryQuatetixSpecial (13)</param>
    public static int level2buildIndex_multi(int level) {
        // Lands two scenes later in a regular block and one scene later in a special block: level
        // 1 gives 10 and level 11 gives 59. Out-of-range values return 3, as in level2buildIndex.
        if (level >= 0 && level <= 10) {
            // 11 campaign levels of equal structure
            return 5 + level * 5;
        }
        else if (level >= 11 && level <= 13) {
            // 3 memorial special levels 
            return 59 + (level - 11) * 2;
        }
        else {
            if (DebuggerLog.GlobalLog) {
                Debug.LogWarning("level2buildIndex: level out of bounds, returning france: " + level);
            }
            return 3;
        }
    }

    /// <summary>
    /// Out-of-range indexes return 0 instead of throwing; in-range non-level scenes return the
    /// table's -1.
    /// </summary>
    public static int buildIndex2level(int buildIndex) {
        if (buildIndex < 0 || buildIndex >= stageToLevel.Length) {
            if (DebuggerLog.GlobalLog) {
                Debug.LogWarning("buildIndex2level: buildIndex out of bounds: " + buildIndex + ", setting france");
            }
            return 0;
        }
        else {
            return stageToLevel[buildIndex];
        }
    }
    #endregion

    /// <summary>
    /// Resolves the singleton through Instance, prepares the cursor helper, then hides the loading
    /// screen.
    /// </summary>
    private void onMovieLevelLoaded() {
        if (DebuggerLog.GlobalLog) {
            Debug.Log("Loaded");
        }

        Instance.Init();
        SceneLoader.Instance.Hide();
    }

    /// <summary>
    /// Polls the pending save operation on the main thread and drops it once IsWorking is false,
    /// which lets the next CommitPrefs or ReadPrefs proceed.
    /// </summary>
    private void Update() {
        if (_currentData != null && !_currentData.IsWorking) {
            if (DebuggerLog.Loading) {
                Debug.Log("Save game complete: " + Time.time + ", status: " + _currentData.status);
            }
            _currentData = null;
        }

        if (cheats) {
            CheatsUpdate();
        }
    }

    #region settings
    public bool isDirty {
        get { return _isDirty; }
        set {
            _isDirty = value;
        }
    }
    /// <summary>
    /// Marks the data dirty only when the mask changes.
    /// </summary>
    private SaveFlags Flags {
        get {
            return _flags;
        }
        set {
            if (_flags != value) {
                isDirty = true;
            }
            _flags = value;
        }
    }
    protected bool _isDirty;
    private SaveFlags _flags;



    #endregion

    #region multiplayer
    /// <summary>
    /// Marks the data dirty only when the ID changes.
    /// </summary>
    public int LastMultiPlayerID {
        get {
            return lastMultiPlayerId;
        }
        set {
            if (lastMultiPlayerId != value) {
                isDirty = true;
            }
            lastMultiPlayerId = value;
        }
    }
    private int lastMultiPlayerId;
    public bool DontAutosearchLobbies {
        get { return (_flags & SaveFlags.DontAutosearchLobbies) == SaveFlags.DontAutosearchLobbies; }
        set {
            SetFlagsEnabled(SaveFlags.DontAutosearchLobbies, value);
        }
    }

    public int LastMultiLevelID {
        get {
            return lastMultiLevelID;
        }
        set {
            if (lastMultiLevelID != value) {
                isDirty = true;
            }
            lastMultiLevelID = value;
        }
    }
    private int lastMultiLevelID;
    #endregion

    #region savegame_data

    /// <summary>
    /// Wraps LoadPrefsBuffer so any failure, including a version mismatch, becomes false; fields
    /// may then be partly overwritten.
    /// </summary>
    public bool TryLoadPrefsBuffer(byte[] data) {
        bool success = false;
        try {
            LoadPrefsBuffer(data);
            success = true;
        }
        catch (System.Exception e) {
            if (DebuggerLog.Loading) {
                Debug.LogException(e);
            }
            success = false;
        }
        return success;
    }

    /// <summary>
    /// The version int is read and checked before anything else. Loaded and clean flags are set
    /// only after a full import, so an exception leaves them unchanged.
    /// </summary>
    public void LoadPrefsBuffer(byte[] data) {
        using (MemoryStream ms = new MemoryStream(data)) {
            using (GameBinaryReader reader = new GameBinaryReader(ms)) {
                // reading
                int saveVersion = reader.ReadInt32();
                if (saveVersion != SAVEGAME_VERSION) {
                    throw new UnityException(string.Format("Invalid SaveGame version {0}, expected {1}", saveVersion, SAVEGAME_VERSION));
                }

                ImportVersion_03(reader);
            }
        }
        IsSaveDataLoaded = true;
        _isDirty = false;
    }

    /// <summary>
    /// Reads fields in exactly the order GetPrefsSaveBuffer writes them. The display-mode int is
    /// read only to move past its slot. Array lengths come from counts stored in the file, so they
    /// may differ from the defaults.
    /// </summary>
    private void ImportVersion_03(GameBinaryReader reader) {
        _flags = (SaveFlags)reader.ReadInt32();
        _displayMode = (WiiUDisplayMode)reader.ReadInt32();
        _displayMode = WiiUDisplayMode.GamePadOnly;
        difficulty = (Enums.Difficulty)reader.ReadInt32();

        _continueLevel = (Enums.FredericLevel)reader.ReadInt32();
        _continueDifficulty = (Enums.Difficulty)reader.ReadInt32();
        if (DebuggerLog.Loading) {
            Debug.Log(string.Format("IMPORT_02: lvl {0}, diff {1}", _continueLevel, _continueDifficulty));
        }

        lastSkill = reader.ReadInt32();
        lastRank = reader.ReadInt32();
        lastMultiPlayerId = reader.ReadInt32();
        lastMultiLevelID = reader.ReadInt32();
        masterVolume = reader.ReadSingle();
        highestCombo = reader.ReadInt32();

        // multiplayer statistics
        multiplayerGames = reader.ReadInt32();
        multiplayerWins = reader.ReadInt32();

        notesCatched = reader.ReadInt32();
        timePlayed = reader.ReadSingle();

        // version 5
        int count = reader.ReadInt32();
        multiFigureDefeated = new bool[count];
        for (int i = 0; i < multiFigureDefeated.Length; i++) {
            multiFigureDefeated[i] = reader.ReadBoolean();
        }

        // read results
        count = reader.ReadInt32();
        levelsData = new LevelData[count];
        for (int i = 0; i < levelsData.Length; i++) {
            levelsData[i] = new LevelData(reader);
        }

        count = reader.ReadInt32();
        _keyboardControls = new KeyCode[count];
        for (int i = 0; i < count; i++) {
            _keyboardControls[i] = (KeyCode)reader.ReadInt32();
        }

        if (DebuggerLog.GlobalLog) {
            Debug.Log(" ------------------------ " + lastMultiPlayerId);
        }
        if (DebuggerLog.GlobalLog)
            Debug.Log(reader.BaseStream.Position + " ?? " + reader.BaseStream.Length);
    }

    /// <summary>
    /// The layout is the version, then flags, display mode, difficulty, continue level and
    /// difficulty, eight statistic values, then three length-prefixed blocks: figures, level
    /// results and keys. Closing the writer flushes it before ToArray copies the stream.
    /// </summary>
    public byte[] GetPrefsSaveBuffer() {
        byte[] bytes = null;

        using (MemoryStream ms = new MemoryStream()) {
            using (GameBinaryWriter writer = new GameBinaryWriter(ms)) {
                writer.Write(SAVEGAME_VERSION);
                writer.Write((int)_flags);
                writer.Write((int)_displayMode);
                writer.Write((int)difficulty);

                writer.Write((int)_continueLevel);
                writer.Write((int)_continueDifficulty);

                writer.Write(lastSkill);
                writer.Write(lastRank);
                writer.Write(lastMultiPlayerId);
                writer.Write(lastMultiLevelID);
                writer.Write(masterVolume);
                writer.Write(highestCombo);

                // multiplayer statistics
                writer.Write(multiplayerGames);
                writer.Write(multiplayerWins);

                writer.Write(notesCatched);
                writer.Write(timePlayed);

                // version 5
                writer.Write(multiFigureDefeated.Length);
                for (int i = 0; i < multiFigureDefeated.Length; i++) {
                    writer.Write(multiFigureDefeated[i]);
                }

                writer.Write(levelsData.Length);
                for (int i = 0; i < levelsData.Length; i++) {
                    levelsData[i].Write(writer);
                }

                writer.Write(_keyboardControls.Length);
                for (int i = 0; i < _keyboardControls.Length; i++) {
                    writer.Write((int)_keyboardControls[i]);
                }

                writer.Close();

                bytes = ms.ToArray();
            }
        }

        return bytes;
    }

    /// <summary>
    /// Writing game data into the disk file
    /// </summary>
    /// <param name="async">Perform operation asynchonously</param>
    public SaveGameData CommitPrefs(bool async = true) {
        try {
            if (_currentData != null) {
                if (DebuggerLog.Loading) {
                    Debug.LogWarning("WritePrefs: SaveGame operation in progress, request cancelled");
                }
                return null;
            }

            if (DebuggerLog.Loading) {
                Debug.Log("Save game started: " + Time.time);
            }
            _currentData = new SaveGameData(Platform.Current.SaveGameFileName, GetPrefsSaveBuffer());
            if (async) {
                System.Threading.ThreadPool.QueueUserWorkItem(SaveGameData.ExecuteSaveGame, _currentData);
            }
            else {
                SaveGameData.ExecuteSaveGame(_currentData);
            }           
        }
        catch (System.Exception e) {
            _currentData = null;
            if (DebuggerLog.GlobalLog) {
                Debug.LogException(e);
            }
        }
        return _currentData;
    }

    /// <summary>
    /// Reading game data from the disk file
    /// </summary>
    /// <param name="async">Perform operation asynchonously</param>
    public SaveGameData ReadPrefs(bool async = true) {
        try {
            if (_currentData != null) {
                if (DebuggerLog.Loading) {
                    Debug.LogWarning("ReadPrefs: SaveGame operation in progress, request cancelled");
                }
                return null;
            }
            if (DebuggerLog.Loading) {
                Debug.Log("Save game started: " + Time.time);
            }
            _currentData = new SaveGameData(Platform.Current.SaveGameFileName);

            if (async) {
                System.Threading.ThreadPool.QueueUserWorkItem(SaveGameData.ExecuteSaveGame, _currentData);
            }
            else {
                SaveGameData.ExecuteSaveGame(_currentData);
            }
        }
        catch (System.Exception e) {
            _currentData = null;
            Debug.LogException(e);
        }
        return _currentData;
    }

    /// <summary>
    /// After the increment, every win from the tenth onward requests the achievement unlock again.
    /// </summary>
    public void IncreaseWins() {
        MultiplayerWins++;
        if (MultiplayerWins >= 10) {
            Platform.Current.UnlockGooglePlayAchievement(Achievements.Win10GamesInMulti);
            Debug.LogWarning("Achievement");
        }
    }

    public void IncreaseMultiGames() {
        MultiplayerGames++;
    }

    /// <summary>
    /// Adds the change and clamps the total to at least 1: 12000 with -500 gives 11500, and 100
    /// with -500 gives 1. On Android the change itself, not the new total, is sent to the
    /// leaderboard.
    /// </summary>
    public int UpdatePlayerSkill(int skillChange, bool send = true) {
        int skill = LastSkill;

        LastSkill = Mathf.Clamp(skill + skillChange, 1, int.MaxValue);

        if (send && Application.platform == RuntimePlatform.Android) {
            Social.ReportScore(skillChange, multiManager.LeaderboardId, success => {
                if (DebuggerLog.GlobalLog) {
                    Debug.Log(success);
                }
            });
        }
        return LastSkill;
    }

    /// <summary>
    /// A link to execute game data operations
    /// </summary>
    public SaveGameData CurrentSaveGameOperation { get { return _currentData; } }

    /// <summary>
    /// Reads and imports synchronously on the calling thread; an exception from either step is
    /// logged and returns false.
    /// </summary>
    public bool LoadPrefs() {
        if (DebuggerLog.GlobalLog) {
            Debug.Log("Loading prefs: " + Platform.Current.SaveGameFileName);
        }

        bool success = false;

        try {
            SaveGameData data = new SaveGameData(Platform.Current.SaveGameFileName);

            ReadBuffer(data);

            LoadPrefsBuffer(data.data);

            success = true;
        }
        catch (System.Exception e) {
            Debug.LogException(e);
        }

        return success;
    }

    /// <summary>
    /// Without force, a clean save returns true without writing. The dirty flag is cleared only
    /// when TryWriteBuffer returns true.
    /// </summary>
    public bool WritePrefsSynchonously(bool force = false) {
        if (!force) {
            if (force || !isDirty) {
                return true;
            }
        }
        if (DebuggerLog.GlobalLog) {
            Debug.Log("Writing prefs: " + Platform.Current.SaveGameFileName);
        }

        bool success = false;

        try {
            SaveGameData data = new SaveGameData(Platform.Current.SaveGameFileName, GetPrefsSaveBuffer());

            success = TryWriteBuffer(data);

            if (success) {
                isDirty = false;
            }
        }
        catch (System.Exception e) {
            Debug.LogException(e);
        }

        return success;
    }
    #endregion

    #region persist
    /// <summary>
    /// An exception during reading is logged and recorded as ERROR_READ in the status.
    /// </summary>
    public static bool TryReadBuffer(SaveGameData saveGameData) {
        bool success = false;
        try {
            ReadBuffer(saveGameData);
            success = true;
        }
        catch (System.Exception e) {
            if (DebuggerLog.Loading) {
                Debug.LogException(e);
            }
            saveGameData.status = IOErrorCode.ERROR_READ;
            success = false;
        }
        return success;
    }

    /// <summary>
    /// A missing file sets DONT_EXISTS and returns without reading; a failed read sets ERROR_READ.
    /// The bytes go straight into saveGameData.data.
    /// </summary>
    public static void ReadBuffer(SaveGameData saveGameData) {
        string filePath = saveGameData.saveGamePath;

        if (!Platform.Current.IsFileExists(filePath)) {
            saveGameData.status = IOErrorCode.DONT_EXISTS;
            return;
        }

        if (!Platform.Current.ReadFile(filePath, out saveGameData.data)) {
            saveGameData.status = IOErrorCode.ERROR_READ;
        }
    }

    /// <summary>
    /// An exception during writing is recorded as ERROR_WRITE in the status.
    /// </summary>
    public static bool TryWriteBuffer(SaveGameData saveGameData) {
        bool success = false;
        try {
            WriteBuffer(saveGameData);
            success = true;
        }
        catch (System.Exception e) {
            if (DebuggerLog.Loading) {
                Debug.LogException(e);
            }
            saveGameData.status = IOErrorCode.ERROR_WRITE;
            success = false;
        }
        return success;
    }

    /// <summary>
    /// The status starts as SUCCESS and is replaced only when WriteFile reports failure.
    /// </summary>
    public static void WriteBuffer(SaveGameData saveGameData) {
        saveGameData.status = IOErrorCode.SUCCESS;

        string filePath = saveGameData.saveGamePath;
                if (DebuggerLog.Loading) {
                    Debug.Log("PATH " + filePath);
                }

        if (!Platform.Current.WriteFile(filePath, saveGameData.data)) {
            saveGameData.status = IOErrorCode.ERROR_WRITE;
        }

        if (DebuggerLog.Loading) {
            Debug.Log(string.Format("Written: \"{0}\", status {1}, length {2}", filePath, "OK", saveGameData.data.Length));
        }
    }
    #endregion

    /// <summary>
    /// Starts an asynchronous commit; its result is ignored, so a request made while another
    /// operation is pending is simply dropped.
    /// </summary>
    private void StartSaveGame() {
        CommitPrefs();
    }

    public void SetDataLoaded() {
        IsSaveDataLoaded = true;
    }

    /// <summary>
    /// This object's own camera renders only in GamePadOnly mode.
    /// </summary>
    public override void ConfigureDisplay(WiiUDisplayMode mode) {
        base.ConfigureDisplay(mode);
        GetComponent<Camera>().enabled = mode == WiiUDisplayMode.GamePadOnly;
    }

    public System.Action onMovieSceneLoaded { get; set; }

    /// <summary>
    /// Clamps to the range 0..1, so 1.4 is stored as 1. The data is marked dirty only for a
    /// noticeable change. AudioListener.volume is updated on the next scene load, not here.
    /// </summary>
    public float MasterVolume {
        get { return masterVolume; }
        set {
            value = Mathf.Clamp01(value);
            if (!Mathf.Approximately(masterVolume, value)) {
                isDirty = true;
            }
            masterVolume = value;
        }
    }

    public int GetScore(Enums.FredericLevel level, Enums.Difficulty difficulty) {
        return levelsData[(int)level].GetScore(difficulty);
    }

    /// <summary>
    /// Sums the scores of France through Warsaw2 at this difficulty, but returns -1 as soon as any
    /// of those levels is not completed.
    /// </summary>
    public int GetCampainScore(Enums.Difficulty difficulty) {
        int total = 0;
        for (Enums.FredericLevel level = Enums.FredericLevel.France; level <= Enums.FredericLevel.Warsaw2; level++) {
            if (levelsData[(int)level].IsCompleted(difficulty)) {
                total += GetScore(level, difficulty);
            }
            else {
                total = -1;
                break;
            }
        }
        return total;
    }

    /// <summary>
    /// None and out-of-range values play nothing. If no SFX source is cached, one is looked up, and
    /// the sound is skipped when none exists.
    /// </summary>
    public void PlaySFX(Enums.SFX sfx) {
        if (sfx == Enums.SFX.None) {
            return;
        }
        if ((int)sfx < 0 || (int)sfx >= clips.Length) {
            if (DebuggerLog.GlobalLog) {
                Debug.LogWarning("SFX out of bounds! " + sfx);
            }
            return;
        }
        if (sfxAudioSource == null) {
            sfxAudioSource = FindSFXAudioSource();
            if (sfxAudioSource == null) {
                return;
            }
        }
        sfxAudioSource.PlayOneShot(clips[(int)sfx]);
    }

    /// <summary>
    /// Prefers the first tagged object that is active and has an enabled AudioSource. Otherwise it
    /// falls back to the first tagged object's AudioSource, which may be disabled or null.
    /// </summary>
    public AudioSource FindSFXAudioSource() {
        AudioSource result = null;
        GameObject[] sources = GameObject.FindGameObjectsWithTag("SFXAudioSource");
        if (sources.Length == 0) {
            return result;
        }
        result = sources[0].GetComponent<AudioSource>();
        foreach (GameObject source in sources) {
            if (source.activeInHierarchy) {
                AudioSource audio = source.GetComponent<AudioSource>();
                if (audio != null && audio.enabled) {
                    result = audio;
                    break;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Saved to PlayerPrefs rather than the binary buffer and not applied to QualitySettings here;
    /// LoadSettings reads it on the next start. AntiAliasing below follows the same rule.
    /// </summary>
    public int VSync {
        get { return _vSyncCount; }
        set {
            if (value != _vSyncCount) {
                isDirty = true;
            }
            _vSyncCount = value;
            PlayerPrefs.SetInt("Options_VSync", _vSyncCount);
        }
    }

    public int AntiAliasing {
        get { return _antiAliasing; }
        set {
            if (value != _antiAliasing) {
                isDirty = true;
            }
            _antiAliasing = value;
            PlayerPrefs.SetInt("Options_AA", _antiAliasing);
        }
    }
}
