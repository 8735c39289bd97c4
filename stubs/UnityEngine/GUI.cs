// Stand-in for Unity's immediate-mode GUI (GUI, GUILayout): there is no screen, so each frame's OnGUI records
// what it drew, and a button reports a click in the frame after the Player clicked its label.
using System.Collections.Generic;

namespace UnityEngine {
    public static class GUI {
        static readonly List<string> drawing = new List<string>();
        static string pendingClick;

        public static Matrix4x4 matrix { get; set; }

        /// <summary>The labels and buttons of the last frame's OnGUI, in order.</summary>
        public static IList<string> lastDrawn { get; private set; }

        /// <summary>The Player clicks the IMGUI button with this label in the next frame.</summary>
        public static void Click(string label) { pendingClick = label; }

        internal static void Reset() {
            drawing.Clear();
            pendingClick = null;
            lastDrawn = new string[0];
            matrix = Matrix4x4.identity;
        }

        internal static void BeginFrame() { drawing.Clear(); }

        internal static void EndFrame() {
            lastDrawn = drawing.ToArray();
            pendingClick = null;
        }

        internal static void Label(string text) { drawing.Add(text); }

        internal static bool Button(string text) {
            drawing.Add("[" + text + "]");
            if (pendingClick != text) return false;
            pendingClick = null;
            return true;
        }
    }

    public static class GUILayout {
        public static void Label(string text) { GUI.Label(text); }
        public static bool Button(string text) { return GUI.Button(text); }
        public static void BeginHorizontal() { }
        public static void EndHorizontal() { }
    }
}
