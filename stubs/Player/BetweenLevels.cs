// Part of the stand-in for the Unity player: the scenes between levels: a chapter's versus intro, intro movie,
// finisher and outro, and the travel map (Globe, build index 64).
using UnityEngine;

namespace Player {
    static class BetweenLevels {
        public static void Versus(Enums.FredericLevel level) { Debug.LogWarning("Scene " + level + " has nothing in this build"); }

        public static void Intro(Enums.FredericLevel level) { Debug.LogWarning("Scene " + level + "Intro has nothing in this build"); }

        public static void Finisher(Enums.FredericLevel level) { Debug.LogWarning("Scene " + level + "Finisher has nothing in this build"); }

        public static void Outro(Enums.FredericLevel level) { Debug.LogWarning("Scene " + level + "Outro has nothing in this build"); }

        public static void Globe() { Debug.LogWarning("Scene Globe has nothing in this build"); }
    }
}
