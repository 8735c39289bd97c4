using System;

/// <summary>
/// Switches kept in the save file.
/// </summary>
[Flags]
public enum SaveFlags
{
    Default = 0,
    DontAutosearchLobbies = 1,
    OpponentWonSpecial = 2
}
