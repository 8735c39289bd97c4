// Stand-in for Unity's UnityEngine.SceneManagement: scenes come from the Player's scene list (Engine.scenes).
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement {
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene {
        readonly int index;

        internal Scene(int index) { this.index = index; }

        public int buildIndex { get { return index; } }

        public string name { get { return index >= 0 && index < Engine.scenes.Count ? Engine.scenes[index].Key : string.Empty; } }

        public bool IsValid() { return index >= 0; }

    }

    public static class SceneManager {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static int sceneCountInBuildSettings { get { return Engine.scenes.Count; } }

        public static Scene GetActiveScene() { return new Scene(Engine.activeScene); }

        public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { Engine.RequestScene(sceneBuildIndex, mode); }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

        public static void LoadScene(string sceneName, LoadSceneMode mode) { Engine.RequestScene(Engine.SceneIndex(sceneName), mode); }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single); }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) { return Engine.RequestScene(sceneBuildIndex, mode); }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Engine.RequestScene(Engine.SceneIndex(sceneName), mode); }

        internal static void RaiseSceneLoaded(int index, LoadSceneMode mode) {
            if (sceneLoaded != null) sceneLoaded(new Scene(index), mode);
        }
    }
}
