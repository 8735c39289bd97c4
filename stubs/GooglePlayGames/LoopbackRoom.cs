// Stand-in for the Google Play Games plugin: the connection of a real-time room, TCP between two processes of this machine.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace GooglePlayGames.BasicApi.Multiplayer {
    /// <summary>How a room is found: QuickMatch joins the room open on the port or, if none, opens one and waits;
    /// Host only opens (fails if the port is taken); Join only joins (fails if nobody listens).</summary>
    public enum RoomJoinMode { QuickMatch, Host, Join }

    public enum RoomState { Searching, Waiting, Connected, PeerLeft, Left, Failed }

    public enum RoomEventKind { Connected, Message, PeerLeft, Failed }

    /// <summary>News from a room: the opponent arrived (Peer), a message (Reliable, SenderId, Data), the opponent
    /// left (Peer), or the room could not be made (Error).</summary>
    public sealed class RoomEvent {
        internal RoomEvent(RoomEventKind kind) { Kind = kind; }

        public RoomEventKind Kind { get; private set; }
        public Participant Peer { get; internal set; }
        public bool Reliable { get; internal set; }
        public string SenderId { get; internal set; }
        public byte[] Data { get; internal set; }
        public string Error { get; internal set; }
    }

    /// <summary>One participant's end of a two-participant room. The room's host listens on the address and port,
    /// the other participant connects. On connection each side sends a hello (participant id, display name); after
    /// that every frame on the wire is a message. A frame is a 4-byte big-endian length, then that many bytes: a
    /// kind byte ('H' hello, 'R' reliable message, 'U' unreliable message) and the payload. Closing the connection
    /// is leaving. A background thread finds the room and reads; what it reads is queued as RoomEvents in arrival
    /// order, for TryTake/Take. Usable on its own (as the other player in a test) or through PlayGamesPlatform.</summary>
    public sealed class LoopbackRoom : IDisposable {
        public const string DefaultHost = "127.0.0.1";
        public const int DefaultPort = 47231;
        const string Protocol = "GPGROOM1";
        const int MaxFrame = 16 * 1024 * 1024;
        const int HelloTimeoutMs = 5000;

        readonly object gate = new object();
        readonly object sendLock = new object();
        readonly Queue<RoomEvent> events = new Queue<RoomEvent>();
        RoomState state = RoomState.Searching;
        bool started, closed;
        TcpListener listener;
        TcpClient client;
        NetworkStream stream;
        Participant self, peer;

        public LoopbackRoom(string displayName) : this(displayName, ConfiguredHost, ConfiguredPort) { }

        public LoopbackRoom(string displayName, string host, int port) {
            DisplayName = displayName ?? string.Empty;
            Host = host;
            Port = port;
        }

        /// <summary>GPG_ROOM_HOST, default 127.0.0.1 (this machine).</summary>
        public static string ConfiguredHost {
            get {
                string host = Environment.GetEnvironmentVariable("GPG_ROOM_HOST");
                return string.IsNullOrEmpty(host) ? DefaultHost : host;
            }
        }

        /// <summary>GPG_ROOM_PORT, default 47231.</summary>
        public static int ConfiguredPort {
            get {
                int port;
                string text = Environment.GetEnvironmentVariable("GPG_ROOM_PORT");
                return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out port) ? port : DefaultPort;
            }
        }

        public string DisplayName { get; private set; }
        public string Host { get; private set; }
        /// <summary>The port; a Host room made with port 0 shows here the port it got, once Waiting.</summary>
        public int Port { get; private set; }

        public RoomState State { get { lock (gate) return state; } }

        /// <summary>True when this side opened the room (it is participant "p_1").</summary>
        public bool IsHost { get; private set; }

        /// <summary>This participant, once connected.</summary>
        public Participant Self { get { lock (gate) return self; } }

        /// <summary>The other participant, once connected (kept after it leaves).</summary>
        public Participant Peer { get { lock (gate) return peer; } }

        /// <summary>Starts finding the room in the background; see State, the events and WaitForState.</summary>
        public void Start(RoomJoinMode mode) {
            lock (gate) {
                if (started) throw new InvalidOperationException("The room was already started.");
                started = true;
            }
            Thread thread = new Thread(() => Run(mode));
            thread.IsBackground = true;
            thread.Name = "LoopbackRoom " + DisplayName;
            thread.Start();
        }

        /// <summary>Self and the opponent, sorted by participant id, while connected; self alone after the opponent
        /// left; empty otherwise.</summary>
        public List<Participant> GetConnectedParticipants() {
            List<Participant> list = new List<Participant>();
            lock (gate) {
                if (state == RoomState.Connected) {
                    list.Add(self);
                    list.Add(peer);
                }
                else if (state == RoomState.PeerLeft) {
                    list.Add(self);
                }
            }
            list.Sort((a, b) => string.CompareOrdinal(a.ParticipantId, b.ParticipantId));
            return list;
        }

        /// <summary>Sends a message to the other participant; false when not connected.</summary>
        public bool Send(bool reliable, byte[] data) {
            if (data == null) throw new ArgumentNullException("data");
            NetworkStream s;
            lock (gate) {
                if (state != RoomState.Connected) return false;
                s = stream;
            }
            try {
                lock (sendLock) WriteFrame(s, reliable ? (byte)'R' : (byte)'U', data);
                return true;
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is SocketException) {
                return false;
            }
        }

        /// <summary>The next event, if one has arrived.</summary>
        public bool TryTake(out RoomEvent e) {
            lock (gate) {
                if (events.Count > 0) {
                    e = events.Dequeue();
                    return true;
                }
            }
            e = null;
            return false;
        }

        /// <summary>The next event, waiting for it up to timeoutMs; null if none came.</summary>
        public RoomEvent Take(int timeoutMs) {
            DateTime end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            lock (gate) {
                while (events.Count == 0) {
                    int left = (int)(end - DateTime.UtcNow).TotalMilliseconds;
                    if (left <= 0) return null;
                    Monitor.Wait(gate, left);
                }
                return events.Dequeue();
            }
        }

        /// <summary>Waits up to timeoutMs for the room to reach the state; true if it did.</summary>
        public bool WaitForState(RoomState wanted, int timeoutMs) {
            DateTime end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            lock (gate) {
                while (state != wanted) {
                    int left = (int)(end - DateTime.UtcNow).TotalMilliseconds;
                    if (left <= 0) return false;
                    Monitor.Wait(gate, left);
                }
                return true;
            }
        }

        /// <summary>Leaves the room: the connection (or the waiting listener) is closed; the opponent sees it leave.</summary>
        public void Leave() {
            lock (gate) {
                if (closed) return;
                closed = true;
                state = RoomState.Left;
                Monitor.PulseAll(gate);
            }
            CloseSockets();
        }

        public void Dispose() { Leave(); }

        // ------------------------------------------------------------------ the background thread

        void Run(RoomJoinMode mode) {
            try {
                IPAddress address = Resolve(Host);
                while (!IsClosed) {
                    if (mode != RoomJoinMode.Host) {
                        TcpClient joined = TryConnect(address);
                        if (joined != null) {
                            if (Handshake(joined, false)) {
                                ReadLoop();
                                return;
                            }
                            joined.Close();
                            if (mode == RoomJoinMode.Join) {
                                Fail("the room on " + Host + ":" + Port + " closed before its hello");
                                return;
                            }
                            Thread.Sleep(50);
                            continue;
                        }
                        if (mode == RoomJoinMode.Join) {
                            Fail("no room is open on " + Host + ":" + Port);
                            return;
                        }
                    }
                    if (IsClosed) return;
                    TcpListener opened = TryListen(address);
                    if (opened == null) {
                        if (mode == RoomJoinMode.Host) {
                            Fail("a room is already open on " + Host + ":" + Port);
                            return;
                        }
                        Thread.Sleep(50);
                        continue;
                    }
                    while (true) {
                        TcpClient accepted = opened.AcceptTcpClient();
                        if (Handshake(accepted, true)) {
                            opened.Stop();
                            ReadLoop();
                            return;
                        }
                        accepted.Close();
                    }
                }
            }
            catch (Exception e) {
                if (!IsClosed) Fail(e.Message);
            }
        }

        bool IsClosed { get { lock (gate) return closed; } }

        static IPAddress Resolve(string host) {
            IPAddress address;
            if (IPAddress.TryParse(host, out address)) return address;
            IPAddress[] all = Dns.GetHostAddresses(host);
            foreach (IPAddress a in all) {
                if (a.AddressFamily == AddressFamily.InterNetwork) return a;
            }
            if (all.Length == 0) throw new SocketException((int)SocketError.HostNotFound);
            return all[0];
        }

        TcpClient TryConnect(IPAddress address) {
            TcpClient c = new TcpClient(address.AddressFamily);
            lock (gate) {
                if (closed) {
                    c.Close();
                    return null;
                }
                client = c;
            }
            try {
                c.Connect(address, Port);
                return c;
            }
            catch (SocketException e) {
                c.Close();
                if (e.SocketErrorCode == SocketError.ConnectionRefused) return null;
                throw;
            }
        }

        TcpListener TryListen(IPAddress address) {
            TcpListener l = new TcpListener(address, Port);
            try {
                l.Start(1);
            }
            catch (SocketException e) {
                if (e.SocketErrorCode == SocketError.AddressAlreadyInUse) return null;
                throw;
            }
            lock (gate) {
                if (closed) {
                    l.Stop();
                    return null;
                }
                listener = l;
                IsHost = true;
                Port = ((IPEndPoint)l.LocalEndpoint).Port;
                state = RoomState.Waiting;
                Monitor.PulseAll(gate);
            }
            return l;
        }

        /// <summary>Exchanges hellos; on success the room is Connected and the Connected event queued.</summary>
        bool Handshake(TcpClient c, bool asHost) {
            Participant me = new Participant(asHost ? "p_1" : "p_2", DisplayName);
            lock (gate) {
                if (closed) return false;
                client = c;
            }
            try {
                c.NoDelay = true;
                NetworkStream s = c.GetStream();
                MemoryStream hello = new MemoryStream();
                BinaryWriter w = new BinaryWriter(hello, Encoding.UTF8);
                w.Write(Protocol);
                w.Write(me.ParticipantId);
                w.Write(me.DisplayName);
                w.Flush();
                WriteFrame(s, (byte)'H', hello.ToArray());
                c.ReceiveTimeout = HelloTimeoutMs;
                byte kind;
                byte[] payload = ReadFrame(s, out kind);
                if (payload == null || kind != (byte)'H') return false;
                BinaryReader r = new BinaryReader(new MemoryStream(payload), Encoding.UTF8);
                if (r.ReadString() != Protocol) return false;
                Participant other = new Participant(r.ReadString(), r.ReadString());
                if (other.ParticipantId == me.ParticipantId) return false;
                c.ReceiveTimeout = 0;
                lock (gate) {
                    if (closed) return false;
                    stream = s;
                    self = me;
                    peer = other;
                    state = RoomState.Connected;
                    Enqueue(new RoomEvent(RoomEventKind.Connected) { Peer = other });
                }
                return true;
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is SocketException || e is EndOfStreamException) {
                return false;
            }
        }

        void ReadLoop() {
            NetworkStream s;
            Participant other;
            lock (gate) {
                s = stream;
                other = peer;
            }
            try {
                while (true) {
                    byte kind;
                    byte[] payload = ReadFrame(s, out kind);
                    if (payload == null) break;
                    if (kind != (byte)'R' && kind != (byte)'U') continue;
                    lock (gate) {
                        if (closed) return;
                        Enqueue(new RoomEvent(RoomEventKind.Message) { Reliable = kind == (byte)'R', SenderId = other.ParticipantId, Data = payload });
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is SocketException) {
            }
            lock (gate) {
                if (closed) return;
                state = RoomState.PeerLeft;
                Enqueue(new RoomEvent(RoomEventKind.PeerLeft) { Peer = other });
            }
            CloseSockets();
        }

        void Fail(string error) {
            lock (gate) {
                if (closed) return;
                state = RoomState.Failed;
                Enqueue(new RoomEvent(RoomEventKind.Failed) { Error = error });
            }
            CloseSockets();
        }

        void Enqueue(RoomEvent e) {
            events.Enqueue(e);
            Monitor.PulseAll(gate);
        }

        void CloseSockets() {
            TcpListener l;
            TcpClient c;
            lock (gate) {
                l = listener;
                c = client;
                listener = null;
                client = null;
            }
            if (l != null) l.Stop();
            if (c != null) c.Close();
        }

        // ------------------------------------------------------------------ frames

        static void WriteFrame(Stream s, byte kind, byte[] payload) {
            int length = payload.Length + 1;
            byte[] frame = new byte[4 + length];
            frame[0] = (byte)(length >> 24);
            frame[1] = (byte)(length >> 16);
            frame[2] = (byte)(length >> 8);
            frame[3] = (byte)length;
            frame[4] = kind;
            Buffer.BlockCopy(payload, 0, frame, 5, payload.Length);
            s.Write(frame, 0, frame.Length);
        }

        /// <summary>The next frame's payload, or null at a clean end of the connection.</summary>
        static byte[] ReadFrame(Stream s, out byte kind) {
            kind = 0;
            byte[] head = new byte[4];
            if (!ReadExactly(s, head, true)) return null;
            int length = (head[0] << 24) | (head[1] << 16) | (head[2] << 8) | head[3];
            if (length < 1 || length > MaxFrame) throw new IOException("bad frame length " + length);
            byte[] body = new byte[length];
            ReadExactly(s, body, false);
            kind = body[0];
            byte[] payload = new byte[length - 1];
            Buffer.BlockCopy(body, 1, payload, 0, payload.Length);
            return payload;
        }

        static bool ReadExactly(Stream s, byte[] buffer, bool endAllowed) {
            int read = 0;
            while (read < buffer.Length) {
                int n = s.Read(buffer, read, buffer.Length - read);
                if (n == 0) {
                    if (endAllowed && read == 0) return false;
                    throw new EndOfStreamException("the connection ended inside a frame");
                }
                read += n;
            }
            return true;
        }
    }
}
