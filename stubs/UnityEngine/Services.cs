// Stand-in for Unity's platform services: Social (UnityEngine.SocialPlatforms), the Android Java bridge, WWW and
// Handheld movies. There is no device, no network and no video: each answers as the real one would here.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms {
    public interface IUserProfile {
        string userName { get; }
        string id { get; }
        Texture2D image { get; }
    }

    public interface ILocalUser : IUserProfile {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform {
        ILocalUser localUser { get; }
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ReportScore(long score, string board, Action<bool> callback);
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
    }

    /// <summary>The platform of a player without a store: nobody is signed in and nothing is reported.</summary>
    internal sealed class Local : ISocialPlatform, ILocalUser {
        public ILocalUser localUser { get { return this; } }
        public string userName { get { return string.Empty; } }
        public string id { get { return "0"; } }
        public Texture2D image { get { return null; } }
        public bool authenticated { get { return false; } }
        public void Authenticate(Action<bool> callback) { if (callback != null) callback(false); }
        public void ReportProgress(string achievementID, double progress, Action<bool> callback) { if (callback != null) callback(false); }
        public void ReportScore(long score, string board, Action<bool> callback) { if (callback != null) callback(false); }
        public void ShowAchievementsUI() { Debug.Log("Achievements: not signed in"); }
        public void ShowLeaderboardUI() { Debug.Log("Leaderboards: not signed in"); }
    }
}

namespace UnityEngine {
    public static class Social {
        static ISocialPlatform active;

        public static ISocialPlatform Active {
            get { return active ?? (active = new Local()); }
            set { active = value; }
        }

        public static ILocalUser localUser { get { return Active.localUser; } }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }

        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }

        public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }

        public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
    }

    public delegate void AndroidJavaRunnable();

    /// <summary>The few Java objects that the scripts reach on Android (the activity, strings, toasts); a toast
    /// is printed. Off Android there is no Java VM, as in Unity.</summary>
    public class AndroidJavaObject : IDisposable {
        readonly string className;
        readonly object[] values;

        public AndroidJavaObject(string className, params object[] args) {
            if (Application.platform != RuntimePlatform.Android) throw new Exception("JNI: no Java VM on this platform");
            this.className = className;
            values = args;
        }

        public T Call<T>(string methodName, params object[] args) {
            if (methodName == "getApplicationContext") return (T)(object)new AndroidJavaObject("android.content.Context");
            return default(T);
        }

        public void Call(string methodName, params object[] args) {
            if (methodName == "runOnUiThread" && args.Length == 1 && args[0] is AndroidJavaRunnable) ((AndroidJavaRunnable)args[0])();
            else if (className == "android.widget.Toast" && methodName == "show") Debug.Log("Toast: " + values[1]);
        }

        public T GetStatic<T>(string fieldName) {
            if (fieldName == "currentActivity") return (T)(object)new AndroidJavaObject("android.app.Activity");
            if (fieldName == "LENGTH_LONG") return (T)(object)1;
            return default(T);
        }

        public T CallStatic<T>(string methodName, params object[] args) {
            if (className == "android.widget.Toast" && methodName == "makeText") {
                AndroidJavaObject text = args[1] as AndroidJavaObject;
                return (T)(object)new AndroidJavaObject("android.widget.Toast", args[0], text != null && text.values.Length > 0 ? text.values[0] : args[1], args[2]);
            }
            return default(T);
        }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject {
        public AndroidJavaClass(string className) : base(className) { }
    }

    /// <summary>Reads file:// addresses; there is no network here, so other addresses end with an error.</summary>
    public sealed class WWW : CustomYieldInstruction, IDisposable {
        public WWW(string url) {
            this.url = url;
            Uri uri;
            if (Uri.TryCreate(url, UriKind.Absolute, out uri) && uri.IsFile && File.Exists(uri.LocalPath)) {
                bytes = File.ReadAllBytes(uri.LocalPath);
                texture = new Texture2D(2, 2) { name = Path.GetFileName(uri.LocalPath) };
            }
            else {
                error = "Cannot connect to destination host";
            }
        }

        public string url { get; private set; }
        public bool isDone { get { return true; } }
        public string error { get; private set; }
        public byte[] bytes { get; private set; }
        public Texture2D texture { get; private set; }
        public override bool keepWaiting { get { return false; } }
        public void Dispose() { }
    }

    public enum FullScreenMovieControlMode { Full = 0, Minimal = 1, CancelOnInput = 2, Hidden = 3 }

    public enum FullScreenMovieScalingMode { None = 0, AspectFit = 1, AspectFill = 2, Fill = 3 }

    public static class Handheld {
        /// <summary>There is no video device: the movie is announced and the call returns as when it has ended.</summary>
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode) {
            Debug.Log("Movie: " + path);
            return true;
        }
    }
}
