/*
 * Edits display, audio, anti-aliasing, vsync and input settings as pending values and commits them
 * only on Apply. Show loads the values from Saver and the screen, except when coming back from the
 * input options panel, so unsaved edits survive that trip. Volume is heard live through
 * AudioListener. Going back calls Revert, which restores the saved volume, input and quality
 * settings. Apply stores the values in Saver, applies quality settings and the resolution, then a
 * coroutine waits frames before telling the menu and giving input back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class MainMenuOptionsPanel : BaseMenuPanel
{
    public Text resolutionText;

    public Toggle fullscreenToggle;

    public Slider volumeSlider;

    public Text aaText;
    public Text vsyncText;

    public Resolution[] availableResolutions;
    public List<ResolutionDesc> resolutionsDescriptions;

    /// <summary>
    /// Both are indices into availableResolutions: the first is where the screen's current mode was
    /// found, the second is the entry the arrows move through.
    /// </summary>
    public int currentResolution;
    public int selectedResolution;

    public float volume;
    public bool isFullscreen;
    public MenuPiano menuPiano;

    public int aaValue;
    public int vsyncValue;
    /// <summary>
    /// Indexed directly by sample count, so only 0, 2, 4 and 8 have labels; CalcNextAAValue moves
    /// only between those values.
    /// </summary>
    public static readonly string[] AntiAliasingTexts = { "NONE", null, "2X", null, "4X", null, null, null, "8X" };
    /// <summary>
    /// Indexed by vSyncCount 0 to 2, which is the range the vsync arrows keep.
    /// </summary>
    public static readonly string[] VSyncTexts = { "NONE", "EVERY V BLANK", "EVERY 2ND V BLANK" };

    public override void Initialize()
    {
        base.Initialize();

        GetResolutions();
    }

    public void GetResolutions()
    {
        availableResolutions = Screen.resolutions;

        resolutionsDescriptions = new List<ResolutionDesc>();
        for (int i = 0; i < availableResolutions.Length; ++i)
        {
            // Each description is built from its index into Screen.resolutions, so the list lines
            // up one-to-one with availableResolutions.
            resolutionsDescriptions.Add(new ResolutionDesc(i));
        }
    }

    public override void Show()
    {
        base.Show();

        // Coming back from input options skips reloading, so the pending edits are kept.
        if (mainMenu.previousMenuPanel != MenuPanel.InputOptions)
        {
            isFullscreen = Screen.fullScreen;
            volume = Saver.Instance.MasterVolume;
            volumeSlider.normalizedValue = volume;
            fullscreenToggle.isOn = isFullscreen;

            aaValue = Saver.Instance.AntiAliasing;
            vsyncValue = Saver.Instance.VSync;

            menuPiano.LoadInput();

            currentResolution = FindClosestResolution();
            selectedResolution = currentResolution;
        }
        
        UpdateSelected();
    }

    private int FindClosestResolution()
    {
        if (DebuggerLog.GlobalLog) Debug.Log(string.Format("Screen resolution {0} , {1}", Screen.currentResolution.width, Screen.currentResolution.height));

        int current = 0;

        Resolution resolution = Screen.currentResolution;

        // Takes the last entry whose width and height match, unless an entry also matches the
        // refresh rate, which stops the search there. Example: entries 1920x1080@50 and @60 with
        // the screen at @60 give 1; at @75 the last size match, 1, is kept; no size match leaves
        // 0.
        for (int i = 0; i < availableResolutions.Length; ++i)
        {
            if (availableResolutions[i].width == resolution.width
                && availableResolutions[i].height == resolution.height)
            {
                current = i;

                if (availableResolutions[i].refreshRate == resolution.refreshRate)
                    break;
            }

        }

        if (DebuggerLog.GlobalLog) Debug.Log(string.Format("Current found{0} , {1}", Screen.currentResolution.width, Screen.currentResolution.height));

        return current;
    }

    public void OnBackButtonPressed()
    {
        OnGoBack();
    }

    public void OnInputButtonPressed()
    {
        mainMenu.ShowPanel(MenuPanel.InputOptions);
    }

    public void OnApplyButtonPressed()
    {
        if (DebuggerLog.GlobalLog) Debug.Log("Apply");

        Saver.Instance.MasterVolume = volume;
        menuPiano.SaveInput();
        Saver.Instance.AntiAliasing = aaValue;
        Saver.Instance.VSync = vsyncValue;
        QualitySettings.antiAliasing = aaValue;
        QualitySettings.vSyncCount = vsyncValue;
        
        // Width, height and refresh rate all come from the selected entry, together with the
        // pending fullscreen flag.
        Screen.SetResolution(availableResolutions[selectedResolution].width, availableResolutions[selectedResolution].height, isFullscreen, availableResolutions[selectedResolution].refreshRate);
        
        // Input stays off until the coroutine below has let the change settle.
        mainMenu.DisableInput();
        StartCoroutine(ApplyResolutionDelay());
    }

    IEnumerator ApplyResolutionDelay()
    {
        // The resolution switch happens when the current frame ends, so the menu is told only on
        // the next frame.
        yield return null;

        mainMenu.OnResolutionChanged();

        yield return null;

        mainMenu.EnableInput();
        // Focus returns to buttons[5] once input is back.
        mainMenu.SetSelectedGameObject(buttons[5].gameObject);
    }

    public void OnPreviousResolution()
    {
        // Arrows wrap around: before the first entry comes the last, and after the last comes the
        // first.
        if(selectedResolution == 0)
        {
            selectedResolution = resolutionsDescriptions.Count - 1;
        }
        else
        {
            --selectedResolution;
        }

        UpdateSelected();
    }

    public void OnNextResolution()
    {
        if (selectedResolution >= resolutionsDescriptions.Count - 1)
        {
            selectedResolution = 0;
        }
        else
        {
            ++selectedResolution;
        }

        UpdateSelected();
    }

    public void OnNextVSync()
    {
        // Cycles 0, 1, 2 and back to 0; the previous arrow goes the opposite way.
        if (vsyncValue == 2)
        {
            vsyncValue = 0;
        }
        else
        {
            ++vsyncValue;
        }

        UpdateSelected();
    }

    public void OnPrevVSync()
    {
        if (vsyncValue == 0)
        {
            vsyncValue = 2;
        }
        else
        {
            --vsyncValue;
        }

        UpdateSelected();
    }

    /// <summary>
    /// Moves forward 0, 2, 4, 8, 0 and backward the reverse way. 8 and any unknown value fall to
    /// the default case, so forward gives 0 and backward gives 4.
    /// </summary>
    private int CalcNextAAValue(int val, int dir)
    {
        switch (val)
        {
            case 0:
                return dir > 0 ? 2 : 8;
            case 2:
                return dir > 0 ? 4 : 0;
            case 4:
                return dir > 0 ? 8 : 2;
            default:
                return dir > 0 ? 0 : 4;
        }
    }

    public void OnNextAA()
    {
        aaValue = CalcNextAAValue(aaValue, +1);

        UpdateSelected();
    }

    public void OnPrevAA()
    {
        aaValue = CalcNextAAValue(aaValue, -1);

        UpdateSelected();
    }

    

    private void UpdateSelected()
    {
        // Refreshes all three labels from the pending indices; nothing is applied here.
        resolutionText.text = resolutionsDescriptions[selectedResolution].description;
        aaText.text = AntiAliasingTexts[aaValue];
        vsyncText.text= VSyncTexts[vsyncValue];
    }

    public void OnFullScreenToggle()
    {
        if (DebuggerLog.GlobalLog) Debug.Log("OnFullScreenToggle " + fullscreenToggle.isOn);

        // Only the pending flag changes; the screen mode changes on Apply.
        isFullscreen = fullscreenToggle.isOn;

        Saver.Instance.PlaySFX(Enums.SFX.Click);
    }

    public void OnVolumeChanged()
    {
        volume = volumeSlider.normalizedValue;

        // The new volume is heard at once, but it is stored only on Apply and is undone by Revert.
        AudioListener.volume = volume;
    }

    protected void Revert()
    {
        // Resolution and fullscreen need no revert because they only change on Apply.
        AudioListener.volume = Saver.Instance.MasterVolume;
        menuPiano.LoadInput();

        QualitySettings.antiAliasing = Saver.Instance.AntiAliasing;
        QualitySettings.vSyncCount = Saver.Instance.VSync;

    }

    public override void OnGoBack()
    {
        Revert();
        base.OnGoBack();
    }

    /// <summary>
    /// Label for one resolution entry, such as "1920x1080 60Hz"; the rate is left out when it is
    /// not positive. The index must be valid for Screen.resolutions.
    /// </summary>
    public class ResolutionDesc
    {
        public int index;
        public string description;

        public ResolutionDesc(int index)
        {
            this.index = index;

            Resolution res = Screen.resolutions[index];
            if (res.refreshRate <= 0)
            {
                description = string.Format("{0}x{1}", res.width, res.height);
            }
            else
            {
                description = string.Format("{0}x{1} {2}Hz", res.width, res.height, res.refreshRate);
            }
        }
    }
}
