/*
 * Shows the stats stored on this device each time the panel is shown, first resetting the labels
 * to "---" and then filling them from Saver. Slot 0 holds the highest combo, 1 the notes caught, 2
 * multiplayer wins and 3 the time played.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuStatsPanel : BaseMenuPanel
{
    
    public Text[] local;
    public Text[] global;
    
    public override void Show()
    {
        base.Show();
        ClearCurrentData();

        DisplayStats();
    }

    protected void ClearCurrentData()
    {
        for (int i = 0; i < local.Length; ++i)
        {
            local[i].text = "---";
        }
    }

    public override void Hide()
    {
        // Cancels any Invoke calls pending on this component before the panel hides.
        CancelInvoke();
        base.Hide();
    }

    protected void RequestStats()
    {
        
    }

    private void DisplayStats()
    {
        local[1].text = Saver.Instance.NotesCatched.ToString();
        local[0].text = Saver.Instance.HighestCombo.ToString();
        local[2].text = Saver.Instance.MultiplayerWins.ToString();
        TimeSpan time = TimeSpan.FromSeconds(Saver.Instance.TimePlayed);
        // Total hours are cast from TotalHours, so they go past 24. Example: 3725 seconds gives
        // "1h 02m 05s".
        local[3].text = string.Format("{0}h {1:D2}m {2:D2}s", (int)time.TotalHours, time.Minutes, time.Seconds);

    }

    public override void SetFocus(bool hasFocus)
    {
        base.SetFocus(hasFocus);

        mainMenu.SetBackButtonNavigation(new Selectable[] { buttons[0], null, null, null });
    }

    public void OnBackButtonPressed()
    {
        OnGoBack();
    }
}
