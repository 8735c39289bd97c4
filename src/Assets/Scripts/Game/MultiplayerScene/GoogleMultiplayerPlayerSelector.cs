/*
 * Exchanges player profiles over a Google Play real-time room and shows them on two avatar panels.
 * On Android, a repeating coroutine gathers the local user's name, avatar and leaderboard rank and
 * skill. It stores them on MultiplayerManager and broadcasts them once the client is waiting for
 * an opponent. A second repeating coroutine decodes a received profile, downloads the opponent's
 * avatar into the shared images array, and fills the opponent panel and the manager fields.
 * Serialize and Desserialize define the profile bytes: four length-prefixed strings in the order
 * name, rank, skill, avatar URL.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using Steamworks;
using System.IO;

public class GoogleMultiplayerPlayerSelector : MonoBehaviour {

	/// <summary>
	/// Gets/sets PlayerID of player
	/// </summary>
	public PlayerID PlayerId;

	/// <summary>
	/// Reference to the first avatar's GUI
	/// </summary>
	public MultiplayerAvatarPanel Player1Avatar;

    /// <summary>
    /// Reference to the second avatar's GUI
    /// </summary>
    public MultiplayerAvatarPanel Player2Avatar;

    /// <summary>
    /// Reference to the Multiplayer Manager
    /// </summary>
    public MultiplayerManager MultiManager;

    /// <summary>
    /// Reference to text indicating if player is ready to play in ready button
    /// </summary>
    public Text ReadyText;

	public UnityEngine.UI.Button ReadyButton;
	public Image ReadyButtonSelectedImage;
	public PlayerReadyButton ReadyButtonTimer;

	private Texture2D[] images;
	public Texture2D DefaultAvatar;
	protected ReadyState readyState;

    public ReadyState ReadyState
	{
		get { return readyState; }
		set { 
            readyState = value; 
		}
	}

	/// <summary>
	/// Initialize variables
	/// </summary>
	void Start () {
		MultiManager = MultiplayerManager.Instance;

		// refresh ready state
		 readyState = ReadyState.NotReady;

		// Slot 0 holds the local player and slot 1 the opponent. Both start on DefaultAvatar,
		// which DownloadImage never destroys.
		images = new Texture2D[2];
		images[0] = DefaultAvatar;
        images[1] = DefaultAvatar;

        RefreshPlayers ();

    }

	/// <summary>
	/// Refreshes the player selectors if any
	/// </summary>
	public void RefreshPlayers() {
        if(Application.platform == RuntimePlatform.Android)
            StartCoroutine( RefreshCharacterOneInfo() );
    }

    public IEnumerator RefreshCharacterOneInfo()
    {
        ILocalUser localUser = PlayGamesPlatform.Instance.localUser;

        // The null fallback matters because BinaryWriter.Write throws on a null string in
        // Serialize.
        string avatarUrl = PlayGamesPlatform.Instance.GetUserImageUrl() ?? string.Empty;

        UnityEngine.Sprite avatar = UnityEngine.Sprite.Create(DefaultAvatar, new Rect(0, 0, DefaultAvatar.width, DefaultAvatar.height), new Vector2(0, 0));

        if(localUser.image != null)
            avatar = UnityEngine.Sprite.Create(localUser.image, new Rect(0, 0, localUser.image.width, localUser.image.height), new Vector2(0, 0));

        yield return new WaitUntil(() => avatar != null);

        MultiplayerManager.Instance.player1Avatar = avatar;
        
        string rank = "0";
        string skill = "0";

        bool valid = false;

        // Loads up to 100 public all-time scores centered on the local player; only the player's
        // own entry is used.
        PlayGamesPlatform.Instance.LoadScores(
        MultiplayerManager.Instance.LeaderboardId,
        LeaderboardStart.PlayerCentered,
        100,
        LeaderboardCollection.Public,
        LeaderboardTimeSpan.AllTime,
        (data) =>
        {
            if (data.Valid && data.PlayerScore != null)
            {
                rank = data.PlayerScore.rank.ToString();
                skill = data.PlayerScore.value.ToString();

                MultiplayerManager.Instance.myLastSkill = (int)data.PlayerScore.value;
            }

            // a failed load goes on with rank and skill 0; the next refresh asks again
            valid = true;

            Player1Avatar.avatarRank.text = rank;
            Player1Avatar.avatarSkill.text = skill;
        }
        );

        // Waits for the score callback, since rank and skill are filled in only there.
        yield return new WaitUntil(() => valid);

        MultiplayerManager.Instance.player1Name = localUser.userName;
        MultiplayerManager.Instance.player1Rank = rank;
        MultiplayerManager.Instance.player1Skill = skill;

        byte[] dataArray = Serialize(localUser.userName, rank, skill, avatarUrl);

        // The profile is sent only while the client state is WaitingForOpponent; in any other
        // state the coroutine stays parked here.
        yield return new WaitUntil(() => MultiplayerManager.Instance.ClientState == ClientState.WaitingForOpponent);
        
        PlayGamesPlatform.Instance.RealTime.SendMessageToAll(true, dataArray);

        yield return new WaitForSeconds(3);

        // A fresh coroutine repeats the whole refresh about every 3 seconds plus the score load
        // time, so the profile keeps being re-sent.
        StartCoroutine(RefreshCharacterOneInfo());
    }

    public IEnumerator RefreshCharacterTwoInfo(byte[] opponent)
    {
        string[] opponentData = Desserialize(opponent);

        string opponentAvatarUrl = opponentData[3];

        // Fills images[1] before the sprite is built from it; on a missing URL or a download error
        // that slot is DefaultAvatar.
        yield return StartCoroutine(DownloadImage(opponentAvatarUrl, 1));

        UnityEngine.Sprite avatar = UnityEngine.Sprite.Create(images[1], new Rect(0, 0, images[1].width, images[1].height), Vector2.zero);

        // int.Parse needs the skill field to be digits, as the sender's default "0" and the score
        // value text are.
        MultiplayerManager.Instance.oppLastSkill = int.Parse(opponentData[2]);
        Player2Avatar.avatarName.text = opponentData[0];
        Player2Avatar.avatarRank.text = opponentData[1];
        Player2Avatar.avatarSkill.text = opponentData[2];
        Player2Avatar.ShowAvatar(avatar);

        MultiplayerManager.Instance.player2Name = opponentData[0];
        MultiplayerManager.Instance.player2Rank = opponentData[1];
        MultiplayerManager.Instance.player2Skill = opponentData[2];
        MultiplayerManager.Instance.player2Avatar = avatar;

        yield return new WaitForSeconds(3);

        // Repeats with the same bytes every 3 seconds, so the opponent image is downloaded again
        // in each round.
        StartCoroutine(RefreshCharacterTwoInfo(opponent));
    }

    private IEnumerator DownloadImage(string avatarUrl, int playerId)
    {
		if (!string.IsNullOrEmpty (avatarUrl)) {
		
			WWW www = new WWW(avatarUrl);

			while (!www.isDone) {
				yield return null;
			}

			// The previous downloaded texture is destroyed before it is replaced. The shared
			// DefaultAvatar is kept, because the other slot and the local sprite also use it.
			if (images[playerId] != DefaultAvatar) {
				Destroy(images[playerId]);
			}
			if (www.error == null) {
				images[playerId] = www.texture;
            } else {
				images[playerId] = DefaultAvatar;
				if (DebuggerLog.GlobalLog)
					Debug.Log ("Error downloading image: " + www.error);
			}
			www.Dispose();
		} else {
			if (DebuggerLog.GlobalLog)
				Debug.Log ("No URL found.");
			images[playerId] = DefaultAvatar;
		}
	}

    public byte[] Serialize(string Name, string Rank, string Skill, string AvatarUrl)
    {
        using (var ms = new MemoryStream())
        {

            using (var writer = new BinaryWriter(ms))
            {
                // Each string is written with a length prefix, so Desserialize must read the four
                // fields in this same order.
                writer.Write(Name);
                writer.Write(Rank);
                writer.Write(Skill);
                writer.Write(AvatarUrl);

            }

            return ms.ToArray();
        }
    }

    public static string[] Desserialize(byte[] data)
    {
        string[] profile = new string[4];

        using (var ms = new MemoryStream(data))
        {
            using (var reader = new BinaryReader(ms))
            {
                profile[0] = reader.ReadString();
                profile[1] = reader.ReadString();
                profile[2] = reader.ReadString();
                profile[3] = reader.ReadString();
            }

        }

        return profile;
    }
}
