// Stand-in for Steamworks.NET and the Steam client: peer-to-peer packets. There is no other user to reach, so no session opens.
namespace Steamworks {
    public static class SteamNetworking {
        /// <summary>No peer can be reached: false.</summary>
        public static bool SendP2PPacket(CSteamID steamIDRemote, byte[] pubData, uint cubData, EP2PSend eP2PSendType, int nChannel) {
            return false;
        }

        /// <summary>No peer ever asked for a session: false.</summary>
        public static bool AcceptP2PSessionWithUser(CSteamID steamIDRemote) {
            return false;
        }

        /// <summary>No session was ever open: false.</summary>
        public static bool CloseP2PSessionWithUser(CSteamID steamIDRemote) {
            return false;
        }
    }
}
