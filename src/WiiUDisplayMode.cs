/// <summary>
/// Screens the game is shown on (the Wii U GamePad, the TV or both).
/// </summary>
public enum WiiUDisplayMode
{
    GamePadOnly,
    GamePadAndTV,
    TVOnly
}
