using UnityEngine;


/// <summary>
/// In MP Maybe this data could be saved in the player instance in the future.
/// </summary>
public class PlayerData : MonoBehaviour 
{
    public string Name;

    public string Rank;
    public string Skill;

    /// <summary>
    /// Optional, null unless passed in.
    /// </summary>
    public Texture2D Avatar;

    public PlayerData(string name, string rank, string skill, Texture2D avatar = null)
    {
        this.Name = name;
        this.Rank = rank;
        this.Skill = skill;
        this.Avatar = avatar;
    }
}
