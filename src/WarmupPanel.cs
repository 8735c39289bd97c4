/*
 * Plays the pre-round countdown: three tick numbers and a GO, each with a sound from
 * MultiplayerManager, then hides them. PlayNextRound starts a coroutine that calls SetState on a
 * timer. If a callback is given, the coroutine reports progress to it as 0 when counting starts, 1
 * at GO and 2 once hidden. HideNow cancels any running sequence.
 */
using System;
using UnityEngine;
using System.Collections;

public class WarmupPanel : MonoBehaviour
{
    public enum State { Countdown, GO, Hidden }

    /// <summary>
    /// Indexed 0 to 3 by the sequence, with 3 as GO, so at least four renderers are needed.
    /// </summary>
    public Renderer[] countNumbers;
    public float countdownTime = 1f;
    public float goTime = 0.5f;

    void Start()
    {
        SetState(State.Hidden);
    }

    public void HideAllCounts()
    {
        for (int i = 0; i < countNumbers.Length; i++)
        {
            countNumbers[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Only activates the given number, so earlier numbers stay visible until HideAllCounts runs.
    /// Reading material gives this renderer its own material instance, so setting the colour to
    /// white does not affect other renderers.
    /// </summary>
    public void ShowCountdonwNumber(int id)
    {
        countNumbers[id].material.color = Color.white;
        countNumbers[id].gameObject.SetActive(true);
    }

    public void SetState(State state, int val = 0)
    {
        switch (state)
        {
            case State.Countdown:
                MultiplayerManager.Instance.PlaySfx(MulitplayerSFX.WarmUpTick);
                ShowCountdonwNumber(val);
                break;
            case State.GO:
                MultiplayerManager.Instance.PlaySfx(MulitplayerSFX.WarmUpGo);
                ShowCountdonwNumber(val);
                break;
            case State.Hidden:
                HideAllCounts();
                break;
        }
    }

    public void HideNow()
    {
        // Stopping every coroutine on this component also drops the callbacks the sequence has not
        // yet made.
        StopAllCoroutines();
        SetState(State.Hidden);
    }

    public void PlayNextRound(Action<int> onWarmupFinished)
    {
        StartCoroutine(PlayNextRoundCoroutine(onWarmupFinished));
    }

    public void PlayNextRound()
    {
        StartCoroutine(PlayNextRoundCoroutine());
    }

    /// <summary>
    /// With the defaults (countdownTime 1, goTime 0.5), the callback gets 0 at 0.2 s, 1 at 3.2 s
    /// and 2 at 3.7 s. Starting the sequence again while one is running makes two sequences
    /// overlap.
    /// </summary>
    protected IEnumerator PlayNextRoundCoroutine(Action<int> onWarmupFinished = null)
    {
        HideAllCounts();
        yield return new WaitForSeconds(0.2f);
        SetState(State.Countdown, 0);

        if (onWarmupFinished != null)
            onWarmupFinished(0);

        yield return new WaitForSeconds(countdownTime);
        SetState(State.Countdown, 1);
        yield return new WaitForSeconds(countdownTime);
        SetState(State.Countdown, 2);

        yield return new WaitForSeconds(countdownTime);

        SetState(State.GO, 3);

        if (onWarmupFinished != null)
            onWarmupFinished(1);

        yield return new WaitForSeconds(goTime);
        SetState(State.Hidden);

        if (onWarmupFinished != null)
            onWarmupFinished(2);
    }
}
