/*
 * Acts as the single entry point from game code to Steam, with Google Play calls for Android
 * alongside. Current finds a Platform already in the scene or builds one. InitializePlatform runs
 * once: it picks the host object and calls Initialize, which creates the four Steam helper objects
 * and starts the user-stats and leaderboard requests. Almost every public method then delegates to
 * those helpers, so they all depend on Initialize having run while SteamManager was initialized.
 * LateUpdate pumps the achievements-and-stats helper each frame after that.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;
using Steamworks;

public class Platform : MonoBehaviour
{
    public const string SAVEGAME_FILENAME = "Frederic.sav";

    private Steamworks.CGameID m_GameID;

    private SteamAchievementsStats steamAchievementsStats;
    private SteamCloud steamCloud;
    private SteamNetwork steamNetwork;
    private SteamUtilities steamUtilities;

    /// <summary>
    /// Game version
    /// </summary>
    private int gameVersion = 1;

    public static Platform _platform = null;

    /// <summary>
    /// Looks up the instance lazily. The first read searches the scene with FindObjectOfType and
    /// creates a Platform only if none exists; later reads return the cached reference.
    /// </summary>
    public static Platform Current
    {
        get
        {
            if (_platform == null)
            {
                _platform = FindObjectOfType<Platform>();

                if (_platform == null)
                    _platform = CreatePlatform();
            }
            return _platform;
        }
    }

    /// <summary>
    /// Chooses the host object in this order: the object passed to InitializePlatform, then a scene
    /// object named "Saver", then a new object named "Platform". Only that newly made object is
    /// marked DontDestroyOnLoad. SteamManager is ensured on the same object before the Platform
    /// component is added.
    /// </summary>
    private static Platform CreatePlatform()
    {
        GameObject go = hintGameObject;

        if (go == null)
        {
            go = GameObject.Find("Saver");

            if (go == null)
            {
                go = new GameObject("Platform");
                GameObject.DontDestroyOnLoad(go);
            }
        }

        SteamManager.CreateInstanceIfNecessary(go);
        return go.AddComponent<Platform>();
    }

    private static GameObject hintGameObject;
    private static bool _platformInitialized = false;

    public static void InitializePlatform(GameObject hintGameObject)
    {
        if (!_platformInitialized)
        {
            // The hint must be stored before Current is read, because CreatePlatform reads it. If
            // a Platform already exists in the scene, the hint is ignored.
            Platform.hintGameObject = hintGameObject;
            // Set before Initialize, so any later InitializePlatform call does nothing, even if
            // Steam was not ready the first time.
            _platformInitialized = true;
            Current.Initialize();
        }
    }

    public int GetVersion()
    {
        return gameVersion;
    }

    public SteamAchievementsStats AchievementsStats
    {
        get { return steamAchievementsStats; }
    }

    public SteamCloud Cloud
    {
        get { return steamCloud; }
    }

    public SteamNetwork Network
    {
        get { return steamNetwork; }
    }

    public SteamUtilities Utilities
    {
        get { return steamUtilities; }
    }

    /// <summary>
    /// Инициализация платформы.
    /// Следует вызывать только после инициализации SteamManager.
    /// </summary>
    public void Initialize(Action<bool> initComplete = null)
    {
        // When Steam is not initialized, no helper is created and their fields stay null, so calls
        // that delegate to them throw NullReferenceException. initComplete still runs and receives
        // false.
        if (SteamManager.Initialized)
        {
            if (DebuggerLog.Platform)
                Debug.Log("SteamPlatform.Initialize()");

            steamAchievementsStats = new SteamAchievementsStats(this);
            steamCloud = new SteamCloud();
            steamNetwork = new SteamNetwork();
            steamUtilities = new SteamUtilities();

            steamAchievementsStats.RequestUserStats();
            steamAchievementsStats.FindLeaderboards();
        }

        if (initComplete != null)
            initComplete(SteamManager.Initialized);
    }

    private bool IsWindows7or8(out bool isWindows7)
    {
        isWindows7 = false;

        return false;
    }

    public void FindNextLeaderboards()
    {
        steamAchievementsStats.FindNextLeaderboard();
    }

    #region IPlatform

    /// <summary>
    /// Fixed to Steam, so IsPlatform is true only for GamePlatform.Steam.
    /// </summary>
    public GamePlatform GamePlatform
    {
        get { return GamePlatform.Steam; }
    }

    public bool IsPlatform(GamePlatform platform)
    {
        return GamePlatform == platform;
    }

    public void Shutdown()
    {
    }

    public void Authenticate(Action<bool> authComplete = null)
    {
    }

    public void UnlockAchievement(AchievementID achievementID)
    {
        steamAchievementsStats.UnlockAchievement(achievementID);
    }

    /// <summary>
    /// Unlock achievements on Google Play.
    /// </summary>
    /// <param name="achievementId">Achievements google play ID.</param>
    public void UnlockGooglePlayAchievement(string achievementId)
    {
        // Runs only on Android; on other platforms the call does nothing. A progress of 100
        // reports the achievement as fully complete, and the callback only logs whether the report
        // succeeded.
        if (Application.platform == RuntimePlatform.Android)
        {
            Social.ReportProgress(achievementId, 100, (success) => {
                Debug.LogWarningFormat("Unlocking achievement: {0} // {1}", achievementId, success);

            });
        }
    }

    public void ResetAchievement(AchievementID achievementID)
    {
        steamAchievementsStats.ResetAchievement(achievementID);
    }

    public void ProgressAchievement(AchievementID achievementID, uint currProgress, uint maxProgress)
    {
        steamAchievementsStats.ProgressAchievement(achievementID, currProgress, maxProgress);
    }

    public void ShowLeaderboards()
    {
        // Opens the Steam overlay dialog named "Achievements".
        SteamFriends.ActivateGameOverlay("Achievements");
    }

    public bool IsFileExists(string filePath)
    {
        return System.IO.File.Exists(filePath);
    }

    /// <summary>
    /// Reads and writes go straight to local disk through System.IO, while delete, move and copy
    /// below go through SteamCloud. Both always return true, because a failing File call throws
    /// instead of returning.
    /// </summary>
    public bool ReadFile(string filePath, out byte[] data)
    {
        data = System.IO.File.ReadAllBytes(filePath);
        return true;
    }

    public bool WriteFile(string filePath, byte[] data)
    {
        System.IO.File.WriteAllBytes(filePath, data);
        return true;
    }

    public void DeleteFile(string filePath)
    {
        steamCloud.DeleteFile(filePath);
    }

    public void MoveFile(string srcFilePath, string dstFilePath)
    {
        steamCloud.MoveFile(srcFilePath, dstFilePath);
    }

    public void CopyFile(string srcFilePath, string dstFilePath)
    {
        steamCloud.CopyFile(srcFilePath, dstFilePath);
    }

    public void RequestCurrentStats(Action<bool> onStatsReceived = null)
    {
        steamAchievementsStats.RequestCurrentStats(onStatsReceived);
    }

    public void RequestGlobalStats(Action<bool> onStatsReceived = null)
    {
        steamAchievementsStats.RequestGlobalStats(onStatsReceived);
    }

    public int GetIntUserStat(StatisticID stat)
    {
        return steamAchievementsStats.GetIntLocalStat(stat);
    }

    public long GetIntGloblStat(StatisticID stat)
    {
        return steamAchievementsStats.GetIntGlobalStat(stat);
    }

    public float GetFloatUserStat(StatisticID stat)
    {
        return steamAchievementsStats.GetFloatLocalStat(stat);
    }

    public double GetFloatGloblStat(StatisticID stat)
    {
        return steamAchievementsStats.GetFloatGlobalStat(stat);
    }

    public void SetStatsFloat(StatisticID statID, float value, bool send = true)
    {
        steamAchievementsStats.SetStatsFloat(statID, value, send);
    }

    public void SetStatsInt(StatisticID statID, int value, bool send = true)
    {
        steamAchievementsStats.SetStatsInt(statID, value, send);
    }

    public bool StoreStats()
    {
        return steamAchievementsStats.StoreStats();
    }

    /// <summary>
    /// Always 0; no language is read from the platform.
    /// </summary>
    public int Language
    {
        get { return 0; }
    }

    /// <summary>
    /// forceUpdate chooses between replacing the stored score and Steam's keep-best method, which
    /// keeps the stored score when it is better than the new one.
    /// </summary>
    public void ReportScore(LeaderboardID leaderboard, int score, int[] data, bool forceUpdate = false)
    {
        if (forceUpdate)
        {
            steamAchievementsStats.ReportScore(leaderboard, score, data, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodForceUpdate);
        }
        else
        {
            steamAchievementsStats.ReportScore(leaderboard, score, data, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest);
        }
    }

    /// <summary>
    /// Unlike UnlockGooglePlayAchievement, this does not check for Android before calling
    /// Social.ReportScore; the callback logs only the success flag.
    /// </summary>
    public void ReportGooglePlayScore(string leaderboard, int score)
    {
        Social.ReportScore(score, leaderboard, (success) => {
            Debug.LogWarning("Reporting score to leaderboard: " + success);
        });
    }

    /// <summary>
    /// isFull selects the helper's Full download variant; both variants receive the same range and
    /// callback.
    /// </summary>
    public void DownloadLeaderboardEntries(LeaderboardID leaderboardID, int rangeStart, int rangeEnd, bool isFull, Action<List<LeaderboardEntry_t>> onLeaderboardDownloaded = null)
    {
        if (isFull)
        {
            steamAchievementsStats.DownloadLeaderboardEntriesFull(leaderboardID, rangeStart, rangeEnd, onLeaderboardDownloaded);
        }
        else
        {
            steamAchievementsStats.DownloadLeaderboardEntries(leaderboardID, rangeStart, rangeEnd, onLeaderboardDownloaded);
        }
    }

    public bool LeaderboardsFound
    {
        get { return steamAchievementsStats.LeaderboardsFound; }
    }

    public void SetLeaderboardUploadedCallback(Action<LeaderboardID, LeaderboardScoreUploaded_t> callback)
    {
        steamAchievementsStats.SetLeaderboardUploadedCallback(callback);
    }

    public bool IsOverlayActive()
    {
        return steamUtilities.IsOverlayActive;
    }

    public string SaveGameFileName
    {
        // Combines Unity's per-user persistent data folder with the fixed file name, so the folder
        // differs by device and OS but the file name does not.
        get { return Path.Combine(Application.persistentDataPath, SAVEGAME_FILENAME); }
    }

    #endregion

    /// <summary>
    /// Runs only after InitializePlatform has been called and while Steam is up, so the stats
    /// helper is pumped after every frame's Update.
    /// </summary>
    private void LateUpdate()
    {
        if (SteamManager.Initialized && _platformInitialized)
        {
            steamAchievementsStats.LateUpdate();
        }
    }
}
