// Part of the stand-in for the Unity player: helpers that create the scenes' and prefabs' objects in their
// plainest working form (the game's components, blank art). No game behaviour lives here.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Player {
    using Button = UnityEngine.UI.Button;

    static class Build {
        /// <summary>A new object, under a parent if one is given, active or not.</summary>
        public static GameObject Obj(string name, Transform parent = null, bool active = true) {
            GameObject go = new GameObject(name);
            if (parent != null) go.transform.SetParent(parent, false);
            if (!active) go.SetActive(false);
            return go;
        }

        public static GameObject Obj(string name, Component parent, bool active = true) { return Obj(name, parent.transform, active); }

        /// <summary>A new object holding one component.</summary>
        public static T Add<T>(string name, Transform parent = null, bool active = true) where T : Component {
            return Obj(name, parent, active).AddComponent<T>();
        }

        public static T Add<T>(string name, Component parent, bool active = true) where T : Component {
            return Add<T>(name, parent.transform, active);
        }

        public static T[] Many<T>(int count, Func<int, T> make) {
            T[] items = new T[count];
            for (int i = 0; i < count; i++) items[i] = make(i);
            return items;
        }

        public static int Count<TEnum>() { return Enum.GetValues(typeof(TEnum)).Length; }

        /// <summary>Blank sound of the given length (22.05 kHz mono, no samples to play).</summary>
        public static AudioClip Sound(string name, float seconds = 1f) {
            return AudioClip.Create(name, Mathf.RoundToInt(seconds * 22050), 1, 22050, false);
        }

        public static AnimationClip Clip(string name, float length, params AnimationEvent[] events) {
            AnimationClip clip = new AnimationClip { name = name, length = length };
            clip.events = events;
            return clip;
        }

        public static AnimationEvent Event(float time, string function, int intParameter = 0, float floatParameter = 0f) {
            return new AnimationEvent { time = time, functionName = function, intParameter = intParameter, floatParameter = floatParameter };
        }

        /// <summary>A legacy Animation with these clips; it plays only when the game asks.</summary>
        public static Animation Animation(GameObject go, params AnimationClip[] clips) {
            Animation animation = go.GetComponent<Animation>() ?? go.AddComponent<Animation>();
            animation.playAutomatically = false;
            foreach (AnimationClip clip in clips) animation.AddClip(clip, clip.name);
            if (clips.Length > 0 && animation.clip == null) animation.clip = clips[0];
            return animation;
        }

        public static Animation Animation(string name, Transform parent, params AnimationClip[] clips) {
            return Animation(Obj(name, parent), clips);
        }

        public static Material Material(string name) { return new Material { name = name }; }

        /// <summary>A quad with its own material, as the fades and loading screens use.</summary>
        public static MeshRenderer Quad(GameObject go) {
            go.AddComponent<MeshFilter>();
            MeshRenderer renderer = go.AddComponent<MeshRenderer>();
            renderer.sharedMaterial = Material(go.name);
            return renderer;
        }

        public static Camera Camera(string name, Transform parent = null, bool orthographic = true, string tag = null) {
            Camera cam = Add<Camera>(name, parent);
            cam.orthographic = orthographic;
            if (tag != null) cam.tag = tag;
            return cam;
        }

        /// <summary>A uGUI text.</summary>
        public static Text Text(string name, Transform parent, string text = "") {
            Text t = Add<Text>(name, parent);
            t.gameObject.AddComponent<RectTransform>();
            t.text = text;
            return t;
        }

        public static Image Image(string name, Transform parent) {
            Image image = Add<Image>(name, parent);
            image.gameObject.AddComponent<RectTransform>();
            return image;
        }

        /// <summary>A uGUI button with a label, calling the handler as its onClick does.</summary>
        public static T Button<T>(string name, Transform parent, UnityAction onClick = null, string label = null) where T : Button {
            GameObject go = Obj(name, parent);
            go.AddComponent<RectTransform>();
            go.AddComponent<Image>();
            T button = go.AddComponent<T>();
            button.targetGraphic = go.GetComponent<Image>();
            if (onClick != null) button.onClick.AddListener(onClick);
            Text(name + "Label", go.transform, label ?? name);
            return button;
        }

        public static Button Button(string name, Transform parent, UnityAction onClick = null, string label = null) {
            return Button<Button>(name, parent, onClick, label);
        }

        public static Slider Slider(string name, Transform parent) {
            Slider slider = Add<Slider>(name, parent);
            slider.gameObject.AddComponent<RectTransform>();
            return slider;
        }

        public static Toggle Toggle(string name, Transform parent, UnityAction<bool> onChanged = null) {
            Toggle toggle = Add<Toggle>(name, parent);
            toggle.gameObject.AddComponent<RectTransform>();
            if (onChanged != null) toggle.onValueChanged.AddListener(onChanged);
            return toggle;
        }

        /// <summary>A canvas root with its own RectTransform, an EventSystem and a camera's raycaster.</summary>
        public static EventSystem EventSystem(Transform parent) { return Add<EventSystem>("EventSystem", parent); }

        /// <summary>A 3D text (the game's SpriteText) with blank art.</summary>
        public static SpriteText SpriteText(string name, Transform parent, string text = "") {
            SpriteText t = Add<SpriteText>(name, parent);
            t.Text = text;
            return t;
        }

        /// <summary>The game's mesh sprite with blank art.</summary>
        public static Sprite Sprite(string name, Transform parent) {
            return Add<Sprite>(name, parent);
        }

        /// <summary>A box collider that broadcasts the touches and clicks that TraceCollider traces onto it.</summary>
        public static BroadcastCollider Collider(string name, Transform parent, Vector3 position, Vector3 size, bool active = true) {
            GameObject go = Obj(name, parent, active);
            go.transform.localPosition = position;
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.size = size;
            return go.AddComponent<BroadcastCollider>();
        }

        /// <summary>Places the colliders of a board in a row, so that each has its own point on the screen.</summary>
        public static BroadcastCollider[] Colliders(string prefix, Transform parent, int count, float y, Func<int, string> name = null) {
            BroadcastCollider[] colliders = new BroadcastCollider[count];
            for (int i = 0; i < count; i++) {
                string n = name != null ? name(i) : prefix + i;
                colliders[i] = Collider(n, parent, new Vector3(-7f + i * 1.2f, y, 0f), new Vector3(1f, 0.5f, 1f));
            }
            return colliders;
        }

        /// <summary>Sets a serialized field that the script keeps private, as the editor's inspector does.</summary>
        public static void Set(object target, string field, object value) {
            System.Reflection.FieldInfo f = null;
            for (Type t = target.GetType(); f == null && t != null; t = t.BaseType) {
                f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
            }
            if (f == null) throw new MissingFieldException(target.GetType().Name, field);
            f.SetValue(target, value);
        }
    }
}
