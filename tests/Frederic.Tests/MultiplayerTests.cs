using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using GooglePlayGames.BasicApi.Multiplayer;
using UnityEngine;
using Xunit;

namespace Frederic.Tests {
    public class MultiplayerTests {
        /// <summary>The main menu on Android, signed in as Alice, rooms on a port of this test's own.</summary>
        static Run SignedIn(out int port) {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Environment.SetEnvironmentVariable("GPG_ROOM_PORT", port.ToString());
            Environment.SetEnvironmentVariable("GPG_PLAYER_NAME", "Alice");
            Run run = new Run(((int)Enums.LevelIndex.MainMenu).ToString(), RuntimePlatform.Android);
            Assert.True(run.Until(() => Social.localUser.authenticated));
            return run;
        }

        static void MultiplayerMenu(Run run) {
            run.Do("wait 1", "click Multiplayer");
            Assert.True(run.Until(() => run.Scene == (int)Enums.LevelIndex.MultiplayerMenu && GUI_Camera.Instance.eventSystem.isActiveAndEnabled));
        }

        /// <summary>Runs frames until the condition holds, giving the other player's room time to answer.</summary>
        static bool Soon(Run run, Func<bool> condition) {
            for (int i = 0; i < 1000 && !condition(); i++) {
                run.Player.Frames(1);
                Thread.Sleep(2);
            }
            return condition();
        }

        /// <summary>Alice in the lobby with Bob, played by the test through the room, who opened it (its owner).</summary>
        static LoopbackRoom Lobby(Run run, int port) {
            MultiplayerMenu(run);
            LoopbackRoom bob = new LoopbackRoom("Bob", LoopbackRoom.DefaultHost, port);
            bob.Start(RoomJoinMode.Host);
            Assert.True(bob.WaitForState(RoomState.Waiting, 5000));
            run.Do("click QuickMatch");
            Assert.True(bob.WaitForState(RoomState.Connected, 5000));
            Assert.True(Soon(run, () => run.Find<CharacterSelectScene>().GameListiner.Connected));
            Assert.Equal("Alice", bob.Peer.DisplayName);
            return bob;
        }

        /// <summary>What the other game sent so far, in order.</summary>
        static List<byte[]> Received(LoopbackRoom room) {
            List<byte[]> packets = new List<byte[]>();
            RoomEvent e;
            while ((e = room.Take(300)) != null) {
                if (e.Kind == RoomEventKind.Message) packets.Add(e.Data);
            }
            return packets;
        }

        static byte[] Profile(string name, string rank, string skill) {
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            w.Write(name);
            w.Write(rank);
            w.Write(skill);
            w.Write(string.Empty);
            return ms.ToArray();
        }

        static string Face(UnityEngine.UI.Image[] faces) {
            foreach (UnityEngine.UI.Image face in faces) {
                if (face.gameObject.activeSelf) return face.GetComponentInChildren<UnityEngine.UI.Text>().text;
            }
            return null;
        }

        [Fact]
        public void QuickMatchSyncsTheOwnersChoicesAndReadyLoadsTheLevelOnBothSides() {
            int port;
            using (Run run = SignedIn(out port))
            using (LoopbackRoom bob = Lobby(run, port)) {
                bob.Send(true, new[] { (byte)'S', (byte)Enums.FredericLevel.NewYork });
                bob.Send(true, new[] { (byte)'D', (byte)Enums.Difficulty.Hard });
                bob.Send(true, new[] { (byte)'I', (byte)Enums.Figure.Sultan });
                bob.Send(true, Profile("Bob", "7", "1240"));
                run.Do("wait 4");
                CharacterSelectScene lobby = run.Find<CharacterSelectScene>();
                Assert.Equal(CharacterSelectScene.MultiplayerScreen.Lobby, lobby.currentScreen);
                Assert.False(MultiplayerManager.Instance.ImLobbyOwner);
                Assert.Equal(StageSelect.SongNames[(int)Enums.FredericLevel.NewYork], lobby.stageSelect.songName.text);
                Assert.True(lobby.difficultySelect.difficulties[(int)Enums.Difficulty.Hard].activeSelf);
                Assert.Equal("Sultan", Face(lobby.rightFaces));
                Assert.Equal("Chopin", Face(lobby.leftFaces));
                Assert.Equal("Bob", lobby.avatarPanel[1].avatarName.text);
                Assert.Equal("1240", lobby.avatarPanel[1].avatarSkill.text);
                List<byte[]> sent = Received(bob);
                Assert.Contains(sent, p => p[0] == 'I' && p[1] == (byte)Enums.Figure.Chopin);
                Assert.Contains(sent, p => p[0] == 5 && Encoding.UTF8.GetString(p, 1, 5) == "Alice");

                run.Do("click Frederic");
                Assert.Contains(Received(bob), p => p[0] == 'I' && p[1] == (byte)Enums.Figure.Frederic);
                bob.Send(true, new[] { (byte)'N' });
                run.Do("wait 0.5");
                Assert.Equal("WAITING", lobby.playerSelectors[1].readyText.text);
                Assert.StartsWith("29.", lobby.playerSelectors[0].readyButtonTimer.timerText.text);
                run.Do("click PlayerReady");
                Assert.Contains(Received(bob), p => p[0] == 'N');

                Assert.True(run.Until(() => run.Scene == Saver.level2buildIndex_multi((int)Enums.FredericLevel.NewYork)));
                Saver saver = Saver.Instance;
                Assert.Equal(GameMode.Multiplayer, saver.Mode);
                Assert.Equal(Enums.Difficulty.Hard, saver.difficulty);
                Assert.Equal(Enums.Figure.Frederic, saver.Player1Figure);
                Assert.Equal(Enums.Figure.Sultan, saver.Player2Figure);
                Assert.Equal(Enums.Peer.Client, saver.peer);
            }
        }

