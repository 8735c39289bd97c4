// Stand-in for Steamworks.NET and the Steam client: the results delivered through Callback<T> and CallResult<T>, with the fields the game reads.
namespace Steamworks {
    // Stats and achievements (SteamUserStats)

    public struct UserStatsReceived_t {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct UserStatsStored_t {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    /// <summary>An achievement unlocked (m_nMaxProgress 0) or its progress shown.</summary>
    public struct UserAchievementStored_t {
        public ulong m_nGameID;
        public string m_rgchAchievementName;
        public uint m_nCurProgress;
        public uint m_nMaxProgress;
    }

    public struct GlobalStatsReceived_t {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    // Leaderboards (SteamUserStats)

    public struct LeaderboardFindResult_t {
        public SteamLeaderboard_t m_hSteamLeaderboard;
        public byte m_bLeaderboardFound;
    }

    public struct LeaderboardScoreUploaded_t {
        public byte m_bSuccess;
        public SteamLeaderboard_t m_hSteamLeaderboard;
        public int m_nScore;
        public byte m_bScoreChanged;
        /// <summary>The user's rank after the upload (1 = best).</summary>
        public int m_nGlobalRankNew;
        /// <summary>The user's rank before the upload, 0 if the user had no entry.</summary>
        public int m_nGlobalRankPrevious;
    }

    public struct LeaderboardScoresDownloaded_t {
        public SteamLeaderboard_t m_hSteamLeaderboard;
        public SteamLeaderboardEntries_t m_hSteamLeaderboardEntries;
        public int m_cEntryCount;
    }

    /// <summary>One downloaded entry, filled by SteamUserStats.GetDownloadedLeaderboardEntry.</summary>
    public struct LeaderboardEntry_t {
        public CSteamID m_steamIDUser;
        public int m_nGlobalRank;
        public int m_nScore;
        public int m_cDetails;
    }

    // Overlay (SteamUtils / SteamFriends)

    public struct GameOverlayActivated_t {
        public byte m_bActive;
    }

    // Matchmaking (SteamMatchmaking)

    public struct FavoritesListChanged_t {
        public uint m_nIP;
        public uint m_nQueryPort;
        public uint m_nConnPort;
        public uint m_nAppID;
        public uint m_nFlags;
        public bool m_bAdd;
        public uint m_unAccountId;
    }

    public struct FavoritesListAccountsUpdated_t {
        public EResult m_eResult;
    }

    public struct LobbyInvite_t {
        public ulong m_ulSteamIDUser;
        public ulong m_ulSteamIDLobby;
        public ulong m_ulGameID;
    }

    public struct LobbyEnter_t {
        public ulong m_ulSteamIDLobby;
        public uint m_rgfChatPermissions;
        public bool m_bLocked;
        /// <summary>An EChatRoomEnterResponse as a number.</summary>
        public uint m_EChatRoomEnterResponse;
    }

    public struct LobbyDataUpdate_t {
        public ulong m_ulSteamIDMember;
        public byte m_bSuccess;
    }

    public struct LobbyChatUpdate_t {
        public ulong m_ulSteamIDUserChanged;
        /// <summary>EChatMemberStateChange flags.</summary>
        public uint m_rgfChatMemberStateChange;
    }

    public struct LobbyChatMsg_t {
        public ulong m_ulSteamIDLobby;
        public ulong m_ulSteamIDUser;
        public byte m_eChatEntryType;
        public uint m_iChatID;
    }

    public struct LobbyGameCreated_t {
        public ulong m_ulSteamIDLobby;
        public ulong m_ulSteamIDGameServer;
        public uint m_unIP;
        public ushort m_usPort;
    }

    public struct LobbyMatchList_t {
        public uint m_nLobbiesMatching;
    }

    public struct LobbyKicked_t {
        public ulong m_ulSteamIDLobby;
        public ulong m_ulSteamIDAdmin;
        public byte m_bKickedDueToDisconnect;
    }

    public struct LobbyCreated_t {
        public EResult m_eResult;
        public ulong m_ulSteamIDLobby;
    }

    public struct GameLobbyJoinRequested_t {
        public CSteamID m_steamIDLobby;
        public CSteamID m_steamIDFriend;
    }

    // Peer to peer (SteamNetworking)

    public struct P2PSessionRequest_t {
        public CSteamID m_steamIDRemote;
    }

    public struct P2PSessionConnectFail_t {
        public CSteamID m_steamIDRemote;
        public byte m_eP2PSessionError;
    }

    public struct SocketStatusCallback_t {
        public uint m_hSocket;
        public uint m_hListenSocket;
        public CSteamID m_steamIDRemote;
        public int m_eSNetSocketState;
    }
}
