// Stand-in for the Google Play Games plugin: leaderboard queries and their answers.
using System.Globalization;

namespace GooglePlayGames.BasicApi {
    public enum LeaderboardStart { TopScores = 1, PlayerCentered = 2 }

    public enum LeaderboardCollection { Public = 1, Social = 2 }

    public enum LeaderboardTimeSpan { Daily = 1, Weekly = 2, AllTime = 3 }

    /// <summary>The answer to PlayGamesPlatform.LoadScores.</summary>
    public sealed class LeaderboardScoreData {
        public bool Valid { get; internal set; }
        /// <summary>The local player's score; rank 0 when the player has none on this board.</summary>
        public PlayGamesScore PlayerScore { get; internal set; }
    }
}

namespace GooglePlayGames {
    /// <summary>One player's score on a board; rank starts at 1, 0 means not ranked.</summary>
    public sealed class PlayGamesScore {
        internal PlayGamesScore(long value, int rank) {
            this.value = value;
            this.rank = rank;
        }

        public long value { get; private set; }
        public int rank { get; private set; }
        /// <summary>The value as the board shows it, in groups of three digits.</summary>
        public string formattedValue { get { return value.ToString("N0", CultureInfo.InvariantCulture); } }
    }
}
