/// <summary>
/// Figures shown by GameStats; the first twelve are the values it counts (GameStats.currentValues), the last two
/// only texts. The value indexes GameStats.scoreInfo.
/// </summary>
public enum GameStatsItem
{
    CurrentScore = 0,
    TopScore = 1,
    NextStarIn = 2,
    CurrentCombo = 3,
    LongestCombo = 4,
    HighestComboScore = 5,
    GoodNotes = 6,
    ExcellentNotes = 7,
    PerfectNotes = 8,
    MissedNotes = 9,
    GoldenNotes = 10,
    NotesLeft = 11,
    SceneName = 12,
    VersusName = 13
}

/// <summary>
/// What the level's lower screen shows: the piano or the statistics.
/// </summary>
public enum StatsMode
{
    Piano,
    Statistics
}
