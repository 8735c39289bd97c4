/// <summary>
/// State of a player slot's ready button in the lobby. The slot has no player to preview
/// while it is Unavailable, an OpenSlot or Waiting (CharacterSelectScene.IsPreviewAvailable).
/// </summary>
public enum ReadyState
{
    Unavailable,
    OpenSlot,
    Waiting,
    NotReady,
    Ready,
    PlayNow
}
