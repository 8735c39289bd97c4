using System.Collections.Generic;
using Steamworks;
using UnityEngine;
using Xunit;

namespace Frederic.Tests {
    public class PlatformTests {
        [Fact]
        public void SteamStatsAndAchievementsSetThroughPlatformSurviveARestart() {
            string data;
            using (Run run = new Run()) {
                data = run.Data;
                Assert.True(run.Until(() => Platform.Current.LeaderboardsFound));
                Platform.Current.UnlockAchievement(AchievementID.OCD);
                Platform.Current.SetStatsInt(StatisticID.highest_combo, 42);
                run.Do("wait 0.1", "quit");
            }
            using (Run run = new Run(data: data)) {
                bool? received = null;
                Assert.True(run.Until(() => Platform.Current.LeaderboardsFound));
                Platform.Current.RequestCurrentStats(ok => received = ok);
                Assert.True(run.Until(() => received.HasValue));
                Assert.True(received.Value);
                Assert.Equal(42, Platform.Current.GetIntUserStat(StatisticID.highest_combo));
                bool achieved;
                Assert.True(SteamUserStats.GetAchievement("ACHIEVEMENT_" + (int)AchievementID.OCD, out achieved) && achieved);
            }
        }

        [Fact]
        public void LeaderboardKeepsTheBestScoreUnlessForced() {
            using (Run run = new Run()) {
                Assert.True(run.Until(() => Platform.Current.LeaderboardsFound));
                Platform.Current.ReportScore(LeaderboardID.France, 500, null);
                Platform.Current.ReportScore(LeaderboardID.France, 300, null);
                run.Do("wait 0.1");
                Assert.Equal(500, TopScore(run));
                Platform.Current.ReportScore(LeaderboardID.France, 300, null, true);
                run.Do("wait 0.1");
                Assert.Equal(300, TopScore(run));
            }
        }

        [Fact]
        public void WinningTheFirstLevelOnAndroidUnlocksItsAchievementAndReportsItsScore() {
            using (Run run = new Run("MainMenu", RuntimePlatform.Android)) {
                Assert.True(run.Until(() => Social.localUser.authenticated));
                for (int level = 1; level <= 10; level++) Saver.Instance.SetLevelResults(Enums.Difficulty.Easy, level, true, 1000, 1, false);
                run.Do("wait 2", "click SinglePlayer", "wait 0.5", "click NewGame", "wait 0.5", "click Easy");
                Assert.True(run.Until(() => run.Scene == (int)Enums.LevelIndex.FranceGame, 60f));
                run.Do("wait 3", "press F1");
                Assert.True(run.Until(() => run.Logged("Reporting score to leaderboard: True"), 60f));
                Assert.True(run.Logged("Unlocking achievement: " + Achievements.Finish_France + " // True"));

                Assert.True(run.Until(() => GameObject.Find("Menu") != null && GameObject.Find("Menu").transform.lossyScale.x > 0f));
                run.Do("click Menu");
                Assert.True(run.Until(() => run.Scene == (int)Enums.LevelIndex.MainMenu && run.Find<MainMenuMainPanel>() != null));
                run.Do("wait 3", "click GooglePlay", "click Achievements", "click Leaderboards");
                Assert.True(run.Logged(Achievements.Finish_France + " 100% unlocked"));
                Assert.True(run.Logged("Leaderboard " + Leaderboard.Campaign + ":"));
                Assert.Empty(run.Errors);
            }
        }

        static int TopScore(Run run) {
            List<LeaderboardEntry_t> entries = null;
            Platform.Current.DownloadLeaderboardEntries(LeaderboardID.France, 0, 0, false, e => entries = e);
            Assert.True(run.Until(() => entries != null));
            return entries[0].m_nScore;
        }
    }
}
