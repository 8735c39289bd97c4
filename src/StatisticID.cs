/// <summary>
/// The Steam stats of the game; each name is the Steam stat's name (Statistic_t uses statID.ToString()).
/// SteamAchievementsStats.InitStats builds one local and one global int stat for each of 0..3 and
/// indexes them by (int)id. The order is the one of the stats panel (MainMenuStatsPanel.DisplayStats):
/// highest combo, notes caught, multiplayer wins, time played.
/// </summary>
public enum StatisticID
{
    highest_combo = 0,
    notes_catched = 1,
    multiplayer_wins = 2,
    time_played = 3
}
