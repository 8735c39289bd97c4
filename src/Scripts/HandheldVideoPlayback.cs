/*
 * Plays a full-screen movie file and then chooses which scene comes next. Awake saves and disables
 * anti-aliasing, sets up the cursor and volume, picks the finish mode from the static movieName,
 * and sizes the camera and canvas. The Start coroutine waits a frame, sizes again, hides the
 * loader, plays movieName + ".mp4" through Handheld, and then calls OnFinalFadeFinished. That
 * method restores anti-aliasing, writes Saver.sceneToLoad, and starts loading the Loading scene
 * unless the movie is interactive.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using System;
using System.Runtime.InteropServices;

public class HandheldVideoPlayback : BaseCutsceneController
{
    /// <summary>
    /// Setting the fade time before the end of the movie
    /// </summary>
    public bool wantFadeOut = true;
    public float fadeSecondsBefore = 0.5f;

    /// <summary>
    /// Name of the movie to be played
    /// </summary>
    public static string movieName = "MoscowIntro";

    /// <summary>
    /// Behaviour when finished the animation
    /// </summary>
    public MovieFinishedMode movieFinishMode;

    public Fade fadeScript;

    /// <summary>
    /// Camera for this canvas
    /// </summary>
    public Camera cam;

    /// <summary>
    /// Event system of the game
    /// </summary>
    public EventSystem eventSystem;
    
    /// <summary>
    /// Text of "Tap to skip"
    /// </summary>
    public Text tapToSkip;
    public bool inputLocked;

    public float targetAlpha;

    public float currentAlpha;

    public bool tappedOnce;

    public bool finalFade;

    public float tapFadeOutTime;


    /// <summary>
    /// Flag for skipping
    /// </summary>
    protected bool skipRequest;
    /// <summary>
    /// Result of starting the movie playback
    /// </summary>
    protected bool isMovieLoaded;

    private int saveAntiAliasing;

    private void Awake()
    {
        if (DebuggerLog.Cutscene)
            Debug.Log("PLAYBACK============== " + movieName);

        saveAntiAliasing = QualitySettings.antiAliasing;
        if (DebuggerLog.Cutscene)
            Debug.Log("Current AA is " + saveAntiAliasing);

        // movies get blurry with anti-aliasing enabled
        QualitySettings.antiAliasing = 0;

        Saver.Instance.Init();
        Saver.Instance.CursorAutoHide = true;
        Saver.Instance.HideCursor();

        // The "Finisher" check comes second, so a name that matches both checks ends up
        // Interactive.
        if (movieName == "Warsaw2Outro")
            movieFinishMode = MovieFinishedMode.BackToMenu;
        if (movieName.Contains("Finisher"))
            movieFinishMode = MovieFinishedMode.Interactive;
        AdjustCamera();
        UpdateMovieScale();

        AudioListener.volume = Saver.Instance.MasterVolume;
        fadeScript = Fade.Instance;

        // Interactive movies keep the loading screen up unless the back-to-menu override is set.
        // OnFinalFadeFinished uses the same test to decide whether to load the Loading scene.
        if (movieFinishMode != MovieFinishedMode.Interactive || Saver.Instance.movieBackToMenuOverride)
            SceneLoader.Instance.Hide();
        
    }

    IEnumerator Start()
    {
        fadeScript.Prepare(Fade.FadeMode.In, false, 0);
        // skip a frame so aspect ratio is properlly set on GameCanvas object
        yield return 0;
        AdjustCamera();
        UpdateMovieScale();

        yield return 0;
        // hides the loading screens so the UI disappears when a playback is canceled
        SceneLoader.Instance.Hide();

        // Cancel-on-input lets any touch stop the movie. The result is only stored; nothing here
        // branches on it.
        isMovieLoaded = Handheld.PlayFullScreenMovie(movieName + ".mp4", Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFit);

        yield return 0;
        yield return 0;

        // The component is disabled before the finish step runs. Anti-aliasing is restored in
        // OnFinalFadeFinished, so that step must run every time.
        base.enabled = false;
        OnFinalFadeFinished();
    }

    public void UpdateMovieScale()
    {
       

    }

    /// <summary>
    /// Letterboxes the camera viewport to 16:9. For a 4:3 screen, ratio = 1.333 / 1.778 = 0.75, so
    /// a full-height rect becomes 0.75 high with y = 0.125, and the width is left as it was. It
    /// then sizes this RectTransform to the orthographic view: height is 2 * orthographicSize and
    /// width is that height times the camera aspect.
    /// </summary>
    public void AdjustCamera()
    {
        Rect camRect = cam.rect;

        float ratio = cam.aspect / (16.0f / 9.0f);

        Rect cameraBox = camRect;
        camRect.height = camRect.height * ratio;

        camRect.y = 0.5f * (1.0f - camRect.height);
        if (cam.aspect > (16.0f / 9.0f))
        {
            camRect.width = camRect.width / ratio;
            camRect.x = 0.5f * (1.0f - camRect.width);
        }
        cam.rect = camRect;

        camRect = cameraBox;

        float uiHeight = 2.0f * cam.orthographicSize;
        float uiWidth = uiHeight * cam.aspect;

        RectTransform rt = GetComponent<RectTransform>();

        rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, uiHeight);
        rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, uiWidth);
    }

    public void OnFinalFadeFinished()
    {
        QualitySettings.antiAliasing = saveAntiAliasing;

        // Order of choice: a pending globe scene comes first, then the main menu (through the
        // override or BackToMenu mode), and otherwise the next scene in the build order.
        if (Saver.Instance.sceneAfterMovieAndGlobe >= 0)
        {
            Saver.Instance.sceneToLoad = (int)Enums.LevelIndex.Globe;
        }
        else if (Saver.Instance.movieBackToMenuOverride || movieFinishMode == MovieFinishedMode.BackToMenu)
        {
            Saver.Instance.sceneToLoad = (int)Enums.LevelIndex.MainMenu;

            if (Saver.Instance.Mode == GameMode.Career)
            {
                // Only BackToMenu mode counts as beating the game. The override alone clears the
                // flag.
                Saver.Instance.justBeatTheGame = movieFinishMode == MovieFinishedMode.BackToMenu;

                // Difficulty goes up by one step, with Killer as the top limit, and career play
                // restarts at France.
                if (Saver.Instance.justBeatTheGame && Saver.Instance.ContinueDifficulty < Enums.Difficulty.Killer)
                {
                    Saver.Instance.ContinueDifficulty = (Enums.Difficulty)(((int)Saver.Instance.ContinueDifficulty) + 1);
                    Saver.Instance.ContinueLevel = Enums.FredericLevel.France;
                }
            }

        }
        else
        {
            Saver.Instance.sceneToLoad = UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex + 1;
        }

        AudioSource source = GetComponent<AudioSource>();
        if (source != null)
        {
            // Mutes this object's audio source, if it has one, before the scene changes.
            source.volume = 0f;
        }

        if (onCutsceneFinished != null)
        {
            onCutsceneFinished();
        }

        if (movieFinishMode != MovieFinishedMode.Interactive || Saver.Instance.movieBackToMenuOverride)
            SceneLoader.Instance.LoadLevelAsync((int)Enums.LevelIndex.Loading);

        base.enabled = false;
    }

    public void OnGigantButtonPressed()
    {
        skipRequest = true;
    }

    /// <summary>
    /// Deactivates the cutscene object.
    /// </summary>
    public override void DisableAll()
    {
        base.gameObject.SetActive(false);
    }
}
