// Stand-in for Unity's UnityEngine.Application, Debug and RuntimePlatform: what the Player reports.
using System;
using System.IO;

namespace UnityEngine {
    public enum RuntimePlatform {
        OSXPlayer = 1, WindowsPlayer = 2, LinuxPlayer = 13, Android = 11, WiiU = 30
    }

    public static class Application {
        static string dataPath;

        /// <summary>Set by the Player (--platform); the desktop player by default.</summary>
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;

        public static string persistentDataPath {
            get {
                if (dataPath == null) {
                    dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".frederic");
                }
                Directory.CreateDirectory(dataPath);
                return dataPath;
            }
            set { dataPath = value; }
        }

        public static bool isPlaying { get { return true; } }

        public static int loadedLevel { get { return SceneManagement.SceneManager.GetActiveScene().buildIndex; } }

        public static bool isQuitting { get; internal set; }

        public static void Quit() {
            Debug.Log("Application.Quit");
            isQuitting = true;
        }

        public static void OpenURL(string url) {
            Debug.Log("OpenURL " + url);
        }
    }

    public static class Debug {
        /// <summary>Where the log goes; the Player and tests may point it elsewhere.</summary>
        public static Action<string> sink = Console.WriteLine;

        public static void Log(object message) { sink(Convert.ToString(message)); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { sink("Warning: " + message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { sink("Error: " + message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception e) { sink("Exception: " + e); }
        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }
    }
}
