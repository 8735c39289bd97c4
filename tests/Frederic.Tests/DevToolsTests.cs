using UnityEngine;
using Xunit;

namespace Frederic.Tests {
    public class DevToolsTests {
        /// <summary>The Wii U menu's credits board turns the cheats on with Tab, which also opens the overlay.</summary>
        static Run CheatsOn() {
            Run run = new Run("WiiUDrcLobby", RuntimePlatform.WiiU);
            run.Do("wait 1", "tap Credits", "press Tab", "wait 0.5");
            Assert.True(Saver.cheats);
            Assert.Contains("[Lose Level]", GUI.lastDrawn);
            return run;
        }

        [Fact]
        public void TheOverlaysWinLevelButtonEndsTheSongAsAWinAndSavesIt() {
            using (Run run = CheatsOn()) {
                run.Do("tap Back", "wait 1", "tap Play", "tap NewGame", "tap Normal");
                Assert.True(run.Until(() => run.Scene == (int)Enums.LevelIndex.FranceGame, 60f));
                run.Do("wait 3", "click `Win Level");
                Assert.True(run.Until(() => Saver.Instance.IsLevelFinished((int)Enums.FredericLevel.France, Enums.Difficulty.Normal)));
                Assert.False(Saver.Instance.IsLevelFinished((int)Enums.FredericLevel.France, Enums.Difficulty.Easy));
                Assert.Empty(run.Errors);
            }
        }

        [Fact]
        public void TheOverlaysUnlockButtonRaisesTheFinishedLevelOfItsDifficulty() {
            using (Run run = CheatsOn()) {
                UnityEngine.SceneManagement.SceneManager.LoadScene((int)Enums.LevelIndex.MainMenu);
                run.Do("wait 1");
                Assert.Contains("[France]", GUI.lastDrawn);
                run.Do("click France");
                Assert.Equal(1, Saver.Instance.GetFinishedLevel(Enums.Difficulty.Easy));
                Assert.Equal(0, Saver.Instance.GetFinishedLevel(Enums.Difficulty.Normal));
                run.Do("wait 0.1", "click Jamaica");
                Assert.Equal(2, Saver.Instance.GetFinishedLevel(Enums.Difficulty.Easy));
                Assert.Empty(run.Errors);
            }
        }
    }
}
