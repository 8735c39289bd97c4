/*
 * Runs a persistent loading screen that drives level loads, showing its own camera and fading
 * renderers while a scene loads. On first entry to the Loading scene it reads the save data, with
 * retries, before it starts the real asynchronous load. Instance finds or instantiates the prefab
 * and runs Initialize, which caches a material per renderer and the Fade reference; Show and the
 * fade coroutines depend on that cache. Start and OnLevelWasLoaded both launch ContinueLoading,
 * which loads Saver.Instance.sceneToLoad, and three flags keep a second chain from starting while
 * one is running. LoadLevelAsync parks the additive flag and callback in fields that
 * LoadLevelAsyncNowCoroutine consumes and clears.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class SceneLoader : BaseCamerasConfig {

    public const string SCENE_LOADER = "Prefabs/SceneLoader";

    public Transform loadingObject;
    public Camera sceneLoaderCamera;

    /// <summary>
    /// Shared singleton reference; it is set by the Instance getter and again by Initialize.
    /// </summary>
    protected static SceneLoader _instance;
    private bool _initialized;
    protected Fade fadeScript;
    /// <summary>
    /// Raised while ContinueLoading is running; it is cleared at the end of that coroutine and also
    /// when a scene load completes.
    /// </summary>
    private bool _isContinue;
    /// <summary>
    /// When false, reaching the Loading scene does not start the follow-up load of sceneToLoad.
    /// </summary>
    public static bool allowLevelLoad = true;

    /// <summary>
    /// Callback and additive mode for the pending load; they live in fields so they survive the
    /// save-read detour through LoadGameCoroutine.
    /// </summary>
    private System.Action onLevelLoadedDelegate;
    private bool loadAdditive = false;

	public GameObject notificationParent;
	public Animation noteTextAnim;
	public Animation noteAnim;
	public SpriteText notificationText;

    /// <summary>
    /// True while LoadGameCoroutine is reading save data; it blocks ContinueLoading from starting.
    /// </summary>
    private bool _isPerformingOperation;

    public Renderer[] rens;
    private Material[] materials;

    public Transform note;

    /// <summary>
    /// Lazily resolves the singleton: an existing SceneLoader in the scene first, otherwise a copy
    /// of the Resources prefab at SCENE_LOADER. Either way, Initialize runs before the instance is
    /// returned.
    /// </summary>
    public static SceneLoader Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(SceneLoader)) as SceneLoader;
                
                if (_instance == null) {

                    GameObject go = Instantiate(Resources.Load(SCENE_LOADER)) as GameObject;
                    go.name = "SceneLoader";

                    _instance = go.GetComponent<SceneLoader>();
                }

                _instance.Initialize();
            }
        
            return _instance;
        }
    }

    public void Initialize()
    {
        // Initialize is reached from both Instance and Awake; this flag turns the second call into
        // a no-op.
        if (_initialized) {
            return;
        }

        // The loader has to outlive the scene that starts a load, so its coroutines keep running
        // through a Single-mode scene switch.
        DontDestroyOnLoad(this);

        // Reading Renderer.material gives each renderer its own material instance, so the alpha
        // changes below never touch the shared material assets.
        materials = new Material[rens.Length];
        for (int i = 0; i < rens.Length; i++)
        {
            materials[i] = rens[i].material;
        }

        fadeScript = Fade.Instance;

        // Also claims the singleton here, so an object initialized through Awake becomes the
        // instance even if Instance was never read.
        _instance = this;
        _initialized = true;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Show()
    {
        // Every cached material is reset to alpha 0, so the notification always fades in from
        // invisible. Initialize must have run first.
        sceneLoaderCamera.enabled = true;
        gameObject.SetActive(true);
        for (int i = 0; i < materials.Length; i++)
        {
            SetAlpha(materials[i], 0.0f);
        }
    }

    #region Overrides

    protected override void Awake()
    {
        if (DebuggerLog.Loading)
        {
            Debug.Log(string.Format("Saver.Awake, Quality: {0}, AA {1}",
                                    QualitySettings.names[QualitySettings.GetQualityLevel()],
                                    QualitySettings.antiAliasing), this);
        }

        Initialize();
        
        base.Awake();
    }
    
    protected override void Start()
    {
        base.Start();

        // WaitForSeconds in ContinueLoading counts scaled time; a leftover timeScale of 0 would
        // stall the wait forever.
        Time.timeScale = 1.0f;
        Saver.Instance.WritePrefsSynchonously(false);

        // The pending load is skipped while a save read or an earlier continue is in progress, or
        // while loads are globally disabled.
        if (_isPerformingOperation || _isContinue || ! allowLevelLoad ) {
            return;
        }
        
        StartCoroutine(ContinueLoading());
    }
    #endregion
    
    private IEnumerator ContinueLoading()
    {
        if (DebuggerLog.Loading)
        {
            Debug.Log(string.Format("Loading scene: {0}", Saver.Instance.sceneToLoad));
        }
        
        _isContinue = true;
        
        // This delay uses scaled time; Start and OnLevelWasLoaded reset timeScale before they
        // launch this coroutine.
        yield return new WaitForSeconds(0.2f);
        
        LoadLevelAsync(Saver.Instance.sceneToLoad);
        
        // Three frames pass before the flag is lowered.
        yield return 0;
        yield return 0;
        yield return 0;
        
        _isContinue = false;
    }

    public override void OnLevelWasLoaded(int level)
    {
        if (DebuggerLog.GlobalLog)
        {
            Debug.Log("SceneLoader::OnLevelWasLoaded: " + level);
        }

        base.OnLevelWasLoaded(level);        

        // A scene that arrives nearly paused (below 0.1) resumes at normal speed; values of 0.1 or
        // more are left as they are.
        if (Time.timeScale < 0.1f)
        {
            Time.timeScale = 1.0f;
        }

        // Only arrival at the Loading scene triggers the follow-up load of
        // Saver.Instance.sceneToLoad.
        if (level == (int)Enums.LevelIndex.Loading)
        {
            if (_isPerformingOperation || _isContinue || !allowLevelLoad)
            {
                return;
            }

            StartCoroutine(ContinueLoading());
        }
    }

    #region Other
    /// <summary>
    /// Arranges the LoadingObject position to be always near the right edge of the screen, same as classic splash screens
    /// </summary>
    public void Arrange()
    {
        Vector3 pos = loadingObject.transform.position;
        // The half-width of an orthographic view is orthographicSize × aspect. For example, size 5
        // at 16:9 gives 8.89, so x = 5.89, three units left of the right edge measured from x 0.
        pos.x = sceneLoaderCamera.orthographicSize * sceneLoaderCamera.aspect - 3.0f;
        loadingObject.transform.position = pos;
    }

    public void SetCamerasEnable(bool state)
    {
        sceneLoaderCamera.enabled = state;
    }

	/// <summary>
	/// Entry point for every load. If the active scene is Loading and no save data is loaded yet,
	/// the save is read first and the same call is repeated afterwards. A second call before the
	/// first load finishes overwrites the stored additive flag and callback.
	/// </summary>
	public void LoadLevelAsync(int level = 0, bool additive = false, System.Action onLevelLoaded = null)
    {
        Saver.Instance.WritePrefsSynchonously(true);

        // If the index is not a defined LevelIndex member, ToString returns the number, so none of
        // the suffixes match.
        string levelName = ((Enums.LevelIndex)(level)).ToString();
        if (levelName.EndsWith("Intro") || levelName.EndsWith("Outro") || levelName.EndsWith("Finisher"))
        {
            HandheldVideoPlayback.movieName = levelName;
        }

        loadAdditive = additive;
        onLevelLoadedDelegate = onLevelLoaded;

		fadeScript.Hide();

		if (DebuggerLog.Loading) {
			Debug.Log(string.Format("Loading level {0}", level), this);
		}

		Show();

        // The save-read detour happens only from the Loading scene; every other scene loads
        // straight away.
        if (SceneManager.GetActiveScene().buildIndex == (int)Enums.LevelIndex.Loading)
        {
            if (!Saver.Instance.IsSaveDataLoaded)
            {
                StartCoroutine(LoadGameCoroutine(level));
            }
            else
            {
                // Pending save changes are written before the scene switch.
                if (Saver.Instance.isDirty)
                {
                    Saver.Instance.WritePrefsSynchonously(false);
                }

                LoadLevelAsyncNow(level);
            }
        }
        else
        {
            LoadLevelAsyncNow(level);
        }
    }

    public void OnResolutionChanged()
    {
        // The true argument also includes inactive children, so hidden parts are realigned as
        // well.
        AspectAlign[] aligns = transform.GetComponentsInChildren<AspectAlign>(true);
        for (int i = 0; i < aligns.Length; i++)
        {
            aligns[i].Align();
        }
    }
    #endregion
    
    #region Fade

    /// <summary>
    /// Alpha rises by deltaTime × speed each frame, so the default speed of 2 takes about half a
    /// second. done is decided before the clamp, which means the last frame applies exactly 1. This
    /// uses scaled time.
    /// </summary>
    private IEnumerator FadeIn(float speed = 2.0f)
    {
        float alpha = 0.0f;
        bool done = false;
        do
        {
            alpha += Time.deltaTime * speed;
            done = alpha >= 1.0f;
            alpha = Mathf.Clamp01(alpha);

            for (int i = 0; i < materials.Length; i++)
            {
                SetAlpha(materials[i], alpha);
            }

            yield return 0;
        } while (! done);
    }
    
    /// <summary>
    /// Mirrors FadeIn with 1 − alpha; unlike FadeIn, this value is not clamped.
    /// </summary>
    private IEnumerator FadeOut(float speed = 2.0f)
    {
        float alpha = 0.0f;
        bool done = false;
        do
        {
            alpha += Time.deltaTime * speed;
            done = alpha >= 1.0f;

            for (int i = 0; i < materials.Length; i++)
            {
                SetAlpha(materials[i], 1.0f - alpha);
            }

            yield return 0;
        } while (! done);
    }
    #endregion
    
    #region Animation testing
    
    private void SetScale(Transform note, float alpha)
    {
        note.localScale = Vector3.one * alpha;
    }
    
    private void SetAlpha(Material material, float alpha)
    {
        Color color = material.color;
        color.a = alpha;
        material.color = color;
    }
    #endregion

    /// <summary>
    /// The notification stays up with READING... while the save is read. A missing save counts as
    /// success and falls back to defaults. Other failures retry: retryCount goes 3→2→1→0, showing
    /// RETRY 3, 2 and 1. On the fourth failure it reaches -1, shows FAILED for three seconds and
    /// uses defaults.
    /// </summary>
    private IEnumerator LoadGameCoroutine(int level)
    {
        // Set for the whole read, so Start and OnLevelWasLoaded do not start ContinueLoading
        // meanwhile.
        _isPerformingOperation = true;

        notificationParent.SetActive(true);
		notificationText.Text = "READING...";
		yield return StartCoroutine(FadeIn());
       
        int retryCount = 3;
        bool failed = true;

        SaveGameData saveGameData = null;
        do 
        {
            saveGameData = Saver.Instance.ReadPrefs(true);
            // The read is asynchronous; its status is checked once IsWorking has cleared, polled
            // once per frame.
            while (saveGameData.IsWorking)
            {
                yield return 0;
            }

            failed = true;

            if (saveGameData.status == IOErrorCode.SUCCESS)
            {
                failed = false;
                // A successful read still fails if the buffer cannot be loaded, and that goes into
                // the retry path.
                if (! Saver.Instance.TryLoadPrefsBuffer(saveGameData.data))
                {
                    failed = true;
                }
            }
            else if (saveGameData.status == IOErrorCode.DONT_EXISTS)
            {
                failed = false;
                Saver.Instance.SetDefaults();
                Saver.Instance.SetDataLoaded();
                break;
            }
            else
            {
                failed = true;
            }
            
            if (failed)
            {
                retryCount--;

                if (retryCount >= 0)
                {
                    notificationText.Text = "READING... RETRY " + (retryCount+1);
                }
                else if (retryCount >= -1)
                {
					notificationText.Text = "READING... FAILED";
                    yield return new WaitForSeconds(3.0f);

                    Saver.Instance.SetDefaults();
                    Saver.Instance.SetDataLoaded();
                    break;
                }
                else
                {
                    break;
                }
            }
         
        } while (failed);

        yield return StartCoroutine(FadeOut());
        yield return new WaitForSeconds(0.1f);

        notificationParent.SetActive(false);     
        _isPerformingOperation = false;

        // Re-enters LoadLevelAsync with the stored additive flag and callback; that call checks
        // IsSaveDataLoaded again before loading.
        LoadLevelAsync(level, loadAdditive, onLevelLoadedDelegate);
    }
    
    void LoadLevelAsyncNow(int level)
    {
        StartCoroutine(LoadLevelAsyncNowCoroutine(level));
    }
    
    IEnumerator LoadLevelAsyncNowCoroutine(int level)
    {
        if (DebuggerLog.Loading) { Debug.Log("LoadLevelAsyncNowCoroutine " + level); }

        if (loadAdditive)
        {
            // Yielding the AsyncOperation resumes this coroutine only after the scene has finished
            // loading.
            yield return SceneManager.LoadSceneAsync(level, LoadSceneMode.Additive);
        }
        else
        {
            yield return SceneManager.LoadSceneAsync(level, LoadSceneMode.Single);
        }       
        
        // Resets the additive flag so the next load defaults to Single mode.
        loadAdditive = false;
        _isContinue = false;

        if (onLevelLoadedDelegate != null)
        {
            // The field is cleared before the call, so a callback that starts another load with a
            // new callback does not have it wiped afterwards.
            var fn = onLevelLoadedDelegate;
            onLevelLoadedDelegate = null;
            fn();
        }
    }

    #region IDisplayEventSupport

    public override void ConfigureDisplay(WiiUDisplayMode mode)
    {
        base.ConfigureDisplay(mode);
        
        // Both modes only re-run Arrange; any other mode gets just the base handling.
        switch (mode)
        {
        case WiiUDisplayMode.GamePadAndTV:
            ConfigurePadAndTV();
            break;
        case WiiUDisplayMode.GamePadOnly:
            ConfigurePadOnly();
            break;
        }
    }

    private void ConfigurePadAndTV()
    {
        Arrange();
    }

    private void ConfigurePadOnly()
    {
        Arrange();
    }
    #endregion
}
