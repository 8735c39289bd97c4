/*
 * Handles a held note whose trail length (trailTime) is the hold duration. Catch starts a
 * coroutine that adds one tenth-second score increment per 0.1 s held, then marks the piano key
 * released and calls Release. Release scales the note down and waits out the rest of the trail,
 * then calls Drop. Drop waits again and CallBaseDrop resets all timers before handing over to the
 * base Drop. Write and Read save timers as offsets from Time.time, and Read restarts the matching
 * "Continue" coroutine. Started flags keep each phase coroutine from running twice.
 */
using System.Collections;
using UnityEngine;

public class LongNote : Note
{
    public TrailRenderer trail;
    private float catchTime = 0;
    private float catchCountdown = 0;
    private float releaseTime = 0;
    private float releaseCountdown = 0;
    private float dropTime = 0;
    private float trailTime = 0;
    /// <summary>
    /// Extra time added to trailTime in every phase's end test.
    /// </summary>
    private readonly float trailAdditionalTime;
    private bool released = false;
    /// <summary>
    /// Number of tenths of a second already scored in the current hold; saved so a restored hold
    /// does not score them again.
    /// </summary>
    private int catchSecond = 0;
    private bool trailCatchCoroutineStarted = false;
    private bool trailReleaseCoroutineStarted = false;
    private bool trailDropCoroutineStarted = false;
    /// <summary>
    /// Coroutines are started and stopped by name, so these strings must match the iterator method
    /// names below.
    /// </summary>
    private readonly string trailCatchCoroutineNameContinue = "TrailCatchCoroutineContinue";
    private readonly string trailReleaseCoroutineNameContinue = "TrailReleaseCoroutineContinue";
    private readonly string trailDropCoroutineNameContinue = "TrailDropCoroutineContinue";
    private readonly string trailCatchCoroutineName = "TrailCatchCoroutine";
    private readonly string trailReleaseCoroutineName = "TrailReleaseCoroutine";
    private readonly string trailDropCoroutineName = "TrailDropCoroutine";

    override public void Write(GameBinaryWriter writer)
    {
        base.Write(writer);
        // Absolute times are saved relative to the current Time.time so the elapsed interval
        // survives a reload: catchTime 10 written at time 12 stores -2, and reading it at time 50
        // gives 48.
        writer.Write(catchTime - Time.time);
        writer.Write(catchCountdown);
        writer.Write(releaseTime - Time.time);
        writer.Write(releaseCountdown);
        writer.Write(dropTime - Time.time);
        writer.Write(trailTime);
        writer.Write(trail.enabled);
        writer.Write(trail.time);
        writer.Write(catchSecond);
    }

