/// <summary>
/// The platform the game runs its services on (Platform.GamePlatform, Platform.IsPlatform).
/// This build of Platform is the Steam one.
/// </summary>
public enum GamePlatform
{
    Steam = 0
}
