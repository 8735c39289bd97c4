/// <summary>
/// What a line of a level's chart does at its time.
/// </summary>
public enum Command
{
    NormalNote,
    LongNote,
    SlideNote,
    Special,
    EndMusic
}
