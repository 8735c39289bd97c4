/*
 * Wraps Steam matchmaking, lobby data, avatars and peer-to-peer messaging around one tracked
 * lobby. The constructor registers Steam callbacks only when SteamManager reports the API
 * initialized, and those callbacks fire from SteamAPI.RunCallbacks in SteamManager.Update. Most
 * handlers log when DebuggerLog.Platform is set, and all but the socket handler forward the event
 * to the INetworkReceiver given to SetReceiver, if any. The tracked lobby ID is set on successful
 * entry and on creation, and cleared on failed entry and on LeaveLobby; it is the target of every
 * overload without a lobby argument.
 */
using System;
using Steamworks;
using UnityEngine;

public class SteamNetwork
{
	/// <summary>
	/// Built from the running app ID when callbacks are registered.
	/// </summary>
	private CGameID m_GameID;

	/// <summary>
	/// Lobby the local user is tracked as belonging to; overloads without a lobby parameter act on
	/// it.
	/// </summary>
	private CSteamID m_Lobby;

	protected Callback<FavoritesListChanged_t> m_FavoritesListChanged;

	protected Callback<LobbyInvite_t> m_LobbyInvite;

	protected Callback<LobbyEnter_t> m_LobbyEnter;

	protected Callback<LobbyDataUpdate_t> m_LobbyDataUpdate;

	protected Callback<LobbyChatUpdate_t> m_LobbyChatUpdate;

	protected Callback<LobbyChatMsg_t> m_LobbyChatMsg;

	protected Callback<LobbyGameCreated_t> m_LobbyGameCreated;

	protected Callback<LobbyKicked_t> m_LobbyKicked;

	protected Callback<FavoritesListAccountsUpdated_t> m_FavoritesListAccountsUpdated;

	protected Callback<GameLobbyJoinRequested_t> m_GameLobbyJoinRequested;

	/// <summary>
	/// Call-result handlers are bound to one API call each through Set; like the callbacks, they
	/// stay null when the constructor skipped registration.
	/// </summary>
	protected CallResult<LobbyEnter_t> OnLobbyEnterCallResult;

	protected CallResult<LobbyMatchList_t> OnLobbyMatchListCallResult;

	protected CallResult<LobbyCreated_t> OnLobbyCreatedCallResult;

	protected Callback<P2PSessionRequest_t> m_P2PSessionRequest;

	protected Callback<P2PSessionConnectFail_t> m_P2PSessionConnectFail;

	protected Callback<SocketStatusCallback_t> m_SocketStatusCallback_t;

	/// <summary>
	/// Optional listener; when null, events go nowhere beyond any logging.
	/// </summary>
	private INetworkReceiver m_NetworkReceiver;

	private CSteamID steamIDRemote = new CSteamID(0UL);

	public SteamNetwork()
	{
		// Without an initialized Steam API the call-result fields used by RequestLobbyList,
		// CreateLobby and JoinLobby stay null.
		if (!SteamManager.Initialized)
		{
			return;
		}
		this.CreateCallbacks();
	}

	public CSteamID SteamIDRemote
	{
		get
		{
			return this.steamIDRemote;
		}
	}

	public CSteamID Lobby
	{
		get
		{
			return this.m_Lobby;
		}
	}

	/// <summary>
	/// Replaces the tracked lobby from a raw 64-bit ID without joining it; JoinLobby() can then
	/// enter it.
	/// </summary>
	public void UpdateLobbySteamID(ulong steamID)
	{
		this.m_Lobby = CSteamID.Nil;
		this.m_Lobby = new CSteamID(steamID);
	}

	public ulong GetSteamID()
	{
		// Reads the local user's ID from SteamUser on each call.
		return SteamUser.GetSteamID().m_SteamID;
	}

	public bool IsLobbyExist
	{
		get
		{
			// Checks only the validity of the locally stored ID, not whether Steam still lists the
			// lobby.
			return this.m_Lobby.IsValid();
		}
	}

	public void SetLobbyMemmberMaxCount(int count)
	{
		// No-op when no valid lobby is tracked.
		if (this.m_Lobby.IsValid())
		{
			SteamMatchmaking.SetLobbyMemberLimit(this.m_Lobby, count);
		}
	}

	public int GetLobbyMemberMaxCount()
	{
		if (this.m_Lobby.IsValid())
		{
			return SteamMatchmaking.GetLobbyMemberLimit(this.m_Lobby);
		}
		// 0 means no valid lobby is tracked.
		return 0;
	}

