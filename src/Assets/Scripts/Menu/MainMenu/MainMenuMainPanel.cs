/*
 * Drives the top-level menu: it sends buttons to other panels and handles Google Play sign-in
 * through a GoogleMultiplayerManager that it adds in Awake. A "GooglePlayLogout" PlayerPrefs flag,
 * set to 1 on first run, decides whether Start launches the Connect coroutine, and the logout
 * button toggles that flag. The logout button's alpha shows the login state: full when logged in,
 * half otherwise. Exit fades out, writes the prefs and then quits.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuMainPanel : BaseMenuPanel
{
    GoogleMultiplayerManager gManager;
    public GameObject LogOutButton;
    [SerializeField]
    private GameObject _gpgPanel;
    /// <summary>
    /// Mirrors the "GooglePlayLogout" pref, where 1 means connect automatically at start.
    /// </summary>
    private int autoConnect = 1;

    private void Awake()
    {
        // Added in Awake so that it exists before Start, Update and the button handlers use it.
        gManager = gameObject.AddComponent<GoogleMultiplayerManager>();
    }

    protected override void Start()
    {
        if (!PlayerPrefs.HasKey("GooglePlayLogout"))
        {
            // On first run the flag defaults to 1, so new players are connected automatically.
            PlayerPrefs.SetInt("GooglePlayLogout", 1);  
        }
        autoConnect = PlayerPrefs.GetInt("GooglePlayLogout");

        if (autoConnect == 1)
        {
            StartCoroutine(Connect());
        }
        
        base.Start();
    }

    protected override void Update()
    {
        base.Update();

        // Update rewrites the alpha every frame from CheckIfLoggedIn, so the colours set by the
        // logout handler and Connect only last until the next frame.
        Color logOutColor = LogOutButton.GetComponent<Image>().color;
        if (gManager.CheckIfLoggedIn())
        {
            logOutColor = new Color(logOutColor.r, logOutColor.g, logOutColor.b, 1f);
        }
        else
        {
            logOutColor = new Color(logOutColor.r, logOutColor.g, logOutColor.b, .5f);
        }
        LogOutButton.GetComponent<Image>().color = logOutColor;
    }

    public void OnSinglePlayerButtonPressed()
    {
        mainMenu.ShowPanel(MenuPanel.SinglePlayer);
    }

    public void OnMultiPlayerButtonPressed()
    {
        AndroidShowToast toast = new AndroidShowToast();

        // Without a login the multiplayer menu is not loaded, and the player only gets a toast.
        if (gManager.CheckIfLoggedIn())
        {
            mainMenu.LoadScene(Enums.LevelIndex.MultiplayerMenu);
        }
        else
        {
            toast.CreateToast("You are not logged in!", 0);
        }
    }

    public void OnChapterSelectButtonPressed()
    {
        mainMenu.ShowPanel(MenuPanel.ChapterSelect);
    }

    public void OnOptionsButtonPressed()
    {
        mainMenu.ShowPanel(MenuPanel.Options);
    }

    public void OnCreditsButtonPressed()
    {
        mainMenu.ShowPanel(MenuPanel.Credits);
    }

    public void OnHelpButtonPressed()
    {
        mainMenu.ShowPanel(MenuPanel.Help);
    }

    public void OnStatsButtonPressed()
    {
        mainMenu.ShowPanel(MenuPanel.Stats);
    }

    public void OnExitButtonPressed()
    {
        // Fade out
        mainMenu.DisableInput();
        // Input is disabled first so no other button can fire during the fade;
        // OnFadeBeforeExitFinished runs when the fade ends.
        Fade.Instance.StartFade(Fade.FadeMode.Out, false, OnFadeBeforeExitFinished, 0f);    
    }

    public void OnFadeBeforeExitFinished()
    {
        // Prefs are written synchronously before Application.Quit so they are saved before the app
        // closes.
        Saver.Instance.WritePrefsSynchonously();

        Application.Quit();

    }

    public void OnGooglePlayButtonPressed()
    {
        Animator parentAnimator = _gpgPanel.GetComponent<Animator>();
        // The Animator's "Show" bool remembers which way the panel last slid; each press plays the
        // opposite clip and flips it.
        if (!parentAnimator.GetBool("Show"))
        {
            parentAnimator.Play("SlideIn");
            parentAnimator.SetBool("Show", true);
        }
        else
        {
            parentAnimator.Play("SlideOut");
            parentAnimator.SetBool("Show", false);
        }

    }

    public void OnLogoutButtonPressed()
    {
        Color logOutColor = LogOutButton.GetComponent<Image>().color;

        // Off Android nothing changes, and the current colour is written back as it was.
        if (Application.platform == RuntimePlatform.Android)
        {
            if (gManager.CheckIfLoggedIn())
            {
                // Storing 0 stops the next Start from connecting automatically.
                PlayerPrefs.SetInt("GooglePlayLogout", 0);
                GooglePlayGames.PlayGamesPlatform.Instance.SignOut();

                logOutColor = new Color(logOutColor.r, logOutColor.g, logOutColor.b, .5f);
            }
            else
            {
                PlayerPrefs.SetInt("GooglePlayLogout", 1);
                logOutColor = new Color(logOutColor.r, logOutColor.g, logOutColor.b, 1f);
                StartCoroutine(Connect());
            }
        }
        LogOutButton.GetComponent<Image>().color = logOutColor;
    }

    IEnumerator Connect()
    {
        Color logOutColor = LogOutButton.GetComponent<Image>().color;

        // When Connect returns true, the coroutine checks the login state every three seconds and
        // sets full alpha once it reports logged in.
        if (gManager.Connect())
        {
            while (gManager.CheckIfLoggedIn() == false)
            {
                yield return new WaitForSeconds(3f);
            }
            logOutColor = new Color(logOutColor.r, logOutColor.g, logOutColor.b, 1f);
        }
        else
        {
            logOutColor = new Color(logOutColor.r, logOutColor.g, logOutColor.b, .5f);
        }
        LogOutButton.GetComponent<Image>().color = logOutColor;
        
    }

    public void OnLeaderboardButtonPressed()
    {
        // The Social leaderboard and achievement screens are opened only on Android.
        if (Application.platform == RuntimePlatform.Android)
        {
            Social.ShowLeaderboardUI();
        }
    }

    public void OnAchievementButtonPressed()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            Social.ShowAchievementsUI();
        }
    }
}
