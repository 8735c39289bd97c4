/*
 * Holds the records for achievements and statistics, and wraps the Steam user-stats calls for a
 * single statistic. An Achievement_t only stores identity, text and two flags. A Statistic_t uses
 * its StatType to choose two things: which value field it caches and which Steam call it makes.
 * Int and Float are read and written through the user stat API, while GlobalInt and GlobalFloat
 * are only read, through the global stat API, into the wider long and double fields. Each Steam
 * call is keyed by statName.
 */
using System;
using UnityEngine;
using Steamworks;

[System.Serializable]
public class Achievement_t
{
    public AchievementID m_eId;
    public string m_strAchievementID;
    public string m_strName;
    public string m_strDescription;
    public bool m_bAchieved;
    public bool m_bLoaded;

    /// <summary>
    /// Both flags start false, and nothing in this class sets them later, so callers must mark an
    /// achievement as loaded or achieved themselves.
    /// </summary>
    public Achievement_t(AchievementID id, string achievementID, string name, string desc)
    {
        m_eId = id;
        m_strAchievementID = achievementID;
        m_strName = name;
        m_strDescription = desc;
        m_bAchieved = false;
        m_bLoaded = false;
    }
}

[System.Serializable]
public class Statistic_t
{
    public enum StatType { Int, Float, GlobalInt, GlobalFloat }
    public StatisticID id;
    public StatType statType;
    public string statName;
    public float floatValue;
    public double doubleValue;
    public int intValue;
    public long longValue;
    public bool m_bLoaded;

    /// <summary>
    /// Uses the enum member's name as the Steam stat name, so with this overload the StatisticID
    /// member must be spelled exactly as the stat is named on Steam.
    /// </summary>
    public Statistic_t(StatType statType, StatisticID statID) : this(statType, statID, statID.ToString())
    {
    }

    public Statistic_t(StatType statType, StatisticID statID, string name)
    {
        id = statID;
        statName = name;
        this.statType = statType;
        floatValue = 0f;
        doubleValue = 0;
        intValue = 0;
        longValue = 0;
    }


    /// <summary>
    /// Writes the cached field that matches the type and passes it to Steam, returning Steam's
    /// result. The two global types are read-only here, so the call only logs a warning and returns
    /// false. For a Float stat the int is widened to float, which is exact only up to 16,777,216.
    /// </summary>
    public bool SetStat(int value)
    {
        switch (statType)
        {
            case StatType.Int:
                intValue = value;
                return SteamUserStats.SetStat(statName, intValue);
            case StatType.Float:
                floatValue = value;
                return SteamUserStats.SetStat(statName, floatValue);
            default:
                if (DebuggerLog.GlobalLog)
                    Debug.LogWarning("Trying to set global statistic " + id);
                break;
        }

        return false;
    }

    public bool SetStat(float value)
    {
        switch (statType)
        {
            case StatType.Int:
                // Mathf.RoundToInt rounds halves to the even neighbour, so 2.5 stores 2 and 3.5
                // stores 4.
                intValue = Mathf.RoundToInt(value);
                return SteamUserStats.SetStat(statName, intValue);
            case StatType.Float:
                floatValue = value;
                return SteamUserStats.SetStat(statName, floatValue);
            default:
                if (DebuggerLog.GlobalLog)
                    Debug.LogWarning("Trying to set global statistic " + id);
                break;
        }

        return false;
    }

    /// <summary>
    /// Reads the stat from Steam straight into the cached field through the out argument and
    /// returns Steam's result. On failure the field is reset to 0, so a failed read never leaves a
    /// stale value behind.
    /// </summary>
    public bool GetStat()
    {
        bool result = false;
        switch (statType)
        {
            case StatType.Int:
                result = SteamUserStats.GetStat(statName, out intValue);
                if (!result)
                {
                    intValue = 0;
                    if (DebuggerLog.Platform)
                        Debug.Log(string.Format("Stat receive failed: {0}", id));
                }
                else if (DebuggerLog.Platform)
                    Debug.Log(string.Format("Stat received: {0}, value {1}", id, intValue));
                return result;
            case StatType.Float:
                result = SteamUserStats.GetStat(statName, out floatValue);
                if (!result)
                {

                    floatValue = 0;
                    if (DebuggerLog.Platform)
                        Debug.Log(string.Format("Stat receive failed: {0}", id));
                }
                else if (DebuggerLog.Platform)
                    Debug.Log(string.Format("Stat received: {0}, value {1}", id, floatValue));
                return result;

            case StatType.GlobalInt:
                // Global stats come back as 64-bit values, which is why they fill longValue and
                // doubleValue rather than the fields that SetStat writes.
                result = SteamUserStats.GetGlobalStat(statName, out longValue);
                if (!result)
                {
                    longValue = 0;
                    if (DebuggerLog.Platform)
                        Debug.Log(string.Format("Global stat receive failed: {0}", id));
                }
                else if (DebuggerLog.Platform)
                    Debug.Log(string.Format("Global stat received: {0}, value {1}", id, longValue));
                return result;
            case StatType.GlobalFloat:
                result = SteamUserStats.GetGlobalStat(statName, out doubleValue);
                if (!result)
                {
                    doubleValue = 0;
                    if (DebuggerLog.Platform)
                        Debug.Log(string.Format("Global stat receive failed: {0}", id));
                }
                else if (DebuggerLog.Platform)
                    Debug.Log(string.Format("Global stat received: {0}, value {1}", id, doubleValue));
                return result;
        }
        return result;
    }
}
