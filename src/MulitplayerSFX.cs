/// <summary>
/// The lobby and warm-up sounds MultiplayerManager.PlaySfx plays, in the order of their Enums.SFX clips.
/// </summary>
public enum MulitplayerSFX
{
    Connected,
    Disconnected,
    WarmUpTick,
    WarmUpGo
}
