// Stand-in for Steamworks.NET and the Steam client: the enums the game names.
namespace Steamworks {
    public enum EResult {
        k_EResultOK = 1,
        k_EResultFail = 2,
        k_EResultNoConnection = 3,
        k_EResultInvalidParam = 4,
        k_EResultAccessDenied = 5,
        k_EResultTimeout = 6,
        k_EResultLimitExceeded = 7
    }

    public enum ELobbyType {
        k_ELobbyTypePrivate = 0,
        k_ELobbyTypeFriendsOnly = 1,
        k_ELobbyTypePublic = 2
    }

    public enum ELobbyComparison {
        k_ELobbyComparisonEqual = 0
    }

    public enum ELobbyDistanceFilter {
        k_ELobbyDistanceFilterDefault = 0
    }

    public enum EP2PSend {
        k_EP2PSendUnreliable = 0,
        k_EP2PSendReliable = 1
    }

    /// <summary>Carried as a number in LobbyEnter_t.m_EChatRoomEnterResponse; the game reads 1 as success.</summary>
    public enum EChatRoomEnterResponse {
        k_EChatRoomEnterResponseSuccess = 1,
        k_EChatRoomEnterResponseDoesntExist = 2
    }

    /// <summary>Carried as bit flags in LobbyChatUpdate_t.m_rgfChatMemberStateChange.</summary>
    public enum EChatMemberStateChange {
        k_EChatMemberStateChangeEntered = 1,
        k_EChatMemberStateChangeLeft = 2,
        k_EChatMemberStateChangeDisconnected = 4,
        k_EChatMemberStateChangeKicked = 8
    }

    public enum ELeaderboardDataRequest {
        /// <summary>Entries by global rank, from rank start to rank end (ranks count from 1).</summary>
        k_ELeaderboardDataRequestGlobal = 0,
        /// <summary>Entries from start to end places around the local user's place (0, 0: the user alone).</summary>
        k_ELeaderboardDataRequestGlobalAroundUser = 1
    }

    public enum ELeaderboardUploadScoreMethod {
        /// <summary>The board keeps the user's better score.</summary>
        k_ELeaderboardUploadScoreMethodKeepBest = 0,
        /// <summary>The board keeps the score uploaded last.</summary>
        k_ELeaderboardUploadScoreMethodForceUpdate = 1
    }
}
