/*
 * Fills in the difficulty picker each time it becomes visible and starts the level when a
 * difficulty is picked. Each button's index, cast to Enums.Difficulty, is checked against the
 * saver for the selected chapter, and bonus and new-game modes unlock every button. Unlocked
 * buttons show their saved score and stars.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuDifficultySelectPanel : BaseMenuPanel
{
    public DiffcultyButton[] difficultyButtons;
    public GameObject[] bars;

    public override void Initialize()
    {
        base.Initialize();
    }

    public override void OnVisible()
    {
        base.OnVisible();

        SetupDifficulty();
    }

    private void SetupDifficulty()
    {
        // The button's array index is used directly as the difficulty value, so the buttons must
        // be ordered like Enums.Difficulty.
        for (int i = 0; i < difficultyButtons.Length; ++i)
        {
            // Check for available level
            bool available = Saver.Instance.IsSceneEnabled(mainMenu.SelectedChapter, (Enums.Difficulty)i);

            if (mainMenu.SelectedMode == MenuGameMode.BonusLevel || mainMenu.SelectedMode == MenuGameMode.NewGame)
            {
                available = true;
            }

            // The bars show in every mode except new game.
            SetBarsEnabled(mainMenu.SelectedMode != MenuGameMode.NewGame);

            difficultyButtons[i].SetAvailable(available);

            if (available)
            {
                // Here the chapter is cast to int, while IsSceneEnabled above takes the enum value
                // itself.
                LevelResults results = Saver.Instance.GetLevelResults((Enums.Difficulty)i, (int)mainMenu.SelectedChapter);

                difficultyButtons[i].SetScore(results.score);
                difficultyButtons[i].SetStars(results.starsCount);
            }
        }
    }

    public void SetBarsEnabled(bool state)
    {
        for (int i = 0; i < bars.Length; ++i)
        {
            bars[i].SetActive(state);
        }
    }

    public void OnDifficultyButtonPressed(int value)
    {
        mainMenu.SelectedDifficulty = (Enums.Difficulty)value;

        mainMenu.LoadLevel();
    }

    public void OnBackButtonPressed()
    {
        OnGoBack();
    }
}