        [Fact]
        public void TheLobbySendsTheSkillOfTheLeaderboardAndAnInvitationTakesTheClientsPart() {
            int port;
            using (Run run = SignedIn(out port)) {
                MultiplayerMenu(run);
                // a skill of four digits, which the board shows grouped
                Saver.Instance.UpdatePlayerSkill(1240);
                using (LoopbackRoom bob = Lobby(run, port)) {
                    run.Do("wait 8");
                    string[] profile = GoogleMultiplayerPlayerSelector.Desserialize(Received(bob).FindLast(p => p[0] == 5));
                    Assert.Equal(new[] { "Alice", "1", "1240", "" }, profile);
                    Assert.Equal(1240, MultiplayerManager.Instance.myLastSkill);
                    Assert.Empty(run.Errors);
                }
                Assert.True(Soon(run, () => run.Find<CharacterSelectScene>().currentScreen == CharacterSelectScene.MultiplayerScreen.Menu));

                // the last match left this game as its owner; Bob opens the room this time and Alice accepts it
                Saver.Instance.peer = Enums.Peer.Server;
                using (LoopbackRoom bob = new LoopbackRoom("Bob", LoopbackRoom.DefaultHost, port)) {
                    bob.Start(RoomJoinMode.Host);
                    Assert.True(bob.WaitForState(RoomState.Waiting, 5000));
                    run.Do("click Invitations");
                    Assert.True(bob.WaitForState(RoomState.Connected, 5000));
                    Assert.True(Soon(run, () => MultiplayerManager.Instance.ClientState == ClientState.WaitingForOpponent));
                    Assert.False(MultiplayerManager.Instance.ImLobbyOwner);
                    Assert.Equal(Enums.Peer.Client, Saver.Instance.peer);
                }
            }
        }

        /// <summary>Alice and Bob (the owner) ready in the lobby, then in the level as the owner's game starts it.</summary>
        static LoopbackRoom Match(Run run, int port, Enums.FredericLevel stage = Enums.FredericLevel.France) {
            LoopbackRoom bob = Lobby(run, port);
            bob.Send(true, new[] { (byte)'S', (byte)stage });
            bob.Send(true, new[] { (byte)'I', (byte)Enums.Figure.Jarry });
            bob.Send(true, Profile("Bob", "0", "0"));
            bob.Send(true, new[] { (byte)'N' });
            run.Do("wait 4", "click PlayerReady");
            Assert.True(run.Until(() => run.Scene == Saver.level2buildIndex_multi((int)stage)));
            Received(bob);
            bob.Send(true, new[] { (byte)'R' });
            Assert.True(Soon(run, () => NoteEmitter.Instance.musicAudioSource.isPlaying));
            Assert.Contains(Received(bob), p => p[0] == 'R');
            return bob;
        }

