/*
 * Wraps the Steamworks user-stats API for a Unity game. It keeps local caches of achievements,
 * per-user statistics, global statistics and leaderboard handles, and routes Steam's asynchronous
 * replies back into those caches. Achievement changes and stat setters only change values on
 * Steam's side and raise m_bStoreStats; each LateUpdate call then retries StoreStats until it
 * succeeds. Requests park a one-shot delegate in a field, and the matching callback fills the
 * cache and fires that delegate through CallDelegate or CallLeaderboardDelegate. Leaderboards must
 * first be resolved by FindLeaderboards, which looks them up one at a time by enum name, and
 * ReportScore does nothing until that chain has finished.
 */
using UnityEngine;
using System.Collections.Generic;
using Steamworks;
using System;

public class SteamAchievementsStats
{
	/// <summary>
	/// Set to the running app id in CreateCallbacks; the callbacks compare incoming game ids with
	/// it so they can drop replies that belong to other games.
	/// </summary>
	private CGameID m_GameID;

	private bool m_bRequestedStats;
	private bool m_bStatsValid;
	/// <summary>
	/// Pending-write flag. Unlock, reset and the stat setters raise it, and LateUpdate clears it
	/// only when StoreStats returns true, so a failed store is tried again on the next call.
	/// </summary>
	private bool m_bStoreStats;

	protected Callback<UserStatsReceived_t> m_UserStatsReceived;
	protected CallResult<GlobalStatsReceived_t> m_GlobalStatsReceived;
	protected Callback<UserStatsStored_t> m_UserStatsStored;
	protected Callback<UserAchievementStored_t> m_UserAchievementStored;
	protected CallResult<LeaderboardFindResult_t> m_LeaderboardFindResult;
	protected CallResult<LeaderboardScoresDownloaded_t> m_LeaderboardScoresDownloaded;

	protected Platform steamPlatform;
	List<Achievement_t> m_Achievements;
	List<Statistic_t> m_localStatistics;
	List<Statistic_t> m_globalStatistics;
	/// <summary>
	/// Handles indexed by (int)LeaderboardID. OnLeaderboardFindResult fills them. ReportScore and
	/// the downloads read them, and the upload callback turns a handle back into its ID from its
	/// position in this array.
	/// </summary>
	protected SteamLeaderboard_t[] leaderboards = new SteamLeaderboard_t[Leaderboard.Count];

	private Action<LeaderboardID, LeaderboardScoreUploaded_t> onLeaderboardUplodedCallback;
	/// <summary>
	/// Keeps each upload's CallResult referenced, together with its call handle, until
	/// OnLeaderboardScoreUploaded removes the matching entry, so several uploads can be pending at
	/// once.
	/// </summary>
	private List<LeaderboardUploadedCallbackData> leaderboardUploadedCallbacksList = new List<LeaderboardUploadedCallbackData>();
	internal class LeaderboardUploadedCallbackData {
		internal CallResult<LeaderboardScoreUploaded_t> result;
		internal SteamAPICall_t apiCall;
	}

	private bool leaderboardsFound;
	/// <summary>
	/// Position in the lookup chain: it is both the next enum value to look up by name and the
	/// array slot where the next find result is written.
	/// </summary>
	private int leaderboardFindIndex;

	/// <summary>
	/// One-shot completion handlers; CallDelegate clears them before invoking, so each request's
	/// handler runs at most once.
	/// </summary>
	private Action<bool> GlobalStatsReceivedDelegate;
	private Action<bool> CurrentStatsReceivedDelegate;

	protected Action<List<LeaderboardEntry_t>> leaderboardScoresDownloaded;

	public SteamAchievementsStats (Platform platform)
	{
		steamPlatform = platform;
		// The lists and callback registrations are created only when Steam reports itself
		// initialized; otherwise these fields stay null.
		if (SteamManager.Initialized) {
			InitAchievements ();
			InitStats ();
			CreateCallbacks ();
		}
	}

