// Stand-in for Unity's Screen, QualitySettings, Cursor, PlayerPrefs and Resources. PlayerPrefs persist in a file
// in Application.persistentDataPath; Resources come from the Player's table (Engine.resourceBuilder).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine {
    public struct Resolution {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }

    public static class SleepTimeout {
        public const int NeverSleep = -1;
    }

    public static class Screen {
        static readonly Resolution[] modes = {
            new Resolution { width = 1024, height = 768, refreshRate = 60 },
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 }
        };
        static Resolution current = modes[3];
        // as Unity's standalone player does, the resolution and full screen mode last set are kept in PlayerPrefs
        // and the player starts with them
        const string WidthKey = "Screenmanager Resolution Width", HeightKey = "Screenmanager Resolution Height", FullScreenKey = "Screenmanager Is Fullscreen mode";
        static bool loaded, full;

        static Resolution Current { get { Load(); return current; } }

        static void Load() {
            if (loaded) return;
            loaded = true;
            current = new Resolution { width = PlayerPrefs.GetInt(WidthKey, modes[3].width), height = PlayerPrefs.GetInt(HeightKey, modes[3].height), refreshRate = modes[3].refreshRate };
            full = PlayerPrefs.GetInt(FullScreenKey, 0) != 0;
        }

        internal static void Reset() { loaded = false; }

        public static Resolution[] resolutions { get { return (Resolution[])modes.Clone(); } }
        public static Resolution currentResolution { get { return Current; } }
        public static int width { get { return Current.width; } }
        public static int height { get { return Current.height; } }
        public static int sleepTimeout { get; set; }

        public static bool fullScreen {
            get { Load(); return full; }
            set {
                Load();
                full = value;
                PlayerPrefs.SetInt(FullScreenKey, value ? 1 : 0);
            }
        }

        public static void SetResolution(int width, int height, bool fullscreen) { SetResolution(width, height, fullscreen, 60); }

        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate) {
            current = new Resolution { width = width, height = height, refreshRate = preferredRefreshRate };
            loaded = true;
            PlayerPrefs.SetInt(WidthKey, width);
            PlayerPrefs.SetInt(HeightKey, height);
            fullScreen = fullscreen;
            Debug.Log("Screen " + width + "x" + height + (fullscreen ? " full screen" : " windowed"));
        }
    }

    public static class QualitySettings {
        public static int vSyncCount = 1;
        public static int antiAliasing = 2;

        internal static void Reset() {
            vSyncCount = 1;
            antiAliasing = 2;
        }

        public static string[] names { get { return new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; } }
        public static int GetQualityLevel() { return 3; }
    }

    public static class Cursor {
        public static bool visible = true;
    }

    public static class PlayerPrefs {
        static Dictionary<string, string> values;
        static string loadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        static Dictionary<string, string> Values {
            get {
                if (values == null || loadedFrom != FilePath) {
                    loadedFrom = FilePath;
                    values = new Dictionary<string, string>();
                    if (File.Exists(loadedFrom)) {
                        foreach (string line in File.ReadAllLines(loadedFrom)) {
                            int eq = line.IndexOf('=');
                            if (eq > 0) values[Uri.UnescapeDataString(line.Substring(0, eq))] = Uri.UnescapeDataString(line.Substring(eq + 1));
                        }
                    }
                }
                return values;
            }
        }

        static void Set(string key, string value) {
            Values[key] = value;
            Save();
        }

        public static void Save() {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> pair in Values) lines.Add(Uri.EscapeDataString(pair.Key) + "=" + Uri.EscapeDataString(pair.Value));
            File.WriteAllLines(FilePath, lines);
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        public static void DeleteKey(string key) {
            if (Values.Remove(key)) Save();
        }

        public static int GetInt(string key) { return GetInt(key, 0); }

        public static int GetInt(string key, int defaultValue) {
            string s;
            int v;
            return Values.TryGetValue(key, out s) && int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : defaultValue;
        }

        public static void SetInt(string key, int value) { Set(key, value.ToString(CultureInfo.InvariantCulture)); }

        public static string GetString(string key) { return GetString(key, string.Empty); }

        public static string GetString(string key, string defaultValue) {
            string s;
            return Values.TryGetValue(key, out s) ? s : defaultValue;
        }

        public static void SetString(string key, string value) { Set(key, value ?? string.Empty); }
    }

    public static class Resources {
        public static Object Load(string path) { return Engine.LoadResource(path); }

        public static Object Load(string path, Type type) {
            Object asset = Engine.LoadResource(path);
            if (asset == null || type.IsInstanceOfType(asset)) return asset;
            GameObject go = asset as GameObject;
            return go != null && typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : null;
        }

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

        public static AsyncOperation UnloadUnusedAssets() {
            AsyncOperation op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }
}
