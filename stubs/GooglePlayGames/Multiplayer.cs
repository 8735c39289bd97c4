// Stand-in for the Google Play Games plugin: real-time multiplayer (participants, the listener, the RealTime client).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GooglePlayGames.BasicApi.Multiplayer {
    /// <summary>A player in a room. Participant ids are given per room: "p_1" for the participant who opened the
    /// room (listens), "p_2" for the one who joined it.</summary>
    public sealed class Participant {
        public Participant(string participantId, string displayName) {
            ParticipantId = participantId;
            DisplayName = displayName;
        }

        public string ParticipantId { get; private set; }
        public string DisplayName { get; private set; }

        public override string ToString() { return DisplayName + " (" + ParticipantId + ")"; }
    }

    /// <summary>An invitation to a room. This stand-in has no invitation service, so none is ever made.</summary>
    public sealed class Invitation {
        Invitation() { }
    }

    public interface RealTimeMultiplayerListener {
        void OnRoomSetupProgress(float percent);
        void OnRoomConnected(bool success);
        void OnLeftRoom();
        void OnParticipantLeft(Participant participant);
        void OnPeersConnected(string[] participantIds);
        void OnPeersDisconnected(string[] participantIds);
        void OnRealTimeMessageReceived(bool isReliable, string senderId, byte[] data);
    }

    /// <summary>Two-participant rooms over a LoopbackRoom (host GPG_ROOM_HOST, port GPG_ROOM_PORT, read when the
    /// room is made). Callbacks come on the frame loop, in order:
    ///   OnRoomSetupProgress(20) once the room is made, OnRoomConnected(true) when the opponent is there (or
    ///   OnRoomConnected(false) when the room cannot be made or joined, or the player is not signed in);
    ///   OnRealTimeMessageReceived for each message of the opponent, in the order sent;
    ///   OnPeersDisconnected([opponent id]) when the opponent leaves or the connection drops;
    ///   OnLeftRoom() after LeaveRoom.
    /// OnPeersConnected and OnParticipantLeft are never called: the two participants join in one step.</summary>
    public sealed class RealTimeMultiplayerClient {
        readonly PlayGamesPlatform platform;
        LoopbackRoom room;
        RealTimeMultiplayerListener listener;

        internal RealTimeMultiplayerClient(PlayGamesPlatform platform) {
            this.platform = platform;
        }

        /// <summary>Joins the room waiting on the port, or opens one there and waits for an opponent.</summary>
        public void CreateQuickGame(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener listener) {
            Open(RoomJoinMode.QuickMatch, minOpponents, listener);
        }

        /// <summary>No invitation screen here: opens a room on the port and waits for the invited player, who joins
        /// with AcceptFromInbox. Fails if a room is already open on the port.</summary>
        public void CreateWithInvitationScreen(uint minOpponents, uint maxOpponents, uint variant, RealTimeMultiplayerListener listener) {
            Open(RoomJoinMode.Host, minOpponents, listener);
        }

        /// <summary>No inbox screen here: joins the room open on the port; with none open the inbox is empty and
        /// the room fails (OnRoomConnected(false)).</summary>
        public void AcceptFromInbox(RealTimeMultiplayerListener listener) {
            Open(RoomJoinMode.Join, 1, listener);
        }

        void Open(RoomJoinMode mode, uint minOpponents, RealTimeMultiplayerListener listener) {
            if (listener == null) throw new ArgumentNullException("listener");
            string refusal = null;
            if (!platform.localUser.authenticated) refusal = "not signed in";
            else if (room != null) refusal = "a room is already open; leave it first";
            else if (minOpponents > 1) refusal = "rooms here hold two participants";
            if (refusal != null) {
                PlayGamesPlatform.Log("room failed: " + refusal);
                PlayGamesPump.Post(() => listener.OnRoomConnected(false));
                return;
            }
            LoopbackRoom opened = new LoopbackRoom(platform.localUser.userName, LoopbackRoom.ConfiguredHost, LoopbackRoom.ConfiguredPort);
            room = opened;
            this.listener = listener;
            PlayGamesPump.Post(() => {
                if (room == opened) listener.OnRoomSetupProgress(20f);
            });
            opened.Start(mode);
        }

        /// <summary>Self and the opponent while connected, sorted by participant id; empty outside a room.</summary>
        public List<Participant> GetConnectedParticipants() {
            return room == null ? new List<Participant>() : room.GetConnectedParticipants();
        }

        /// <summary>This player's participant once the room is connected; null otherwise.</summary>
        public Participant GetSelf() {
            return room == null ? null : room.Self;
        }

        /// <summary>Sends to every other participant (never to self); nothing is sent outside a connected room.</summary>
        public void SendMessageToAll(bool reliable, byte[] data) {
            if (data == null) throw new ArgumentNullException("data");
            if (room != null) room.Send(reliable, data);
        }

        public void LeaveRoom() {
            if (room == null) return;
            LoopbackRoom left = room;
            RealTimeMultiplayerListener l = listener;
            room = null;
            listener = null;
            left.Leave();
            PlayGamesPlatform.Log("left the room");
            PlayGamesPump.Post(() => l.OnLeftRoom());
        }

        /// <summary>Called by the pump each frame: hands the room's news to the listener, one at a time, so that a
        /// LeaveRoom made inside a callback stops the rest.</summary>
        internal void Pump() {
            RoomEvent e;
            while (room != null && room.TryTake(out e)) {
                RealTimeMultiplayerListener l = listener;
                switch (e.Kind) {
                    case RoomEventKind.Connected:
                        PlayGamesPlatform.Log("room connected: " + room.Self + " with " + e.Peer);
                        l.OnRoomConnected(true);
                        break;
                    case RoomEventKind.Message:
                        l.OnRealTimeMessageReceived(e.Reliable, e.SenderId, e.Data);
                        break;
                    case RoomEventKind.PeerLeft:
                        PlayGamesPlatform.Log("peer disconnected: " + e.Peer);
                        l.OnPeersDisconnected(new[] { e.Peer.ParticipantId });
                        break;
                    case RoomEventKind.Failed:
                        PlayGamesPlatform.Log("room failed: " + e.Error);
                        room.Leave();
                        room = null;
                        listener = null;
                        l.OnRoomConnected(false);
                        break;
                }
            }
        }
    }
}
