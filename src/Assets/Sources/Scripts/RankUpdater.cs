/*
 * Keeps the saved skill rank and skill score in Saver in step with the Steam Skill leaderboard and
 * raises RankUpdated with the values. Upload results and downloaded entries follow the same rule:
 * a zero from Steam falls back to the saved value, and only positive values are stored. Listeners
 * receive the rank, the skill and a comparison value.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public delegate void RankUpdatedEventHandler(int rank, int skill, int isGreater);

public class RankUpdater : MonoBehaviour
{
    public event RankUpdatedEventHandler RankUpdated;

    private static RankUpdater instance;

    public static RankUpdater Instance
    {
        get
        {
            if (instance == null)
            {
                // The instance is found by a scene search on first use and reused until that
                // object is destroyed.
                instance = FindObjectOfType<RankUpdater>();
            }
            return instance;
        }
    }

    public void OnRankUpdated(int rank, int skill, int isGreater)
    {
        if (null != this.RankUpdated) { RankUpdated(rank, skill, isGreater); }
    }

    void OnLeaderboardUploaded(LeaderboardID leaderboardID, Steamworks.LeaderboardScoreUploaded_t leaderboard)
    {
        if (leaderboardID == LeaderboardID.Skill && (0 != leaderboard.m_bSuccess))
        {
            // Proceeds when no rank has been saved yet, or when Steam reports that the score
            // changed.
            if (Saver.Instance.LastRank < 0 ||
              (Saver.Instance.LastRank >= 0 && (0 != leaderboard.m_bScoreChanged)))
            {
                // Negative when the new global rank number is smaller; for example, new 5 against
                // previous 8 gives -1, a higher placement.
                int rankCompareResult = leaderboard.m_nGlobalRankNew.CompareTo(leaderboard.m_nGlobalRankPrevious);

                int skill = (0 == leaderboard.m_nScore) ? Saver.Instance.LastSkill : leaderboard.m_nScore;
                if (skill > 0) { Saver.Instance.LastSkill = skill; }

                int rank = (0 == leaderboard.m_nGlobalRankNew) ? Saver.Instance.LastRank : leaderboard.m_nGlobalRankNew;
                if (rank > 0) { Saver.Instance.LastRank = rank; }
                
                // Save changes to hd.
                Saver.Instance.CommitPrefs(true);

                OnRankUpdated(rank, skill, rankCompareResult);
            }
        }
    }

    private void DownloadLeaderboards()
    {
        // Update rank and skill label values.
        this.OnRankUpdated(Saver.Instance.LastRank, Saver.Instance.LastSkill, 0);

        // Below the minimum game count, only the saved values are reported and no download is
        // requested.
        if (Saver.Instance.MultiplayerGames >= Saver.MIN_MULTIPLAYER_GAMES)
        {
            Platform.Current.DownloadLeaderboardEntries(LeaderboardID.Skill, 0, 0, false, OnLeaderboardDownloaded);
        }
    }
    protected void OnLeaderboardDownloaded(List<Steamworks.LeaderboardEntry_t> entries)
    {
        foreach (Steamworks.LeaderboardEntry_t entry in entries)
        {
            // Only the entry belonging to the signed-in Steam user updates the saved values; other
            // entries are ignored.
            if (entry.m_steamIDUser.m_SteamID == Steamworks.SteamUser.GetSteamID().m_SteamID)
            {
                // Calculate skill value.
                int skill = (0 == entry.m_nScore) ? Saver.Instance.LastSkill : entry.m_nScore;
                if (skill > 0) { Saver.Instance.LastSkill = skill; }

                // Calculate rank value.
                int rank = (0 == entry.m_nGlobalRank) ? Saver.Instance.LastRank : entry.m_nGlobalRank;
                if (rank > 0) { Saver.Instance.LastRank = rank; }

                // Update rank and skill label values.
                this.OnRankUpdated(rank, skill, 0);
            }
        }
    }
}
