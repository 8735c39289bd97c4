using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Frederic.Tests {
    /// <summary>Plays France in the Player as a person does, from its chart: a note of chart time t is in the middle of
    /// its key's perfect zone 3 + t s after the level loads (stubs/Player/LevelScene.cs).</summary>
    static class Play {
        public static Run France(Enums.Difficulty difficulty = Enums.Difficulty.Easy, string data = null) {
            Run run = new Run(((int)Enums.LevelIndex.FranceGame).ToString(), RuntimePlatform.LinuxPlayer, data);
            Saver.Instance.difficulty = difficulty;
            return run;
        }

        public static CommandData[] Chart(string name) {
            return CommandDataContainer.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Charts", name + ".txt")));
        }

        public static CommandData[] Notes(string name = "FranceNormal") { return Chart(name).Where(c => c.IsNoteCommand).ToArray(); }

        public static string Key(int path) { return "AWSEDRF"[path].ToString(); }

        /// <summary>Runs the game until `seconds` after the level loaded, then the commands (a key goes down then).</summary>
        public static void At(Run run, float seconds, params string[] commands) {
            run.Player.Frames(Mathf.RoundToInt(seconds * 60f) - 1 - Time.frameCount);
            run.Do(commands);
        }

        /// <summary>Catches a note `late` seconds after the middle of its perfect zone (early if negative): a long note
        /// held for `hold` of its length, a slide note slid over every key in its direction.</summary>
        public static void Catch(Run run, CommandData note, float late = 0f, float hold = 1.1f) {
            float at = note.time + 3f + late;
            string key = Key(note.path);
            if (note.cmd == Command.LongNote) {
                At(run, at, "down " + key);
                At(run, at + note.length / 1000f * hold, "up " + key);
            }
            else if (note.cmd == Command.SlideNote) {
                At(run, at, "down " + key);
                List<string> up = new List<string> { "up " + key };
                for (int p = note.path + (note.slideDirection == 0 ? -1 : 1); p >= 0 && p <= 6; p += note.slideDirection == 0 ? -1 : 1) {
                    run.Do("wait 0.08", "down " + Key(p));
                    up.Add("up " + Key(p));
                }
                run.Do(up.ToArray());
            }
            else At(run, at, "press " + key);
        }

        /// <summary>Catches every note of the song in its perfect zone, each golden note and each special.</summary>
        public static void Everything(Run run, string chart = "FranceNormal") {
            int caught = 0;
            float golden = float.MaxValue;
            foreach (CommandData c in Chart(chart)) {
                if (c.time + 3f > golden) {
                    At(run, golden, "tap GoldenNote");
                    golden = float.MaxValue;
                }
                if (c.cmd == Command.Special) At(run, c.time + 2f, "press Space");
                if (!c.IsNoteCommand) continue;
                Catch(run, c);
                // every ten caught notes release a golden note, to be caught 0.5 s on
                if (++caught % 10 == 0) golden = c.time + 3.7f;
            }
        }

        public static string Stat(GameStatsItem item) { return GameStats.Instance.scoreInfo[(int)item].Text; }

        public static int Total { get { return int.Parse(GameGUI.Instance.totalScoreSpriteText.Text); } }
    }

    public class LevelTests {
        [Fact]
        public void ACaughtNoteScoresByItsZoneAndTenRaiseTheMultiplier() {
            using (Run run = Play.France()) {
                CommandData[] notes = Play.Notes();
                Play.Catch(run, notes[0], -0.15f);
                Play.Catch(run, notes[1], -0.08f);
                Play.Catch(run, notes[2]);
                Assert.Equal(new[] { 1, 1, 1 }, GameStats.Instance.NotesCatched);
                Assert.Equal(1, GameGUI.Instance.multiplierValue);

                for (int i = 3; i < 10; i++) Play.Catch(run, notes[i]);
                Assert.Equal(2, GameGUI.Instance.multiplierValue);
                Assert.True(GameGUI.Instance.multiplierXOnArray[0].enabled);
                run.Do("wait 1.2");
                Assert.Equal(new[] { 1, 1, 8 }, GameStats.Instance.NotesCatched);
                // 3, 6 and 9 points by zone, each at x1
                Assert.Equal(3 + 6 + 9 + 7 * 9, Play.Total);
                Assert.Equal("80 %", Play.Stat(GameStatsItem.PerfectNotes));
                Assert.Empty(run.Errors);
            }
        }

        [Fact]
        public void AMissedNoteOrAKeyPressedWithNoNoteNearEndsTheCombo() {
            using (Run run = Play.France()) {
                int incorrect = 0;
                Piano.KeyPressedIncorrectly += () => incorrect++;
                CommandData[] notes = Play.Notes();
                for (int i = 0; i < 4; i++) Play.Catch(run, notes[i]);
                float advantage = GameGUI.Instance.advantagePercent;
                // the fifth note passes its key
                Play.At(run, notes[4].time + 3.35f);
                Assert.Equal("0", Play.Stat(GameStatsItem.CurrentCombo));
                Assert.Equal("4", Play.Stat(GameStatsItem.LongestCombo));
                Assert.Equal(1, GameGUI.Instance.multiplierValue);
                Assert.True(GameGUI.Instance.advantagePercent < advantage);

                Play.Catch(run, notes[5]);
                Play.Catch(run, notes[6]);
                Assert.Equal("14 %", Play.Stat(GameStatsItem.MissedNotes));
                Assert.Equal("2", Play.Stat(GameStatsItem.CurrentCombo));
                Assert.Equal(0, incorrect);
                // a key pressed before its note has come near catches nothing
                Play.At(run, notes[7].time + 2.75f, "press " + Play.Key(notes[7].path));
                Assert.Equal(1, incorrect);
                Assert.Equal("0", Play.Stat(GameStatsItem.CurrentCombo));
                Play.Catch(run, notes[7]);
                Assert.Equal("1", Play.Stat(GameStatsItem.CurrentCombo));
                Assert.Empty(run.Errors);
            }
        }

        [Fact]
        public void TenExcellentOrPerfectCatchesGiveTheStreakBonusAndAGoldenNote() {
            using (Run run = Play.France()) {
                CommandData[] notes = Play.Notes();
                // a Good catch starts no streak
                Play.Catch(run, notes[0], -0.15f);
                for (int i = 1; i < 10; i++) Play.Catch(run, notes[i]);
                Assert.Equal("", GameGUI.Instance.bonusScoreSpriteText.Text);

                Play.Catch(run, notes[10]);
                Assert.Equal("2000", GameGUI.Instance.bonusScoreSpriteText.Text);
                Play.Catch(run, notes[11]);
                Play.At(run, notes[10].time + 3.7f, "tap GoldenNote");
                Play.At(run, notes[12].time + 4f);
                Assert.Equal("1", Play.Stat(GameStatsItem.GoldenNotes));
                // notes 10 and 11 at x2, the streak bonus (ten Perfects: doubled) and the golden note worth as much
                Assert.Equal(3 + 9 * 9 + 2 * 18 + 2000 + 2000, Play.Total);

                // the next streak's golden note comes from the same pool and is caught as well
                for (int i = 13; i < 24; i++) Play.Catch(run, notes[i]);
                Play.At(run, notes[22].time + 3.7f, "tap GoldenNote");
                run.Do("wait 1");
                Assert.Equal("2", Play.Stat(GameStatsItem.GoldenNotes));
                Assert.Empty(run.Errors);
            }
        }

        [Fact]
        public void ALongNoteReleasedEarlyScoresLessThanOneHeldAndASlideScoresEachKey() {
            using (Run run = Play.France()) {
                int incorrect = 0;
                Piano.KeyPressedIncorrectly += () => incorrect++;
                CommandData[] notes = Play.Notes();
                CommandData held = notes[12], early = notes[13], slide = notes[14];
                Assert.Equal(Command.LongNote, held.cmd);
                Assert.Equal(Command.SlideNote, slide.cmd);

                Play.Catch(run, held);
                Play.Catch(run, early, 0f, 0.3f);
                // each scores once it is let go and its score has shrunk away
                Play.At(run, early.time + 3.5f);
                int heldScore = Play.Total;
                // 9 for the perfect catch and one a tenth of a second held
                Assert.Equal(9 + (int)(held.length / 100f), heldScore);
                Play.At(run, slide.time + 2.9f);
                int earlyScore = Play.Total - heldScore;
                Assert.True(earlyScore < 9 + (int)(early.length / 100f));
                Assert.InRange(earlyScore, 9 + 2, 9 + 4);

                Play.Catch(run, slide);
                Assert.Equal("3", Play.Stat(GameStatsItem.CurrentCombo));
                run.Do("wait 1.2");
                // one point for each of the six keys slid over, none of them counted as a key pressed in vain
                Assert.Equal(9 + 6, Play.Total - heldScore - earlyScore);
                Assert.Equal(0, incorrect);
                Assert.Empty(run.Errors);
            }
        }

        [Fact]
        public void KeysFollowTheMappingStoredInSaverAndTapsPlayTheKeys() {
            using (Run run = Play.France()) {
                int incorrect = 0;
                Piano.KeyPressedIncorrectly += () => incorrect++;
                Saver.Instance.KeyboardControls = new[] { KeyCode.Q, KeyCode.W, KeyCode.E, KeyCode.R, KeyCode.T, KeyCode.Y, KeyCode.U };
                CommandData[] notes = Play.Notes();
                // the default letters of paths 0 and 2 play nothing now
                Play.At(run, notes[0].time + 3f, "press A");
                Play.At(run, notes[2].time + 3f, "press S");
                Play.At(run, notes[3].time + 3f, "press R");
                Play.At(run, notes[4].time + 3f, "press T");
                Play.At(run, notes[5].time + 3f, "tap Key5");
                run.Do("wait 0.5");
                Assert.Equal(new[] { 0, 0, 3 }, GameStats.Instance.NotesCatched);
                Assert.Equal("50 %", Play.Stat(GameStatsItem.MissedNotes));
                Assert.Equal(0, incorrect);
                Assert.Empty(run.Errors);
            }
        }

        [Fact]
        public void ANoteWithNoFreeNoteOfItsKindIsSkippedAndTheNextTakesItsOwnPath() {
            using (Run run = Play.France()) {
                run.Do("wait 2.5");
                NoteEmitter emitter = NoteEmitter.Instance;
                // four long notes on white keys at once: the pool holds three
                foreach (int path in new[] { 0, 2, 4, 6 }) emitter.SendCommand(new CommandData { cmd = Command.LongNote, path = path, length = 1500 }, 0f);
                emitter.SendCommand(new CommandData { cmd = Command.NormalNote, path = 1 }, 0f);
                Assert.Equal(3, emitter.longWhiteNotes.Count(n => n.InUse));
                Assert.Single(emitter.normalBlackNotes, n => n.InUse);
                Assert.DoesNotContain(emitter.normalWhiteNotes, n => n.InUse);
                Assert.Empty(run.Errors);
            }
        }
    }
}