	private void InitStats ()
	{
		m_localStatistics = new List<Statistic_t> ();

		// Creates one entry for each StatisticID from highest_combo through time_played inclusive.
		// The getters and setters index by (int)StatisticID, so slot i must hold the statistic
		// whose enum value is i.
		for ( StatisticID iter = StatisticID.highest_combo; iter <= StatisticID.time_played; iter++ ) {
			m_localStatistics.Add (new Statistic_t (Statistic_t.StatType.Int, iter));
		}
		m_globalStatistics = new List<Statistic_t> ();

		// Covers the same ID range but with the GlobalInt type, in a separate list so that global
		// totals never overwrite the player's own values.
		for ( StatisticID iter = StatisticID.highest_combo; iter <= StatisticID.time_played; iter++ ) {
			m_globalStatistics.Add (new Statistic_t (Statistic_t.StatType.GlobalInt, iter));
		}
	}
      
    private void InitAchievements()
    {
		int numAchievements = Achievements.Count;

		m_Achievements = new List<Achievement_t> ();

		for (int i = 0; i < numAchievements; i++) {
			// Steam API names are built from the index; for example, AchievementID 3 becomes
			// "ACHIEVEMENT_3". Name and description start empty and are filled in by
			// OnUserStatsReceived.
			m_Achievements.Add (new Achievement_t ((AchievementID)i, string.Format ("ACHIEVEMENT_{0}", i), string.Empty, string.Empty));
		}	           
    }	

	public void UnlockAchievement (AchievementID achievementID)
	{
		int achievementIndex = (int)achievementID;
		if(achievementIndex < 0 || achievementIndex >= m_Achievements.Count)
		{
			if(DebuggerLog.Platform) Debug.LogWarning("Unlock achievement index out of range: "+achievementIndex);
			return;
		}

		Achievement_t achievement = m_Achievements[(int)achievementID];
		// The cached flag is set before SetAchievement is called, so any later call for this ID
		// returns here without calling Steam, even when Steam did not accept the first call.
		if(achievement.m_bAchieved == true)
			return;

		achievement.m_bAchieved = true;

		bool status = SteamUserStats.SetAchievement (achievement.m_strAchievementID);
		if (status) {
			// The write only reaches the server when a later LateUpdate succeeds in StoreStats.
			m_bStoreStats = true;
		}
	}

	public void ResetAchievement (AchievementID achievementID)
	{
        Achievement_t achievement = m_Achievements[(int)achievementID];

        // The cached flag is cleared only after Steam accepts the clear, which keeps cache and
        // Steam in step.
        if (SteamUserStats.ClearAchievement (achievement.m_strAchievementID)) {
			achievement.m_bAchieved = false;
			m_bStoreStats = true;
		}
	}

	public void ProgressAchievement (AchievementID achievementID, uint currProgress, uint maxProgress)
	{
		Achievement_t achievement = m_Achievements[(int)achievementID];
		
		// Only triggers Steam's progress notification; neither the cache nor m_bStoreStats
		// changes.
		SteamUserStats.IndicateAchievementProgress (achievement.m_strAchievementID, currProgress, maxProgress);
	}

	private void CreateCallbacks ()
	{
		m_GameID = new CGameID (SteamUtils.GetAppID ());
		// Callback registrations receive every broadcast of their type, which is why their
		// handlers check the game id. CallResult objects receive only the reply to the handle
		// later passed to Set.
		m_UserStatsReceived = Callback<UserStatsReceived_t>.Create (OnUserStatsReceived);
		m_GlobalStatsReceived = CallResult<GlobalStatsReceived_t>.Create(OnGlobalStatsReceived);
		m_UserStatsStored = Callback<UserStatsStored_t>.Create (OnUserStatsStored);
		m_UserAchievementStored = Callback<UserAchievementStored_t>.Create (OnAchievementStored);
		m_LeaderboardFindResult = CallResult<LeaderboardFindResult_t>.Create (OnLeaderboardFindResult);
		m_LeaderboardScoresDownloaded = CallResult<LeaderboardScoresDownloaded_t>.Create (OnLeaderboardScoresDownloaded);
		m_bRequestedStats = false;
		m_bStatsValid = false;
	}

