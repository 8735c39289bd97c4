using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Frederic.Tests {
    public class SaveDataTests {
        [Fact]
        public void LevelResultsSurviveTheirByteForm() {
            LevelData level = new LevelData();
            level.SetScore(Enums.Difficulty.Hard, true, 4200, 2);
            level.SetMultiplayerResults(Enums.Difficulty.Normal, true, 3);

            MemoryStream stream = new MemoryStream();
            using (GameBinaryWriter writer = new GameBinaryWriter(stream)) level.Write(writer);
            LevelData read;
            using (GameBinaryReader reader = new GameBinaryReader(new MemoryStream(stream.ToArray()))) read = new LevelData(reader);

            Assert.True(read.IsCompleted(Enums.Difficulty.Hard));
            Assert.False(read.IsCompleted(Enums.Difficulty.Easy));
            Assert.Equal(4200, read.GetScore(Enums.Difficulty.Hard));
            Assert.Equal(2, read.results[(int)Enums.Difficulty.Hard].starsCount);
            Assert.True(read.HasWonAtAnyDifficulty());
            Assert.True(read.HasAtLeastMultiplayerStars(3));
        }

        static Run Menu(string data = null) {
            Run run = new Run(((int)Enums.LevelIndex.MainMenu).ToString(), RuntimePlatform.LinuxPlayer, data);
            Assert.True(run.Until(() => GameObject.Find("MainPanel") != null && Object.FindObjectOfType<UnityEngine.EventSystems.EventSystem>() != null));
            run.Do("wait 1");
            return run;
        }

        static string SaveFile(Run run) { return Path.Combine(run.Data, Platform.SAVEGAME_FILENAME); }

        [Fact]
        public void ProgressResultsAndSettingsSurviveARestart() {
            string data;
            using (Run run = Menu()) {
                Saver s = Saver.Instance;
                s.SetLevelResults(Enums.Difficulty.Easy, 0, true, 1500, 1, true);
                s.SetLevelResults(Enums.Difficulty.Hard, 0, true, 3200, 3, true);
                s.SetLevelResults(Enums.Difficulty.Normal, 1, true, 2100, 2, true);
                s.SetLevelResults(Enums.Difficulty.Hard, 1, false, 900, 0, true);
                s.ContinueDifficulty = Enums.Difficulty.Normal;
                s.MasterVolume = 0.25f;
                s.KeyboardControls = new[] { KeyCode.Q, KeyCode.W, KeyCode.E, KeyCode.R, KeyCode.T, KeyCode.Y, KeyCode.U };
                s.OpponentWonSpecial = true;
                s.DontAutosearchLobbies = true;
                s.TimePlayed = 25 * 3600 + 61;
                s.RegisterMultiplayerEndgame(true, Enums.Figure.Frederic, 2, Enums.FredericLevel.Japan);
                Assert.True(s.WritePrefsSynchonously(true));
                data = run.Data;
            }
            using (Run run = Menu(data)) {
                Saver s = Saver.Instance;
                // the campaign (single player) moves Continue on with each finished level
                Assert.Equal(Enums.FredericLevel.WildWest, s.ContinueLevel);
                Assert.Equal(Enums.Difficulty.Normal, s.ContinueDifficulty);
                Assert.Equal(3200, s.GetLevelBestResult(0));
                Assert.Equal(1500, s.GetScore(Enums.FredericLevel.France, Enums.Difficulty.Easy));
                Assert.Equal(3, s.GetLevelResults(Enums.Difficulty.Hard, 0).starsCount);
                Assert.True(s.IsLevelFinished(1, Enums.Difficulty.Normal));
                Assert.False(s.IsLevelFinished(1, Enums.Difficulty.Hard));
                Assert.Equal(2, s.GetFinishedLevel());
                Assert.Equal(0, s.GetFinishedLevel(Enums.Difficulty.Normal));
                Assert.True(s.IsSceneEnabled(Enums.FredericLevel.WildWest, Enums.Difficulty.Normal));
                Assert.False(s.IsSceneEnabled(Enums.FredericLevel.WildWest, Enums.Difficulty.Hard));
                Assert.Equal(0.25f, s.MasterVolume);
                Assert.Equal(0.25f, AudioListener.volume);
                Assert.Equal(new[] { KeyCode.Q, KeyCode.W, KeyCode.E, KeyCode.R, KeyCode.T, KeyCode.Y, KeyCode.U }, s.KeyboardControls);
                Assert.True(s.OpponentWonSpecial);
                Assert.True(s.DontAutosearchLobbies);
                Assert.True(s.HasDefeatedOnDifferentStages(1));
                Assert.True(s.HasDefeatedDifferentFiguresCount(1));
                run.Do("click Stats", "wait 0.5");
                Assert.Equal("25h 01m 01s", GameObject.Find("TimePlayed").GetComponent<UnityEngine.UI.Text>().text);
                Assert.Empty(run.Errors);
            }
        }

        [Fact]
        public void StatisticsChangedInTheMenuAreWrittenWhenTheGameIsLeft() {
            string data;
            using (Run run = Menu()) {
                Saver.Instance.LastRank = 7;
                Saver.Instance.IncreaseMultiGames();
                run.Do("click Exit");
                Assert.True(run.Until(() => run.Player.Quitting));
                data = run.Data;
            }
            using (Run run = Menu(data)) {
                Assert.Equal(7, Saver.Instance.LastRank);
                Assert.Equal(1, Saver.Instance.MultiplayerGames);
                Assert.Empty(run.Errors);
            }
        }

        [Fact]
        public void ADamagedSaveFallsBackToDefaultsAndIsWrittenAgain() {
            byte[] good;
            string data;
            using (Run run = Menu()) {
                Saver.Instance.SetLevelResults(Enums.Difficulty.Normal, 0, true, 1000, 1, true);
                Saver.Instance.WritePrefsSynchonously(true);
                good = File.ReadAllBytes(SaveFile(run));
                data = run.Data;
            }
            foreach (byte[] damaged in new[] { new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9 }, good.Take(good.Length / 2).ToArray() }) {
                File.WriteAllBytes(Path.Combine(data, Platform.SAVEGAME_FILENAME), damaged);
                using (Run run = Menu(data)) {
                    Saver s = Saver.Instance;
                    Assert.Equal(Enums.FredericLevel.Unknown, s.ContinueLevel);
                    Assert.Equal(0, s.GetFinishedLevel());
                    Assert.Equal(new[] { KeyCode.A, KeyCode.W, KeyCode.S, KeyCode.E, KeyCode.D, KeyCode.R, KeyCode.F }, s.KeyboardControls);
                    Assert.Equal(1f, s.MasterVolume);
                    Assert.Empty(run.Errors);
                    // the defaults replace the damaged file, which the next start reads
                    Assert.True(s.LoadPrefs());
                    run.Do("click Stats", "wait 0.5");
                    Assert.Equal("0", GameObject.Find("NotesCaught").GetComponent<UnityEngine.UI.Text>().text);
                    Assert.Equal("0h 00m 00s", GameObject.Find("TimePlayed").GetComponent<UnityEngine.UI.Text>().text);
                }
            }
        }

        [Fact]
        public void OptionsApplyIsKeptAcrossARestartAndBackReverts() {
            string data;
            using (Run run = Menu()) {
                run.Do("click Options", "wait 0.5");
                // dragging the volume slider
                run.Find<MainMenuOptionsPanel>().volumeSlider.normalizedValue = 0.7f;
                Assert.Equal(0.7f, AudioListener.volume);
                run.Do("click NextResolution", "click NextAA", "click FullScreen", "click Apply", "wait 0.5");
                // a second Apply that changes the volume alone
                run.Find<MainMenuOptionsPanel>().volumeSlider.normalizedValue = 0.4f;
                run.Do("click Apply", "wait 0.5", "click OptionsBack", "wait 0.5", "click Exit");
                Assert.True(run.Until(() => run.Player.Quitting));
                data = run.Data;
            }
            using (Run run = Menu(data)) {
                Assert.Equal(0.4f, Saver.Instance.MasterVolume);
                Assert.Equal(0.4f, AudioListener.volume);
                Assert.Equal(4, Saver.Instance.AntiAliasing);
                Assert.Equal(4, QualitySettings.antiAliasing);
                Assert.Equal(1, QualitySettings.vSyncCount);
                Assert.Equal(1024, Screen.width);
                Assert.True(Screen.fullScreen);
                run.Do("click Options", "wait 0.5");
                Assert.Equal("1024x768 60Hz", GameObject.Find("Resolution").GetComponent<UnityEngine.UI.Text>().text);
                Assert.Equal("4X", GameObject.Find("AntiAliasing").GetComponent<UnityEngine.UI.Text>().text);
                run.Find<MainMenuOptionsPanel>().volumeSlider.normalizedValue = 0.1f;
                run.Do("click NextAA", "click NextVSync", "click OptionsBack", "wait 0.5");
                Assert.Equal(0.4f, AudioListener.volume);
                Assert.Equal(4, QualitySettings.antiAliasing);
                Assert.Equal(1, QualitySettings.vSyncCount);
                Assert.Equal(0.4f, Saver.Instance.MasterVolume);
                Assert.Equal(4, Saver.Instance.AntiAliasing);
                Assert.Empty(run.Errors);
            }
        }

        [Fact]
        public void ARemappedKeyReachesTheSaverAndFreesItsLetterForBonusNotes() {
            using (Run run = Menu()) {
                run.Do("click Options", "wait 0.5", "click Keys", "wait 0.5", "tap PianoKey1", "press Q", "wait 0.2");
                Assert.Equal("Q", GameObject.Find("PianoKey1").GetComponentInChildren<SpriteText>().Text);
                // Escape cancels a key that waits for its letter
                run.Do("tap PianoKey2", "press Escape", "wait 0.2");
                Assert.False(run.Find<MenuPiano>().waitingForInput);
                Assert.Equal("W", GameObject.Find("PianoKey2").GetComponentInChildren<SpriteText>().Text);
                Assert.True(GameObject.Find("InputOptionsPanel") != null);
                run.Do("press Escape", "wait 0.5", "click Apply", "wait 0.5");
                Assert.Equal(new[] { KeyCode.Q, KeyCode.W, KeyCode.S, KeyCode.E, KeyCode.D, KeyCode.R, KeyCode.F }, Saver.Instance.KeyboardControls);
                Assert.Contains(KeyCode.A, BonusNote.keyCodeList);
                Assert.DoesNotContain(KeyCode.Q, BonusNote.keyCodeList);
                Assert.Equal(26 - 7, BonusNote.keyCodeList.Count);
                Assert.Empty(run.Errors);
            }
        }
    }
}