	public bool IamLobbyOwner
	{
		get
		{
			// Queries Steam with the tracked ID even when it is not valid; the result is true only
			// if the reported owner equals the local user.
			CSteamID lobbyOwner = SteamMatchmaking.GetLobbyOwner(this.m_Lobby);
			CSteamID localUser = SteamUser.GetSteamID();
			return lobbyOwner == localUser;
		}
	}

	public CSteamID LobbyOwner
	{
		get
		{
			return SteamMatchmaking.GetLobbyOwner(this.m_Lobby);
		}
	}

	public static bool IsSteamAvailable
	{
		get
		{
			// Static, so it can be checked before any SteamNetwork exists.
			return InteropHelp.IsSteamAvailableAndInitialized();
		}
	}

	public bool IsMemberOfLobby(CSteamID lobby, CSteamID member)
	{
		// Rejects the zero ID for either argument and any ID whose type is not a lobby before
		// asking Steam.
		if (lobby == new CSteamID(0UL) || !lobby.IsLobby() || member == new CSteamID(0UL))
		{
			return false;
		}
		bool result = false;
		int numLobbyMembers = SteamMatchmaking.GetNumLobbyMembers(lobby);
		// Linear scan over Steam's member list that stops at the first match.
		for (int i = 0; i < numLobbyMembers; i++)
		{
			CSteamID lobbyMemberByIndex = SteamMatchmaking.GetLobbyMemberByIndex(lobby, i);
			if (lobbyMemberByIndex == member)
			{
				result = true;
				break;
			}
		}
		return result;
	}

	public void SetReceiver(INetworkReceiver networkReceiver)
	{
		this.m_NetworkReceiver = networkReceiver;
	}

	public void RequestLobbyList()
	{
		// Filters from the AddRequestLobbyList methods must be added before this call; the result
		// reaches OnLobbyMatchList, after which GetLobbyByIndex reads the matches.
		SteamAPICall_t hAPICall = SteamMatchmaking.RequestLobbyList();
		this.OnLobbyMatchListCallResult.Set(hAPICall, null);
	}

	public void AddRequestLobbyListNearValueFilter(string pchKeyToMatch, int value)
	{
		SteamMatchmaking.AddRequestLobbyListNearValueFilter(pchKeyToMatch, value);
	}

	public void AddRequestLobbyListDistanceFilter(ELobbyDistanceFilter eLobbyDistanceFilter)
	{
		SteamMatchmaking.AddRequestLobbyListDistanceFilter(eLobbyDistanceFilter);
	}

	public void CreateLobby(ELobbyType lobbyType)
	{
		// Member limit is fixed at 2; the result reaches OnLobbyCreated, which stores the new
		// lobby ID.
		SteamAPICall_t hAPICall = SteamMatchmaking.CreateLobby(lobbyType, 2);
		this.OnLobbyCreatedCallResult.Set(hAPICall, null);
	}

	public void JoinLobby(CSteamID lobby)
	{
		// The call-result handler does nothing; the tracked lobby is updated by OnLobbyEnter when
		// the LobbyEnter_t callback arrives.
		SteamAPICall_t hAPICall = SteamMatchmaking.JoinLobby(lobby);
		this.OnLobbyEnterCallResult.Set(hAPICall, null);
	}

	public void JoinLobby()
	{
		// Enters the tracked lobby, such as one set by UpdateLobbySteamID.
		this.JoinLobby(this.m_Lobby);
	}

	public void LeaveLobby()
	{
		if (this.m_Lobby.IsValid())
		{
			SteamMatchmaking.LeaveLobby(this.m_Lobby);
		}
		// Cleared even when no lobby was valid, so IsLobbyExist is false afterwards.
		this.m_Lobby.Clear();
	}

	public void InviteFriendToLobby()
	{
		// Opens the Steam overlay's invite dialog for the tracked lobby.
		SteamFriends.ActivateGameOverlayInviteDialog(this.m_Lobby);
	}

	public CSteamID GetLobbyByIndex(int index)
	{
		// Indexes into the lobby list returned by the last RequestLobbyList.
		return SteamMatchmaking.GetLobbyByIndex(index);
	}

	public void SetLobbyData(CSteamID steamIDLobby, string pchKey, string pchValue)
	{
		SteamMatchmaking.SetLobbyData(steamIDLobby, pchKey, pchValue);
	}

