/// <summary>
/// Panels of the main menu; the value indexes MainMenu.panels.
/// </summary>
public enum MenuPanel
{
    None = -1,
    Main = 0,
    SinglePlayer = 1,
    DifficultySelect = 2,
    ChapterSelect = 3,
    Options = 4,
    BonusSelect = 5,
    MovieSelect = 6,
    InputOptions = 7,
    Help = 8,
    Credits = 9,
    Stats = 10,
    BonusLockedPopup = 11
}

/// <summary>
/// What the main menu starts when a level gets loaded.
/// </summary>
public enum MenuGameMode
{
    NewGame,
    Continue,
    ChapterSelect,
    BonusLevel,
    Movie
}

public enum PanelState
{
    Hidden,
    Visible
}

public enum UIDirection
{
    Up,
    Down,
    Left,
    Right
}

/// <summary>
/// Physics layers used for input raycasting; the value is the layer number.
/// </summary>
public enum Layer
{
    Default = 0,
    UI = 5
}
