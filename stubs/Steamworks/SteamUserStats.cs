// Stand-in for Steamworks.NET and the Steam client: stats, achievements and leaderboards of the one local user (the global figures are that user's).
using System;
using System.Collections.Generic;

namespace Steamworks {
    public static class SteamUserStats {
        static Dictionary<ulong, LeaderboardEntry_t[]> downloadedEntries = new Dictionary<ulong, LeaderboardEntry_t[]>();
        static Dictionary<ulong, int[][]> downloadedDetails = new Dictionary<ulong, int[][]>();
        static ulong lastDownload;

        static UserStatsStore Store {
            get { return LocalClient.Running ? LocalClient.Store : null; }
        }

        /// <summary>Names go into the tab-separated file: no tabs or line breaks.</summary>
        static bool ValidName(string name) {
            return !string.IsNullOrEmpty(name) && name.IndexOfAny(new[] { '\t', '\r', '\n' }) < 0;
        }

        // Stats and achievements

        /// <summary>Queues UserStatsReceived_t (OK) for the local user.</summary>
        public static bool RequestCurrentStats() {
            if (Store == null) {
                return false;
            }
            CallbackQueue.Post(new UserStatsReceived_t { m_nGameID = LocalClient.GameId, m_eResult = EResult.k_EResultOK });
            return true;
        }

        /// <summary>Queues UserStatsReceived_t: OK for the local user, Fail for anyone else (there is no one else).</summary>
        public static SteamAPICall_t RequestUserStats(CSteamID steamIDUser) {
            if (Store == null) {
                return new SteamAPICall_t();
            }
            EResult result = steamIDUser == LocalClient.User ? EResult.k_EResultOK : EResult.k_EResultFail;
            return CallbackQueue.Call(new UserStatsReceived_t { m_nGameID = LocalClient.GameId, m_eResult = result });
        }

        /// <summary>A stat never set reads 0; a stat set as float cannot be read as int.</summary>
        public static bool GetStat(string pchName, out int pData) {
            pData = 0;
            UserStatsStore.Stat stat;
            if (Store == null || !ValidName(pchName)) {
                return false;
            }
            if (!Store.Stats.TryGetValue(pchName, out stat)) {
                return true;
            }
            if (stat.IsFloat) {
                return false;
            }
            pData = stat.IntValue;
            return true;
        }

        public static bool GetStat(string pchName, out float pData) {
            pData = 0f;
            UserStatsStore.Stat stat;
            if (Store == null || !ValidName(pchName)) {
                return false;
            }
            if (!Store.Stats.TryGetValue(pchName, out stat)) {
                return true;
            }
            if (!stat.IsFloat) {
                return false;
            }
            pData = stat.FloatValue;
            return true;
        }

        /// <summary>The first set of a stat fixes its kind (int or float); kept in memory until StoreStats.</summary>
        public static bool SetStat(string pchName, int nData) {
            UserStatsStore.Stat stat;
            if (Store == null || !ValidName(pchName)) {
                return false;
            }
            if (!Store.Stats.TryGetValue(pchName, out stat)) {
                stat = new UserStatsStore.Stat();
                Store.Stats[pchName] = stat;
            } else if (stat.IsFloat) {
                return false;
            }
            stat.IntValue = nData;
            return true;
        }

        public static bool SetStat(string pchName, float fData) {
            UserStatsStore.Stat stat;
            if (Store == null || !ValidName(pchName)) {
                return false;
            }
            if (!Store.Stats.TryGetValue(pchName, out stat)) {
                stat = new UserStatsStore.Stat { IsFloat = true };
                Store.Stats[pchName] = stat;
            } else if (!stat.IsFloat) {
                return false;
            }
            stat.FloatValue = fData;
            return true;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved) {
            pbAchieved = false;
            if (Store == null || !ValidName(pchName)) {
                return false;
            }
            pbAchieved = Store.Achievements.ContainsKey(pchName);
            return true;
        }

        /// <summary>Unlocks now; StoreStats then queues UserAchievementStored_t for it.</summary>
        public static bool SetAchievement(string pchName) {
            if (Store == null || !ValidName(pchName)) {
                return false;
            }
            if (!Store.Achievements.ContainsKey(pchName)) {
                Store.Achievements[pchName] = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                Store.NewUnlocks.Add(pchName);
            }
            return true;
        }

