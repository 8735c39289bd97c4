using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Frederic.Tests {
    public class MainMenuTests {
        static Run Menu(string data = null) {
            Run run = new Run(((int)Enums.LevelIndex.MainMenu).ToString(), RuntimePlatform.LinuxPlayer, data);
            Assert.True(run.Until(() => EventSystemOn()), "the menu takes input");
            return run;
        }

        static bool EventSystemOn() {
            UnityEngine.EventSystems.EventSystem es = UnityEngine.Object.FindObjectOfType<UnityEngine.EventSystems.EventSystem>();
            return es != null && es.isActiveAndEnabled;
        }

        static bool Showing(Run run, string name) { return GameObject.Find(name) != null; }

        /// <summary>A save with progress, written by the Saver itself in an earlier run of the game.</summary>
        static string SavedProgress(Action<Saver> progress) {
            string data;
            using (Run first = Menu()) {
                progress(Saver.Instance);
                Assert.True(Saver.Instance.WritePrefsSynchonously(true));
                data = first.Data;
            }
            return data;
        }

        [Fact]
        public void NewGameLoadsTheFirstChapterAtTheChosenDifficulty() {
            using (Run run = Menu(SavedProgress(s => { s.ContinueLevel = Enums.FredericLevel.Moscow; s.OpponentWonSpecial = true; }))) {
                run.Do("click SinglePlayer", "wait 0.5", "click NewGame", "wait 0.5");
                Assert.True(Showing(run, "DifficultyPopup"));
                run.Do("click Hard");
                Assert.True(run.Until(() => run.Scene == (int)Enums.LevelIndex.France));
                Saver saver = Saver.Instance;
                Assert.Equal(Enums.Difficulty.Hard, saver.difficulty);
                Assert.Equal(Enums.Difficulty.Hard, saver.ContinueDifficulty);
                Assert.Equal(Enums.FredericLevel.France, saver.ContinueLevel);
                Assert.Equal(GameMode.SinglePlayer, saver.Mode);
                Assert.False(saver.OpponentWonSpecial);
            }
        }

        [Fact]
        public void ContinueIsHiddenWithoutProgressAndResumesTheSavedChapter() {
            using (Run run = Menu()) {
                run.Do("click SinglePlayer", "wait 0.5");
                Assert.True(Showing(run, "NewGame"));
                Assert.False(Showing(run, "Continue"));
                Assert.False(Showing(run, "ContinueBox"));
            }
            string data = SavedProgress(s => { s.ContinueLevel = Enums.FredericLevel.Jamaica; s.ContinueDifficulty = Enums.Difficulty.Normal; });
            using (Run run = Menu(data)) {
                run.Do("click SinglePlayer", "wait 0.5");
                ContinueBox box = run.Find<ContinueBox>();
                Assert.NotNull(box);
                Assert.Equal("Jamaica", box.level.sprite.name);
                Assert.Equal("2", box.number1.sprite.name);
                Assert.Equal(new[] { false, true, false, false }, box.difficulties.Select(d => d.activeSelf));
                run.Do("click Continue");
                Assert.True(run.Until(() => run.Scene == (int)Enums.LevelIndex.Jamaica));
                Assert.Equal(Enums.Difficulty.Normal, Saver.Instance.difficulty);
            }
        }

        [Fact]
        public void ChaptersUnlockWithProgressAndBonusStagesWithTheirDifficulty() {
            string data = SavedProgress(s => {
                for (int level = 0; level < 10; level++) s.SetLevelResults(Enums.Difficulty.Normal, level, true, 1000 + level, 2, true);
            });
            using (Run run = Menu(data)) {
                run.Do("click ChapterSelect", "wait 0.5");
                Assert.True(GameObject.Find("Warsaw2").GetComponent<UnityEngine.UI.Button>().interactable);
                Assert.Equal("1001", GameObject.Find("JamaicaScore").GetComponent<Text>().text);
                run.Do("click Jamaica", "wait 0.5");
                Assert.False(Showing(run, "Hard"));
                Assert.Equal("1001", GameObject.Find("NormalScore").GetComponent<Text>().text);
                Assert.Equal(2, Enumerable.Range(1, 3).Count(i => Showing(run, "NormalStar" + i)));
                // France's Hard, open to all, shows its score again
                run.Do("press Escape", "wait 0.5", "click France", "wait 0.5");
                Assert.True(Showing(run, "Hard"));
                Assert.True(GameObject.Find("HardScore").GetComponent<Text>().enabled);
                run.Do("press Escape", "wait 0.5", "click BonusStages", "wait 0.5", "click JapanBonusMariaczi", "wait 0.5");
                Assert.True(Showing(run, "BonusLockedPopup"));
                Assert.True(Showing(run, "NeedsHard"));
                Assert.False(Showing(run, "NeedsNormal"));
                run.Do("click LockedOk", "wait 0.5", "click JapanBonus", "wait 0.5");
                Assert.False(Showing(run, "BonusLockedPopup"));
                Assert.True(Showing(run, "Chopin"));
                run.Do("click Chopin");
                Assert.True(run.Until(() => run.Scene == Saver.level2buildIndex((int)Enums.FredericLevel.JapanBonus)));
                Assert.Equal(Enums.Difficulty.Chopin, Saver.Instance.difficulty);
                Assert.Equal(GameMode.ChapterSelect, Saver.Instance.Mode);
            }
        }

        [Fact]
        public void EveryPanelOpensAndEscapeGoesBack() {
            using (Run run = Menu()) {
                foreach (string[] panel in new[] {
                    new[] { "ChapterSelect", "ChapterSelectPanel" }, new[] { "Options", "OptionsPanel" },
                    new[] { "Help", "HelpPanel" }, new[] { "Stats", "StatsPanel" }, new[] { "SinglePlayer", "SinglePlayerPanel" } }) {
                    run.Do("click " + panel[0], "wait 0.5");
                    Assert.True(Showing(run, panel[1]), panel[1]);
                    Assert.False(Showing(run, "MainPanel"));
                    run.Do("press Escape", "wait 0.5");
                    Assert.True(Showing(run, "MainPanel"), "back from " + panel[1]);
                }
                run.Do("click ChapterSelect", "wait 0.5", "click Movies", "wait 0.5", "click FranceGlobe");
                Assert.True(run.Until(() => run.Scene == (int)Enums.LevelIndex.France));
                Assert.Equal("FranceGlobe", HandheldVideoPlayback.movieName);
            }
        }

        [Fact]
        public void CreditsGoBackWhenTheirAnimationEnds() {
            using (Run run = Menu()) {
                run.Do("click Credits", "wait 1");
                Assert.True(Showing(run, "CreditsPanel"));
                Assert.Equal("v. 1.1", run.Find<MainMenuCreditsPanel>().version.Text);
                Assert.True(run.Until(() => Showing(run, "MainPanel"), 60f));
                Assert.Empty(run.Errors);
            }
        }
    }
}
