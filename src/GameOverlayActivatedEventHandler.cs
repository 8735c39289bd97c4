/// <summary>
/// Raised by SteamUtilities.GameOverlayActivated when the Steam overlay opens (true) or closes (false).
/// </summary>
public delegate void GameOverlayActivatedEventHandler(bool isActive);
