using UnityEngine;
using Steamworks;

/// <summary>
/// Local player object.
/// </summary>
public class LobbyMember
{
    /// <summary>
    /// A copy constructor below copies every field by hand, so any field added here must also be
    /// copied there.
    /// </summary>
    public CSteamID steamID;
    public int playerId;

    /// <summary>
    /// Cached character network id.
    /// </summary>
    public int charId = -1;

    /// <summary>
    /// Cached stage network id.
    /// </summary>
    public int levelId = -1;
    
    /// <summary>
    /// Cached user name.
    /// </summary>
    public string name = "unknown";
    public int skill;
    public int rank;
    public int best;
    public int wins;
    public bool ready;

    /// <summary>
    /// If instance is valid.
    /// </summary>
    public bool isValid = true;
    
    public LobbyMember()
    {
        isValid = true;
    }
    
    /// <summary>
    /// Makes a field-by-field copy. Later changes to the source do not reach the copy.
    /// </summary>
    public LobbyMember(LobbyMember source)
    {
        playerId = source.playerId;
        steamID = source.steamID;
        charId = source.charId;
        levelId = source.levelId;
        name = source.name;
        skill = source.skill;
        rank = source.rank;
        wins = source.wins;
        best = source.best;
        isValid = source.isValid;
        ready = source.ready;
    }
}
