// Part of the stand-in for the Unity player: the build's scene list (names from Enums.LevelIndex, in build-index
// order) and the Resources table, each entry built in its plainest working form by the builders of this folder.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Player {
    static class Scenes {
        static readonly Dictionary<string, Func<Object>> resources = new Dictionary<string, Func<Object>> {
            { "Saver", BootScenes.SaverPrefab },
            { SceneLoader.SCENE_LOADER, BootScenes.SceneLoaderPrefab },
            { "Prefabs/Multiplayer", BootScenes.MultiplayerPrefab },
        };

        public static void Register() {
            Engine.scenes.Clear();
            Array values = Enum.GetValues(typeof(Enums.LevelIndex));
            for (int i = 0; i < values.Length; i++) {
                Enums.LevelIndex index = (Enums.LevelIndex)values.GetValue(i);
                if ((int)index != Engine.scenes.Count) throw new InvalidOperationException("Enums.LevelIndex is not in build-index order at " + index);
                Engine.scenes.Add(new KeyValuePair<string, Action>(index.ToString(), Builder(index)));
            }
            Engine.resourceBuilder = Resource;
        }

        public static int IndexOf(string name) {
            for (int i = 0; i < Engine.scenes.Count; i++) {
                if (string.Equals(Engine.scenes[i].Key, name, StringComparison.OrdinalIgnoreCase)) return i;
            }
            return -1;
        }

        /// <summary>The scene the player starts with; it is not in the build's list.</summary>
        public static void Splash() { BootScenes.Splash(); }

        static Action Builder(Enums.LevelIndex index) {
            int i = (int)index;
            switch (index) {
                case Enums.LevelIndex.Loading: return BootScenes.Loading;
                case Enums.LevelIndex.MainMenu: return MainMenuScene.Build;
                case Enums.LevelIndex.MultiplayerMenu: return MultiplayerScenes.Menu;
                case Enums.LevelIndex.Globe: return BetweenLevels.Globe;
                case Enums.LevelIndex.WiiUDrcLobby: return WiiUMenuScene.Build;
            }
            // a chapter's five scenes from 3 + 5 * level, a bonus stage's two from 58 + 2 * (level - 11)
            Enums.FredericLevel level = (Enums.FredericLevel)Saver.buildIndex2level(i);
            int part = i < 58 ? (i - 3) % 5 : (i - 58) % 2 * 2;
            switch (part) {
                case 0: return () => BetweenLevels.Versus(level);
                case 1: return () => BetweenLevels.Intro(level);
                case 2: return () => LevelScene.Game(level);
                case 3: return () => BetweenLevels.Finisher(level);
                default: return () => BetweenLevels.Outro(level);
            }
        }

        static Object Resource(string path) {
            Func<Object> build;
            if (resources.TryGetValue(path, out build)) return build();
            Object asset = LevelScene.Resource(path);
            if (asset != null) return asset;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            if (File.Exists(file)) return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
            return null;
        }
    }
}