	public void SetLobbyData(string pchKey, string pchValue)
	{
		this.SetLobbyData(this.m_Lobby, pchKey, pchValue);
	}

	public string GetLobbyData(CSteamID steamIDLobby, string pchKey)
	{
		return SteamMatchmaking.GetLobbyData(steamIDLobby, pchKey);
	}

	public string GetLobbyData(string pchKey)
	{
		return this.GetLobbyData(this.m_Lobby, pchKey);
	}

	public void SetLobbyMemberData(CSteamID steamIDLobby, string pchKey, string pchValue)
	{
		SteamMatchmaking.SetLobbyMemberData(steamIDLobby, pchKey, pchValue);
	}

	public void SetLobbyMemberData(string pchKey, string pchValue)
	{
		this.SetLobbyMemberData(this.m_Lobby, pchKey, pchValue);
	}

	public string GetLobbyMemberData(CSteamID steamIDLobby, CSteamID steamIDUser, string pchKey)
	{
		return SteamMatchmaking.GetLobbyMemberData(steamIDLobby, steamIDUser, pchKey);
	}

	public string GetLobbyMemberData(CSteamID steamIDUser, string pchKey)
	{
		return this.GetLobbyMemberData(this.m_Lobby, steamIDUser, pchKey);
	}

	public int GetNumLobbyMembers()
	{
		return SteamMatchmaking.GetNumLobbyMembers(this.m_Lobby);
	}

	public int GetNumLobbyMembers(CSteamID lobby)
	{
		return SteamMatchmaking.GetNumLobbyMembers(lobby);
	}

	public Texture2D GetLobbyMemberAvatar(LobbyMember member)
	{
		// A null member yields null without asking Steam.
		if (member == null)
		{
			return null;
		}
		return this.GetUserAvatar(member.steamID);
	}

	public Texture2D GetUserAvatar(CSteamID steamID)
	{
		Texture2D texture = null;
		try
		{
			// Medium avatars are read as 64 by 64 pixels; with RGBA32 at 4 bytes per pixel the
			// buffer is 4 * 64 * 64 = 16384 bytes.
			int avatarSize = 64;
			int mediumFriendAvatar = SteamFriends.GetMediumFriendAvatar(steamID);
			// Handle 0 means the user has no avatar, so return before allocating a texture.
			if (mediumFriendAvatar == 0)
			{
				return null;
			}
			bool imageLoaded = false;
			texture = new Texture2D(avatarSize, avatarSize, TextureFormat.RGBA32, false);
			byte[] data = new byte[0];
			// Only a positive handle is read; any other nonzero value leaves imageLoaded false, so
			// the texture is destroyed and null returned.
			if (mediumFriendAvatar > 0)
			{
				int bufferSize = 4 * avatarSize * avatarSize;
				data = new byte[bufferSize];
				// GetImageRGBA fills data with bufferSize bytes and reports whether it succeeded.
				imageLoaded = SteamUtils.GetImageRGBA(mediumFriendAvatar, data, bufferSize);
			}
			if (imageLoaded)
			{
				// The caller owns the returned texture.
				texture.LoadRawTextureData(data);
				texture.Apply();
				return texture;
			}
		}
		catch (Exception ex)
		{
			// Exceptions are logged, not rethrown, and the method falls through to cleanup.
			Debug.Log(ex.Message);
		}
		// Reached on failed reads and after exceptions; destroys the partly built texture so only
		// a successful call leaves one behind.
		if (texture != null)
		{
			UnityEngine.Object.Destroy(texture);
		}
		return null;
	}

	public bool SendDataTo(CSteamID steamIDRemote, byte[] pubData, uint cubData, EP2PSend eP2PSendType, int nChannel = 0)
	{
		// cubData is the number of bytes of pubData to send; the channel defaults to 0.
		return SteamNetworking.SendP2PPacket(steamIDRemote, pubData, cubData, eP2PSendType, nChannel);
	}

	public bool AcceptP2PSessionWithUser(CSteamID steamIDRemote)
	{
		// Accepts an incoming session; OnP2PSessionRequest only forwards requests and accepts none
		// itself.
		return SteamNetworking.AcceptP2PSessionWithUser(steamIDRemote);
	}

