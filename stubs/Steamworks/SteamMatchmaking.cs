// Stand-in for Steamworks.NET and the Steam client: lobbies. Lobbies live on Steam's servers, which are not here: none is found, created or joined.
namespace Steamworks {
    public static class SteamMatchmaking {
        /// <summary>This client holds no lobby, so no id names one.</summary>
        internal static bool IsKnownLobby(CSteamID steamID) {
            return false;
        }

        // Filters for the next RequestLobbyList; with no lobbies to search they narrow nothing.
        public static void AddRequestLobbyListStringFilter(string pchKeyToMatch, string pchValueToMatch, ELobbyComparison eComparisonType) {
        }

        public static void AddRequestLobbyListNearValueFilter(string pchKeyToMatch, int nValueToBeCloseTo) {
        }

        public static void AddRequestLobbyListDistanceFilter(ELobbyDistanceFilter eLobbyDistanceFilter) {
        }

        public static void AddRequestLobbyListResultCountFilter(int cMaxResults) {
        }

        /// <summary>Queues LobbyMatchList_t with 0 lobbies.</summary>
        public static SteamAPICall_t RequestLobbyList() {
            if (!LocalClient.Running) {
                return new SteamAPICall_t();
            }
            return CallbackQueue.Call(new LobbyMatchList_t { m_nLobbiesMatching = 0 });
        }

        /// <summary>No lobby was found: Nil.</summary>
        public static CSteamID GetLobbyByIndex(int iLobby) {
            return CSteamID.Nil;
        }

        /// <summary>Queues LobbyCreated_t with k_EResultNoConnection and no lobby id.</summary>
        public static SteamAPICall_t CreateLobby(ELobbyType eLobbyType, int cMaxMembers) {
            if (!LocalClient.Running) {
                return new SteamAPICall_t();
            }
            return CallbackQueue.Call(new LobbyCreated_t { m_eResult = EResult.k_EResultNoConnection, m_ulSteamIDLobby = 0UL });
        }

        /// <summary>Queues LobbyEnter_t for that id with the response "doesn't exist".</summary>
        public static SteamAPICall_t JoinLobby(CSteamID steamIDLobby) {
            if (!LocalClient.Running) {
                return new SteamAPICall_t();
            }
            return CallbackQueue.Call(new LobbyEnter_t {
                m_ulSteamIDLobby = steamIDLobby.m_SteamID,
                m_EChatRoomEnterResponse = (uint)EChatRoomEnterResponse.k_EChatRoomEnterResponseDoesntExist
            });
        }

        public static void LeaveLobby(CSteamID steamIDLobby) {
        }

        // A lobby this client is not in: no members, no owner, no data, nothing can be set.
        public static int GetNumLobbyMembers(CSteamID steamIDLobby) {
            return 0;
        }

        public static CSteamID GetLobbyMemberByIndex(CSteamID steamIDLobby, int iMember) {
            return CSteamID.Nil;
        }

        public static CSteamID GetLobbyOwner(CSteamID steamIDLobby) {
            return CSteamID.Nil;
        }

        public static bool SetLobbyMemberLimit(CSteamID steamIDLobby, int cMaxMembers) {
            return false;
        }

        public static int GetLobbyMemberLimit(CSteamID steamIDLobby) {
            return 0;
        }

        public static bool SetLobbyType(CSteamID steamIDLobby, ELobbyType eLobbyType) {
            return false;
        }

        public static bool SetLobbyData(CSteamID steamIDLobby, string pchKey, string pchValue) {
            return false;
        }

        public static string GetLobbyData(CSteamID steamIDLobby, string pchKey) {
            return string.Empty;
        }

        public static void SetLobbyMemberData(CSteamID steamIDLobby, string pchKey, string pchValue) {
        }

        public static string GetLobbyMemberData(CSteamID steamIDLobby, CSteamID steamIDUser, string pchKey) {
            return string.Empty;
        }
    }
}
