/// <summary>
/// A button of the game's canvases (the summary's next buttons, the lobby's autosearch button): a uGUI button that
/// its subclasses extend with their own look.
/// </summary>
public class GUIButton : UnityEngine.UI.Button
{
}
