// Part of the stand-in for the Unity player: a level's game scene (3 + 5 * level + 2, or a bonus stage's) and the
// Resources that a level loads (figures, their attacks and hits, charts).
using UnityEngine;
using Object = UnityEngine.Object;

namespace Player {
    static class LevelScene {
        public static void Game(Enums.FredericLevel level) { Debug.LogWarning("Scene " + level + "Game has nothing in this build"); }

        public static Object Resource(string path) { return null; }
    }
}
