/*
 * Collects the Google Play achievement IDs as public static strings, one per achievement. These
 * are the kind of ID that Platform.UnlockGooglePlayAchievement sends to Social.ReportProgress. The
 * fields are not readonly, so any code can reassign an ID at runtime.
 */
using UnityEngine;

public class Achievements
{
	// google play ID
	public static string Finish_France        = "GOOGLE_PLAY_ACHIEVEMENT_FINISH_FRANCE";
	public static string Finish_Jamaica       = "GOOGLE_PLAY_ACHIEVEMENT_FINISH_JAMAICA";
	public static string Finish_WildWildWest  = "GOOGLE_PLAY_ACHIEVEMENT_FINISH_WILDWILDWEST";
	public static string Finish_NewYork       = "GOOGLE_PLAY_ACHIEVEMENT_FINISH_NEWYORK";
	public static string Finish_Japan         = "GOOGLE_PLAY_ACHIEVEMENT_FINISH_JAPAN";
	public static string Finish_Bollywood     = "GOOGLE_PLAY_ACHIEVEMENT_FINISH_BOLLYWOOD";
	public static string Finish_Istanbul      = "GOOGLE_PLAY_ACHIEVEMENT_FINISH_ISTANBUL";
	public static string Finish_Moscow        = "GOOGLE_PLAY_ACHIEVEMENT_FINISH_MOSCOW";
	public static string Finish_Ireland       = "GOOGLE_PLAY_ACHIEVEMENT_FINISH_IRELAND";
	public static string Finish_Warsaw        = "GOOGLE_PLAY_ACHIEVEMENT_FINISH_WARSAW";
	public static string Finish_Warsaw2       = "GOOGLE_PLAY_ACHIEVEMENT_FINISH_WARSAW2";
	public static string OCD                  = "GOOGLE_PLAY_ACHIEVEMENT_OCD";
	public static string GoldDigger           = "GOOGLE_PLAY_ACHIEVEMENT_GOLDDIGGER";
	public static string MasterOfTheNotes     = "GOOGLE_PLAY_ACHIEVEMENT_MASTEROFTHENOTES";
	public static string GrandComposer        = "GOOGLE_PLAY_ACHIEVEMENT_GRANDCOMPOSER";
	public static string CCCCOMBO_BREAKER     = "GOOGLE_PLAY_ACHIEVEMENT_COMBO_BREAKER";
	public static string SaviourOfTheWorld    = "GOOGLE_PLAY_ACHIEVEMENT_SAVIOUROFTHEWORLD";
	public static string SaviourOfHumankind   = "GOOGLE_PLAY_ACHIEVEMENT_SAVIOUROFHUMANKIND";
	public static string FredericChopin       = "GOOGLE_PLAY_ACHIEVEMENT_FREDERICCHOPIN";
	public static string NotEvenAScratch      = "GOOGLE_PLAY_ACHIEVEMENT_NOTEVENASCRATCH";
	public static string DefeatFrederic       = "GOOGLE_PLAY_ACHIEVEMENT_DEFEATFREDERIC";
	public static string Win10GamesInMulti    = "GOOGLE_PLAY_ACHIEVEMENT_WIN10GAMESINMULTI";
	public static string TreeStarsTreeLevels  = "GOOGLE_PLAY_ACHIEVEMENT_TREESTARSTREELEVELS";
	public static string DefeatAllPeople      = "GOOGLE_PLAY_ACHIEVEMENT_DEFEATALLPEOPLE";
	public static string WinEveryStage        = "GOOGLE_PLAY_ACHIEVEMENT_WINEVERYSTAGE";

	/// <summary>
	/// Count is a fixed number, not computed from the fields. It matches the 25 IDs above and must
	/// be updated by hand whenever an ID is added or removed.
	/// </summary>
	public static int Count = 25;
}
