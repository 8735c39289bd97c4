/// <summary>
/// Switches for the game's diagnostic log, one per area; all off unless a launch option turns them on.
/// </summary>
public static class DebuggerLog
{
    public static bool GlobalLog;
    public static bool Loading;
    public static bool Animate;
    public static bool NoteEmitter;
    public static bool Cutscene;
    public static bool Multiplayer;
    public static bool Platform;
    public static bool UI;
    public static bool Menu;
}