        [Fact]
        public void BothPlayTheRoundTheAdvantageMovesWithTheOpponentAndTheSummaryShowsBothScores() {
            int port;
            using (Run run = SignedIn(out port))
            using (LoopbackRoom bob = Match(run, port)) {
                GameGUI gui = run.Find<GameGUI>();
                float advantage = gui.advantagePercent;
                bob.Send(true, new[] { (byte)'P', (byte)PlayerUpdateCommand.DecreaseAdvantage });
                Assert.True(Soon(run, () => gui.advantagePercent < advantage));
                Assert.Equal("Bob", gui.avatars[1].avatarName.text);

                for (int i = 0; i < 120 && gui.gameState != GameGUI.GameState.End; i++) {
                    bob.Send(true, new[] { (byte)'C' });
                    run.Do("wait 1");
                }
                Assert.Contains(Received(bob), p => p[0] == 'P' && p[1] == (byte)PlayerUpdateCommand.IncreaseAdvantage);
                bob.Send(true, new[] { (byte)'P', (byte)PlayerUpdateCommand.EndOfMusic });
                bob.Send(true, new EndGameMessage(1, 0.75f, 31000, 2, 91, 4, 40).ToBytes());
                Assert.True(Soon(run, () => MultiplayerManager.Instance.ClientState == ClientState.GameFinished));
                run.Do("wait 4");
                List<byte[]> sent = Received(bob);
                Assert.Contains(sent, p => p[0] == 'P' && p[1] == (byte)PlayerUpdateCommand.EndOfMusic);
                Assert.Single(sent, p => p[0] == (byte)GameNetworkMessage.EndGame);
                Assert.Equal("31000", gui.multiplayerSummary.pl2Stats[0].text);
                Assert.Equal("91 %", gui.multiplayerSummary.pl2Stats[1].text);
                Assert.Equal("0", gui.multiplayerSummary.pl1Stats[0].text);
                Assert.Equal(ClientState.GameFinished, MultiplayerManager.Instance.ClientState);
                Assert.Equal(-32, MultiplayerManager.Instance.myLastSkill);
                Assert.Equal("-32", gui.avatars[0].skillChangeText.text);
                Assert.True(run.Logged("Reporting score to leaderboard: True"));
                Assert.Empty(run.Errors);

                bob.Send(true, new[] { (byte)'M', (byte)GameNetworkMessage.PlayAgain });
                run.Do("wait 0.5");
                Assert.Contains(Received(bob), p => p[0] == 'M' && p[1] == (byte)GameNetworkMessage.PlayAgain);
                Assert.True(run.Until(() => run.Find<GameGUI>() != gui && run.Find<GameGUI>() != null));
                Assert.Equal(Saver.level2buildIndex_multi((int)Enums.FredericLevel.France), run.Scene);
            }
        }

        [Fact]
        public void ASpecialWonWithSpaceIsSentOnceAsTheOpponentsLostAttack() {
            int port;
            using (Run run = SignedIn(out port))
            using (LoopbackRoom bob = Match(run, port)) {
                GameGUI gui = run.Find<GameGUI>();
                for (int i = 0; i < 30; i++) bob.Send(true, new[] { (byte)'P', (byte)PlayerUpdateCommand.IncreaseAdvantage });
                Assert.True(run.Until(() => gui.specialsEvents[0].localScale.x == 1f, 30f));
                run.Do("press Space", "wait 4");
                // the sign's own timer, cut short by Space, sends no won attack after it
                byte[] attack = Assert.Single(Received(bob), p => p[0] == 'P' && (p[1] == (byte)PlayerUpdateCommand.LostAttack || p[1] == (byte)PlayerUpdateCommand.WonAttack));
                Assert.Equal((byte)PlayerUpdateCommand.LostAttack, attack[1]);
                Assert.Empty(run.Errors);
            }
        }

        [Fact]
        public void TheSecondWarsawStageReportsItsScoreToItsOwnBoard() {
            int port;
            using (Run run = SignedIn(out port))
            using (LoopbackRoom bob = Match(run, port, Enums.FredericLevel.Warsaw2)) {
                run.Do("wait 1", "press F1");
                bob.Send(true, new[] { (byte)'P', (byte)PlayerUpdateCommand.EndOfMusic });
                bob.Send(true, new EndGameMessage(1, 0.25f, 1000, 1, 50, 0, 10).ToBytes());
                Assert.True(Soon(run, () => run.Logged("Reporting score to leaderboard: True")));
                Social.ShowLeaderboardUI();
                Assert.True(run.Logged("Leaderboard " + Leaderboard.Warsaw2 + ":"));
                Assert.False(run.Logged("Leaderboard " + Leaderboard.Warsaw + ":"));
            }
        }

