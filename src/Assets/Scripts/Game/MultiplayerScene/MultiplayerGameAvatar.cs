using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// MonoBehaviour class controlling in game avatar media as avatar images,
/// user name, rank and skill for multiplayer mode.
/// </summary>
public class MultiplayerGameAvatar : AvatarPanel
{
    /// <summary>
    /// Local game object.
    /// </summary>
    public GameObject localParent;
    
    /// <summary>
    /// Indicates if this instance represents local player or not.
    /// </summary>
    public bool isLocalPlayer;

    public Color defaultColor;
    public Color devColor; 

    public UnityEngine.UI.Image background;
	public UnityEngine.UI.Image gradient;

    public GameObject notYetText;

    private List<ulong> yellowNicks;

    private bool isInitialized = false;

    /// <summary>
    /// Initialize the developer nick list if not done yet.
    /// </summary>
    override protected void Awake()
    {
        // MyAwake is public and may run earlier, so the flag stops the list from being built
        // twice.
        if (!isInitialized)
            MyAwake();
    }

    public void MyAwake()
    {
        yellowNicks = new List<ulong>(20);

        yellowNicks.Add(76561198084008988);
        
        yellowNicks.Add(76561197968960016);

        yellowNicks.Add(76561197995610372);

        yellowNicks.Add(76561197985542569);

        isInitialized = true;
    }

    public void Initialize()
    {
        switch (Saver.Instance.Mode)
        {
            case GameMode.SinglePlayer:
                Hide();
                localParent.SetActive(false);
                break;
            case GameMode.Multiplayer:
                Show();
                localParent.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Refresh avatar user name.
    /// </summary>
    /// <param name="fullName">New name.</param>
    override public void RefreshName(string fullName, ulong steamID)
    {
        string displayName = fullName;

        // Names are cut at a fixed 11 chars. For example, 14 chars become the first 11 plus "...".
        if (fullName.Length > 11)
        {
            displayName = fullName.Substring(0, 11);
            displayName = string.Format("{0}...", displayName);
        }
        
        // For the local player the passed steamID is ignored and the signed-in Steam user is
        // checked instead.
        if(!isLocalPlayer)
            avatarName.color = yellowNicks.Contains(steamID) ? devColor : defaultColor;
        else
        {
            Steamworks.CSteamID localSteamID = Steamworks.SteamUser.GetSteamID();
            avatarName.color = yellowNicks.Contains(localSteamID.m_SteamID) ? devColor : defaultColor;
        }

        avatarName.text = displayName;
    }

    // Reset name in a case of player leaving the lobby
    public void ResetName()
    {
        avatarName.color = Color.white;
        avatarName.text = string.Empty;
    }

    /// <summary>
    /// Refresh avatar rank.
    /// </summary>
    /// <param name="rank">New rank.</param>
    override public void RefreshRank(int rank)
    {
        // Both the rank text and notYetText are needed to toggle between them.
        if (avatarRank == null || notYetText == null)
            return;

        // notYetText replaces the rank for a local player with fewer than MIN_MULTIPLAYER_GAMES
        // games.
        if (Saver.Instance.MultiplayerGames < Saver.MIN_MULTIPLAYER_GAMES && isLocalPlayer)
        {
            notYetText.SetActive(true);
            avatarRank.gameObject.SetActive (false);
        }
        else
        {
            notYetText.SetActive(false);
            avatarRank.gameObject.SetActive(true);
            avatarRank.text = rank > 0 ? rank.ToString() : "---";
        }
	}

    /// <summary>
    /// Hide avatar game object.
    /// </summary>
    override public void Hide()
    {
        base.Hide();

        avatarName.color = defaultColor;
    }
}
