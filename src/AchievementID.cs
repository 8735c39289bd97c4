/// <summary>
/// The game's 25 achievements, in the order of the <see cref="Achievements"/> table (Achievements.cs).
/// SteamAchievementsStats.InitAchievements maps value i to the Steam achievement "ACHIEVEMENT_i"
/// and indexes its list by (int)id, so the values run 0..24 with no gaps.
/// </summary>
public enum AchievementID
{
    Finish_France = 0,
    Finish_Jamaica = 1,
    Finish_WildWildWest = 2,
    Finish_NewYork = 3,
    Finish_Japan = 4,
    Finish_Bollywood = 5,
    Finish_Istanbul = 6,
    Finish_Moscow = 7,
    Finish_Ireland = 8,
    Finish_Warsaw = 9,
    Finish_Warsaw2 = 10,
    OCD = 11,
    GoldDigger = 12,
    MasterOfTheNotes = 13,
    GrandComposer = 14,
    CCCCOMBO_BREAKER = 15,
    SaviourOfTheWorld = 16,
    SaviourOfHumankind = 17,
    FredericChopin = 18,
    NotEvenAScratch = 19,
    DefeatFrederic = 20,
    Win10GamesInMulti = 21,
    TreeStarsTreeLevels = 22,
    DefeatAllPeople = 23,
    WinEveryStage = 24
}