        public static bool ClearAchievement(string pchName) {
            if (Store == null || !ValidName(pchName)) {
                return false;
            }
            Store.Achievements.Remove(pchName);
            Store.NewUnlocks.Remove(pchName);
            return true;
        }

        /// <summary>Queues UserAchievementStored_t with the progress; false if the achievement is already unlocked.</summary>
        public static bool IndicateAchievementProgress(string pchName, uint nCurProgress, uint nMaxProgress) {
            if (Store == null || !ValidName(pchName) || Store.Achievements.ContainsKey(pchName)) {
                return false;
            }
            CallbackQueue.Post(new UserAchievementStored_t {
                m_nGameID = LocalClient.GameId,
                m_rgchAchievementName = pchName,
                m_nCurProgress = nCurProgress,
                m_nMaxProgress = nMaxProgress
            });
            return true;
        }

        /// <summary>There is no partner-site schema here: "name" is the achievement's API name, anything else is empty.</summary>
        public static string GetAchievementDisplayAttribute(string pchName, string pchKey) {
            if (Store == null || !ValidName(pchName)) {
                return string.Empty;
            }
            return pchKey == "name" ? pchName : string.Empty;
        }

        /// <summary>Writes the file, then queues UserStatsStored_t (OK, or Fail if the file cannot be written) and UserAchievementStored_t for each achievement unlocked since the last store.</summary>
        public static bool StoreStats() {
            if (Store == null) {
                return false;
            }
            bool saved = Store.Save();
            CallbackQueue.Post(new UserStatsStored_t {
                m_nGameID = LocalClient.GameId,
                m_eResult = saved ? EResult.k_EResultOK : EResult.k_EResultFail
            });
            if (saved) {
                foreach (string name in Store.NewUnlocks) {
                    CallbackQueue.Post(new UserAchievementStored_t { m_nGameID = LocalClient.GameId, m_rgchAchievementName = name });
                }
                Store.NewUnlocks.Clear();
            }
            return true;
        }

        /// <summary>Queues GlobalStatsReceived_t (OK); the global stats are the local user's.</summary>
        public static SteamAPICall_t RequestGlobalStats(int nHistoryDays) {
            if (Store == null) {
                return new SteamAPICall_t();
            }
            return CallbackQueue.Call(new GlobalStatsReceived_t { m_nGameID = LocalClient.GameId, m_eResult = EResult.k_EResultOK });
        }

        public static bool GetGlobalStat(string pchStatName, out long pData) {
            int value;
            bool ok = GetStat(pchStatName, out value);
            pData = value;
            return ok;
        }

        public static bool GetGlobalStat(string pchStatName, out double pData) {
            float value;
            bool ok = GetStat(pchStatName, out value);
            pData = value;
            return ok;
        }

        // Leaderboards

        /// <summary>Queues LeaderboardFindResult_t; a board missing from the file is created.</summary>
        public static SteamAPICall_t FindLeaderboard(string pchLeaderboardName) {
            if (Store == null) {
                return new SteamAPICall_t();
            }
            LeaderboardFindResult_t result = new LeaderboardFindResult_t();
            if (ValidName(pchLeaderboardName)) {
                result.m_hSteamLeaderboard = new SteamLeaderboard_t(Store.HandleOf(Store.FindOrCreateBoard(pchLeaderboardName)));
                result.m_bLeaderboardFound = 1;
            }
            return CallbackQueue.Call(result);
        }

