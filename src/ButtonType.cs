/// <summary>
/// Colour of a sprite button; Button.button_index holds its normal and active frame, two per type.
/// </summary>
public enum ButtonType
{
    Violett = 0,
    Red = 1,
    Yellow = 2,
    Green = 3
}

public delegate void ClickEventHandler(Button source);
