/*
 * Golden bonus note that is reused rather than created anew. Use starts it moving with a score.
 * ConnectDelegate enables its collider and subscribes Catch to input, and catches at once when the
 * bot is on. Catch records the gold catch, starts the spin and scale-down, passes the score to the
 * score emitter and schedules Drop after the scale-down clip. Drop resets every transform and
 * records a miss if the note was not caught. Write and Read save and restore a note mid-flight,
 * reading fields in the order they were written. Start refills a shared list of letter keys not
 * bound in the keyboard controls.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BonusNote : Note
{

    /// <summary>
    /// Zero values that Drop uses to reset the parent rotation and the note position; all instances
    /// share them.
    /// </summary>
    private static Vector3 parentOrginLRotation = Vector3.zero;

    private static Vector3 noteOrginLPosition = Vector3.zero;

    public BroadcastCollider noteBrodcastCollider;
    public BoxCollider boxCollider;
    public ParticleEmitter emitter;
    public SpriteText letter;
    public GameObject textParent;

    /// <summary>
    /// Static and shared, so every instance's Start clears and refills the same list.
    /// </summary>
    public static List<KeyCode> keyCodeList;
    protected int keyCodeIdx = 0;

    private int score;

    private readonly string bonusMove = "BonusMove";

    /// <summary>
    /// Catch sets it to the time of the catch. Write derives the time left before Drop from it, and
    /// Read turns a restored time left back into an equivalent catch time.
    /// </summary>
    private float dropTime;

    private float lerp;
    private Vector3 minLEulerAngles = new Vector3(0.0f, 0.0f, -30),
            maxLEulerAngles = new Vector3(0.0f, 0.0f, 30);
    /// <summary>
    /// With PingPong over 0.75, lerp runs from 0 to 1 and back every 1.5 s, swinging the parent
    /// between -30 and 30 degrees about z.
    /// </summary>
    private float lerpDuration = 0.75f;
    
    public override void Write(GameBinaryWriter writer)
    {
        // Layout: state as an int, then score and parent local position, then fields that depend
        // on the state. Read must take them in the same order.
        writer.Write((int)noteState);

        writer.Write(score);
        writer.Write(parentTransform.localPosition);

        switch (noteState)
        {
            case NoteState.Use:
            case NoteState.ConnectDelegate:
                // The flag comes first so the reader knows whether a time follows.
                writer.Write(parentAnimation[bonusMove].enabled);
                if (parentAnimation[bonusMove].enabled)
                {
                    writer.Write(parentAnimation[bonusMove].time);
                }
                break;

            case NoteState.Catch:
                writer.Write(noteTransform.position);
                writer.Write(noteAnimation[scaleDown].enabled);
                if (noteAnimation[scaleDown].enabled)
                {
                    writer.Write(noteAnimation[scaleDown].time);
                }
                // Time left before Drop. Example: caught at 10.0 with a 0.5 s clip, written at
                // 10.2, gives 0.3.
                writer.Write(dropTime + noteAnimation[scaleDown].length - Time.time);
                break;

            default:
                break;

        }

    }

    public override void Read(GameBinaryReader reader)
    {
        noteState = (NoteState)reader.ReadInt32();
        score = reader.ReadInt32();
        parentTransform.localPosition = reader.ReadVector3();

        switch (noteState)
        {
            case NoteState.Use:
            case NoteState.ConnectDelegate:
                if (reader.ReadBoolean())
                {
                    parentAnimation.Play(bonusMove);
                    parentAnimation[bonusMove].time = reader.ReadSingle();
                    parentAnimation.Sample();
                }
                else
                {
                    parentAnimation.Play(bonusMove);
                    // If the move had already finished, the pose is set to the clip's end by
                    // sampling at normalizedTime 1.
                    parentAnimation[bonusMove].normalizedTime = 1f;
                    parentAnimation.Sample();
                }
                noteAnimation.Play(slowRotation);
                emitter.emit = true;
                
                if(noteState == NoteState.ConnectDelegate)
                {
                    noteState = NoteState.ConnectDelegate;
                    
                    // Handlers are not in the stream, so the collider is enabled and Catch is
                    // subscribed again here.
                    boxCollider.enabled = true;
                    noteBrodcastCollider.Input += Catch;
                }
                
                break;

            case NoteState.Catch:
                
                parentAnimation.Stop();
                noteTransform.position = reader.ReadVector3();

                var hasFallingAnim = reader.ReadBoolean();
                
                if(hasFallingAnim)
                {
                    noteAnimation.Play(fastRotation);

                    noteAnimation.Blend(scaleDown);
                    noteAnimation[scaleDown].time = reader.ReadSingle();
                    noteAnimation.Sample();
                }

                dropTime = reader.ReadSingle();
                // A remaining time that has already run out, or is negative, still delays Drop by
                // 0.1 s.
                if(dropTime < 0.1f)
                {
                    dropTime = 0.1f;
                }
                Invoke("Drop", dropTime);
                // Example: 0.3 s left, a 0.5 s clip and a current time of 20 store 19.8, so a
                // later Write gives 19.8 + 0.5 - now again.
                dropTime = Time.time + dropTime - noteAnimation[scaleDown].length;

                boxCollider.enabled = false;

                break;

            default:
                break;
        }
    }

    protected override void Start()
    {

        base.Start();
        AllocateBonusNoteKeyCodes(Saver.Instance.KeyboardControls);
    }

    private void AllocateBonusNoteKeyCodes(KeyCode[] keycodes)
    {
        if (keyCodeList == null)
        {
            keyCodeList = new List<KeyCode>();
        }
        else
        {
            keyCodeList.Clear();
        }

        // KeyCode A to Z are consecutive values; letters already in the controls are left out.
        for (int i = (int)KeyCode.A; i <= (int)KeyCode.Z; i++)
        {
            KeyCode kc = (KeyCode)i;
            int indexKeycode = System.Array.IndexOf(keycodes, kc);
            if (indexKeycode < 0)
            {
                keyCodeList.Add(kc);
                continue;
            }
        }
    }

    public void ConnectDelegate()
    {
        noteState = NoteState.ConnectDelegate;
        
        boxCollider.enabled = true;
        noteBrodcastCollider.Input += Catch;
        
        if(Saver.Instance.enableBot)
        {
            // With the bot enabled the note is caught as soon as it becomes catchable.
            Catch(InputPhase.InputBegan, noteBrodcastCollider);
        }
        
    }

    private void Catch(InputPhase phase, BroadcastCollider brodcatCollider)
    {
        // Only the start of a press counts.
        if (phase != InputPhase.InputBegan)
        {
            return;
        }

        noteState = NoteState.Catch;
        boxCollider.enabled = false;
        // The collider is disabled and the handler removed, so further input cannot catch the same
        // note twice.
        noteBrodcastCollider.Input -= Catch;

        NoteEmitter.gameUIInstance.goldCatch();

        GameStats.Instance.GoldenCatched();

        catched = true;

        parentAnimation.Stop();
        noteAnimation.CrossFade(fastRotation, 0.2f);

        noteAnimation.Blend(scaleDown);

        dropTime = Time.time;

        // Drop runs after the scale-down clip, and because catched is true no miss is recorded.
        Invoke("Drop", noteAnimation[scaleDown].length);

        scoreEmitterInstance.ReleaseBonusSingleScore(this, noteTransform.position, score);
        scoreEmitterInstance.RemoveSingleScore(this);
    }

    public void Use(Vector3 lPosition, int score, float delta = 0)
    {

        // A note already in use ignores Use until Drop frees it.
        if (inUse)
        {
            return;
        }

        textParent.SetActive(false);

        inUse = true;
        catched = false;

        this.score = score;
        parentTransform.localPosition = lPosition;
        emitter.emit = true;

        parentAnimation.Play(bonusMove);
        noteAnimation.Play(slowRotation);

        noteState = NoteState.Use;
    }

    public void Drop()
    {

        // Drop does nothing on a note that is not in use, so a second call, such as a scheduled
        // Invoke after an earlier Drop, has no effect.
        if (!inUse)
        {
            return;
        }
        inUse = false;

        if (!catched)
        {
            GameStats.Instance.GoldenMissed();
        }

        noteState = NoteState.Unused;

        parentAnimation.Stop();
        noteAnimation.Stop();
        emitter.emit = false;
        boxCollider.enabled = false;

        noteTransform.localScale = noteOrginLScale;
        noteTransform.localPosition = noteOrginLPosition;
        noteTransform.localEulerAngles = noteOrginLRotation;
        parentTransform.localPosition = parentOrginLPosition;
        parentTransform.localEulerAngles = parentOrginLRotation;
    }
    
    IEnumerator LEulerAnglesCoroutine()
    {
        while(inUse)
        {
            lerp = Mathf.PingPong(Time.time, lerpDuration) / lerpDuration;
            parentTransform.localEulerAngles = Vector3.Lerp(minLEulerAngles, maxLEulerAngles, lerp);
            yield return 0;
        }
    }
    
}
