/*
 * Collects the Google Play leaderboard IDs as public static strings. These are the kind of ID that
 * Platform.ReportGooglePlayScore passes to Social.ReportScore.
 */
using Steamworks;

public class Leaderboard
{

    // Google Play IDs
    public static string France = "GOOGLE_PLAY_LEADERBOARD_FRANCE";
    public static string Jamaica = "GOOGLE_PLAY_LEADERBOARD_JAMAICA";
    public static string WildWildWest = "GOOGLE_PLAY_LEADERBOARD_WILDWILDWEST";
    public static string NewYork = "GOOGLE_PLAY_LEADERBOARD_NEWYORK";
    public static string Japan = "GOOGLE_PLAY_LEADERBOARD_JAPAN";
    public static string Bollywood = "GOOGLE_PLAY_LEADERBOARD_BOLLYWOOD";
    public static string Istanbul = "GOOGLE_PLAY_LEADERBOARD_ISTANBUL";
    public static string Moscow = "GOOGLE_PLAY_LEADERBOARD_MOSCOW";
    public static string Ireland = "GOOGLE_PLAY_LEADERBOARD_IRELAND";
    public static string Warsaw = "GOOGLE_PLAY_LEADERBOARD_WARSAW";
    public static string Warsaw2 = "GOOGLE_PLAY_LEADERBOARD_WARSAW2";
    public static string JapanBonus = "GOOGLE_PLAY_LEADERBOARD_JAPANBONUS";
    public static string JapanBonusMariachi = "GOOGLE_PLAY_LEADERBOARD_JAPANBONUSMARIACHI";
    public static string JapanBonusWitchDoctor = "GOOGLE_PLAY_LEADERBOARD_JAPANBONUSWITCHDOCTOR";
    public static string Campaign = "GOOGLE_PLAY_LEADERBOARD_CAMPAIGN";
    public static string Skill = "GOOGLE_PLAY_LEADERBOARD_SKILL";

    /// <summary>
    /// A hand-kept total of the 16 IDs above; it is not derived from them.
    /// </summary>
    public static int Count = 16;
}
