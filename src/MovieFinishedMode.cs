/// <summary>
/// What a cutscene or a movie does when it ends: load the next scene, go back to the menu, or only tell its
/// owner (a finisher played inside a level).
/// </summary>
public enum MovieFinishedMode
{
    NextScene,
    BackToMenu,
    Interactive
}
