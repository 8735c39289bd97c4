using UnityEngine;
using System.Collections;
using Steamworks;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Polls MultiplayerManager until the lobby data for one Steam user is validated, or gives up after
/// 15 s.
/// </summary>
public class OpponentPanel : MonoBehaviour
{
    private ulong steamId;
    private MultiplayerManager multiManager;
    private bool isPlaying;

    public bool IsPlaying
    {
        get { return this.isPlaying; }
    }

    /// <summary>
    /// Wrapper method to call the coroutine to start getting data from the currently chosen player.
    /// </summary>
    /// <param name="steamId">The user's identification to users SteamID, which is what steam returns.</param>
    public void WaitForOpponentData(ulong steamId, MultiplayerManager manager)
    {
        // Starts at once, so this object must be active or Unity will refuse the coroutine.
        this.multiManager = manager;
        this.steamId = steamId;
        this.StartCoroutine("WaitForData");
    }
    /// <summary>
    /// Wrapper method to stop the coroutine that is getting data from the currently chosen player.
    /// </summary>
    public void StopWaitingForOpponentData()
    {
        // Stops by name, matching the string overload used to start it.
        this.StopCoroutine("WaitForData");
        this.isPlaying = false;
    }

    /// <summary>
    /// Coroutine that asks the MultiplayerManager for the the user's SteamID that we are hosting or clicked on to join.
    /// </summary>
    /// <returns></returns>
    private IEnumerator WaitForData()
    {
        // Get time and SteamUserID.
        CSteamID _steamID = new CSteamID(steamId);
        this.isPlaying = true;
        float startTime = Time.realtimeSinceStartup;

        // Loop until we get the new data refreshed and validated
        bool exit = false;
        // Checks once per frame. The 15 s limit uses real time, so pausing through timeScale does
        // not extend it.
        do
        {
            // Refresh new data and check is date refresh is valid or not.
            exit = multiManager.RefreshAndValidateLobbyMember(_steamID);

            // Check for time in case Steam gets buggy or something bad happened while fetching new data from his/her account.
            // In that case let's interrupt.
            float currTime = Time.realtimeSinceStartup - startTime;
            if (currTime > 15.0f)
            {
                if (DebuggerLog.GlobalLog) { Debug.LogError("TimeOut! Failed to refresh lobby member!"); }
                multiManager.LeaveLobby(false);
                break;
            }

            if (!exit)
            {
                // Yield return instruction for this coroutine while we refresh data.
                yield return null;
            }
        }
        while (!exit);

        // Coroutine ended, set the flag and let the MultiplayerManager know this coroutine has ended.
        this.isPlaying = false;
        // Called after a timeout as well as on success.
        multiManager.OnOpponentDataReceived(steamId);
    }
}
