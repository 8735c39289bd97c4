// Stand-in for Unity's Input: keys, mouse and touches that the Player feeds between frames.
using System.Collections.Generic;

namespace UnityEngine {
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        static readonly List<KeyValuePair<KeyCode, bool>> queued = new List<KeyValuePair<KeyCode, bool>>();
        static readonly List<Touch> queuedTouches = new List<Touch>();
        static Touch[] frameTouches = new Touch[0];
        static string typed = string.Empty;

        static Input() { Reset(); }

        public static bool multiTouchEnabled { get; set; }
        public static bool simulateMouseWithTouches { get; set; }
        public static Vector3 mousePosition { get; private set; }
        public static Vector3 acceleration { get { return Vector3.zero; } }
        public static string inputString { get; private set; }
        public static bool anyKeyDown { get { return down.Count > 0; } }
        public static int touchCount { get { return frameTouches.Length; } }
        public static Touch[] touches { get { return (Touch[])frameTouches.Clone(); } }

        public static Touch GetTouch(int index) { return frameTouches[index]; }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }

        public static bool GetMouseButton(int button) { return held.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return down.Contains(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return up.Contains(KeyCode.Mouse0 + button); }

        // ------------------------------------------------ fed by the Player, seen from the next frame on

        public static void QueueKey(KeyCode key, bool pressed) {
            queued.Add(new KeyValuePair<KeyCode, bool>(key, pressed));
            if (pressed && key >= KeyCode.A && key <= KeyCode.Z) typed += (char)('a' + (key - KeyCode.A));
            else if (pressed && key >= KeyCode.Alpha0 && key <= KeyCode.Alpha9) typed += (char)('0' + (key - KeyCode.Alpha0));
        }

        public static void QueueMouse(Vector2 position) { mousePosition = position; }

        public static void QueueTouch(Vector2 position, TouchPhase phase) {
            queuedTouches.Add(new Touch { fingerId = 0, position = position, phase = phase });
        }

        internal static void Reset() {
            held.Clear(); down.Clear(); up.Clear(); queued.Clear(); queuedTouches.Clear();
            frameTouches = new Touch[0];
            typed = string.Empty;
            inputString = string.Empty;
            multiTouchEnabled = true;
            simulateMouseWithTouches = true;
            mousePosition = Vector3.zero;
        }

        internal static void BeginFrame() {
            down.Clear();
            up.Clear();
            foreach (KeyValuePair<KeyCode, bool> e in queued) {
                if (e.Value && held.Add(e.Key)) down.Add(e.Key);
                if (!e.Value && held.Remove(e.Key)) up.Add(e.Key);
            }
            queued.Clear();
            frameTouches = queuedTouches.ToArray();
            queuedTouches.Clear();
            inputString = typed;
            typed = string.Empty;
        }
    }
}
