/*
 * Lists the bonus stages, whose ids follow JapanBonus in order, so button i stands for JapanBonus
 * + i. Buttons and scores are refreshed on Initialize, on every Show, and by MainMenu when results
 * change. Clicking an unlocked stage stores bonus mode and the stage, then opens difficulty
 * select; clicking a locked stage opens the locked popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuBonusSelectPanel : BaseMenuPanel
{
    public ChapterButton[] chapterButtons;
    public MainMenuBonusLockedPanel bonusLockedPanel;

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

    public void SetupChapterButtons()
    {
        for (int i = 0; i < chapterButtons.Length; i++)
        {
            int stageNum = (int)Enums.FredericLevel.JapanBonus + i;
            bool unlockRequirement = IsArenaUnlocked(stageNum);
            // Locked stages show a score of 0 rather than a stored result.
            int score = unlockRequirement ? Saver.Instance.GetLevelBestResult(stageNum) : 0;

            chapterButtons[i].SetAvailable(unlockRequirement);
            chapterButtons[i].SetScore(score);
        }
    }

    private bool IsArenaUnlocked(int stageId)
    {
        // Each later stage accepts fewer, harder difficulties. The first unlocks when Normal, Hard
        // or Chopin reports 10 or more, the second needs Hard or Chopin, and the third Chopin
        // only; any other id is locked.
        switch (stageId)
        {
            case (int)Enums.FredericLevel.JapanBonus: return Saver.Instance.GetFinishedLevel(Enums.Difficulty.Normal) >= 10 ||
                            Saver.Instance.GetFinishedLevel(Enums.Difficulty.Hard) >= 10 ||
                            Saver.Instance.GetFinishedLevel(Enums.Difficulty.Chopin) >= 10;
            case (int)Enums.FredericLevel.JapanBonusMariaczi:
                return Saver.Instance.GetFinishedLevel(Enums.Difficulty.Hard) >= 10 ||
                       Saver.Instance.GetFinishedLevel(Enums.Difficulty.Chopin) >= 10;
            case (int)Enums.FredericLevel.JapanBonusWitchDoctor:
                return Saver.Instance.GetFinishedLevel(Enums.Difficulty.Chopin) >= 10;
        }

        return false;
    }

    public void OnStageButtonClicked(int stageId)
    {
        if (IsArenaUnlocked(stageId))
        {
            mainMenu.SelectedMode = MenuGameMode.BonusLevel;
            mainMenu.SelectedChapter = (Enums.FredericLevel)stageId;
            mainMenu.OpenPopup(MenuPanel.DifficultySelect);
        }
        else
        {
            // The offset from JapanBonus plus one picks the difficulty shown: the first bonus
            // stage gives difficulty value 1, the third gives value 3.
            bonusLockedPanel.SetLockedDifficulty((Enums.Difficulty)(stageId - (int)Enums.FredericLevel.JapanBonus + 1));
            mainMenu.OpenPopup(MenuPanel.BonusLockedPopup);
        }
    }

    public override void SetFocus(bool hasFocus)
    {
        base.SetFocus(hasFocus);

        if (hasFocus)
        {
            // Pressing up from the back button goes to buttons[2], and the other directions are
            // cleared.
            mainMenu.SetBackButtonNavigation(buttons[2], null, null, null);
        }
    }
}
