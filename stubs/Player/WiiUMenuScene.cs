// Part of the stand-in for the Unity player: build index 65, the Wii U edition's menu (GameMainMenu).
using UnityEngine;

namespace Player {
    static class WiiUMenuScene {
        public static void Build() { Debug.LogWarning("Scene WiiUDrcLobby has nothing in this build"); }
    }
}
