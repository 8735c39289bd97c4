using System.Collections.Generic;
using Steamworks;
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

        static int TopScore(Run run) {
            List<LeaderboardEntry_t> entries = null;
            Platform.Current.DownloadLeaderboardEntries(LeaderboardID.France, 0, 0, false, e => entries = e);
            Assert.True(run.Until(() => entries != null));
            return entries[0].m_nScore;
        }
    }
}
