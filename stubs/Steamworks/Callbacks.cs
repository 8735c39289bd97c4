// Stand-in for Steamworks.NET and the Steam client: Callback<T> and CallResult<T>, fed from the client's queue when SteamAPI.RunCallbacks runs.
using System;
using System.Collections.Generic;

namespace Steamworks {
    /// <summary>Receives every result of type T the client delivers.</summary>
    public sealed class Callback<T> {
        public delegate void DispatchDelegate(T param);

        readonly DispatchDelegate func;

        Callback(DispatchDelegate func) {
            this.func = func;
        }

        public static Callback<T> Create(DispatchDelegate func) {
            if (func == null) {
                throw new ArgumentNullException("func");
            }
            Callback<T> callback = new Callback<T>(func);
            CallbackQueue.Registered(typeof(T)).Add(callback);
            return callback;
        }

        internal static void Dispatch(T param) {
            foreach (Callback<T> callback in CallbackQueue.Registered(typeof(T)).ToArray()) {
                callback.func(param);
            }
        }
    }

    /// <summary>Receives the result of the one API call it is set for.</summary>
    public sealed class CallResult<T> {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure, SteamAPICall_t hSteamAPICall);

        APIDispatchDelegate func;
        ulong call;

        CallResult(APIDispatchDelegate func) {
            this.func = func;
        }

        public static CallResult<T> Create(APIDispatchDelegate func) {
            return new CallResult<T>(func);
        }

        /// <summary>Waits for the result of hAPICall (instead of any call set before); func, if given, replaces the handler.</summary>
        public void Set(SteamAPICall_t hAPICall, APIDispatchDelegate func = null) {
            if (func != null) {
                this.func = func;
            }
            if (call != 0UL) {
                CallbackQueue.waiting.Remove(call);
            }
            call = hAPICall.m_SteamAPICall;
            if (call != 0UL) {
                CallbackQueue.waiting[call] = this;
            }
        }

        internal static void Dispatch(SteamAPICall_t hAPICall, T param) {
            object waiter;
            if (hAPICall.m_SteamAPICall == 0UL || !CallbackQueue.waiting.TryGetValue(hAPICall.m_SteamAPICall, out waiter)) {
                return;
            }
            CallResult<T> result = (CallResult<T>)waiter;
            CallbackQueue.waiting.Remove(hAPICall.m_SteamAPICall);
            result.call = 0UL;
            if (result.func != null) {
                result.func(param, false, hAPICall);
            }
        }
    }

    /// <summary>Results waiting for the next SteamAPI.RunCallbacks, in the order they were made.</summary>
    internal static class CallbackQueue {
        static Queue<Action> queue = new Queue<Action>();
        static ulong lastCall;
        static Dictionary<Type, List<object>> registered = new Dictionary<Type, List<object>>();
        internal static Dictionary<ulong, object> waiting = new Dictionary<ulong, object>();

        /// <summary>The Callback&lt;T&gt; objects created for a result type.</summary>
        public static List<object> Registered(Type type) {
            List<object> list;
            if (!registered.TryGetValue(type, out list)) {
                list = new List<object>();
                registered[type] = list;
            }
            return list;
        }

        /// <summary>A new API call handle (never 0).</summary>
        public static SteamAPICall_t NewCall() {
            lastCall++;
            return new SteamAPICall_t(lastCall);
        }

        /// <summary>Queues a result for the Callback&lt;T&gt; handlers only.</summary>
        public static void Post<T>(T param) {
            queue.Enqueue(delegate { Callback<T>.Dispatch(param); });
        }

        /// <summary>Makes an API call: its result goes to the Callback&lt;T&gt; handlers and to the CallResult&lt;T&gt; set for the returned handle.</summary>
        public static SteamAPICall_t Call<T>(T param) {
            SteamAPICall_t call = NewCall();
            queue.Enqueue(delegate {
                Callback<T>.Dispatch(param);
                CallResult<T>.Dispatch(call, param);
            });
            return call;
        }

        /// <summary>Delivers what was queued before this call; results queued by the handlers wait for the next run.</summary>
        public static void Run() {
            int count = queue.Count;
            for (int i = 0; i < count && queue.Count > 0; i++) {
                queue.Dequeue()();
            }
        }

        public static void Clear() {
            queue.Clear();
        }
    }
}
