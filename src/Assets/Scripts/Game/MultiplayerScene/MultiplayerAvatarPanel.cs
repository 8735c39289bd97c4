using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// MonoBehaviour class controlling in game avatar media as avatar images,
/// user name, rank and skill for multiplayer mode.
/// </summary>
public class MultiplayerAvatarPanel : AvatarPanel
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

    public int maxNickLength = 11;

    /// <summary>
    /// Steam IDs whose names are drawn in devColor.
    /// </summary>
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
            // localParent is turned off in both modes. Only the panel's own visibility differs.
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

        // For example, a 14-char name with the limit 11 becomes its first 11 chars plus "...",
        // which is 14 chars in total.
        if (fullName.Length > maxNickLength)
        {
            displayName = fullName.Substring(0, maxNickLength);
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
        if (avatarRank == null)
            return;

        // The local player is unranked until MIN_MULTIPLAYER_GAMES is reached. A rank of 0 or
        // below shows "---".
        if (Saver.Instance.MultiplayerGames < Saver.MIN_MULTIPLAYER_GAMES && isLocalPlayer)
        {
            avatarRank.text = "NOT YET RANKED";
            avatarRank.gameObject.SetActive (true);
        }
        else
        {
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

	/// <summary>
	/// Alpha 180 of 255 is about 71% opacity.
	/// </summary>
	public static Color LobbyOwnerColor {
		get {
			return new Color32(28,107,0,180);
		}
	}
	
	/// <summary>
	/// Alpha 216 of 255 is about 85% opacity.
	/// </summary>
	public static Color LobbyMemberColor {
		get {
			return new Color32(0,123,174,216);
		}
	}	

	public void SetBackgroundColor(bool imLobbyOwner)
	{
		gradient.color = imLobbyOwner ? LobbyOwnerColor : LobbyMemberColor;
	}

    public void ShowAvatar(UnityEngine.Sprite image)
    {
        avatar.sprite = image;
    }
}
