// Stand-in for Unity's legacy Animation, AnimationState, AnimationClip and AnimationEvent, and Mecanim's Animator.
// Clips are data (name, length, events) without curves: a playing state's clock advances with the frame's scaled
// time, and the clip's events are sent to the object's scripts as the clock passes them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public sealed class AnimationEvent {
        public string functionName = string.Empty;
        public float time;
        public string stringParameter = string.Empty;
        public float floatParameter;
        public int intParameter;
        public AnimationState animationState { get; internal set; }
    }

    public sealed class AnimationClip : Object {
        [NonSerialized] internal readonly List<AnimationEvent> eventList = new List<AnimationEvent>();

        public float length { get; set; }
        public WrapMode wrapMode { get; set; }

        public AnimationEvent[] events {
            get { return eventList.ToArray(); }
            set {
                eventList.Clear();
                eventList.AddRange(value);
                eventList.Sort((a, b) => a.time.CompareTo(b.time));
            }
        }
    }

    [Serializable]
    public sealed class AnimationState {
        public AnimationClip clip;
        public string name;
        public float speed = 1f;
        public WrapMode wrapMode;
        [NonSerialized] internal Animation owner;
        [NonSerialized] internal float lastEventTime = -1f;
        float m_Time;
        bool m_Enabled;

        public float time {
            get { return m_Time; }
            set {
                m_Time = value;
                lastEventTime = value;
            }
        }

        public bool enabled {
            get { return m_Enabled; }
            set {
                if (value && !m_Enabled) lastEventTime = m_Time > 0f ? m_Time : -1f;
                m_Enabled = value;
            }
        }

        public float length { get { return clip == null ? 0f : clip.length; } }

        public float normalizedTime {
            get { return length > 0f ? m_Time / length : 0f; }
            set { time = value * length; }
        }

        WrapMode Wrap { get { return wrapMode != WrapMode.Default ? wrapMode : clip != null && clip.wrapMode != WrapMode.Default ? clip.wrapMode : owner != null ? owner.wrapMode : WrapMode.Once; } }

        internal void Advance(float dt) {
            if (!m_Enabled || clip == null) return;
            float from = lastEventTime;
            float to = m_Time + dt * speed;
            float len = clip.length;
            WrapMode wrap = Wrap;
            if (to < len || len <= 0f && wrap == WrapMode.ClampForever) {
                m_Time = to;
                Fire(from, to);
                lastEventTime = to;
                return;
            }
            if (wrap == WrapMode.Loop || wrap == WrapMode.PingPong) {
                Fire(from, len);
                if (!m_Enabled) return;
                m_Time = len > 0f ? to % len : 0f;
                Fire(-1f, m_Time);
                lastEventTime = m_Time;
                return;
            }
            if (wrap == WrapMode.ClampForever) {
                if (from < len) Fire(from, len);
                m_Time = len;
                lastEventTime = len;
                return;
            }
            m_Time = len;
            Fire(from, len);
            if (m_Time >= len) {
                m_Enabled = false;
                m_Time = 0f;
                lastEventTime = -1f;
            }
        }

        void Fire(float from, float to) {
            foreach (AnimationEvent e in clip.eventList.ToArray()) {
                if (e.time > from && e.time <= to) {
                    if (!m_Enabled || owner == null || owner.destroyed) return;
                    e.animationState = this;
                    owner.SendEvent(e);
                }
            }
        }
    }

    public sealed class Animation : Behaviour, IEnumerable {
        public AnimationClip clip;
        public bool playAutomatically = true;
        public WrapMode wrapMode;
        List<AnimationState> states = new List<AnimationState>();

        public AnimationState this[string name] {
            get {
                foreach (AnimationState s in states) {
                    if (s.name == name) {
                        s.owner = this;
                        return s;
                    }
                }
                return null;
            }
        }

        public bool isPlaying {
            get {
                foreach (AnimationState s in states) if (s.enabled) return true;
                return false;
            }
        }

        public void AddClip(AnimationClip clip, string newName) {
            RemoveClip(newName);
            states.Add(new AnimationState { clip = clip, name = newName, owner = this });
        }

        public void RemoveClip(string clipName) { states.RemoveAll(s => s.name == clipName); }

        public AnimationClip GetClip(string name) {
            AnimationState s = this[name];
            return s == null ? null : s.clip;
        }

        public bool IsPlaying(string name) {
            AnimationState s = this[name];
            return s != null && s.enabled;
        }

        public bool Play() { return clip != null && Play(clip.name); }

        /// <summary>Plays the clip abruptly, stopping the others.</summary>
        public bool Play(string animation) {
            AnimationState target = this[animation];
            if (target == null) {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            if (!isActiveAndEnabled) return false;
            foreach (AnimationState s in states) {
                if (s != target) Stop(s);
            }
            target.enabled = true;
            return true;
        }

        public void CrossFade(string animation) { Play(animation); }

        public void CrossFade(string animation, float fadeLength) { Play(animation); }

        public void Blend(string animation) { Blend(animation, 1f, 0.3f); }

        public void Blend(string animation, float targetWeight) { Blend(animation, targetWeight, 0.3f); }

        public void Blend(string animation, float targetWeight, float fadeLength) {
            AnimationState s = this[animation];
            if (s == null || !isActiveAndEnabled) return;
            s.enabled = true;
        }

        public void Rewind() {
            foreach (AnimationState s in states) s.time = 0f;
        }

        public void Rewind(string name) {
            AnimationState s = this[name];
            if (s != null) s.time = 0f;
        }

        public void Sample() { }

        public void Stop() {
            foreach (AnimationState s in states) Stop(s);
        }

        public void Stop(string name) {
            AnimationState s = this[name];
            if (s != null) Stop(s);
        }

        static void Stop(AnimationState s) {
            s.enabled = false;
            s.time = 0f;
        }

        public IEnumerator GetEnumerator() {
            foreach (AnimationState s in states) s.owner = this;
            return states.ToArray().GetEnumerator();
        }

        internal override void OnEngineEnable() {
            if (playAutomatically && clip != null && this[clip.name] == null) AddClip(clip, clip.name);
            if (playAutomatically && clip != null) Play(clip.name);
        }

        internal override void OnEngineDisable() { Stop(); }

        internal override void OnEngineFrame(float deltaTime, float unscaledDeltaTime) {
            foreach (AnimationState s in states.ToArray()) {
                s.owner = this;
                s.Advance(deltaTime);
            }
        }

        /// <summary>Sends an event to the scripts of this object, with the parameter that its receiver takes.</summary>
        internal void SendEvent(AnimationEvent e) {
            bool received = false;
            foreach (MonoBehaviour mb in gameObject.GetComponents<MonoBehaviour>()) {
                if (mb.destroyed) continue;
                MethodInfo m = FindReceiver(mb.GetType(), e.functionName);
                if (m == null) continue;
                received = true;
                ParameterInfo[] ps = m.GetParameters();
                object[] args = null;
                if (ps.Length == 1) {
                    Type t = ps[0].ParameterType;
                    args = new object[] {
                        t == typeof(AnimationEvent) ? e : t == typeof(string) ? e.stringParameter : t == typeof(float) ? e.floatParameter
                        : t == typeof(int) ? e.intParameter : t.IsEnum ? Enum.ToObject(t, e.intParameter) : (object)null
                    };
                }
                try {
                    m.Invoke(mb, args);
                }
                catch (TargetInvocationException ex) {
                    Engine.Report(ex.InnerException);
                }
            }
            if (!received) Debug.LogError("AnimationEvent '" + e.functionName + "' on animation '" + e.animationState.name + "' has no receiver!");
        }

        static MethodInfo FindReceiver(Type type, string name) {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    if (m.Name == name && m.GetParameters().Length <= 1) return m;
                }
            }
            return null;
        }
    }

    public class Animator : Behaviour {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly HashSet<int> triggers = new HashSet<int>();

        public static int StringToHash(string name) {
            int hash = 17;
            foreach (char c in name) hash = hash * 31 + c;
            return hash;
        }

        /// <summary>The state last played.</summary>
        public string currentState { get; private set; }

        public void Play(string stateName) { currentState = stateName; }

        public bool GetBool(string name) {
            bool v;
            return bools.TryGetValue(name, out v) && v;
        }

        public void SetBool(string name, bool value) { bools[name] = value; }

        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }

        public void SetTrigger(int id) { triggers.Add(id); }

        public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }

        public void ResetTrigger(int id) { triggers.Remove(id); }

    }
}