	private void OnLeaderboardScoreUploaded (LeaderboardScoreUploaded_t result, bool bIOFailure, SteamAPICall_t apiCall)
	{
		if(DebuggerLog.Platform) Debug.Log("OnLeaderboardScoreUploaded: "+bIOFailure);
		// The tracking entry is removed first, even on IO failure, so finished calls do not pile
		// up in the list.
		for (int i = 0; i < leaderboardUploadedCallbacksList.Count; i++) {
			if (leaderboardUploadedCallbacksList [i].apiCall.m_SteamAPICall == apiCall.m_SteamAPICall) {
				leaderboardUploadedCallbacksList.RemoveAt (i);
				break;
			}
		}
		if (bIOFailure) {
			return;
		}
		if(DebuggerLog.Platform) Debug.Log(string.Format( "OnLeaderboardScoreUploaded {0}, {1}, {2}, {3}, {4}, {5}", result.m_bScoreChanged, result.m_bSuccess, result.m_hSteamLeaderboard, result.m_nGlobalRankNew, result.m_nGlobalRankPrevious, result.m_nScore));
		// A nonzero m_bSuccess means Steam accepted the score. The handle is then searched for
		// linearly; for example, a handle stored in slot 2 is reported as (LeaderboardID)2.
		if (result.m_bSuccess != 0) {
			for (int i = 0; i < leaderboards.Length; i++) {
				if (leaderboards [i].m_SteamLeaderboard == result.m_hSteamLeaderboard.m_SteamLeaderboard) {
					if(DebuggerLog.Platform) Debug.Log ("Leaderboard found " + (LeaderboardID)i);
					if (onLeaderboardUplodedCallback != null) {
						onLeaderboardUplodedCallback ((LeaderboardID)i, result);
					}
					break;
				}
			}
		}
	}

	public void SetLeaderboardUploadedCallback(Action<LeaderboardID, LeaderboardScoreUploaded_t> callback) {
		onLeaderboardUplodedCallback = callback;
	}

	public bool LeaderboardsFound {
		get { 
			return leaderboardsFound;
		}
	}

	public void FindLeaderboards() {
		leaderboardFindIndex = 0;
		FindNextLeaderboard ();
	}

	public void FindNextLeaderboard() {
		// The lookup uses the enum name text, so each LeaderboardID name must match the board's
		// name on Steam. The reply arrives in OnLeaderboardFindResult.
		m_LeaderboardFindResult.Set (SteamUserStats.FindLeaderboard (((LeaderboardID)leaderboardFindIndex).ToString()));
	}

	public void OnLeaderboardFindResult(LeaderboardFindResult_t result, bool bIOFailure, SteamAPICall_t apiCall) {
		// When a board is not found, its slot keeps its previous handle, but the chain still moves
		// on to the next ID.
		if (result.m_bLeaderboardFound > 0) {
			leaderboards [leaderboardFindIndex] = result.m_hSteamLeaderboard;
		}
		leaderboardFindIndex++;
		// Example: with Leaderboard.Count of 3, the third result raises the index to 3, so the
		// chain ends and leaderboardsFound is set. Otherwise the next step is scheduled through
		// Unity's Invoke on steamPlatform after 0.02 seconds.
		if (leaderboardFindIndex < Leaderboard.Count) {
			steamPlatform.Invoke ("FindNextLeaderboards", 0.02f);
		} else {
			if(DebuggerLog.Platform) Debug.Log ("All leaderboards found");
			leaderboardsFound = true;
		}
	}

	public void RequestGlobalStats(Action<bool> onStatsReceived = null) {
		GlobalStatsReceivedDelegate = onStatsReceived;
		SteamAPICall_t requestResult = SteamUserStats.RequestGlobalStats (-1);
		if(DebuggerLog.Platform) Debug.Log("RequestGlobalStats: "+requestResult.m_SteamAPICall);
		m_GlobalStatsReceived.Set (requestResult);
		// A zero handle is treated as a request that never started: the stored delegate is cleared
		// and the caller's delegate is called directly with false.
		if (requestResult.m_SteamAPICall == 0) {
			GlobalStatsReceivedDelegate = null;
			if (onStatsReceived != null) {
				onStatsReceived (false);
			}
		}
	}

