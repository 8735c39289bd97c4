// Stand-in for Unity's GameObject: components, activity in the hierarchy, tags, lookups and messages.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        internal Transform transformComponent;
        internal bool activeSelfFlag = true;
        internal bool keepOnLoad;
        internal bool isAsset;
        internal int sceneIndex = -1;
        string tagName = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true) { }

        public GameObject(string name, params Type[] components) : this(name, true) {
            foreach (Type t in components) AddComponent(t);
        }

        internal GameObject(string name, bool active) {
            this.name = name;
            activeSelfFlag = active;
            isAsset = Engine.buildingAsset > 0;
            transformComponent = new Transform();
            Attach(transformComponent);
            if (!isAsset) Engine.Register(this);
        }

        public Transform transform { get { return transformComponent; } }

        public GameObject gameObject { get { return this; } }

        public string tag {
            get { return tagName; }
            set { tagName = value ?? "Untagged"; }
        }

        public int layer { get; set; }

        public bool activeSelf { get { return activeSelfFlag; } }

        public bool activeInHierarchy {
            get {
                if (destroyed) return false;
                for (Transform t = transformComponent; t != null; t = t.parentTransform) {
                    if (!t.gameObject.activeSelfFlag) return false;
                }
                return true;
            }
        }

        public bool CompareTag(string tag) { return tagName == tag; }

        public void SetActive(bool value) {
            if (activeSelfFlag == value || destroyed) return;
            bool wasActive = activeInHierarchy;
            activeSelfFlag = value;
            bool nowActive = activeInHierarchy;
            if (wasActive == nowActive || isAsset) return;
            if (nowActive) Engine.Activated(this);
            else Engine.Deactivated(this);
        }

        void Attach(Component c) {
            c.gameObjectRef = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type) {
            if (type == typeof(Transform)) return transformComponent;
            if (type == typeof(RectTransform)) {
                if (transformComponent is RectTransform) return transformComponent;
                RectTransform rect = new RectTransform();
                rect.gameObjectRef = this;
                transformComponent.ReplaceWith(rect);
                components[components.IndexOf(transformComponent)] = rect;
                transformComponent = rect;
                return rect;
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            foreach (RequireComponent req in type.GetCustomAttributes<RequireComponent>(true)) {
                foreach (Type needed in new[] { req.m_Type0, req.m_Type1, req.m_Type2 }) {
                    if (needed != null && GetComponent(needed) == null) AddComponent(needed);
                }
            }
            if (!isAsset) Engine.ComponentAdded(c);
            return c;
        }

        internal void RemoveComponent(Component c) { components.Remove(c); }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type) {
            foreach (Component c in components) {
                if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public Component GetComponent(string type) {
            foreach (Component c in components) {
                if (!c.destroyed && c.GetType().Name == type) return c;
            }
            return null;
        }

        public T[] GetComponents<T>() {
            List<T> list = new List<T>();
            foreach (Component c in components) {
                if (!c.destroyed && c is T) list.Add((T)(object)c);
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() { return transformComponent.GetComponentInChildren<T>(); }

        public T GetComponentInChildren<T>(bool includeInactive) { return transformComponent.GetComponentInChildren<T>(includeInactive); }

        public T[] GetComponentsInChildren<T>() { return transformComponent.GetComponentsInChildren<T>(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive) { return transformComponent.GetComponentsInChildren<T>(includeInactive); }

        public T GetComponentInParent<T>() { return transformComponent.GetComponentInParent<T>(); }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }

        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }

        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        public void SendMessage(string methodName, object value, SendMessageOptions options) {
            bool received = false;
            foreach (Component c in components.ToArray()) {
                if (c is MonoBehaviour && !c.destroyed) received |= Engine.CallMessage(c, methodName, value);
            }
            if (!received && options == SendMessageOptions.RequireReceiver) {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }

        public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }

        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) {
            foreach (MonoBehaviour c in transformComponent.GetComponentsInChildren<MonoBehaviour>()) {
                Engine.CallMessage(c, methodName, parameter);
            }
        }

        public static GameObject Find(string name) {
            foreach (GameObject go in Engine.LiveObjects()) {
                if (go.activeInHierarchy && (go.name == name || (name.Contains("/") && go.transform.Path().EndsWith(name.TrimStart('/'))))) return go;
            }
            return null;
        }

        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

        public static GameObject FindGameObjectWithTag(string tag) {
            GameObject[] all = FindGameObjectsWithTag(tag);
            return all.Length > 0 ? all[0] : null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag) {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in Engine.LiveObjects()) {
                if (go.activeInHierarchy && go.tagName == tag) list.Add(go);
            }
            return list.ToArray();
        }
    }
}
