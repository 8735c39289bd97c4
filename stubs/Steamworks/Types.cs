// Stand-in for Steamworks.NET and the Steam client: ids and handles (user, game, app, API call, leaderboard).
using System;
using System.Text;

namespace Steamworks {
    /// <summary>Called with a warning from the Steam client (severity, text).</summary>
    public delegate void SteamAPIWarningMessageHook_t(int nSeverity, StringBuilder pchDebugText);

    /// <summary>A Steam user or lobby id: a 64-bit number, 0 meaning none.</summary>
    public struct CSteamID : IEquatable<CSteamID> {
        public static readonly CSteamID Nil = new CSteamID(0UL);

        public ulong m_SteamID;

        public CSteamID(ulong ulSteamID) {
            m_SteamID = ulSteamID;
        }

        public bool IsValid() {
            return m_SteamID != 0UL;
        }

        /// <summary>True for an id of a lobby this client knows; this client can hold no lobby (see SteamMatchmaking).</summary>
        public bool IsLobby() {
            return SteamMatchmaking.IsKnownLobby(this);
        }

        public void Clear() {
            m_SteamID = 0UL;
        }

        public static bool operator ==(CSteamID x, CSteamID y) {
            return x.m_SteamID == y.m_SteamID;
        }

        public static bool operator !=(CSteamID x, CSteamID y) {
            return x.m_SteamID != y.m_SteamID;
        }

        public bool Equals(CSteamID other) {
            return m_SteamID == other.m_SteamID;
        }

        public override bool Equals(object obj) {
            return obj is CSteamID && Equals((CSteamID)obj);
        }

        public override int GetHashCode() {
            return m_SteamID.GetHashCode();
        }

        public override string ToString() {
            return m_SteamID.ToString();
        }
    }

    /// <summary>The id of an app on Steam (0: none set).</summary>
    public struct AppId_t {
        public uint m_AppId;

        public AppId_t(uint value) {
            m_AppId = value;
        }
    }

    /// <summary>A game id; for a Steam app it is the app id, the number callbacks carry in m_nGameID.</summary>
    public struct CGameID {
        public ulong m_GameID;

        public CGameID(AppId_t nAppID) {
            m_GameID = nAppID.m_AppId;
        }

        public static explicit operator ulong(CGameID id) {
            return id.m_GameID;
        }
    }

    /// <summary>The handle of an API call whose result comes through a CallResult (0: the call was not made).</summary>
    public struct SteamAPICall_t {
        public ulong m_SteamAPICall;

        public SteamAPICall_t(ulong value) {
            m_SteamAPICall = value;
        }
    }

    /// <summary>The handle of a leaderboard found with FindLeaderboard (0: none).</summary>
    public struct SteamLeaderboard_t {
        public ulong m_SteamLeaderboard;

        public SteamLeaderboard_t(ulong value) {
            m_SteamLeaderboard = value;
        }

        public override string ToString() {
            return m_SteamLeaderboard.ToString();
        }
    }

    /// <summary>The handle of a set of downloaded leaderboard entries.</summary>
    public struct SteamLeaderboardEntries_t {
        public ulong m_SteamLeaderboardEntries;

        public SteamLeaderboardEntries_t(ulong value) {
            m_SteamLeaderboardEntries = value;
        }
    }
}
