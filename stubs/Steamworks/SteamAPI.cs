// Stand-in for Steamworks.NET and the Steam client: starting and stopping the local client, running callbacks.
using System;
using System.Globalization;
using System.IO;

namespace Steamworks {
    public static class SteamAPI {
        /// <summary>Brings up the local client: the user from STEAM_USER_ID / STEAM_USER_NAME, the app from STEAM_APP_ID, the stats file from the data folder.
        /// There is no Steam client on Android.</summary>
        public static bool Init() {
            if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android) {
                return false;
            }
            if (!LocalClient.Running) {
                LocalClient.Start();
            }
            return true;
        }

        /// <summary>Delivers the results queued so far to the Callback and CallResult handlers.</summary>
        public static void RunCallbacks() {
            if (LocalClient.Running) {
                CallbackQueue.Run();
            }
        }

        /// <summary>Saves the stats file and stops the client; results not yet delivered are dropped.</summary>
        public static void Shutdown() {
            if (LocalClient.Running) {
                LocalClient.Stop();
            }
        }
    }

    public static class InteropHelp {
        /// <summary>True between SteamAPI.Init and SteamAPI.Shutdown.</summary>
        public static bool IsSteamAvailableAndInitialized() {
            return LocalClient.Running;
        }
    }

    /// <summary>The one local user and app, read from the environment when the client starts.</summary>
    internal static class LocalClient {
        const ulong DefaultUserId = 76561197960265729UL;

        public static bool Running { get; private set; }
        public static CSteamID User { get; private set; }
        public static string UserName { get; private set; }
        public static AppId_t App { get; private set; }
        public static UserStatsStore Store { get; private set; }

        /// <summary>The game id callbacks carry.</summary>
        public static ulong GameId {
            get { return (ulong)new CGameID(App); }
        }

        public static void Start() {
            User = new CSteamID(ReadULong("STEAM_USER_ID", DefaultUserId, ulong.MaxValue));
            string name = Environment.GetEnvironmentVariable("STEAM_USER_NAME");
            UserName = string.IsNullOrEmpty(name) ? Environment.UserName : name;
            App = new AppId_t((uint)ReadULong("STEAM_APP_ID", 0UL, uint.MaxValue));
            Store = UserStatsStore.Load(Path.Combine(UnityEngine.Application.persistentDataPath, UserStatsStore.FileName));
            Running = true;
        }

        public static void Stop() {
            Store.Save();
            CallbackQueue.Clear();
            Running = false;
        }

        static ulong ReadULong(string variable, ulong fallback, ulong max) {
            string text = Environment.GetEnvironmentVariable(variable);
            if (string.IsNullOrEmpty(text)) {
                return fallback;
            }
            ulong value;
            if (!ulong.TryParse(text.Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out value) || value > max) {
                throw new FormatException(variable + " is not a number: " + text);
            }
            return value;
        }
    }
}
