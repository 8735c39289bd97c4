// Part of the stand-in for the Unity player: one run of the game. It sets up a fresh player (the build's scene list,
// the Resources table, the data folder and platform), starts the first scene and carries out the typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player {
    using Button = UnityEngine.UI.Button;

    public sealed class Session {
        /// <summary>Every line the game logs and every command's answer.</summary>
        public readonly List<string> Output = new List<string>();
        Action<string> echo;

        public Session(string dataFolder, RuntimePlatform platform, Action<string> echo = null) {
            this.echo = echo;
            PageServer.Start();
            FreshStart.Reset();
            Application.persistentDataPath = dataFolder;
            Application.platform = platform;
            Debug.sink = Print;
            Scenes.Register();
        }

        public bool Quitting { get { return Application.isQuitting; } }

        /// <summary>Turns on every area of the game's diagnostic log (DebuggerLog).</summary>
        public static void LogAll() {
            foreach (FieldInfo field in typeof(DebuggerLog).GetFields(BindingFlags.Static | BindingFlags.Public)) field.SetValue(null, true);
        }

        void Print(string line) {
            Output.Add(line);
            if (echo != null) echo(line);
        }

        /// <summary>Starts at the splash scene, or at a scene of the list given by build index or name.</summary>
        public void Start(string scene = null) {
            if (string.IsNullOrEmpty(scene)) {
                Engine.LoadSceneNow(Scenes.Splash);
                return;
            }
            int index;
            if (!int.TryParse(scene, NumberStyles.Integer, CultureInfo.InvariantCulture, out index)) {
                index = Scenes.IndexOf(scene);
            }
            if (index < 0 || index >= Engine.scenes.Count) throw new ArgumentException("No scene " + scene + " in the build's list");
            Engine.LoadSceneNow(index, LoadSceneMode.Single);
        }

        public void Frames(int count) {
            for (int i = 0; i < count && !Application.isQuitting; i++) Engine.Step();
        }

        public void Wait(float seconds) { Frames(Mathf.Max(1, Mathf.RoundToInt(seconds / Engine.FrameTime))); }

        /// <summary>Carries out one command line; false once the game has quit.</summary>
        public bool Execute(string line) {
            string[] parts = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0 || parts[0].StartsWith("#")) return !Application.isQuitting;
            string arg = parts.Length > 1 ? parts[1].Trim() : string.Empty;
            switch (parts[0]) {
                case "wait":
                    Wait(float.Parse(arg, CultureInfo.InvariantCulture));
                    break;
                case "press":
                    Input.QueueKey(Key(arg), true);
                    Frames(1);
                    Input.QueueKey(Key(arg), false);
                    Frames(1);
                    break;
                case "down":
                    Input.QueueKey(Key(arg), true);
                    Frames(1);
                    break;
                case "up":
                    Input.QueueKey(Key(arg), false);
                    Frames(1);
                    break;
                case "click":
                    Click(arg);
                    break;
                case "tap":
                    Tap(arg);
                    break;
                case "show":
                    foreach (string l in Show().Split('\n')) Print(l);
                    break;
                case "quit":
                    if (!Application.isQuitting) {
                        Application.Quit();
                        Engine.Step();
                    }
                    break;
                default:
                    Print("Unknown command: " + line);
                    break;
            }
            return !Application.isQuitting;
        }

        static KeyCode Key(string name) {
            if (name.Length == 1 && char.IsDigit(name[0])) return KeyCode.Alpha0 + (name[0] - '0');
            return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
        }

        /// <summary>Active and not scaled to nothing (a popup shrunk to scale 0 is there but cannot be seen or hit).</summary>
        static bool Visible(GameObject g) {
            Vector3 scale = g.transform.lossyScale;
            return g.activeInHierarchy && scale.x != 0f && scale.y != 0f;
        }

        static IEnumerable<GameObject> Active(string name) {
            return Engine.LiveObjects().Where(g => g.name == name && Visible(g));
        }

        /// <summary>A uGUI button (clicked as the EventSystem would, while one takes input) or an IMGUI button.</summary>
        void Click(string name) {
            GameObject target = Active(name).FirstOrDefault(g => g.GetComponent<IPointerClickHandler>() != null);
            if (target != null) {
                if (EventSystem.current == null || !EventSystem.current.isActiveAndEnabled) Print("click " + name + ": input is off");
                else EventSystem.Click(target);
                Frames(1);
                return;
            }
            GameObject selectable = Active(name).FirstOrDefault(g => g.GetComponent<Selectable>() != null);
            if (selectable != null && EventSystem.current != null && EventSystem.current.isActiveAndEnabled) {
                EventSystem.current.SetSelectedGameObject(selectable);
                Frames(1);
                return;
            }
            if (GUI.lastDrawn.Contains("[" + name + "]")) {
                GUI.Click(name);
                Frames(1);
                return;
            }
            Print("click " + name + ": no such button");
            Frames(1);
        }

        /// <summary>A touch at the collider's point on the main camera's screen; the game's TraceCollider reads it.</summary>
        void Tap(string name) {
            Collider collider = Active(name).Select(g => g.GetComponent<Collider>()).FirstOrDefault(c => c != null);
            if (collider == null || Camera.main == null) {
                Print("tap " + name + ": " + (collider == null ? "no such collider" : "no main camera"));
                Frames(1);
                return;
            }
            Vector3 point = Camera.main.WorldToScreenPoint(collider.bounds.center);
            Vector2 screen = new Vector2(point.x, point.y);
            Input.QueueMouse(screen);
            Input.QueueTouch(screen, TouchPhase.Began);
            Input.QueueKey(KeyCode.Mouse0, true);
            Frames(1);
            Input.QueueTouch(screen, TouchPhase.Ended);
            Input.QueueKey(KeyCode.Mouse0, false);
            Frames(1);
        }

        /// <summary>The active scene, and under it every active object that shows something: texts, buttons
        /// ([name] to click), colliders ((name) to tap), with the boards and panels that hold them.</summary>
        public string Show() {
            StringBuilder sb = new StringBuilder();
            UnityEngine.SceneManagement.Scene scene = SceneManager.GetActiveScene();
            sb.Append("scene ").Append(scene.buildIndex).Append(' ').Append(scene.buildIndex < 0 ? "SplashScene" : scene.name).Append('\n');
            foreach (Transform root in Engine.LiveObjects().Select(g => g.transform).Where(t => t.parent == null && Visible(t.gameObject)).ToList()) {
                Describe(root, 0, sb);
            }
            if (GUI.lastDrawn.Count > 0) sb.Append("gui ").Append(string.Join(" ", GUI.lastDrawn)).Append('\n');
            return sb.ToString().TrimEnd('\n');
        }

        static bool Shows(Transform t) {
            GameObject g = t.gameObject;
            if (!Visible(g)) return false;
            Text text = g.GetComponent<Text>();
            SpriteText spriteText = g.GetComponent<SpriteText>();
            return (text != null && text.enabled && text.text.Length > 0) || (spriteText != null && spriteText.Text.Length > 0)
                || g.GetComponent<Selectable>() != null || g.GetComponent<BroadcastCollider>() != null || t.Cast<Transform>().Any(Shows);
        }

        static void Describe(Transform t, int depth, StringBuilder sb) {
            if (!Shows(t)) return;
            GameObject g = t.gameObject;
            sb.Append(' ', depth * 2);
            Selectable selectable = g.GetComponent<Selectable>();
            Text text = g.GetComponent<Text>();
            SpriteText spriteText = g.GetComponent<SpriteText>();
            Transform label = null;
            if (selectable is Button || selectable is Toggle) {
                sb.Append('[').Append(g.name).Append(']').Append(selectable.interactable ? string.Empty : " (off)");
                if (selectable is Toggle) sb.Append(((Toggle)selectable).isOn ? " on" : " off");
                label = t.Cast<Transform>().FirstOrDefault(c => c.gameObject.activeInHierarchy && c.GetComponent<Text>() != null && c.childCount == 0);
                if (label != null) text = label.GetComponent<Text>();
            }
            else if (selectable is Slider) sb.Append(g.name).Append(" = ").Append(((Slider)selectable).value.ToString("0.##", CultureInfo.InvariantCulture));
            else if (g.GetComponent<BroadcastCollider>() != null) sb.Append('(').Append(g.name).Append(')');
            else sb.Append(g.name);
            if (text != null && text.enabled && text.text.Length > 0) sb.Append(": \"").Append(text.text.Replace("\n", "\\n")).Append('"');
            if (spriteText != null && spriteText.Text.Length > 0) sb.Append(": \"").Append(spriteText.Text.Replace("\n", "\\n")).Append('"');
            sb.Append('\n');
            foreach (Transform child in t) {
                if (child != label) Describe(child, depth + 1, sb);
            }
        }
    }
}
