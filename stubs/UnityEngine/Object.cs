// Stand-in for Unity's UnityEngine.Object: destroyed objects compare equal to null, Instantiate clones
// a hierarchy (serialized fields copied, references inside the clone pointed at the clone).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    public class Object {
        static int nextId = 1;
        [NonSerialized] internal bool destroyed;
        [NonSerialized] readonly int instanceId = nextId++;
        [NonSerialized] string objectName;

        public virtual string name {
            get { return objectName ?? string.Empty; }
            set { objectName = value; }
        }

        public HideFlags hideFlags { get; set; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && destroyed); }

        public override int GetHashCode() { return instanceId; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static bool operator ==(Object a, Object b) {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t) {
            if (IsNull(obj)) return;
            Engine.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj) {
            if (IsNull(obj)) return;
            Engine.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target) {
            GameObject go = target as GameObject;
            if (go == null && target is Component) go = ((Component)target).gameObject;
            if (go != null) go.transform.root.gameObject.keepOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        public static Object FindObjectOfType(Type type) {
            foreach (Object o in Engine.FindObjects(type)) return o;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object { return (T[])FindObjectsOfType(typeof(T)); }

        public static Object[] FindObjectsOfType(Type type) {
            List<Object> found = new List<Object>(Engine.FindObjects(type));
            Array result = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
            return (Object[])result;
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, null, null); }

        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent, null, null); }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
            return (T)Clone(original, null, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object {
            return (T)Clone(original, parent, position, rotation);
        }

        public static Object Instantiate(Object original) { return Clone(original, null, null, null); }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
            return Clone(original, null, position, rotation);
        }

        static Object Clone(Object original, Transform parent, Vector3? position, Quaternion? rotation) {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject;
            if (source == null && original is Component) source = ((Component)original).gameObject;
            if (source == null) {
                Object copy = (Object)Activator.CreateInstance(original.GetType());
                CopyFields(original, copy, new Dictionary<Object, Object>());
                copy.name = original.name;
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone;
            using (Engine.DeferAwake()) {
                clone = CloneObject(source, map);
                foreach (KeyValuePair<Object, Object> pair in map) {
                    if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
                }
                clone.name = source.name + "(Clone)";
                if (parent != null) clone.transform.SetParent(parent, false);
                if (position.HasValue) clone.transform.position = position.Value;
                if (rotation.HasValue) clone.transform.rotation = rotation.Value;
            }
            Object result;
            return map.TryGetValue(original, out result) ? result : clone;
        }

        static GameObject CloneObject(GameObject source, Dictionary<Object, Object> map) {
            GameObject copy = new GameObject(source.name, source.activeSelf);
            copy.tag = source.tag;
            copy.layer = source.layer;
            map[source] = copy;
            foreach (Component c in source.components) {
                if (c is Transform) {
                    Transform t = c is RectTransform ? copy.AddComponent<RectTransform>() : copy.transform;
                    t.localPosition = source.transform.localPosition;
                    t.localRotation = source.transform.localRotation;
                    t.localScale = source.transform.localScale;
                    map[c] = t;
                    continue;
                }
                map[c] = copy.AddComponent(c.GetType());
            }
            foreach (Transform child in source.transform.children) {
                GameObject childCopy = CloneObject(child.gameObject, map);
                childCopy.transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        static readonly object Skip = new object();

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map) {
            for (Type type = from.GetType(); type != null && type != typeof(Object); type = type.BaseType) {
                bool engineType = type.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (f.IsNotSerialized || f.IsInitOnly) continue;
                    if (!engineType && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    object value = CopyValue(f.GetValue(from), map);
                    if (value != Skip) f.SetValue(to, value);
                }
            }
        }

        static bool IsSerializableClass(Type type) {
            return type.IsClass && type.IsSerializable && !type.IsAbstract && !typeof(Delegate).IsAssignableFrom(type)
                && (type.Namespace == null || !type.Namespace.StartsWith("System"))
                && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;
        }

        // Unity's serialization: Objects by reference (remapped into the clone), values, strings, arrays and
        // lists of those, and [Serializable] classes by value; anything else keeps what its constructor made.
        static object CopyValue(object value, Dictionary<Object, Object> map) {
            if (value == null) return null;
            Object obj = value as Object;
            if (!ReferenceEquals(obj, null)) {
                Object mapped;
                return map.TryGetValue(obj, out mapped) ? mapped : obj;
            }
            Type type = value.GetType();
            if (type.IsValueType || value is string) return value;
            Delegate d = value as Delegate;
            if (d != null) {
                // a listener wired on a prefab: the clone's listener calls the clone
                Object target = d.Target as Object;
                Object mapped;
                return target != null && map.TryGetValue(target, out mapped) ? Delegate.CreateDelegate(type, mapped, d.Method) : d;
            }
            if (type.IsArray) {
                Array source = (Array)value;
                Array copy = Array.CreateInstance(type.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++) {
                    object item = CopyValue(source.GetValue(i), map);
                    if (item == Skip) return Skip;
                    copy.SetValue(item, i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value) {
                    object itemCopy = CopyValue(item, map);
                    if (itemCopy == Skip) return Skip;
                    copy.Add(itemCopy);
                }
                return copy;
            }
            if (!IsSerializableClass(type)) return Skip;
            object result = Activator.CreateInstance(type, true);
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType) {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (f.IsNotSerialized) continue;
                    object fieldValue = CopyValue(f.GetValue(value), map);
                    if (fieldValue != Skip) f.SetValue(result, fieldValue);
                }
            }
            return result;
        }
    }

    [Flags]
    public enum HideFlags { None = 0, HideInHierarchy = 1, DontSave = 52 }
}
