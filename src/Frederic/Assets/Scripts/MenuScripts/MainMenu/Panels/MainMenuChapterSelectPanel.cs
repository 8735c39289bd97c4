using UnityEngine;
using UnityEngine.UI;

public class MainMenuChapterSelectPanel : BaseMenuPanel
{
    public ChapterButton[] chapterButtons;

    protected override void Start()
    {
        base.Start();
    }

    public override void Initialize()
    {
        base.Initialize();

        SetupChapterButtons();
    }

    public override void Show()
    {
        base.Show();

        SetupChapterButtons();
    }

    /// <summary>
    /// chapterButtons and buttons are separate arrays. In `buttons`, 0–5 are the top row, 6–11 sit
    /// directly below them, and 12 sits below 0–2.
    /// </summary>
    public void SetupChapterButtons()
    {
        int finishedLevel = Saver.Instance.GetFinishedLevel();

        // Chapter i is open when i <= finishedLevel. The last chapter button is skipped here and
        // always made available below.
        for (int i = 0; i < chapterButtons.Length - 1; i++)
        {
            bool available = i <= finishedLevel;
            int score = available ? Saver.Instance.GetLevelBestResult(i) : 0;

            chapterButtons[i].SetAvailable(available);
            chapterButtons[i].SetScore(score);
        }

        chapterButtons[chapterButtons.Length - 1].SetAvailable(true);

        #region Custom Nav
        SetDefaultNavigation();

        // The second row counts as reachable once chapter 6 is unlocked.
        bool secondRowAvailable = finishedLevel >= 6;

        // Sends navigation around each locked second-row slot. With finishedLevel 7, buttons[7]
        // Right and buttons[11] Left link to each other, buttons[2] Down goes to buttons[7], and
        // buttons[3]–[5] Down go to buttons[11].
        for (int i = 6; i <= 11; i++)
        {
            if (finishedLevel < i)
            {
                if(secondRowAvailable)
                {
                    if (i-1 <= finishedLevel)
                    {
                        mainMenu.SetButtonNavigation(buttons[i - 1], UIDirection.Right, buttons[11]);
                        mainMenu.SetButtonNavigation(buttons[11], UIDirection.Left, buttons[i-1]);
                    }

                    int chapID = -1;

                    // Slots 6–8 fall back to the nearest unlocked slot to their left in the second
                    // row, or to button 12 when there is none.
                    if (i <= 8)
                    {
                        for (int j = i - 1; j >= 6; j--)
                        {
                            if (j <= finishedLevel)
                            {
                                chapID = j;
                                break;
                            }
                        }
                    }
                    else
                    {
                        chapID = 11;
                    }

                    if (chapID >= 0)
                    {
                        mainMenu.SetButtonNavigation(buttons[i - 6], UIDirection.Down, buttons[chapID]);
                    }
                    else
                    {
                        mainMenu.SetButtonNavigation(buttons[i - 6], UIDirection.Down, buttons[12]);
                    }
                }
                else
                {
                    if (i-6-1 >= finishedLevel && i > 6)
                    {
                        mainMenu.SetButtonNavigation(buttons[i - 6 - 1], UIDirection.Right, (i == 6) ? null : buttons[11]);
                    }

                    // With the second row locked, top buttons 0–2 go down to button 12 and 3–5 go
                    // down to button 11.
                    mainMenu.SetButtonNavigation(buttons[i - 6], UIDirection.Down, (i <= 8) ? buttons[12] : buttons[11]);
                }
            }
        }

        if (secondRowAvailable)
        {
            mainMenu.SetButtonNavigation(buttons[12], UIDirection.Up, buttons[6]);
            mainMenu.SetButtonNavigation(buttons[11], UIDirection.Up, buttons[5]);
        }
        else
        {
            mainMenu.SetButtonNavigation(buttons[12], UIDirection.Up, buttons[0]);
            mainMenu.SetButtonNavigation(buttons[11], UIDirection.Left, (finishedLevel == 5) ? buttons[finishedLevel - 1] : buttons[finishedLevel]);
            mainMenu.SetButtonNavigation(buttons[11], UIDirection.Up, buttons[finishedLevel]);
        }
        mainMenu.SetBackButtonNavigation(buttons[11], null, buttons[12], null);
        #endregion
    }

    /// <summary>
    /// Base grid: each top button links down to the button six places on, and each second-row
    /// button links up to it. Second-row slots 0–2 go down to button 12, and slots 3–5 go down to
    /// the back button. The row ends do not wrap.
    /// </summary>
    public void SetDefaultNavigation()
    {
        for (int i = 0; i < 6; i++)
        {
            Selectable leftButton = (i > 0) ? buttons[i - 1] : null;
            Selectable rightButton = (i < 5) ? buttons[i + 1] : null;
            mainMenu.SetButtonNavigationAll(buttons[i], null, buttons[i + 6], leftButton, rightButton);
            Selectable buttonBelow = (i <= 2) ? (buttons[12]) : (mainMenu.backButtonScript);

            leftButton = (i > 0) ? buttons[i + 6 - 1] : null;
            rightButton = (i < 5) ? buttons[i + 6 + 1] : null;
            mainMenu.SetButtonNavigationAll(buttons[i + 6], buttons[i], buttonBelow, leftButton, rightButton);
        }
    }

    public void OnStageButtonClicked(int stageId)
    {
        // Only story stages open the difficulty popup. FactoryBonus opens the bonus list, which is
        // set to return here.
        if (stageId >= (int)Enums.FredericLevel.Start && stageId <= (int)Enums.FredericLevel.FredericsHead)
        {
            mainMenu.SelectedMode = MenuGameMode.ChapterSelect;
            mainMenu.SelectedChapter = (Enums.FredericLevel)stageId;
            mainMenu.OpenPopup(MenuPanel.DifficultySelect);
        }
        else if (stageId == (int)Enums.FredericLevel.FactoryBonus)
        {
            mainMenu.SetPanelBackTo(MenuPanel.BonusSelect, MenuPanel.ChapterSelect);
            mainMenu.ShowPanel(MenuPanel.BonusSelect);
        }
    }

    public void OnMoviesButtonPressed()
    {
        // The movie list always opens on its first page when entered from here.
        MainMenuMovieSelect.savedPage = 0;
        mainMenu.SetPanelBackTo(MenuPanel.MovieSelect, MenuPanel.ChapterSelect);
        mainMenu.ShowPanel(MenuPanel.MovieSelect);
    }

    public override void SetFocus(bool hasFocus)
    {
        base.SetFocus(hasFocus);

        if (hasFocus)
        {
            mainMenu.SetBackButtonNavigation(buttons[11], null, buttons[12], null);
        }
    }
}
