// Part of the stand-in for the Unity player: build index 2, the multiplayer menu (CharacterSelectScene).
using UnityEngine;

namespace Player {
    static class MultiplayerScenes {
        public static void Menu() { Debug.LogWarning("Scene MultiplayerMenu has nothing in this build"); }
    }
}
