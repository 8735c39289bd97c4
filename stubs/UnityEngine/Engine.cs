// Stand-in for the Unity runtime that hosts the scripts: object lifecycle (Awake, OnEnable, Start, OnDisable,
// OnDestroy), the frame loop, coroutines, Invoke timers, scene loading and the Resources table. The Player fills
// the scene list and the prefab table and calls Step once a frame; nothing here reads the wall clock.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine {
    public static class Engine {
        public const float FrameTime = 1f / 60f;

        /// <summary>The build's scene list, in build-index order: a name and the builder that creates its objects.</summary>
        public static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();

        /// <summary>Builds the Resources asset at a path (prefab, text, clip) or returns null.</summary>
        public static Func<string, Object> resourceBuilder = path => null;

        /// <summary>Raised for every exception that a script throws; the frame goes on, as in Unity.</summary>
        public static event Action<Exception> ScriptException;

        internal static int buildingAsset;
        static int deferAwake;
        static readonly List<Component> pendingAwake = new List<Component>();
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Component> components = new List<Component>();
        static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeTimer> invokes = new List<InvokeTimer>();
        static readonly List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
        static readonly List<SceneRequest> sceneRequests = new List<SceneRequest>();
        static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> methodCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        internal static int activeScene = -1;
        internal static readonly List<int> loadedScenes = new List<int>();
        static int buildingScene = -1;
        internal static bool inEndOfFrame;

        internal static double time, unscaledTime, levelLoadTime;
        public static int frameCount { get; private set; }

        /// <summary>Forgets every object, scene and timer: a fresh start of the player.</summary>
        public static void Reset() {
            foreach (GameObject go in objects.ToArray()) {
                if (!go.destroyed && go.transform.parent == null) DestroyNow(go);
            }
            objects.Clear();
            components.Clear();
            started.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroys.Clear();
            sceneRequests.Clear();
            resources.Clear();
            pendingAwake.Clear();
            loadedScenes.Clear();
            activeScene = -1;
            deferAwake = 0;
            buildingAsset = 0;
            time = unscaledTime = levelLoadTime = 0;
            frameCount = 0;
            Time.timeScale = 1f;
            Application.isQuitting = false;
            Input.Reset();
            GUI.Reset();
            AudioListener.volume = 1f;
            AudioListener.pause = false;
            Screen.Reset();
            QualitySettings.Reset();
        }

        // ---------------------------------------------------------------- registry

        internal static void Register(GameObject go) {
            go.sceneIndex = buildingScene >= 0 ? buildingScene : activeScene;
            objects.Add(go);
        }

        public static IEnumerable<GameObject> LiveObjects() {
            foreach (GameObject go in objects.ToArray()) {
                if (!go.destroyed) yield return go;
            }
        }

        internal static IEnumerable<Object> FindObjects(Type type) {
            foreach (Component c in components.ToArray()) {
                if (!c.destroyed && type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy) yield return c;
            }
            if (type == typeof(GameObject)) {
                foreach (GameObject go in LiveObjects()) {
                    if (go.activeInHierarchy) yield return go;
                }
            }
        }

        public static IEnumerable<T> AllComponents<T>() {
            foreach (Component c in components.ToArray()) {
                if (!c.destroyed && c is T) yield return (T)(object)c;
            }
        }

        /// <summary>Objects created inside the returned scope get their Awake/OnEnable when it ends, as a scene or a
        /// clone is woken only once it is whole.</summary>
        public static IDisposable DeferAwake() {
            deferAwake++;
            return new Scope(() => {
                if (--deferAwake == 0) FlushAwake();
            });
        }

        /// <summary>Objects created inside the returned scope are assets (prefabs): never woken, never updated.</summary>
        public static IDisposable AssetScope() {
            buildingAsset++;
            return new Scope(() => buildingAsset--);
        }

        sealed class Scope : IDisposable {
            Action onDispose;
            public Scope(Action a) { onDispose = a; }
            public void Dispose() {
                if (onDispose != null) onDispose();
                onDispose = null;
            }
        }

        static void FlushAwake() {
            while (pendingAwake.Count > 0) {
                Component[] list = pendingAwake.ToArray();
                pendingAwake.Clear();
                foreach (Component c in list) {
                    if (!c.destroyed && !c.awoken && c.gameObject.activeInHierarchy) Awaken(c);
                }
            }
        }

        internal static void ComponentAdded(Component c) {
            components.Add(c);
            if (!c.gameObject.activeInHierarchy) return;
            if (deferAwake > 0) pendingAwake.Add(c);
            else Awaken(c);
        }

        static void Awaken(Component c) {
            c.awoken = true;
            if (c is MonoBehaviour) Invoke(c, "Awake");
            if (c.destroyed || !c.gameObject.activeInHierarchy) return;
            Behaviour b = c as Behaviour;
            if (b == null || b.enabled) Enabled(c);
        }

        internal static void Enabled(Component c) {
            c.OnEngineEnable();
            if (c is MonoBehaviour) Invoke(c, "OnEnable");
        }

        internal static void Disabled(Component c) {
            c.OnEngineDisable();
            if (c is MonoBehaviour) Invoke(c, "OnDisable");
        }

        static void Hierarchy(GameObject root, bool onlyActiveSelf, List<GameObject> into) {
            into.Add(root);
            foreach (Transform child in root.transform.children.ToArray()) {
                if (!onlyActiveSelf || child.gameObject.activeSelf) Hierarchy(child.gameObject, onlyActiveSelf, into);
            }
        }

        internal static void Activated(GameObject go) {
            List<GameObject> list = new List<GameObject>();
            Hierarchy(go, true, list);
            foreach (GameObject g in list) {
                foreach (Component c in g.components.ToArray()) {
                    if (c.destroyed || !g.activeInHierarchy) continue;
                    if (!c.awoken) {
                        if (deferAwake > 0) pendingAwake.Add(c);
                        else Awaken(c);
                    }
                    else if (!(c is Behaviour) || ((Behaviour)c).enabled) {
                        Enabled(c);
                    }
                }
            }
        }

        internal static void Deactivated(GameObject go) {
            List<GameObject> list = new List<GameObject>();
            Hierarchy(go, true, list);
            foreach (GameObject g in list) {
                foreach (Component c in g.components.ToArray()) {
                    if (c.destroyed || !c.awoken) continue;
                    if (!(c is Behaviour) || ((Behaviour)c).enabled) Disabled(c);
                    if (c is MonoBehaviour) StopCoroutines((MonoBehaviour)c, r => true);
                }
            }
        }

        // ---------------------------------------------------------------- destroy

        internal static void ScheduleDestroy(Object obj, float delay) {
            destroys.Add(new KeyValuePair<Object, double>(obj, time + delay));
        }

        internal static void DestroyNow(Object obj) {
            if (obj.destroyed) return;
            GameObject go = obj as GameObject;
            Component comp = obj as Component;
            if (go != null) {
                List<GameObject> list = new List<GameObject>();
                Hierarchy(go, false, list);
                bool active = go.activeInHierarchy;
                if (active && !go.isAsset) Deactivated(go);
                foreach (GameObject g in list) {
                    foreach (Component c in g.components.ToArray()) Destroyed(c);
                    g.destroyed = true;
                }
                if (go.transform.parentTransform != null) go.transform.parentTransform.children.Remove(go.transform);
                go.transform.parentTransform = null;
            }
            else if (comp != null) {
                if (comp is Transform) {
                    DestroyNow(comp.gameObject);
                    return;
                }
                if (comp.awoken && comp.gameObject.activeInHierarchy && (!(comp is Behaviour) || ((Behaviour)comp).enabled)) Disabled(comp);
                Destroyed(comp);
                comp.gameObject.RemoveComponent(comp);
            }
            else {
                obj.destroyed = true;
            }
        }

        static void Destroyed(Component c) {
            if (c.destroyed) return;
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null) {
                if (c.awoken) Invoke(c, "OnDestroy");
                StopCoroutines(mb, r => true);
                CancelInvoke(mb, null);
                started.Remove(mb);
            }
            c.OnEngineDestroy();
            c.destroyed = true;
        }

        // ---------------------------------------------------------------- messages

        static MethodInfo FindMethod(Type type, string name) {
            Dictionary<string, MethodInfo> cache;
            if (!methodCache.TryGetValue(type, out cache)) {
                cache = new Dictionary<string, MethodInfo>();
                methodCache[type] = cache;
            }
            MethodInfo method;
            if (cache.TryGetValue(name, out method)) return method;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethod) {
                        if (method == null || m.GetParameters().Length == 0) method = m;
                    }
                }
                if (method != null) break;
            }
            cache[name] = method;
            return method;
        }

        internal static bool HasMethod(Component c, string name) { return FindMethod(c.GetType(), name) != null; }

        static object Invoke(Component c, string name, params object[] args) {
            MethodInfo m = FindMethod(c.GetType(), name);
            if (m == null) return null;
            object[] callArgs = m.GetParameters().Length == 0 ? null : args.Length > 0 ? args : new object[] { null };
            return InvokeMethod(c, m, callArgs);
        }

        static object InvokeMethod(object target, MethodInfo m, object[] args) {
            try {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e) {
                Report(e.InnerException);
            }
            catch (ArgumentException e) {
                Report(e);
            }
            return null;
        }

        internal static void Report(Exception e) {
            Debug.LogException(e);
            if (ScriptException != null) ScriptException(e);
        }

        /// <summary>SendMessage: calls the method with this name, with the value if it takes one.</summary>
        internal static bool CallMessage(Component c, string name, object value) {
            MethodInfo m = FindMethod(c.GetType(), name);
            if (m == null) return false;
            ParameterInfo[] ps = m.GetParameters();
            InvokeMethod(c, m, ps.Length == 0 ? null : new object[] { ConvertArg(value, ps[0].ParameterType) });
            return true;
        }

        static object ConvertArg(object value, Type type) {
            if (value == null || type.IsInstanceOfType(value)) return value;
            if (type.IsEnum) return Enum.ToObject(type, value);
            try { return Convert.ChangeType(value, type); }
            catch (Exception) { return value; }
        }

        internal static object Call(MonoBehaviour c, string name, object value) {
            MethodInfo m = FindMethod(c.GetType(), name);
            if (m == null) return null;
            return InvokeMethod(c, m, m.GetParameters().Length == 0 ? null : new object[] { value });
        }

        /// <summary>Sends a message such as OnApplicationPause or OnApplicationFocus to every live script.</summary>
        public static void SendToAll(string name, object value) {
            foreach (MonoBehaviour mb in AllComponents<MonoBehaviour>()) {
                if (mb.awoken && mb.gameObject.activeInHierarchy) CallMessage(mb, name, value);
            }
        }

        // ---------------------------------------------------------------- coroutines and Invoke

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName) {
            Coroutine co = new Coroutine(owner, routine, methodName);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match) {
            foreach (Coroutine co in coroutines.ToArray()) {
                if (co.owner == (object)owner && !co.done && match(co)) Finish(co);
            }
        }

        static void Finish(Coroutine co) {
            co.done = true;
            coroutines.Remove(co);
            foreach (Coroutine waiter in co.waiters.ToArray()) {
                if (!waiter.done && waiter.waitFor == co) Advance(waiter);
            }
            co.waiters.Clear();
        }

        /// <summary>Runs the coroutine to its next yield and decides what it waits for.</summary>
        static void Advance(Coroutine co) {
            if (co.done) return;
            co.lastFrame = frameCount;
            co.waitFor = null;
            bool more;
            try {
                more = co.routine.MoveNext();
            }
            catch (Exception e) {
                Report(e);
                more = false;
            }
            if (!more || co.done) {
                Finish(co);
                return;
            }
            object current = co.routine.Current;
            co.kind = WaitKind.Frame;
            if (current is WaitForSeconds) {
                co.kind = WaitKind.Time;
                co.resumeAt = time + ((WaitForSeconds)current).seconds;
            }
            else if (current is WaitForSecondsRealtime) {
                co.kind = WaitKind.Realtime;
                co.resumeAt = unscaledTime + ((WaitForSecondsRealtime)current).waitTime;
            }
            else if (current is WaitForEndOfFrame) {
                co.kind = WaitKind.EndOfFrame;
            }
            else if (current is AsyncOperation) {
                co.kind = WaitKind.Operation;
                co.waitFor = current;
            }
            else if (current is Coroutine || current is IEnumerator) {
                // a nested routine, or a CustomYieldInstruction (an IEnumerator polling keepWaiting), runs as a child
                Coroutine child = current as Coroutine ?? StartCoroutine(co.owner, (IEnumerator)current, null);
                if (child.done) {
                    Advance(co);
                    return;
                }
                co.kind = WaitKind.Coroutine;
                co.waitFor = child;
                child.waiters.Add(co);
            }
        }

        static bool Ready(Coroutine co, bool endOfFrame) {
            if (co.lastFrame == frameCount && co.kind != WaitKind.EndOfFrame) return false;
            switch (co.kind) {
                case WaitKind.EndOfFrame: return endOfFrame;
                case WaitKind.Frame: return !endOfFrame;
                case WaitKind.Time: return !endOfFrame && time >= co.resumeAt - 1e-9;
                case WaitKind.Realtime: return !endOfFrame && unscaledTime >= co.resumeAt - 1e-9;
                case WaitKind.Operation: return !endOfFrame && ((AsyncOperation)co.waitFor).isDone;
                default: return false;
            }
        }

        static void RunCoroutines(bool endOfFrame) {
            foreach (Coroutine co in coroutines.ToArray()) {
                if (co.done || co.owner.destroyed) continue;
                if (Ready(co, endOfFrame)) Advance(co);
            }
        }

        sealed class InvokeTimer {
            public MonoBehaviour target;
            public string method;
            public double at;
            public float repeat;
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float delay, float repeat) {
            invokes.Add(new InvokeTimer { target = target, method = method, at = time + delay, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour target, string method) {
            invokes.RemoveAll(i => i.target == (object)target && (method == null || i.method == method));
        }

        internal static bool IsInvoking(MonoBehaviour target, string method) {
            return invokes.Exists(i => i.target == (object)target && (method == null || i.method == method));
        }

        static void RunInvokes() {
            foreach (InvokeTimer timer in invokes.ToArray()) {
                if (time < timer.at - 1e-9 || !invokes.Contains(timer)) continue;
                if (timer.target.destroyed) {
                    invokes.Remove(timer);
                    continue;
                }
                if (timer.repeat > 0f) timer.at += timer.repeat;
                else invokes.Remove(timer);
                Call(timer.target, timer.method, null);
            }
        }

        // ---------------------------------------------------------------- scenes and resources

        sealed class SceneRequest {
            public int index;
            public LoadSceneMode mode;
            public AsyncOperation operation;
        }

        internal static int SceneIndex(string name) {
            for (int i = 0; i < scenes.Count; i++) {
                if (scenes[i].Key == name) return i;
            }
            return -1;
        }

        internal static AsyncOperation RequestScene(int index, LoadSceneMode mode) {
            if (index < 0 || index >= scenes.Count) {
                Debug.LogError("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            SceneRequest request = new SceneRequest { index = index, mode = mode, operation = new AsyncOperation() };
            sceneRequests.Add(request);
            return request.operation;
        }

        /// <summary>Loads a scene of the list now: Single mode destroys what is not kept, builds the scene, wakes it
        /// and sends OnLevelWasLoaded.</summary>
        public static void LoadSceneNow(int index, LoadSceneMode mode) { LoadSceneNow(index, mode, scenes[index].Value); }

        /// <summary>Starts the player at a scene that is not in the build's list (build index -1).</summary>
        public static void LoadSceneNow(Action build) { LoadSceneNow(-1, LoadSceneMode.Single, build); }

        static void LoadSceneNow(int index, LoadSceneMode mode, Action build) {
            if (mode == LoadSceneMode.Single) {
                foreach (GameObject go in objects.ToArray()) {
                    if (!go.destroyed && go.transform.parentTransform == null && !go.keepOnLoad) DestroyNow(go);
                }
                objects.RemoveAll(g => g.destroyed);
                components.RemoveAll(c => c.destroyed);
                coroutines.RemoveAll(c => c.done);
                loadedScenes.Clear();
                activeScene = index;
                levelLoadTime = time;
            }
            loadedScenes.Add(index);
            using (DeferAwake()) {
                buildingScene = index;
                try {
                    build();
                }
                finally {
                    buildingScene = -1;
                }
            }
            if (mode == LoadSceneMode.Single) SendToAll("OnLevelWasLoaded", index);
            SceneManager.RaiseSceneLoaded(index, mode);
        }

        internal static Object LoadResource(string path) {
            Object asset;
            if (resources.TryGetValue(path, out asset) && asset != null) return asset;
            using (AssetScope()) {
                asset = resourceBuilder(path);
            }
            resources[path] = asset;
            return asset;
        }

        // ---------------------------------------------------------------- the frame

        /// <summary>Runs one frame of 1/60 s.</summary>
        public static void Step() {
            frameCount++;
            float dt = FrameTime * Time.timeScale;
            time += dt;
            unscaledTime += FrameTime;
            Time.deltaTime = dt;
            Input.BeginFrame();

            RunStarts();
            ForEachBehaviour("FixedUpdate");
            ForEachBehaviour("Update");
            RunCoroutines(false);
            RunInvokes();
            ForEachBehaviour("LateUpdate");
            foreach (Component c in AllComponents<Component>()) {
                if (c.awoken && c.gameObject.activeInHierarchy && (!(c is Behaviour) || ((Behaviour)c).enabled)) c.OnEngineFrame(dt, FrameTime);
            }
            GUI.BeginFrame();
            ForEachBehaviour("OnGUI");
            GUI.EndFrame();
            inEndOfFrame = true;
            RunCoroutines(true);
            inEndOfFrame = false;

            foreach (KeyValuePair<Object, double> d in destroys.ToArray()) {
                if (time >= d.Value - 1e-9) {
                    destroys.Remove(d);
                    DestroyNow(d.Key);
                }
            }
            objects.RemoveAll(g => g.destroyed);
            components.RemoveAll(c => c.destroyed);

            while (sceneRequests.Count > 0) {
                SceneRequest request = sceneRequests[0];
                if (!request.operation.allowSceneActivation) break;
                sceneRequests.RemoveAt(0);
                LoadSceneNow(request.index, request.mode);
                request.operation.Complete();
            }
            if (Application.isQuitting) {
                SendToAll("OnApplicationQuit", null);
                foreach (GameObject go in objects.ToArray()) {
                    if (!go.destroyed && go.transform.parentTransform == null) DestroyNow(go);
                }
            }
        }

        static void RunStarts() {
            bool any = true;
            while (any) {
                any = false;
                foreach (MonoBehaviour mb in AllComponents<MonoBehaviour>()) {
                    if (mb.awoken && !started.Contains(mb) && mb.isActiveAndEnabled) {
                        started.Add(mb);
                        any = true;
                        object result = Invoke(mb, "Start");
                        if (result is IEnumerator && !mb.destroyed && mb.gameObject.activeInHierarchy) StartCoroutine(mb, (IEnumerator)result, "Start");
                    }
                }
            }
        }

        static void ForEachBehaviour(string method) {
            foreach (MonoBehaviour mb in AllComponents<MonoBehaviour>()) {
                if (!mb.destroyed && mb.awoken && started.Contains(mb) && mb.isActiveAndEnabled && FindMethod(mb.GetType(), method) != null) Invoke(mb, method);
            }
        }

    }
}