	public bool CloseP2PSessionWithUser(CSteamID steamIDRemote)
	{
		return SteamNetworking.CloseP2PSessionWithUser(steamIDRemote);
	}

	private void CreateCallbacks()
	{
		this.m_GameID = new CGameID(SteamUtils.GetAppID());
		this.m_FavoritesListChanged = Callback<FavoritesListChanged_t>.Create(new Callback<FavoritesListChanged_t>.DispatchDelegate(this.OnFavoritesListChanged));
		this.m_LobbyInvite = Callback<LobbyInvite_t>.Create(new Callback<LobbyInvite_t>.DispatchDelegate(this.OnLobbyInvite));
		this.m_LobbyEnter = Callback<LobbyEnter_t>.Create(new Callback<LobbyEnter_t>.DispatchDelegate(this.OnLobbyEnter));
		this.m_LobbyDataUpdate = Callback<LobbyDataUpdate_t>.Create(new Callback<LobbyDataUpdate_t>.DispatchDelegate(this.OnLobbyDataUpdate));
		this.m_LobbyChatUpdate = Callback<LobbyChatUpdate_t>.Create(new Callback<LobbyChatUpdate_t>.DispatchDelegate(this.OnLobbyChatUpdate));
		this.m_LobbyChatMsg = Callback<LobbyChatMsg_t>.Create(new Callback<LobbyChatMsg_t>.DispatchDelegate(this.OnLobbyChatMsg));
		this.m_LobbyGameCreated = Callback<LobbyGameCreated_t>.Create(new Callback<LobbyGameCreated_t>.DispatchDelegate(this.OnLobbyGameCreated));
		this.m_LobbyKicked = Callback<LobbyKicked_t>.Create(new Callback<LobbyKicked_t>.DispatchDelegate(this.OnLobbyKicked));
		this.m_FavoritesListAccountsUpdated = Callback<FavoritesListAccountsUpdated_t>.Create(new Callback<FavoritesListAccountsUpdated_t>.DispatchDelegate(this.OnFavoritesListAccountsUpdated));
		this.m_GameLobbyJoinRequested = Callback<GameLobbyJoinRequested_t>.Create(new Callback<GameLobbyJoinRequested_t>.DispatchDelegate(this.OnGameLobbyJoinRequested));
		// LobbyEnter_t is registered both as a broadcast callback and as a call result; only the
		// callback handler acts on it.
		this.OnLobbyEnterCallResult = CallResult<LobbyEnter_t>.Create(new CallResult<LobbyEnter_t>.APIDispatchDelegate(this.OnLobbyEnterResult));
		this.OnLobbyMatchListCallResult = CallResult<LobbyMatchList_t>.Create(new CallResult<LobbyMatchList_t>.APIDispatchDelegate(this.OnLobbyMatchList));
		this.OnLobbyCreatedCallResult = CallResult<LobbyCreated_t>.Create(new CallResult<LobbyCreated_t>.APIDispatchDelegate(this.OnLobbyCreated));
		this.m_P2PSessionRequest = Callback<P2PSessionRequest_t>.Create(new Callback<P2PSessionRequest_t>.DispatchDelegate(this.OnP2PSessionRequest));
		this.m_P2PSessionConnectFail = Callback<P2PSessionConnectFail_t>.Create(new Callback<P2PSessionConnectFail_t>.DispatchDelegate(this.OnP2PSessionConnectFail));
		this.m_SocketStatusCallback_t = Callback<SocketStatusCallback_t>.Create(new Callback<SocketStatusCallback_t>.DispatchDelegate(this.OnSocketStatusCallback));
	}

	private void OnFavoritesListChanged(FavoritesListChanged_t pCallback)
	{
		if (DebuggerLog.Platform)
		{
			Debug.Log(string.Concat(new object[]
			{
				"[",
				502,
				" - FavoritesListChanged] - ",
				pCallback.m_nIP,
				" -- ",
				pCallback.m_nQueryPort,
				" -- ",
				pCallback.m_nConnPort,
				" -- ",
				pCallback.m_nAppID,
				" -- ",
				pCallback.m_nFlags,
				" -- ",
				pCallback.m_bAdd,
				" -- ",
				pCallback.m_unAccountId
			}));
		}
		// Handlers check the receiver on each event, so SetReceiver can be called before or after
		// registration.
		if (this.m_NetworkReceiver != null)
		{
			this.m_NetworkReceiver.OnFavoritesListChanged(pCallback);
		}
	}