        /// <summary>Records the local user's score (KeepBest: the better one; ForceUpdate: this one), writes the file and queues LeaderboardScoreUploaded_t.</summary>
        public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardUploadScoreMethod eLeaderboardUploadScoreMethod, int nScore, int[] pScoreDetails, int cScoreDetailsCount) {
            if (Store == null) {
                return new SteamAPICall_t();
            }
            LeaderboardScoreUploaded_t result = new LeaderboardScoreUploaded_t { m_hSteamLeaderboard = hSteamLeaderboard, m_nScore = nScore };
            UserStatsStore.Board board = Store.BoardOf(hSteamLeaderboard);
            if (board != null) {
                ulong user = LocalClient.User.m_SteamID;
                int[] details = new int[pScoreDetails == null ? 0 : Math.Max(0, Math.Min(cScoreDetailsCount, pScoreDetails.Length))];
                if (details.Length > 0) {
                    Array.Copy(pScoreDetails, details, details.Length);
                }
                int previous = board.IndexOf(user);
                result.m_nGlobalRankPrevious = previous + 1;
                if (previous < 0) {
                    board.Entries.Add(new UserStatsStore.Entry { User = user, Score = nScore, Details = details });
                    result.m_bScoreChanged = 1;
                } else {
                    UserStatsStore.Entry entry = board.Entries[previous];
                    bool keepOld = eLeaderboardUploadScoreMethod == ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest && entry.Score >= nScore;
                    if (!keepOld) {
                        result.m_bScoreChanged = (byte)(entry.Score != nScore ? 1 : 0);
                        entry.Score = nScore;
                        entry.Details = details;
                    }
                }
                board.Sort();
                result.m_nGlobalRankNew = board.IndexOf(user) + 1;
                result.m_bSuccess = (byte)(Store.Save() ? 1 : 0);
            }
            return CallbackQueue.Call(result);
        }

        /// <summary>Takes the entries asked for (ranks start..end, or places start..end around the local user) and queues LeaderboardScoresDownloaded_t.</summary>
        public static SteamAPICall_t DownloadLeaderboardEntries(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardDataRequest eLeaderboardDataRequest, int nRangeStart, int nRangeEnd) {
            if (Store == null) {
                return new SteamAPICall_t();
            }
            List<LeaderboardEntry_t> entries = new List<LeaderboardEntry_t>();
            List<int[]> details = new List<int[]>();
            UserStatsStore.Board board = Store.BoardOf(hSteamLeaderboard);
            if (board != null) {
                int first, last;
                if (eLeaderboardDataRequest == ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser) {
                    int user = board.IndexOf(LocalClient.User.m_SteamID);
                    first = user < 0 ? 0 : user + nRangeStart;
                    last = user < 0 ? -1 : user + nRangeEnd;
                } else {
                    first = nRangeStart - 1;
                    last = nRangeEnd - 1;
                }
                first = Math.Max(first, 0);
                last = Math.Min(last, board.Entries.Count - 1);
                for (int i = first; i <= last; i++) {
                    UserStatsStore.Entry entry = board.Entries[i];
                    entries.Add(new LeaderboardEntry_t {
                        m_steamIDUser = new CSteamID(entry.User),
                        m_nGlobalRank = i + 1,
                        m_nScore = entry.Score,
                        m_cDetails = entry.Details.Length
                    });
                    details.Add((int[])entry.Details.Clone());
                }
            }
            lastDownload++;
            downloadedEntries[lastDownload] = entries.ToArray();
            downloadedDetails[lastDownload] = details.ToArray();
            return CallbackQueue.Call(new LeaderboardScoresDownloaded_t {
                m_hSteamLeaderboard = hSteamLeaderboard,
                m_hSteamLeaderboardEntries = new SteamLeaderboardEntries_t(lastDownload),
                m_cEntryCount = entries.Count
            });
        }

        /// <summary>Fills entry index of a download, and up to cDetailsMax of its details.</summary>
        public static bool GetDownloadedLeaderboardEntry(SteamLeaderboardEntries_t hSteamLeaderboardEntries, int index, out LeaderboardEntry_t pLeaderboardEntry, int[] pDetails, int cDetailsMax) {
            pLeaderboardEntry = new LeaderboardEntry_t();
            LeaderboardEntry_t[] entries;
            if (!downloadedEntries.TryGetValue(hSteamLeaderboardEntries.m_SteamLeaderboardEntries, out entries) || index < 0 || index >= entries.Length) {
                return false;
            }
            pLeaderboardEntry = entries[index];
            if (pDetails != null) {
                int[] details = downloadedDetails[hSteamLeaderboardEntries.m_SteamLeaderboardEntries][index];
                Array.Copy(details, pDetails, Math.Max(0, Math.Min(Math.Min(cDetailsMax, pDetails.Length), details.Length)));
            }
            return true;
        }
    }
}
