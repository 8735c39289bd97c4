/*
 * Shows the single-player choices and adapts to whether a saved game exists. Configure reads the
 * continue level from Saver and either hides the continue box and button or fills them with that
 * level and its difficulty. It also moves the panel, picks the default focus and sets buttons[1]'s
 * Up link. Configure runs on Initialize and on every Show. New game opens the difficulty popup,
 * and arena opens bonus select with back set to return here.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuSinglePlayerPanel : BaseMenuPanel
{
    public ContinueBox continueBox;
    public GameObject continueButton;

    public override void Initialize()
    {
        base.Initialize();

        Configure();
    }

    public void Configure()
    {
        Enums.FredericLevel level = Saver.Instance.ContinueLevel;
        // With no save the panel shifts to y = 1, focus moves from buttons[0] to buttons[1] and
        // buttons[1] gets no Up target.
        if(level == Enums.FredericLevel.Unknown)
        {
            continueBox.SetAvailable(false);
            continueButton.SetActive(false);
            
            Vector3 pos = transform.localPosition;
            pos.y = 1f;
            transform.localPosition = pos;

            if(selected == buttons[0].gameObject || selected == null)
            {
                selected = buttons[1].gameObject;
            }

            mainMenu.SetButtonNavigation(buttons[1], UIDirection.Up, null);
        }
        else
        {
            continueButton.SetActive(true);
            continueBox.SetAvailable(true);

            Enums.Difficulty diff = Saver.Instance.ContinueDifficulty;

            continueBox.SetupContinue(level, diff);

            Vector3 pos = transform.localPosition;
            pos.y = 0f;
            transform.localPosition = pos;

            // With a save, focus defaults to buttons[0] unless something else was chosen, and
            // buttons[1] leads up to it.
            if (selected == buttons[1].gameObject || selected == null)
            {
                selected = buttons[0].gameObject;
            }

            mainMenu.SetButtonNavigation(buttons[1], UIDirection.Up, buttons[0]);
        }
    }

    public override void Show()
    {
        base.Show();

        Configure();
    }

    public override void SetFocus(bool hasFocus)
    {
        base.SetFocus(hasFocus);

        if(hasFocus)
        {
            mainMenu.SetBackButtonNavigation(new Selectable[] { buttons[2], null, null, null, null });
        }
    }

    public void OnContinueButtonPressed()
    {
        mainMenu.SelectedMode = MenuGameMode.Continue;

        mainMenu.LoadLevel();
    }

    public void OnNewGameButtonPressed()
    {
        mainMenu.SelectedMode = MenuGameMode.NewGame;

        mainMenu.OpenPopup(MenuPanel.DifficultySelect);
    }

    public void OnArenaButtonPressed()
    {
        // The back target is set before the panel is shown, so back from bonus select returns to
        // this panel.
        mainMenu.SetPanelBackTo(MenuPanel.BonusSelect, MenuPanel.SinglePlayer);
        mainMenu.ShowPanel(MenuPanel.BonusSelect);
    }
}