    override public void Read(GameBinaryReader reader)
    {
        base.Read(reader);
        catchTime = reader.ReadSingle() + Time.time;
        catchCountdown = reader.ReadSingle();
        releaseTime = reader.ReadSingle() + Time.time;
        releaseCountdown = reader.ReadSingle();
        dropTime = reader.ReadSingle() + Time.time;
        trailTime = reader.ReadSingle();
        var trailEnabled = reader.ReadBoolean();
        trail.enabled = trailEnabled;
        var trailRendererTime = reader.ReadSingle();
        trail.time = trailRendererTime;
        catchSecond = reader.ReadInt32();
        // The Continue coroutines skip resetting catchTime, releaseTime and dropTime, so they
        // resume from the restored values.
        switch (noteState)
        {
            case NoteState.Catch:
                noteAnimation.CrossFade(fastRotation, .2f);
                StartCoroutine(trailCatchCoroutineNameContinue);
                break;
            case NoteState.Release:
                noteAnimation.CrossFade(fastRotation, .2f);
                StartCoroutine(trailReleaseCoroutineNameContinue);
                break;
            case NoteState.Drop:
                StartCoroutine(trailDropCoroutineNameContinue);
                break;
            case NoteState.Use:
                trail.enabled = trailEnabled;
                trail.time = trailRendererTime;
                break;
            default:
                break;
        }
    }
    public void Use(int path, float lenght, float delta = 0.0f)
    {
        // Before a pooled note is reused, stop every phase coroutine by name so a leftover timer
        // cannot act on the new note.
        if (!inUse)
        {
            StopCoroutine(trailCatchCoroutineNameContinue);
            StopCoroutine(trailReleaseCoroutineNameContinue);
            StopCoroutine(trailDropCoroutineNameContinue);
            StopCoroutine(trailCatchCoroutineName);
            StopCoroutine(trailReleaseCoroutineName);
            StopCoroutine(trailDropCoroutineName);
        }
        // When the base refuses the note, none of the state below is touched.
        if (!base.Use(path, delta))
            return;
        released = false;
        // The hold length also sets how long the trail renderer's segments last.
        trailTime = lenght;
        this.trail.enabled = true;
        this.trail.time = trailTime;
        catchTime = 0;
        catchCountdown = 0;
        releaseTime = 0;
        releaseCountdown = 0;
        dropTime = 0;
        trailCatchCoroutineStarted = false;
        trailReleaseCoroutineStarted = false;
        trailDropCoroutineStarted = false;
    }
    override public bool Drop()
    {
        // Only marks the drop and starts its timer; the base Drop runs later from CallBaseDrop,
        // after the trail time has passed.
        if (!inUse)
            return false;

        noteState = NoteState.Drop;
        StartCoroutine(trailDropCoroutineName);
        return true;
    }
    /// <summary>
    /// Final step of the drop chain: clears the trail, the started flags and all timers so the next
    /// Use starts fresh, then runs the base Drop.
    /// </summary>
    private void CallBaseDrop()
    {
        trail.time = 0;
        trailCatchCoroutineStarted = false;
        trailReleaseCoroutineStarted = false;
        trailDropCoroutineStarted = false;
        catchTime = 0;
        catchCountdown = 0;
        releaseTime = 0;
        releaseCountdown = 0;
        dropTime = 0;
        base.Drop();
    }
    override public bool Catch()
    {
        if (!base.Catch())
            return false;
        GameStats.Instance.NoteCatched(Enums.NoteType.Long, scoreZone);
        scoreEmitterInstance.ReleaseSingleScore(this, parentTransform.position, scoreZone);
        // Scoring and the automatic release happen in this coroutine.
        StartCoroutine(trailCatchCoroutineName);
        return true;
    }
    IEnumerator TrailCatchCoroutine()
    {
        if (trailCatchCoroutineStarted)
            yield break;
        trailCatchCoroutineStarted = true;
        catchTime = Time.time;
        catchSecond = 0;
        // catchCountdown is updated each frame to the time held so far, and the loop ends after
        // trailTime plus trailAdditionalTime.
        while ((catchCountdown = Time.time - catchTime) <= trailTime + trailAdditionalTime)
        {
            // Scores only within trailTime: at 0.34 s RoundToInt(3.4) is 3, so if catchSecond was
            // 2 one increment is added and catchSecond becomes 3.
            if (catchCountdown <= trailTime && catchSecond < Mathf.RoundToInt(catchCountdown * 10))
            {
                scoreEmitterInstance.GetNoteSingleScore(this).IncreaseScore(scoreEmitterInstance.oneTenthSecondValue);
                catchSecond = Mathf.RoundToInt(catchCountdown * 10);
            }
            // Yielding 0 resumes the loop on the next frame.
            yield return 0;
        }
        // The hold window has ended, so the key is released here; with the bot enabled an
        // InputEnded is also sent, since no player lifts the key.
        pianoInstance.keys[path].MarkRelease();
        if (Saver.Instance.enableBot)
            pianoInstance.Piano_Action(InputPhase.InputEnded, path);
        Release();
    }
    protected override void BotCatch()
    {
        // The bot presses the key on this note's path instead of the player.
        pianoInstance.Piano_Action(InputPhase.InputBegan, path);
    }
    IEnumerator TrailCatchCoroutineContinue()
    {
        // Same loop as TrailCatchCoroutine, but keeps the restored catchTime and catchSecond.
        if (trailCatchCoroutineStarted)
            yield break;
        trailCatchCoroutineStarted = true;
        while ((catchCountdown = Time.time - catchTime) <= trailTime + trailAdditionalTime)
        {
            if (catchCountdown <= trailTime && catchSecond < Mathf.RoundToInt(catchCountdown * 10))
            {
                scoreEmitterInstance.GetNoteSingleScore(this).IncreaseScore(scoreEmitterInstance.oneTenthSecondValue);
                catchSecond = Mathf.RoundToInt(catchCountdown * 10);
            }
            yield return 0;
        }
        pianoInstance.keys[path].MarkRelease();
        if (Saver.Instance.enableBot)
            pianoInstance.Piano_Action(InputPhase.InputEnded, path);
        Release();
    }
    IEnumerator TrailReleaseCoroutine()
    {
        if (trailReleaseCoroutineStarted)
            yield break;
        trailReleaseCoroutineStarted = true;
        // Set before the scale-down wait, so the time spent waiting counts toward
        // releaseCountdown.
        releaseTime = Time.time;
        noteAnimation.Blend(scaleDown);
        yield return new WaitForSeconds(noteAnimation[scaleDown].length);
        // releaseCountdown is the time since release plus the time already held, and the loop ends
        // once that total passes trailTime plus trailAdditionalTime.
        while ((releaseCountdown = (Time.time - releaseTime + catchCountdown)) <= trailTime + trailAdditionalTime)
            yield return 0;
        Drop();
    }
    IEnumerator TrailReleaseCoroutineContinue()
    {
        if (trailReleaseCoroutineStarted)
            yield break;
        trailReleaseCoroutineStarted = true;
        noteAnimation.Blend(scaleDown);
        yield return new WaitForSeconds(noteAnimation[scaleDown].length);
        while ((releaseCountdown = (Time.time - releaseTime + catchCountdown)) <= trailTime + trailAdditionalTime)
            yield return 0;
        Drop();
    }
    IEnumerator TrailDropCoroutine()
    {
        if (trailDropCoroutineStarted) yield break;
        trailDropCoroutineStarted = true;
        dropTime = Time.time;
        // For a note never caught or released, both countdowns are 0, so with trailTime 2 and no
        // additional time the drop waits 2 s.
        while (Time.time - dropTime + catchCountdown + releaseCountdown <= trailTime + trailAdditionalTime)
            yield return 0;
        trailCatchCoroutineStarted = false;
        trailReleaseCoroutineStarted = false;
        trailDropCoroutineStarted = false;
        CallBaseDrop();
    }
    IEnumerator TrailDropCoroutineContinue()
    {
        if (trailDropCoroutineStarted) yield break;
        trailDropCoroutineStarted = true;
        while (Time.time - dropTime + catchCountdown + releaseCountdown <= trailTime + trailAdditionalTime)
            yield return 0;
        // On a restored drop the trail is also switched off before the reset.
        trail.enabled = false;
        trail.time = 0;
        trailCatchCoroutineStarted = false;
        trailReleaseCoroutineStarted = false;
        trailDropCoroutineStarted = false;
        CallBaseDrop();
    }
    override public void Release()
    {
        // The released flag makes a second Release in the same use a no-op; Use clears it.
        if (!inUse || released)
            return;
        released = true;
        noteState = NoteState.Release;
        // Stop hold scoring, take the note's live score off screen, then start the release phase.
        StopCoroutine(trailCatchCoroutineName);
        StopCoroutine(trailCatchCoroutineNameContinue);
        scoreEmitterInstance.RemoveSingleScore(this);
        StartCoroutine(trailReleaseCoroutineName);
    }
    public override void EnterKey_PreGood()
    {
        base.EnterKey_PreGood();
    }
    public override void ExitKey()
    {
        base.ExitKey();
    }
}