	private void OnLobbyInvite(LobbyInvite_t pCallback)
	{
		if (DebuggerLog.Platform)
		{
			Debug.Log(string.Concat(new object[]
			{
				"[",
				503,
				" - LobbyInvite] - ",
				pCallback.m_ulSteamIDUser,
				" -- ",
				pCallback.m_ulSteamIDLobby,
				" -- ",
				pCallback.m_ulGameID
			}));
		}
		if (this.m_NetworkReceiver != null)
		{
			this.m_NetworkReceiver.OnLobbyInvite(pCallback);
		}
	}

	private void OnLobbyEnter(LobbyEnter_t pCallback)
	{
		if (DebuggerLog.Platform)
		{
			Debug.Log(string.Concat(new object[]
			{
				"[",
				504,
				" - LobbyEnter] - ",
				pCallback.m_ulSteamIDLobby,
				" -- ",
				pCallback.m_rgfChatPermissions,
				" -- ",
				pCallback.m_bLocked,
				" -- ",
				pCallback.m_EChatRoomEnterResponse
			}));
		}
		// Any response other than success clears the tracked lobby; the raw uint is cast back to
		// the enum for the receiver.
		if (pCallback.m_EChatRoomEnterResponse == (uint)EChatRoomEnterResponse.k_EChatRoomEnterResponseSuccess)
		{
			this.m_Lobby = new CSteamID(pCallback.m_ulSteamIDLobby);
		}
		else
		{
			this.m_Lobby.Clear();
		}
		if (this.m_NetworkReceiver != null)
		{
			this.m_NetworkReceiver.OnLobbyEnter(pCallback, (EChatRoomEnterResponse)pCallback.m_EChatRoomEnterResponse);
		}
	}

	/// <summary>
	/// Does nothing; joining is finished by OnLobbyEnter.
	/// </summary>
	private void OnLobbyEnterResult(LobbyEnter_t pCallback, bool bIOFailure, SteamAPICall_t apiCall)
	{
	}

	private void OnLobbyDataUpdate(LobbyDataUpdate_t pCallback)
	{
		// Forwarded without logging, as is OnLobbyChatUpdate.
		if (this.m_NetworkReceiver != null)
		{
			this.m_NetworkReceiver.OnLobbyDataUpdate(pCallback);
		}
	}

	private void OnLobbyChatUpdate(LobbyChatUpdate_t pCallback)
	{
		if (this.m_NetworkReceiver != null)
		{
			this.m_NetworkReceiver.OnLobbyChatUpdate(pCallback);
		}
	}

	private void OnLobbyChatMsg(LobbyChatMsg_t pCallback)
	{
		if (DebuggerLog.Platform)
		{
			Debug.Log(string.Concat(new object[]
			{
				"[",
				507,
				" - LobbyChatMsg] - ",
				pCallback.m_ulSteamIDLobby,
				" -- ",
				pCallback.m_ulSteamIDUser,
				" -- ",
				pCallback.m_eChatEntryType,
				" -- ",
				pCallback.m_iChatID
			}));
		}
		if (this.m_NetworkReceiver != null)
		{
			this.m_NetworkReceiver.OnLobbyChatMsg(pCallback);
		}
	}

	private void OnLobbyGameCreated(LobbyGameCreated_t pCallback)
	{
		if (DebuggerLog.Platform)
		{
			Debug.Log(string.Concat(new object[]
			{
				"[",
				509,
				" - LobbyGameCreated] - ",
				pCallback.m_ulSteamIDLobby,
				" -- ",
				pCallback.m_ulSteamIDGameServer,
				" -- ",
				pCallback.m_unIP,
				" -- ",
				pCallback.m_usPort
			}));
		}
		if (this.m_NetworkReceiver != null)
		{
			this.m_NetworkReceiver.OnLobbyGameCreated(pCallback);
		}
	}

	private void OnLobbyMatchList(LobbyMatchList_t pCallback, bool bIOFailure, SteamAPICall_t apiCall)
	{
		if (DebuggerLog.Platform)
		{
			Debug.Log(string.Concat(new object[]
			{
				"[",
				510,
				" - LobbyMatchList] - ",
				pCallback.m_nLobbiesMatching
			}));
		}
		if (this.m_NetworkReceiver != null)
		{
			// bIOFailure is passed on so the receiver can tell a failed request from an empty
			// match list.
			this.m_NetworkReceiver.OnLobbyMatchList(pCallback, bIOFailure);
		}
	}