	public void CallDelegate(ref Action<bool> handler, bool status) {
		if (handler != null) {
			// The handler is copied and the field cleared before invoking. A callback that starts
			// a new request stores its new handler in the same field, and that handler is
			// therefore kept.
			Action<bool> callback = handler;
			handler = null;
			callback (status);
		}
	}

	void OnGlobalStatsReceived(GlobalStatsReceived_t pCallback, bool bIOFailure, SteamAPICall_t apiCall) {
		if(DebuggerLog.Platform) Debug.Log("OnGlobalStatsReceived: "+bIOFailure);
		if (!SteamManager.Initialized) {
			return;
		}
		// An IO failure reports false here, yet execution still continues to the game id check
		// below.
		if (bIOFailure) {
			if(DebuggerLog.Platform) Debug.LogWarning ("Stats receive failure");
			CallDelegate (ref GlobalStatsReceivedDelegate, false);
		}
		if ((ulong)m_GameID == pCallback.m_nGameID)
		{
            if (pCallback.m_eResult == EResult.k_EResultOK)
            {			                
                if (DebuggerLog.Platform) Debug.Log ("Received glboal stats from Steam\n");

				// Each global stat whose GetStat returns true is marked loaded; the getters below
				// return these cached values.
				foreach (Statistic_t stat in m_globalStatistics) {
					if (stat.GetStat ()) {
						stat.m_bLoaded = true;
					}
				}

				CallDelegate (ref GlobalStatsReceivedDelegate, true);
			}
			else {
                CallDelegate(ref GlobalStatsReceivedDelegate, false);
            }
		}
	}

	private void OnUserStatsReceived (UserStatsReceived_t pCallback)
	{
		if (!SteamManager.Initialized)
			return;
		
		// we may get callbacks for other games' stats arriving, ignore them
		if ((ulong)m_GameID == pCallback.m_nGameID)
		{
            if (pCallback.m_eResult == EResult.k_EResultOK)
            {			
                if (DebuggerLog.Platform) Debug.Log ("Received stats and achievements from Steam\n");
				m_bStatsValid = true;

				// load achievements
				foreach (Achievement_t ach in m_Achievements)
				{
					// GetAchievement writes the achieved state straight into the cached entry. The
					// name and description are fetched only the first time an entry loads.
					bool ret = SteamUserStats.GetAchievement(ach.m_strAchievementID, out ach.m_bAchieved);
					if (ret == true && ach.m_bLoaded == false)
					{
						ach.m_strName = SteamUserStats.GetAchievementDisplayAttribute(ach.m_strAchievementID, "name");
						ach.m_strDescription = SteamUserStats.GetAchievementDisplayAttribute(ach.m_strAchievementID, "desc");
						ach.m_bLoaded = true;
					}
					else
					{
						if(DebuggerLog.Platform) Debug.LogWarning("SteamUserStats.GetAchievement failed for Achievement " + ach.m_strAchievementID + "\nIs it registered in the Steam Partner site?");
					}
				}
				//  load local statistics
				foreach(Statistic_t localStat in m_localStatistics)
				{
					if(localStat.GetStat())
					{
						localStat.m_bLoaded = true;
					}
				}
				// This fires a handler only if RequestCurrentStats left one pending; requests made
				// through RequestUserStats have none.
				CallDelegate (ref CurrentStatsReceivedDelegate, true);
			}
			else {
				if (DebuggerLog.Platform) Debug.Log ("RequestStats - failed, " + pCallback.m_eResult);                
				CallDelegate (ref CurrentStatsReceivedDelegate, false);
			}
		}
	}

