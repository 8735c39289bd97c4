using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// Modal status panel with a message, animated dots and an optional back button. isMenu decides
/// whether layer and input calls go to GUI_Camera or GameGUI.
/// </summary>
public class MultiplayerMessagePanel : MonoBehaviour
{
    public Text message;
    public Text waitingIndicator;
    public UnityEngine.UI.Button backButton;

    private static readonly string[] indicators = { ".", "..", "..." };

    public bool isButtonVisible;

    public bool IsVisible { get { return this.gameObject.activeInHierarchy; } }

    /// <summary>
    /// Runs until stopped by name, showing ".", "..", "..." for half a second each. The first yield
    /// delays turning the indicator on by one frame.
    /// </summary>
    private IEnumerator ShowWaitingIndicator()
    {
        yield return 0;
        if (!this.waitingIndicator.gameObject.activeSelf) { this.waitingIndicator.gameObject.SetActive(true); }
        int indicator = 0;
        while(true)
        {
            this.waitingIndicator.text = indicators[indicator];
            yield return new WaitForSeconds(0.5f);
            // Wraps after three steps, so this bound must match the length of indicators.
            if (++indicator >= 3) { indicator = 0; }
        }
    }

    public bool isMenu;

    /// <summary>
    /// Called when a new message is needed to be display. Receives a message and visible properties 
    /// that are passed to HideDots() or ShowDots methods.
    /// </summary>
    /// <param name="msg">Message to be displayed.</param>
    /// <param name="show">Should the message be shown or hidden.</param>
    /// <param name="showDots">Should the dots indicator be shown.</param>
    /// <returns> void.</returns>
    public void ChangeStatusMsg(string msg, bool show, bool showDots = true)
    {
        // A null message leaves the panel untouched, while an empty one clears the text and hides
        // the panel.
        if (msg == null) { return; }
        if (string.IsNullOrEmpty(msg))
        {
            this.message.text = string.Empty;
            this.HideStatusMsg();
        }
        else
        {
            // The panel is made active first because Unity will not start the dots coroutine on an
            // inactive object.
            if (!this.gameObject.activeSelf) { this.gameObject.SetActive(true); }
            this.message.text = msg;
            if (show)
            {
                this.ShowStatusMsg();
                if (showDots) { this.ShowDots(); }
                else { this.HideDots(); }
            }
            else
            {
                this.HideStatusMsg();
                this.HideDots();
            }
        }
    }

    /// <summary>
    /// Called by ChangeStatusMsg.
    /// </summary>
    /// <returns> void.</returns>
    private void HideDots()
    {
        this.waitingIndicator.gameObject.SetActive(false);
        // Stopping by name only affects coroutines started with the string overload, as ShowDots
        // does.
        this.StopCoroutine("ShowWaitingIndicator");
    }

    /// <summary>
    /// called by ChangeStatusMsg.
    /// </summary>
    /// <returns> void.</returns>
    private void ShowDots()
    {
        // Stopping first means repeated calls restart the animation instead of running two loops
        // side by side.
        this.StopCoroutine("ShowWaitingIndicator");
        this.StartCoroutine("ShowWaitingIndicator");
    }

    /// <summary>
    /// Called by ChangeStatusMsg.
    /// </summary>
    /// <returns> void.</returns>
    private void ShowStatusMsg()
    {
        this.gameObject.SetActive(true);
        if (isMenu)
        {
            GUI_Camera.Instance.SetPhysicsLayer(1024);
        }
        else
        {
            GameGUI.Instance.SetPhysicsLayer(4096);
        }
    }

    /// <summary>
    /// Shows status panel back button.
    /// </summary>
    /// <returns> void.</returns>
    public void ShowButton()
    {
        this.isButtonVisible = true;
        this.backButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// Hides status panel back button.
    /// </summary>
    /// <returns> void.</returns>
    public void HideButton()
    {
        this.backButton.gameObject.SetActive(false);
        this.isButtonVisible = false;
    }

    /// <summary>
    /// Hides status panel message, back button and disables physics layer for that panel.
    /// </summary>
    /// <returns> void.</returns>
    public void HideStatusMsg()
    {
        // Hiding always sets layer 32 on whichever GUI isMenu selects, undoing the layer set in
        // ShowStatusMsg.
        if (isMenu)
        {
            GUI_Camera.Instance.SetPhysicsLayer(32);
        }
        else
        {
            GameGUI.Instance.SetPhysicsLayer(32);
        }
        this.HideButton();
        this.gameObject.SetActive(false);
        
        this.isButtonVisible = false;
    }

    /// <summary>
    /// Called when error message is displayed.
    /// </summary>
    /// <returns> void.</returns>
    public void OnErrorPressed()
    {
        this.OnErrorOk();        
    }

    /// <summary>
    /// Handles the Error in the Messages manager.
    /// </summary>
    /// <returns> void.</returns>
    public void OnErrorOk()
    {
        this.StartCoroutine("DelayButton");                
    }

    /// <summary>
    /// Waits 0.1333 s of scaled time before hiding the panel and telling MultiplayerManager. A zero
    /// timeScale would stall it.
    /// </summary>
    private IEnumerator DelayButton()
    {
        yield return new WaitForSeconds(0.1333f);
        this.isButtonVisible = false;
        this.HideStatusMsg();
        MultiplayerManager.Instance.OnErrorButtonOk();
    }

    /// <summary>
    /// Show error message and back to main menu/prev screen button.
    /// </summary>
    /// <param name="msg"> Error message string.</param>
    /// <returns> void.</returns>
    public void ShowErrorMessage(string msg)
    {
        // Dots are off for errors. The panel ends with the back button shown, whatever its earlier
        // state.
        this.ChangeStatusMsg(msg, true, false);
        this.HideButton();
        this.HideDots();
        this.ShowButton();
    }

    /// <summary>
    /// Called when the back button is pressed.
    /// </summary>
    /// <returns> void.</returns>
    public void OnBackButtonPressed()
    {
        if (isMenu)
        {
            GUI_Camera.Instance.DisableInput();
            GUI_Camera.Instance.OnMessagePanelGoBack();
        }
        else
        {
            GameGUI.Instance.DisableInput();
            // Input is disabled before the fade so the button cannot be pressed again while
            // OnFinished is pending.
            Fade.Instance.StartFade(Fade.FadeMode.Out, false, this.OnFinished);
        }
    }

    public void OnSearchingBackButtonPress()
    {
        if (isMenu)
        {
            if (DebuggerLog.GlobalLog) { Debug.Log("Stopped Searching"); }

            if (Application.platform == RuntimePlatform.Android)
            {
                // The Play Games room is left only on Android, before the manager stops searching.
                GooglePlayGames.PlayGamesPlatform.Instance.RealTime.LeaveRoom();
            }

            MultiplayerManager.Instance.StopSearchingGames();
        }
        else
        {
            GameGUI.Instance.DisableInput();
            Fade.Instance.StartFade(Fade.FadeMode.Out, false, this.OnFinished);
        }
    }

    /// <summary>
    /// Called when a  status panel back button is pressed by the user.
    /// </summary>
    /// <returns> void.</returns>
    private void OnFinished()
    {
        // Both branches target the main menu. sceneToLoad is stored before the loading screen
        // level is requested.
        MultiplayerManager.Sepuku();
        if (isMenu)
        {
            Saver.Instance.sceneToLoad = (int)Enums.Level.MainMenu;
        }
        else
        {
            Saver.Instance.sceneToLoad = (int)Enums.Level.MainMenu;
        }
        SceneLoader.Instance.LoadLevelAsync((int)Enums.Level.LoadingScreen);
    }
}
