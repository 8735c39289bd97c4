/*
 * Counts real seconds while active and, once the count reaches timeOut, raises onLobbyTimer with
 * the timer's type and stops. The owner must call Tick every frame for time to advance; Start arms
 * it and Stop halts it without firing.
 */
using UnityEngine;

public class LobbyTimer
{
    public LobbyTimerType type;
    public event OnLobbyTimer onLobbyTimer; 

    public float ElapsedTime { get { return time; } }
    public bool isActive;
    private float time;

    public float timeOut = 30; 

    public LobbyTimer(LobbyTimerType type, int timeOut, OnLobbyTimer onLobbyTimer)
    {
        this.type = type; 
        this.timeOut = timeOut; 
        this.onLobbyTimer = onLobbyTimer; 
    }

    public void Tick()
    {
        if (isActive == false)
            return;

        // Unscaled delta keeps the countdown running even when Time.timeScale is paused or slowed.
        time += Time.unscaledDeltaTime;

        if (time >= timeOut)
        {
            if(onLobbyTimer != null)
                onLobbyTimer(type); 
            // Stopping right after firing means the event fires at most once per Start.
            Stop();
        }
    }

    public float CurrentTime()
    {
        // Remaining seconds, e.g. timeOut 30 and time 12.5 give 17.5.
        return timeOut - time; 
    }

    public bool IsActive()
    {
        return isActive; 
    }

    public void SetTimeOut(float value)
    {
        timeOut = value; 
    }

    public void Start(float fastForward = -1)
    {
        if (isActive == false)
        {
            if (DebuggerLog.Multiplayer) Debug.Log("Start Timer: " + type);

            // The default of -1 starts near zero, while any non-negative value starts the count at
            // that many elapsed seconds.
            if (fastForward < 0) 
                time = Time.unscaledDeltaTime;
            else
                time = fastForward; 

            isActive = true;
        }
    }

    public void Stop()
    {
        if (isActive == true)
        {
            if (DebuggerLog.Multiplayer) Debug.Log("Stop Timer: " + type);
            isActive = false;
        }
    }
}
