// Stand-in for Steamworks.NET and the Steam client: the local user, the overlay, avatars and the app id.
namespace Steamworks {
    public static class SteamUser {
        /// <summary>The local user (STEAM_USER_ID); Nil before SteamAPI.Init.</summary>
        public static CSteamID GetSteamID() {
            return LocalClient.Running ? LocalClient.User : CSteamID.Nil;
        }
    }

    public static class SteamFriends {
        /// <summary>The local user's name (STEAM_USER_NAME); empty before SteamAPI.Init.</summary>
        public static string GetPersonaName() {
            return LocalClient.Running ? LocalClient.UserName : string.Empty;
        }

        /// <summary>No avatar images here: 0 (no image).</summary>
        public static int GetMediumFriendAvatar(CSteamID steamIDFriend) {
            return 0;
        }

        /// <summary>There is no overlay to show: the request is printed.</summary>
        public static void ActivateGameOverlay(string pchDialog) {
            UnityEngine.Debug.Log("Steam overlay: " + pchDialog);
        }

        /// <summary>There is no overlay to show: the request is printed.</summary>
        public static void ActivateGameOverlayInviteDialog(CSteamID steamIDLobby) {
            UnityEngine.Debug.Log("Steam overlay: invite friends to lobby " + steamIDLobby);
        }
    }

    public static class SteamUtils {
        /// <summary>STEAM_APP_ID, 0 if not set; 0 before SteamAPI.Init.</summary>
        public static AppId_t GetAppID() {
            return LocalClient.Running ? LocalClient.App : new AppId_t();
        }

        /// <summary>No images are held (GetMediumFriendAvatar gives none): false.</summary>
        public static bool GetImageRGBA(int iImage, byte[] pubDest, int nDestBufferSize) {
            return false;
        }
    }
}
