/// <summary>
/// A part of a level that the quick save (FredericSaveGame) writes and reads back.
/// </summary>
public interface ISaveGameSupport
{
    bool CanWrite();
    void Write(GameBinaryWriter writer);
    void Read(GameBinaryReader reader);
    void InitializeAfterLoad();
}