        [Fact]
        public void TheOpponentLeavingTheLobbyEndsTheRoomAndShowsTheMenuAgain() {
            int port;
            using (Run run = SignedIn(out port)) {
                using (LoopbackRoom bob = Lobby(run, port)) {
                    bob.Send(true, new[] { (byte)'I', (byte)Enums.Figure.Jarry });
                    run.Do("wait 4");
                    Assert.Equal(CharacterSelectScene.MultiplayerScreen.Lobby, run.Find<CharacterSelectScene>().currentScreen);
                }
                Assert.True(Soon(run, () => run.Logged("Toast: Opponent Left")));
                run.Do("wait 0.1");
                Assert.Equal(CharacterSelectScene.MultiplayerScreen.Menu, run.Find<CharacterSelectScene>().currentScreen);
                Assert.True(run.Find<CharacterSelectScene>().menuParent.activeSelf);
                Assert.Equal(ClientState.None, MultiplayerManager.Instance.ClientState);
                Assert.Empty(GooglePlayGames.PlayGamesPlatform.Instance.RealTime.GetConnectedParticipants());
                Assert.Empty(run.Errors);
            }
        }

        [Fact]
        public void TheOpponentLeavingTheMatchShowsItChickenedOutAndBackLeadsToTheMainMenu() {
            int port;
            using (Run run = SignedIn(out port)) {
                using (LoopbackRoom bob = Match(run, port)) {
                    run.Do("wait 2");
                }
                MultiplayerMessagePanel panel = run.Find<GameGUI>().messagePanel;
                Assert.True(Soon(run, () => panel.IsVisible));
                Assert.Equal("Opponent has chickened out!", panel.message.text);
                Assert.Equal(0f, Time.timeScale);
                Assert.False(NoteEmitter.Instance.musicAudioSource.isPlaying);
                run.Do("click MessageBack");
                Assert.True(run.Until(() => run.Scene == (int)Enums.LevelIndex.MainMenu));
                // outside the lobby the room's listener finds no lobby screen to go back to when the room is left
                Assert.All(run.Errors, e => Assert.Contains("GoogleGameListener.OnLeftRoom", e.StackTrace));
            }
        }

        [Fact]
        public void QuittingMidMatchLeavesTheRoomAndReturnsToTheMultiplayerMenu() {
            int port;
            using (Run run = SignedIn(out port))
            using (LoopbackRoom bob = Match(run, port)) {
                run.Do("wait 2", "press Escape", "wait 0.5", "click ChickenOut");
                Assert.True(run.Until(() => run.Scene == (int)Enums.LevelIndex.MultiplayerMenu, 10f));
                Assert.True(bob.WaitForState(RoomState.PeerLeft, 5000));
                // outside the lobby neither ChickenedOut nor the room's listener finds a lobby screen; Unity logs it
                Assert.All(run.Errors, e => Assert.Matches("MultiplayerManager.ChickenedOut|GoogleGameListener.OnLeftRoom", e.StackTrace));
            }
        }

        [Fact]
        public void MessagesSurviveTheirByteFormAndAreNeverReadAsLettersOrProfiles() {
            byte[] end = new EndGameMessage(1, 0.625f, 48210, 3, 87, 12, 140).ToBytes();
            byte[] update = new PlayerUpdateMessage(PlayerUpdateCommand.WonAttack).ToBytes();
            foreach (byte[] packet in new[] { end, update }) {
                Assert.False(char.IsLetter((char)packet[0]));
                Assert.True(packet[0] >= 0x80, "a profile starts with its name's length");
            }
            EndGameMessage e = BaseServerMessage.ReadMessage<EndGameMessage>(end);
            Assert.Equal(GameNetworkMessage.EndGame, e.GetMessageType());
            Assert.Equal(new object[] { 1UL, 0.625f, 48210, 3, 87, 12, 140 },
                new object[] { e.winnerSteamID, e.advantage, e.score, e.stars, e.accuracy, e.comboAmount, e.notesCatched });
            PlayerUpdateMessage u = BaseServerMessage.ReadMessage<PlayerUpdateMessage>(update);
            Assert.Equal(GameNetworkMessage.PlayerUpdate, u.GetMessageType());
            Assert.Equal(PlayerUpdateCommand.WonAttack, u.command);
        }

        [Fact]
        public void EloChangeOfAWinAndALoss() {
            int port;
            using (Run run = SignedIn(out port)) {
                MultiplayerMenu(run);
                MultiplayerManager m = MultiplayerManager.Instance;
                m.myLastSkill = 1200;
                m.oppLastSkill = 1000;
                m.CalculateEloChange(true);
                Assert.Equal(new[] { 1215, 985 }, new[] { m.myLastSkill, m.oppLastSkill });
                m.myLastSkill = 1200;
                m.oppLastSkill = 1000;
                m.CalculateEloChange(false);
                Assert.Equal(new[] { 1151, 1049 }, new[] { m.myLastSkill, m.oppLastSkill });
                Assert.Equal("1151", m.player1Skill);
                Assert.Empty(run.Errors);
            }
        }
    }
}
