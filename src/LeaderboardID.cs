/// <summary>
/// The game's 16 leaderboards, in the order of the <see cref="Leaderboard"/> table (Leaderboard.cs).
/// Each name is the Steam board's name: SteamAchievementsStats.FindNextLeaderboard looks the board up
/// with ((LeaderboardID)i).ToString() and keeps its handle at index i, for i = 0..15.
/// </summary>
public enum LeaderboardID
{
    France = 0,
    Jamaica = 1,
    WildWildWest = 2,
    NewYork = 3,
    Japan = 4,
    Bollywood = 5,
    Istanbul = 6,
    Moscow = 7,
    Ireland = 8,
    Warsaw = 9,
    Warsaw2 = 10,
    JapanBonus = 11,
    JapanBonusMariachi = 12,
    JapanBonusWitchDoctor = 13,
    Campaign = 14,
    Skill = 15
}
