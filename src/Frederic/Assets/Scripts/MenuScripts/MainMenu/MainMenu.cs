/*
 * Runs the main menu as a scene-wide singleton that owns the panels, indexed by the integer value
 * of MenuPanel. Callers only record requests through ShowPanel, OpenPopup and ClosePopup.
 * LateUpdate compares those requests with the shown panel and popup, then performs the hide,
 * background setup, show and focus steps. Input stays off from Awake until the opening fade ends,
 * and goes off again before any scene load. LoadLevel copies the chosen mode, difficulty and level
 * into Saver, then LoadScene fades out and loads the loading scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour
{
    static MainMenu instance;

    /// <summary>
    /// Main menu camera reference.
    /// </summary>
    public Camera cam;
    
    /// <summary>
    /// Panels set these before LoadLevel runs, and LoadLevel reads only those its mode needs: Movie
    /// uses SelectedMovie and ignores SelectedDifficulty.
    /// </summary>
    public MenuGameMode SelectedMode { get; set; }
    public Enums.FredericLevel SelectedChapter { get; set; }
    public Enums.LevelIndex SelectedMovie { get; set; }
    public Enums.Difficulty SelectedDifficulty { get; set; }
    
    public EventSystem eventSystem;
    public PhysicsRaycaster raycaster;

    public GameObject frederic;
    public GameObject backButton;
    public GameObject speakers;
    public Image speakersImage;
    public Image headphonesImage;
    public Collider2D backButtonCollider;
    public UnityEngine.UI.Button backButtonScript;
    public AudioSource musicAudioSource;
    
    /// <summary>
    /// The shown panel and the requested panel differ only between a ShowPanel call and the next
    /// LateUpdate; None means no panel.
    /// </summary>
    MenuPanel currentPanel;
    MenuPanel nextPanel;
    /// <summary>
    /// The same pair for the popup layered over the current panel.
    /// </summary>
    MenuPanel currentPopupPanel = MenuPanel.None;
    MenuPanel nextPopupPanel = MenuPanel.None;

    public RectTransform mainParentRectTr;
    public RectTransform fredericRectTr;

    /// <summary>
    /// Holds the last panel or popup hidden by a transition.
    /// </summary>
    public MenuPanel previousMenuPanel;

    /// <summary>
    /// List of all panels.
    /// </summary>
    public BaseMenuPanel[] panels;

    /// <summary>
    /// True while input is disabled; it makes IsCloseButtonEnabled false, which blocks escape and
    /// back-button handling.
    /// </summary>
    protected bool inputLocked;

    /// <summary>
    /// If read before Awake has run, or after the stored object was destroyed, this searches the
    /// scene for a MainMenu.
    /// </summary>
    public static MainMenu Instance
    {
        get
        {
            if (instance == null)
                instance = FindObjectOfType<MainMenu>();

            return instance;
        }
    }

    void Awake()
    {
        instance = this;

        Saver.Instance.Init();
        Saver.Instance.CursorAutoHide = false;

        SceneLoader.Instance.Hide();

        AdjustCanvasSize();
        // Input stays off until the fade-in started in Start finishes, when its callback calls
        // EnableInput.
        DisableInput();
        Fade.Instance.Prepare(Fade.FadeMode.In, false);

        // Both start as None, so the first LateUpdate after Start's ShowPanel sees a difference
        // and runs the transition.
        currentPanel = MenuPanel.None;
        nextPanel = MenuPanel.None;
    }

    /// <summary>
    /// Writes the settings for the selected mode into Saver and starts loading. ChapterSelect and
    /// BonusLevel are handled alike. Chapter ids go through Saver.level2buildIndex to get a scene
    /// index, while Movie passes SelectedMovie straight through as the scene index.
    /// </summary>
    public void LoadLevel()
    {
        switch (SelectedMode)
        {
            case MenuGameMode.ChapterSelect:
                Saver.Instance.Mode = GameMode.ChapterSelect;

                Saver.Instance.movieBackToMenuOverride = false;

                Saver.Instance.difficulty = SelectedDifficulty;

                LoadScene((Enums.LevelIndex) (Saver.level2buildIndex((int) SelectedChapter)));
                break;

            // A new game always starts at France with the chosen difficulty; it clears the special
            // flag and deletes any save before loading.
            case MenuGameMode.NewGame:
                Saver.Instance.Mode = GameMode.SinglePlayer;

                Saver.Instance.ContinueDifficulty = SelectedDifficulty;
                Saver.Instance.difficulty = SelectedDifficulty;
                Saver.Instance.ContinueLevel = Enums.FredericLevel.France;
                Saver.Instance.OpponentWonSpecial = false;

                FredericSaveGame.DeleteSaveGame();
                LoadScene((Enums.LevelIndex)(Saver.level2buildIndex((int)Enums.FredericLevel.France)));
                break;
            // Continue uses the stored continue difficulty and level, and ignores the selected
            // difficulty.
            case MenuGameMode.Continue:
                Saver.Instance.Mode = GameMode.SinglePlayer;

                Saver.Instance.difficulty = Saver.Instance.ContinueDifficulty;

                FredericSaveGame.DeleteSaveGame();
                LoadScene((Enums.LevelIndex)(Saver.level2buildIndex((int)Saver.Instance.ContinueLevel)));
                break;

            case MenuGameMode.BonusLevel:
                Saver.Instance.Mode = GameMode.ChapterSelect;

                Saver.Instance.movieBackToMenuOverride = false;

                Saver.Instance.difficulty = SelectedDifficulty;

                LoadScene((Enums.LevelIndex)(Saver.level2buildIndex((int)SelectedChapter)));
                break;

            case MenuGameMode.Movie:
                Saver.Instance.Mode = GameMode.ChapterSelect;

                // Start reads this flag on the next menu start, opens the movie select panel
                // instead of Main, and clears the flag.
                Saver.Instance.movieBackToMenuOverride = true;

                LoadScene(SelectedMovie);
                break;
        }
    }

    /// <summary>
    /// Runs when the fade-out from LoadScene ends. It loads the Loading scene, while the actual
    /// target stays in Saver.Instance.sceneToLoad.
    /// </summary>
    void OnFadeFinished()
    {
        SceneLoader.Instance.LoadLevelAsync((int)Enums.LevelIndex.Loading , false );
    }

    /// <summary>
    /// Coroutine. It deactivates each non-null panel through Initialize and requests the first
    /// panel. After waiting two frames it starts a fade-in whose completion enables input, and one
    /// frame later it starts the music.
    /// </summary>
    IEnumerator Start()
    {
        for (int i = 0; i < panels.Length; i++)
        {
            if (panels[i] != null)
                panels[i].Initialize();
        }

        if (Saver.Instance.movieBackToMenuOverride)
        {
            Saver.Instance.movieBackToMenuOverride = false;
            ShowPanel(MenuPanel.MovieSelect);
        }
        else
        {
            ShowPanel(MenuPanel.Main);
        }

        // wait 2 frames for everything to be initialized correctly
        yield return 0;
        yield return 0;

        // The fade-in lasts 2/3 s. EnableInput runs only in its completion callback, so nothing
        // can be clicked during the fade.
        Fade.Instance.StartFade(Fade.FadeMode.In, false, delegate { EnableInput(); }, 0, 2f / 3f);
        
        yield return 0;

        musicAudioSource.Play();
    }

    public void EnableInput()
    {
        if(DebuggerLog.Menu) Debug.Log("EnableInput");
        eventSystem.enabled = true;
        inputLocked = false;
    }

    /// <summary>
    /// Turning the EventSystem off stops all UI clicks and navigation, while inputLocked separately
    /// blocks escape through IsCloseButtonEnabled.
    /// </summary>
    public void DisableInput()
    {
        if (DebuggerLog.Menu) Debug.Log("DisableInput");
        eventSystem.enabled = false;
        inputLocked = true;
    }

    /// <summary>
    /// Resizes the canvas first, then realigns every AspectAlign below this object, inactive ones
    /// included through the true argument, so hidden panels also match the new aspect.
    /// </summary>
    public void OnResolutionChanged()
    {
        Saver.Instance.OnResolutionChanged();

        AdjustCanvasSize();

        AspectAlign[] allAspectAligns = transform.GetComponentsInChildren<AspectAlign>(true);
        for (int i = 0; i < allAspectAligns.Length; i++)
        {
            allAspectAligns[i].Align(true);
        }

        SceneLoader.Instance.OnResolutionChanged();
    }

    /// <summary>
    /// Adjusts this gameobject to fit the camera when doing an aspect change.
    /// </summary>
    void AdjustCanvasSize()
    {
        const float MinAspect = 4f / 3f, MaxAspect = 16f / 9f;

        // The canvas covers the orthographic view: with size 5 and aspect 16/9, it is 10 units
        // high and about 17.78 wide.
        float aspect = cam.aspect;
        float height = 2f * cam.orthographicSize;
        float width = height * aspect;

        RectTransform rect = GetComponent<RectTransform>();

        // adjust canvas size to aspect ratio
        rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
        rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);

        // Clamping affects only the layout choices below, not the canvas size already set.
        aspect = Mathf.Clamp(aspect, MinAspect, MaxAspect);

        // The speaker and headphone images show only when the clamped aspect is at least about
        // 1.678 (16/9 minus 0.1); a 16:10 screen at 1.6 hides them.
        if (aspect < MaxAspect - .1f)
        {
            speakersImage.enabled = false;
            headphonesImage.enabled = false;
        }
        else
        {
            speakersImage.enabled = true;
            headphonesImage.enabled = true;
        }
        
        // Between 4:3 and 3:2 the pivots are interpolated. At 4/3, Frederic's x pivot is 0.05 and
        // the main parent's is 0.51; halfway, at aspect about 1.4167, they are 0.025 and 0.505.
        if (aspect < 1.5f)
        {
            float fredericPivotX = Mathf.Lerp(.05f, 0, (aspect - MinAspect) / (1.5f - MinAspect));
            float mainParentPivotX = Mathf.Lerp(.51f, .50f, (aspect - MinAspect) / (1.5f - MinAspect));
            
            Vector2 Pivot = fredericRectTr.pivot;
            Pivot.x = fredericPivotX;
            fredericRectTr.pivot = Pivot;

            Pivot = mainParentRectTr.pivot;
            Pivot.x = mainParentPivotX;
            mainParentRectTr.pivot = Pivot;
        }
        else
        {
            // the wide layout, where the lerps above end
            fredericRectTr.pivot = new Vector2(0f, fredericRectTr.pivot.y);
            mainParentRectTr.pivot = new Vector2(.50f, mainParentRectTr.pivot.y);
        }
    }

    /// <summary>
    /// Callback invoked when some button gets pressed for analytical purposes.
    /// </summary>
    /// <param name="buttonID"></param>
    public void OnButtonPressed(int buttonID)
    {
        // Only logs the id, and only when global logging is on.
        if (DebuggerLog.GlobalLog)
            Debug.Log("Button pressed: " + buttonID);
    }

    /// <summary>
    /// Callback invoked when the back button gets pressed.
    /// </summary>
    public void OnBackButtonPressed()
    {
        // Routes to the current main panel, not to an open popup. Nothing happens while input is
        // locked or while the back button is inactive or not interactable.
        if (currentPanel != MenuPanel.None && IsCloseButtonEnabled)
        {
            panels[(int)currentPanel].OnGoBack();
        }
    }

    /// <summary>
    /// Sets the phsysics layer mask. Used for input raycasting.
    /// </summary>
    /// <param name="layerMask"></param>
    public void SetPhysicsLayerMask(int layerMask)
    {
        raycaster.eventMask = layerMask;
    }

    /// <summary>
    /// Requests showing of a panel.
    /// </summary>
    /// <param name="panel"></param>
    public void ShowPanel(MenuPanel panel)
    {
        nextPanel = panel;
    }

    /// <summary>
    /// Configures the back ground frederic.
    /// </summary>
    /// <param name="panel"></param>
    public void ConfigureBackground(BaseMenuPanel panel)
    {
        // The mask has a single bit set, so only the panel's own layer receives raycast input; for
        // example, layer 5 gives mask 32.
        SetPhysicsLayerMask(1 << (int)panel.panelLayer);
        backButtonCollider.gameObject.layer = (int)panel.backButtonLayer;

        // Popups leave Frederic, the speakers and the back button as the panel below set them;
        // only the raycast layer and the back button layer change.
        if (panel.isPopup)
        {
        }
        else
        {
            frederic.SetActive(panel.hasFrederic);
            speakers.SetActive(panel.hasSpeakers);

            backButton.SetActive(panel.hasBackButton);
        }
    }

    /// <summary>
    /// Processes the next panel.
    /// </summary>
    protected void StartPanelTransition()
    {
        if (DebuggerLog.GlobalLog) Debug.Log(string.Format("Transition from {0} -> {1}", currentPanel, nextPanel));

        // Any open popup is closed and hidden at once, before the panel under it changes. This
        // also overwrites a popup request still pending this frame.
        if (currentPopupPanel != MenuPanel.None)
        {
            ClosePopup();
            StartPopupTransition();
        }

        if (currentPanel != MenuPanel.None)
        {
            // Focus is removed before Hide, so the panel records the currently selected object
            // while that object is still active.
            previousMenuPanel = currentPanel;
            // remove focus from current panel
            panels[(int)currentPanel].SetFocus(false);
            panels[(int)currentPanel].Hide();
            panels[(int)currentPanel].OnHidden();
        }

        currentPanel = nextPanel;

        if (nextPanel != MenuPanel.None)
        {
            // The background is configured before Show, and focus is given last, so the remembered
            // selection lands on an active object. A None request leaves no panel shown.
            ConfigureBackground(panels[(int)currentPanel]);

            panels[(int)currentPanel].Show();
            panels[(int)currentPanel].OnVisible();
            panels[(int)currentPanel].SetFocus(true);
        }
    }

    /// <summary>
    /// Indicates if the back button is enabled.
    /// </summary>
    public bool IsCloseButtonEnabled
    {
        get
        {
            return !inputLocked && backButtonScript.isActiveAndEnabled && backButtonScript.interactable;
        }
    }

    /// <summary>
    /// Closes any popup.
    /// </summary>
    public void ClosePopup()
    {
        nextPopupPanel = MenuPanel.None;
    }
    /// <summary>
    /// Opens a popup.
    /// </summary>
    /// <param name="panel"></param>
    public void OpenPopup(MenuPanel panel)
    {
        // Only records the request. LateUpdate hides any popup already shown and opens this one.
        nextPopupPanel = panel;
    }

    public void SetSelectedGameObject(GameObject selected)
    {
        eventSystem.SetSelectedGameObject(selected);
    }

    /// <summary>
    /// Expects at least four entries, in the order up, down, left, right; a null entry clears that
    /// direction. Navigation is a struct, so it is copied, changed and assigned back.
    /// </summary>
    public void SetBackButtonNavigation(params Selectable[] selectable)
    {
        Navigation soloButtonNav = backButtonScript.navigation;
        soloButtonNav.mode = Navigation.Mode.Explicit;
        soloButtonNav.selectOnUp = selectable[0];
        soloButtonNav.selectOnDown = selectable[1];
        soloButtonNav.selectOnLeft = selectable[2];
        soloButtonNav.selectOnRight = selectable[3];
        backButtonScript.navigation = soloButtonNav;
    }

    /// <summary>
    /// Works like SetBackButtonNavigation, but on any given selectable.
    /// </summary>
    public void SetButtonNavigationAll(Selectable button, params Selectable[] selectable)
    {
        Navigation soloButtonNav = button.navigation;
        soloButtonNav.mode = Navigation.Mode.Explicit;
        soloButtonNav.selectOnUp = selectable[0];
        soloButtonNav.selectOnDown = selectable[1];
        soloButtonNav.selectOnLeft = selectable[2];
        soloButtonNav.selectOnRight = selectable[3];
        button.navigation = soloButtonNav;
    }

    /// <summary>
    /// Changes one direction only, yet still forces Explicit mode, so automatic navigation in the
    /// other directions is no longer used.
    /// </summary>
    public void SetButtonNavigation(Selectable selectable, UIDirection dir, Selectable target)
    {
        Navigation soloButtonNav = selectable.navigation;
        soloButtonNav.mode = Navigation.Mode.Explicit;
        switch (dir)
        {
            case UIDirection.Up:
                soloButtonNav.selectOnUp = target;
                break;
            case UIDirection.Down:
                soloButtonNav.selectOnDown = target;
                break;
            case UIDirection.Left:
                soloButtonNav.selectOnLeft = target;
                break;
            case UIDirection.Right:
                soloButtonNav.selectOnRight = target;
                break;
        }
        selectable.navigation = soloButtonNav;
    }

    public GameObject currentSelectedGameObject
    {
        get
        {
            return eventSystem.currentSelectedGameObject;
        }
    }

    /// <summary>
    /// Hides the shown popup. It then either shows the requested popup with the main panel
    /// unfocused, or, when the request is None, restores the main panel's background and focus.
    /// </summary>
    public void StartPopupTransition()
    {

        if (currentPopupPanel != MenuPanel.None)
        {
            previousMenuPanel = currentPopupPanel;
            // remove focus from current panel
            panels[(int)currentPopupPanel].SetFocus(false);
            panels[(int)currentPopupPanel].Hide();
            panels[(int)currentPopupPanel].OnHidden();
        }

        if(nextPopupPanel != MenuPanel.None)
        {
            // The main panel stays visible under the popup but loses focus, so it stores its
            // selection and its Update stops reacting to escape.
            if (currentPanel != MenuPanel.None)
                panels[(int)currentPanel].SetFocus(false);

            currentPopupPanel = nextPopupPanel;

            ConfigureBackground(panels[(int)currentPopupPanel]);

            panels[(int)currentPopupPanel].Show();
            panels[(int)currentPopupPanel].OnVisible();
            panels[(int)currentPopupPanel].SetFocus(true);
        }
        else
        {
            // remove focus from current panel
            previousMenuPanel = currentPopupPanel;
            panels[(int)currentPopupPanel].SetFocus(false);
            panels[(int)currentPopupPanel].Hide();
            panels[(int)currentPopupPanel].OnHidden();

            currentPopupPanel = nextPopupPanel;
            
            if (currentPanel != MenuPanel.None)
            {
                // Restores the raycast layer and back button layer that the popup had changed,
                // then refocuses the main panel.
                ConfigureBackground(panels[(int)currentPanel]);
                panels[(int)currentPanel].SetFocus(true);
            }
        }
            
    }

    void LateUpdate()
    {
        // Requests made during the frame are applied here once, so only the last call before this
        // point takes effect. The panel change runs first because it may itself close a popup.
        if (nextPanel != currentPanel)
            StartPanelTransition();

        if (nextPopupPanel != currentPopupPanel)
            StartPopupTransition();
    }

    public void OnLevelResultsChanged()
    {
        // The as casts give null when a slot holds another panel type, so only matching panels are
        // refreshed.
        MainMenuChapterSelectPanel chapterPanel = panels[(int)MenuPanel.ChapterSelect] as MainMenuChapterSelectPanel;

        if (chapterPanel != null)
        {
            chapterPanel.SetupChapterButtons();
        }

        MainMenuBonusSelectPanel bonusChapterPanel = panels[(int)MenuPanel.BonusSelect] as MainMenuBonusSelectPanel;

        if (bonusChapterPanel != null) bonusChapterPanel.SetupChapterButtons();

        MainMenuMovieSelect movieSelect = panels[(int)MenuPanel.MovieSelect] as MainMenuMovieSelect;
        
        if (movieSelect != null) movieSelect.SetMovieAvailabity();
    }

    public void LoadScene(Enums.LevelIndex buildIndex)
    {
        // Input is locked first, so nothing can be clicked during the half-second fade-out.
        DisableInput();

        Saver.Instance.sceneToLoad = (int)buildIndex;
        Fade.Instance.StartFade(Fade.FadeMode.Out, false, new Action(OnFadeFinished), 0, .5f);
    }

    public void SetPanelBackTo(MenuPanel panel, MenuPanel backTo)
    {
        // Changes where BaseMenuPanel.OnGoBack sends this panel.
        panels[(int)panel].goBackPanel = backTo;
    }
}