	private void OnUserStatsStored (UserStatsStored_t pCallback)
	{
		// we may get callbacks for other games' stats arriving, ignore them
		if ((ulong)m_GameID == pCallback.m_nGameID)
		{
			// An InvalidParam result means Steam reverted some stat values, so the cache must be
			// reloaded to match them.
			if (pCallback.m_eResult == EResult.k_EResultOK) {
				if (DebuggerLog.Platform) Debug.Log ("StoreStats - success");
			} else if (pCallback.m_eResult == EResult.k_EResultInvalidParam) {
                // One or more stats we set broke a constraint. They've been reverted,
                // and we should re-iterate the values now to keep in sync.
                if (DebuggerLog.Platform) Debug.Log("StoreStats - some failed to validate");
				// Fake up a callback here so that we re-load the values.
                UserStatsReceived_t callback = new UserStatsReceived_t();
				callback.m_eResult = EResult.k_EResultOK;
				callback.m_nGameID = (ulong)m_GameID;
				// The synthetic OK callback, stamped with this game's id, passes the checks in
				// OnUserStatsReceived and reloads every achievement and local stat. It also fires
				// CurrentStatsReceivedDelegate if one is still pending.
				OnUserStatsReceived (callback);
			} else {
				if (DebuggerLog.Platform) Debug.Log ("StoreStats - failed, " + pCallback.m_eResult);
			}
		}
	}
	
	private void OnAchievementStored (UserAchievementStored_t pCallback)
	{
		// we may get callbacks for other games' stats arriving, ignore them
		if ((ulong)m_GameID == pCallback.m_nGameID)
		{
			// A zero maximum marks an unlock notification; a nonzero maximum marks a progress
			// notification.
			if (pCallback.m_nMaxProgress == 0)
			{
				if(DebuggerLog.Platform) Debug.Log ("Achievement '" + pCallback.m_rgchAchievementName + "' unlocked!");
			}
			else
			{
                if (DebuggerLog.Platform) Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' progress callback, (" + pCallback.m_nCurProgress + "," + pCallback.m_nMaxProgress + ")");
            }
        }
	}

	public void RequestUserStats() {
		// No handler is stored; the reply comes through the m_UserStatsReceived callback
		// registration.
		SteamUserStats.RequestUserStats (SteamUser.GetSteamID ());
	}

	public void ReportScore (LeaderboardID id, int score, int[] data, ELeaderboardUploadScoreMethod uploadMethod = ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest) {
		// Returns silently until the lookup chain has finished, and also for IDs outside the
		// handle array.
		if (!leaderboardsFound) {
			return;
		}
		int leaderboardIndex = (int)id;
		if (leaderboardIndex < 0 || leaderboardIndex >= leaderboards.Length) {
			return;
		}
		if(DebuggerLog.Platform) Debug.Log (string.Format ("Upload score  {0}  to leaderboard {1}", score, id));

		// The payload is always three ints, and caller data overwrites them from the start. For
		// example, data {5} gives {5,187,204}, and a five-int array contributes only its first
		// three values.
		int[] dataArr = new int[] {170, 187, 204};
		if (data != null && data.Length > 0) {
			Array.Copy (data, dataArr, Mathf.Min (dataArr.Length, data.Length));
		}
		
		SteamAPICall_t result = SteamUserStats.UploadLeaderboardScore (leaderboards [(int)id], uploadMethod, score, dataArr, dataArr.Length);

		// Each upload gets its own CallResult, so concurrent uploads do not replace one another's
		// pending call.
		CallResult<LeaderboardScoreUploaded_t> leaderboardCallback = CallResult<LeaderboardScoreUploaded_t>.Create (OnLeaderboardScoreUploaded);
		leaderboardUploadedCallbacksList.Add (new LeaderboardUploadedCallbackData() { result = leaderboardCallback, apiCall = result});
		leaderboardCallback.Set (result);
	}

	public void SetStatsInt(StatisticID statID, int value, bool send = true) {
		// Writes through the cached entry and marks a store as pending; the upload happens in
		// LateUpdate.
		m_localStatistics [(int)statID].SetStat (value);
		m_bStoreStats = true;
	}

	public void SetStatsFloat(StatisticID statID, float value, bool send = true) {
		m_localStatistics [(int)statID].SetStat (value);		
		m_bStoreStats = true;
	}

	public long GetIntGlobalStat(StatisticID stat) {		
		// These getters return cached values from the last load and make no Steam call.
		return m_globalStatistics [(int)stat].longValue;
	}

	public int GetIntLocalStat(StatisticID stat) {
		return m_localStatistics [(int)stat].intValue;
	}

