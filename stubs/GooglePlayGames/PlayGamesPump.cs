// Stand-in for the Google Play Games plugin: its main-thread dispatcher, which hands results to the game on the frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GooglePlayGames {
    /// <summary>A hidden object kept across scene loads, made on first use. Each Update delivers the callbacks
    /// posted since the last frame, in order, then the real-time room's news. A callback that throws is reported
    /// by the engine as any script error; the ones after it wait for the next frame.</summary>
    internal sealed class PlayGamesPump : MonoBehaviour {
        static PlayGamesPump instance;
        readonly Queue<Action> pending = new Queue<Action>();

        internal static void Post(Action callback) {
            Ensure();
            instance.pending.Enqueue(callback);
        }

        static void Ensure() {
            if (instance != null) return;
            GameObject go = new GameObject("PlayGamesPlatform");
            go.hideFlags = HideFlags.HideInHierarchy;
            DontDestroyOnLoad(go);
            instance = go.AddComponent<PlayGamesPump>();
        }

        void Update() {
            while (pending.Count > 0) {
                Action callback = pending.Dequeue();
                callback();
            }
            PlayGamesPlatform.Instance.RealTime.Pump();
        }
    }
}
