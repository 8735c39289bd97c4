/*
 * Pressing back while the piano control is waiting for a key cancels that wait instead of leaving
 * the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuInputOptionsPanel : BaseMenuPanel
{
    public MenuPiano menuPiano;

    public override void OnGoBack()
    {
        if( menuPiano.waitingForInput)
        {
            menuPiano.CancelInput();
        }
        else
        {
            base.OnGoBack();
        }
    }
}