	public double GetFloatGlobalStat(StatisticID stat) {
		return m_globalStatistics [(int)stat].doubleValue;
	}

	public float GetFloatLocalStat(StatisticID stat) {
		return m_localStatistics [(int)stat].floatValue;
	}

	//-----------------------------------------------------------------------------
	// Purpose: Gets the current stats for the user
	//-----------------------------------------------------------------------------
	public void RequestCurrentStats(Action<bool> onStatsReceived) {
		// Replaces any handler still pending. If Steam refuses to start the request, the handler
		// immediately receives false.
		CurrentStatsReceivedDelegate = onStatsReceived;
		if (!SteamUserStats.RequestCurrentStats())
			CallDelegate (ref CurrentStatsReceivedDelegate, false);
	}

	public bool StoreStats() {
		return SteamUserStats.StoreStats ();
	}

	//  leadeboards
	public void DownloadLeaderboardEntries(LeaderboardID leaderboardID, int rangeStart, int rangeEnd, Action<List<LeaderboardEntry_t>> onLeaderboardDownloaded) {
		// The handler field is shared by both download methods, so a second download started
		// before the first completes replaces the first caller's callback.
		leaderboardScoresDownloaded = onLeaderboardDownloaded;
        // With the around-user mode, the range is relative to the player's rank; for example,
        // -2..2 asks for up to five rows centred on the player. The Full variant below uses
        // absolute ranks such as 1..10.
        SteamAPICall_t result = SteamUserStats.DownloadLeaderboardEntries(leaderboards[(int)leaderboardID],
                                                                      ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser,
                                                                      rangeStart, rangeEnd);

        m_LeaderboardScoresDownloaded.Set(result);
	}

	public void DownloadLeaderboardEntriesFull(LeaderboardID leaderboardID, int rangeStart, int rangeEnd, Action<List<LeaderboardEntry_t>> onLeaderboardDownloaded) {
		leaderboardScoresDownloaded = onLeaderboardDownloaded;
		SteamAPICall_t result = SteamUserStats.DownloadLeaderboardEntries(leaderboards[(int)leaderboardID],
		                                                                  ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal,
		                                                                  rangeStart, rangeEnd);
		
		m_LeaderboardScoresDownloaded.Set(result);
	}

	private void OnLeaderboardScoresDownloaded(LeaderboardScoresDownloaded_t pCallback, bool bIOFailure, SteamAPICall_t apiCall) {
		if(DebuggerLog.Platform) Debug.Log("OnLeaderboardScoresDownloaded: "+bIOFailure);
		if (bIOFailure) {
			// On IO failure, an empty list is delivered, so the caller still hears back.
			CallLeaderboardDelegate (ref leaderboardScoresDownloaded, new List<LeaderboardEntry_t>());
			return;
		}
		List<LeaderboardEntry_t> lbList = new List<LeaderboardEntry_t>();
		// Entries that fail to read are skipped, so the list can be shorter than m_cEntryCount.
		// The 32-int detail buffer is filled but not returned.
		for (int i = 0; i < pCallback.m_cEntryCount; i++) {
            int[] detail = new int[32];
            LeaderboardEntry_t entry = new LeaderboardEntry_t();

            if (SteamUserStats.GetDownloadedLeaderboardEntry(pCallback.m_hSteamLeaderboardEntries, i, out entry, detail, 32)) {
                lbList.Add(entry);
            } else {
                if (DebuggerLog.Platform) Debug.LogWarning("Entry failed " + i);
            }
        }
		CallLeaderboardDelegate (ref leaderboardScoresDownloaded, lbList);
	}

	public void CallLeaderboardDelegate(ref Action<List<LeaderboardEntry_t>> handler, List<LeaderboardEntry_t> list) {
		if (handler != null) {
			Action<List<LeaderboardEntry_t>> callback = handler;
			handler = null;
			callback (list);
		}
	}

	public void LateUpdate()
	{
		// A failed StoreStats leaves the flag set, so the store is attempted again on every call
		// until Steam accepts it.
		if (m_bStoreStats) {
			if (StoreStats()) {
				m_bStoreStats = false;
			}
		}
	}
}
