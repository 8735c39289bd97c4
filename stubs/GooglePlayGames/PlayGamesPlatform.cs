// Stand-in for the Google Play Games plugin: the platform (sign-in, achievements, leaderboards, real-time rooms).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames {
    /// <summary>Google's service as one local player: sign-in works on the Android platform only, with the name from
    /// GPG_PLAYER_NAME (default the system user name) and the id from GPG_PLAYER_ID (default derived from the
    /// name). Achievements and scores are kept in the data folder (see ScoreStore); rooms are LoopbackRooms.
    /// Every result reaches the game on the frame loop, as the plugin calls back on Unity's main thread.</summary>
    public sealed class PlayGamesPlatform : ISocialPlatform {
        static PlayGamesPlatform instance;

        readonly PlayGamesLocalUser user;
        readonly RealTimeMultiplayerClient realTime;

        PlayGamesPlatform(PlayGamesClientConfiguration configuration) {
            Configuration = configuration;
            user = new PlayGamesLocalUser(this);
            realTime = new RealTimeMultiplayerClient(this);
        }

        public static PlayGamesPlatform Instance {
            get {
                if (instance == null) instance = new PlayGamesPlatform(PlayGamesClientConfiguration.DefaultConfiguration);
                return instance;
            }
        }

        public static bool DebugLogEnabled { get; set; }

        /// <summary>Makes this the platform behind UnityEngine.Social.</summary>
        public static PlayGamesPlatform Activate() {
            Social.Active = Instance;
            return Instance;
        }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration) {
            Instance.Configuration = configuration ?? PlayGamesClientConfiguration.DefaultConfiguration;
        }

        public PlayGamesClientConfiguration Configuration { get; private set; }

        public ILocalUser localUser { get { return user; } }

        public RealTimeMultiplayerClient RealTime { get { return realTime; } }

        internal static void Log(string message) {
            if (DebugLogEnabled) Debug.Log("[Play Games] " + message);
        }

        // ------------------------------------------------------------------ sign-in

        public void Authenticate(Action<bool> callback, bool silent) {
            bool available = Application.platform == RuntimePlatform.Android;
            PlayGamesPump.Post(() => {
                if (available && !user.authenticated) {
                    string name = PlayerName();
                    user.SignIn(PlayerId(name), name);
                }
                Log(available ? "signed in as " + user.userName + " (" + user.id + ")" : "sign-in failed: Google Play Games runs on Android only");
                if (callback != null) callback(available);
            });
        }

        public void SignOut() {
            if (user.authenticated) Log("signed out " + user.userName);
            user.SignOut();
        }

        /// <summary>The avatar's address: the players here have no avatar, so there is none.</summary>
        public string GetUserImageUrl() {
            return null;
        }

        static string PlayerName() {
            string name = Environment.GetEnvironmentVariable("GPG_PLAYER_NAME");
            return string.IsNullOrEmpty(name) ? Environment.UserName : name;
        }

        /// <summary>GPG_PLAYER_ID, or "g" and a stable 64-bit FNV-1a hash of the name in decimal.</summary>
        static string PlayerId(string name) {
            string id = Environment.GetEnvironmentVariable("GPG_PLAYER_ID");
            if (!string.IsNullOrEmpty(id)) return id;
            ulong hash = 14695981039346656037UL;
            foreach (byte b in Encoding.UTF8.GetBytes(name)) {
                hash ^= b;
                hash *= 1099511628211UL;
            }
            return "g" + hash.ToString(CultureInfo.InvariantCulture);
        }

        // ------------------------------------------------------------------ achievements and leaderboards

        public void ReportProgress(string achievementID, double progress, Action<bool> callback) {
            bool ok = user.authenticated && !string.IsNullOrEmpty(achievementID) && ScoreStore.ReportProgress(user.id, achievementID, progress);
            PlayGamesPump.Post(() => {
                if (callback != null) callback(ok);
            });
        }

        public void ReportScore(long score, string board, Action<bool> callback) {
            bool ok = user.authenticated && !string.IsNullOrEmpty(board) && ScoreStore.ReportScore(board, user.id, user.userName, score);
            PlayGamesPump.Post(() => {
                if (callback != null) callback(ok);
            });
        }

        public void ShowAchievementsUI() {
            if (!user.authenticated) {
                Debug.Log("Achievements: not signed in");
                return;
            }
            List<ScoreStore.Achievement> list = ScoreStore.Achievements(user.id);
            if (list.Count == 0) {
                Debug.Log("Achievements of " + user.userName + ": none");
                return;
            }
            Debug.Log("Achievements of " + user.userName + ":");
            foreach (ScoreStore.Achievement a in list) {
                Debug.Log("  " + a.Id + " " + a.Progress.ToString(CultureInfo.InvariantCulture) + "%" + (a.Progress >= 100.0 ? " unlocked" : string.Empty));
            }
        }

        public void ShowLeaderboardUI() {
            if (!user.authenticated) {
                Debug.Log("Leaderboards: not signed in");
                return;
            }
            List<string> boards = ScoreStore.Boards();
            if (boards.Count == 0) {
                Debug.Log("Leaderboards: no scores");
                return;
            }
            foreach (string board in boards) {
                Debug.Log("Leaderboard " + board + ":");
                foreach (ScoreStore.Entry e in ScoreStore.Ranked(board)) {
                    Debug.Log("  " + e.Rank + ". " + e.PlayerName + " " + e.Score.ToString(CultureInfo.InvariantCulture));
                }
            }
        }

        /// <summary>The local player's score on a board from the data folder, ranked best first (equal scores share
        /// a rank); scores carry no date, so every time span answers with the all-time scores. A signed-in player
        /// without a score gets an unranked PlayerScore (rank 0, value 0); not signed in, the answer is not Valid
        /// and has no PlayerScore.</summary>
        public void LoadScores(string leaderboardId, LeaderboardStart start, int rowCount, LeaderboardCollection collection,
                LeaderboardTimeSpan timeSpan, Action<LeaderboardScoreData> callback) {
            LeaderboardScoreData data = new LeaderboardScoreData();
            if (user.authenticated) {
                ScoreStore.Entry own = ScoreStore.Ranked(leaderboardId).Find(e => e.PlayerId == user.id);
                data.Valid = true;
                data.PlayerScore = own != null ? new PlayGamesScore(own.Score, own.Rank) : new PlayGamesScore(0, 0);
            }
            PlayGamesPump.Post(() => {
                if (callback != null) callback(data);
            });
        }
    }

    /// <summary>The signed-in player (or nobody). There is no avatar art, so image is null.</summary>
    public sealed class PlayGamesLocalUser : ILocalUser {
        readonly PlayGamesPlatform platform;

        internal PlayGamesLocalUser(PlayGamesPlatform platform) {
            this.platform = platform;
            userName = string.Empty;
            id = string.Empty;
        }

        public bool authenticated { get; private set; }
        public string userName { get; private set; }
        public string id { get; private set; }
        public Texture2D image { get { return null; } }

        public void Authenticate(Action<bool> callback) {
            platform.Authenticate(callback, false);
        }

        internal void SignIn(string playerId, string name) {
            id = playerId;
            userName = name;
            authenticated = true;
        }

        internal void SignOut() {
            id = string.Empty;
            userName = string.Empty;
            authenticated = false;
        }
    }
}