	private void OnLobbyKicked(LobbyKicked_t pCallback)
	{
		if (DebuggerLog.Platform)
		{
			Debug.Log(string.Concat(new object[]
			{
				"[",
				512,
				" - LobbyKicked] - ",
				pCallback.m_ulSteamIDLobby,
				" -- ",
				pCallback.m_ulSteamIDAdmin,
				" -- ",
				pCallback.m_bKickedDueToDisconnect
			}));
		}
		if (this.m_NetworkReceiver != null)
		{
			// The tracked lobby is not cleared here; receiver code decides whether to call
			// LeaveLobby.
			this.m_NetworkReceiver.OnLobbyKicked(pCallback);
		}
	}

	private void OnLobbyCreated(LobbyCreated_t pCallback, bool bIOFailure, SteamAPICall_t apiCall)
	{
		if (DebuggerLog.Platform)
		{
			Debug.Log(string.Concat(new object[]
			{
				"[",
				513,
				" - LobbyCreated] - ",
				pCallback.m_eResult,
				" -- ",
				pCallback.m_ulSteamIDLobby
			}));
		}
		// The ID is stored before the receiver is told, so receiver code already sees it through
		// Lobby; m_eResult and bIOFailure are left to the receiver.
		this.m_Lobby = new CSteamID(pCallback.m_ulSteamIDLobby);
		if (this.m_NetworkReceiver != null)
		{
			this.m_NetworkReceiver.OnLobbyCreated(pCallback, bIOFailure);
		}
	}

	private void OnFavoritesListAccountsUpdated(FavoritesListAccountsUpdated_t pCallback)
	{
		if (DebuggerLog.Platform)
		{
			Debug.Log(string.Concat(new object[]
			{
				"[",
				516,
				" - FavoritesListAccountsUpdated] - ",
				pCallback.m_eResult
			}));
		}
		if (this.m_NetworkReceiver != null)
		{
			this.m_NetworkReceiver.OnFavoritesListAccountsUpdated(pCallback);
		}
	}

	private void OnGameLobbyJoinRequested(GameLobbyJoinRequested_t pCallback)
	{
		if (DebuggerLog.Platform)
		{
			Debug.Log("User " + pCallback.m_steamIDFriend + " - invite you to lobby: " + pCallback.m_steamIDLobby);
		}
		if (this.m_NetworkReceiver != null)
		{
			// Forwarded as is; joining the offered lobby is up to the receiver.
			this.m_NetworkReceiver.OnGameLobbyJoinRequested(pCallback);
		}
	}

	private void OnP2PSessionRequest(P2PSessionRequest_t pCallback)
	{
		if (DebuggerLog.Platform)
		{
			Debug.Log(string.Concat(new object[]
			{
				"[",
				1202,
				" - P2PSessionRequest] - ",
				pCallback.m_steamIDRemote
			}));
		}
		// Forwarded only; the session stays unaccepted unless AcceptP2PSessionWithUser is called.
		if (this.m_NetworkReceiver != null)
		{
			this.m_NetworkReceiver.OnP2PSessionRequest(pCallback);
		}
	}

	private void OnP2PSessionConnectFail(P2PSessionConnectFail_t pCallback)
	{
		if (DebuggerLog.Platform)
		{
			Debug.Log(string.Concat(new object[]
			{
				"[",
				1203,
				" - P2PSessionConnectFail] - ",
				pCallback.m_steamIDRemote,
				" -- ",
				pCallback.m_eP2PSessionError
			}));
		}
		if (this.m_NetworkReceiver != null)
		{
			this.m_NetworkReceiver.OnP2PSessionConnectFail(pCallback);
		}
	}

	/// <summary>
	/// Only logs; this event is never forwarded to the receiver.
	/// </summary>
	private void OnSocketStatusCallback(SocketStatusCallback_t pCallback)
	{
		if (DebuggerLog.Platform)
		{
			Debug.Log(string.Concat(new object[]
			{
				"[",
				1201,
				" - SocketStatusCallback] - ",
				pCallback.m_hSocket,
				" -- ",
				pCallback.m_hListenSocket,
				" -- ",
				pCallback.m_steamIDRemote,
				" -- ",
				pCallback.m_eSNetSocketState
			}));
		}
	}
}
