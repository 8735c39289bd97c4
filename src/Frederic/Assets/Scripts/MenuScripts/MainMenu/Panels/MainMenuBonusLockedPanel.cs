/*
 * Popup shown for a locked bonus stage. It shows only the difficulty object matching the given
 * difficulty and, on focus, always selects its first button.
 */
using UnityEngine;

public class MainMenuBonusLockedPanel : BaseMenuPanel
{
    public GameObject[] difficulties;
    
    public void SetLockedDifficulty(Enums.Difficulty difficulty)
    {
        for (int i = 0; i < difficulties.Length; i++)
        {
            difficulties[i].SetActive(i == (int)difficulty);
        }
    }

    public override void SetFocus(bool hasFocus)
    {
        base.SetFocus(hasFocus);

        if (hasFocus)
            mainMenu.SetSelectedGameObject(buttons[0].gameObject);
    }
}
