/*
 * Runs a countdown shown on a radial image and a text label, driven in Update with unscaled time
 * so it keeps running when the time scale is zero. StartTimer arms it with a duration and an
 * optional callback, Update redraws it each frame, and OnTimerFinished fires the callback once the
 * deadline passes.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class PlayerReadyButton : MonoBehaviour
{
    public Image timerImage;
    public Text timerText;

    protected float timerFinishTime;
    protected float timerTimeOut;
    protected Action onTimerFinishedFunc;
    protected bool isRunning;

    public bool IsRunning
    {
        get { return this.isRunning; }
    }
    public float Elapsed
    {
        // Returns the time remaining until the deadline, clamped between 0 and the timeout.
        get { return Mathf.Clamp(this.timerFinishTime - Time.unscaledTime, 0.0f, this.timerTimeOut);
        }
    }

    void Awake()
    {
    }

    public void StopTimer()
    {
        this.isRunning = false;
        this.timerImage.enabled = false;
        this.timerText.enabled = false;

        StopAllCoroutines();
    }

    protected void UpdateTimer()
    {
        // The fill grows from 0 to 1 as time runs out; for example, a 10 s timer with 4 s left
        // shows a fill of 0.6 and the text "04.00".
        this.timerImage.fillAmount = 1.0f - Elapsed / timerTimeOut;
        this.timerText.text = Elapsed.ToString("00.00");
    }

    public void Update()
    {
        if (isRunning)
        {
            UpdateTimer();
            if (Time.unscaledTime > this.timerFinishTime)
            {
                OnTimerFinished();
            }
        }
    }

    public void StartTimer(float timeOut, Action onFinished = null)
    {
        // The 0.1 s floor also keeps the division in UpdateTimer away from a zero timeout.
        if (timeOut <= 0.10f) { timeOut = 0.10f; }
        this.onTimerFinishedFunc = onFinished;
        this.timerTimeOut = timeOut;
        this.timerFinishTime = Time.unscaledTime + timeOut;
        this.timerImage.enabled = true;
        this.timerText.enabled = true;
        this.isRunning = true;
        this.UpdateTimer();
    }

    public void StartTimer(LobbyTimer lobbyTimer, Action onFinished = null)
    {
        this.StartTimer(lobbyTimer.timeOut - lobbyTimer.ElapsedTime, onFinished);
    }

    public void StartTimer(PlayerReadyButton readyButtonTimer, Action onFinished = null)
    {
        this.StartTimer(readyButtonTimer.Elapsed, onFinished);
    }

    public void OnTimerFinished()
    {
        if (DebuggerLog.Multiplayer) { Debug.Log("OnTimerFinished", this); }
        isRunning = false;
        if (onTimerFinishedFunc == null) { return; }
        // The callback is cleared before it runs, so it fires once, and a callback that starts a
        // new timer keeps its new callback.
        Action onFinished = onTimerFinishedFunc;
        onTimerFinishedFunc = null;
        onFinished();
    }
}
