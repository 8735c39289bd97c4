using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// Base class for every note.
/// </summary>
public class Note : MonoBehaviour, ISaveGameSupport
{
    /// <summary>
    /// Saved as an int, so reordering or inserting members changes the meaning of existing saves.
    /// </summary>
    public enum NoteState
    {
        Unused,
        Use,
        Catch,
        Drop,
        ConnectDelegate,
        Release
    }
    /// <summary>
    /// Delegate for event when perfect zone reached.
    /// </summary>
    public delegate void PerfectZoneReachedEventHandler ();
    /// <summary>
    /// Instance of PerfectZoneReachedEvent.
    /// </summary>
    public static event PerfectZoneReachedEventHandler PerfectZoneReached;
    /// <summary>
    /// Delegate for event when excellent zone reached.
    /// </summary>
    public delegate void ExcellentZoneReachedEventHandler ();
    /// <summary>
    /// Instance of ExcellentZoneReachedEvent.
    /// </summary>
    public static event ExcellentZoneReachedEventHandler ExcellentZoneReached;
    /// <summary>
    /// Pool defaults restored by Drop so a reused note starts from the same pose.
    /// </summary>
    protected static Vector3 parentOrginLPosition = Vector3.zero;
    protected static Vector3 noteOrginLScale = Vector3.one;
    protected static Vector3 noteOrginLRotation = Vector3.zero;
    /// <summary>
    /// Only Good, Excellent and Perfect have colors. Direct lookups elsewhere throw
    /// KeyNotFoundException for any other zone.
    /// </summary>
    public static Dictionary<Enums.ScoreZone, Color> lanceFlareColorDict;
    protected NoteState noteState = NoteState.Unused;
    public static Piano pianoInstance;
    public static ScoreEmitter scoreEmitterInstance;
    public Animation parentAnimation;
    public Animation noteAnimation;
    public Transform parentTransform;
    public Transform noteTransform;
    public LensFlare lanceFlareComponent;
    protected bool inUse = false;
    protected int path;
    protected Enums.ScoreZone scoreZone;
    protected bool catched = false;
    /// <summary>
    /// Clip names indexed by path, so path must be 0..6.
    /// </summary>
    protected readonly string[] movePath = { "0", "1", "2", "3", "4", "5", "6" };
    /// <summary>
    /// Invoked by name, so it must keep matching the Drop method.
    /// </summary>
    protected readonly string cleanObjectMethodName = "Drop";
    protected readonly string slowRotation = "SlowRotation";
    protected readonly string fastRotation = "FastRotation";
    protected readonly string scaleDown = "ScaleDown";
    static Note () {
        lanceFlareColorDict = new Dictionary<Enums.ScoreZone, Color> {
            {Enums.ScoreZone.Good, Color.green},
            {Enums.ScoreZone.Excellent, Color.blue},
            {Enums.ScoreZone.Perfect, Color.red},
        };
    }
    /// <summary>
    /// Determines whether this instance can write.
    /// </summary>
    /// <returns>
    /// <c>true</c> if this instance can write; otherwise, <c>false</c>.
    /// </returns>
    public virtual bool CanWrite () {
        return (true);
    }
    /// <summary>
    /// Writes this instance.
    /// </summary>
    public virtual void Write (GameBinaryWriter writer) {
        // The order of writes here is the save format. Read must consume values in exactly this
        // order, and subclasses append their data after the base.
        writer.Write((int)noteState);
        writer.Write(inUse);
        writer.Write((int)scoreZone);
        writer.Write(path);
        if (lanceFlareComponent != null) {
            writer.Write(true);
            writer.Write(lanceFlareComponent.brightness);
            writer.Write(lanceFlareComponent.color);
        }
        else {
            writer.Write(false);
        }
        // Saves either the running path clip time or, if that clip is off, the raw transform,
        // never both.
        bool animation = parentAnimation[movePath[path]].enabled;
        writer.Write(animation);
        if (animation) {
            writer.Write(parentAnimation[movePath[path]].time);
        }
        else {
            writer.Write(parentTransform.position);
            writer.Write(parentTransform.transform.rotation);
            writer.Write(parentTransform.transform.localScale);
        }

        writer.Write(noteAnimation[slowRotation].enabled);
        if (noteAnimation[slowRotation].enabled)
            writer.Write(noteAnimation[slowRotation].time);
        if (noteState == NoteState.Unused && DebuggerLog.GlobalLog)
            Debug.LogWarning("Unused detected", this);
    }
    public virtual void Read (GameBinaryReader reader) {
        noteState = (NoteState)reader.ReadInt32();
        inUse = reader.ReadBoolean();
        scoreZone = (Enums.ScoreZone)reader.ReadInt32();
        path = reader.ReadInt32();
        bool lense = reader.ReadBoolean();
        if (lense) {
            lanceFlareComponent.brightness = reader.ReadSingle();
            lanceFlareComponent.color = reader.ReadColor();
        }
        bool anim = reader.ReadBoolean();
        if (anim) {
            // Play enables the state, then setting time and calling Sample apply the saved pose at
            // once instead of on the next frame.
            parentAnimation.Play(movePath[path]);
            parentAnimation[movePath[path]].time = reader.ReadSingle();
            parentAnimation.Sample();
        }
        else {
            parentTransform.position = reader.ReadVector3();
            parentTransform.rotation = reader.ReadQuaternion();
            parentTransform.localScale = reader.ReadVector3();
        }
        anim = reader.ReadBoolean();
        if (anim) {
            noteAnimation.Play(slowRotation);
            noteAnimation[slowRotation].time = reader.ReadSingle();
            noteAnimation.Sample();
        }
    }
    public virtual void InitializeAfterLoad () {
        // Checked because a loaded zone may have no color entry.
        if (lanceFlareColorDict.ContainsKey(scoreZone))
            lanceFlareComponent.color = lanceFlareColorDict[scoreZone];
    }
    /// <summary>
    /// Called when object is Awake.
    /// Clears static event subscribers.
    /// </summary>
    private void Awake() {
        // Static events outlive any single note, so each Note's Awake drops every subscriber.
        // Anything that subscribes before the last Note wakes is lost.
        if (PerfectZoneReached != null)
            PerfectZoneReached = null;
        if (ExcellentZoneReached != null)
            ExcellentZoneReached = null;
    }
    /// <summary>
    /// Called when object became active and enabled.
    /// </summary>
    protected virtual void Start() {
        // The event is static and reaches every note, so ReleaseBonusNote filters for this one.
        ScoreEmitter.ReleaseBonusNote += ReleaseBonusNote;
    }
    /// <summary>
    /// Called when bonus note released by score emitter.
    /// </summary>
    /// <param name="note">The note.</param>
    /// <param name="score">The score.</param>
    private void ReleaseBonusNote(Note note, int score) {
        if (!Equals(note))
            return;
        Piano.noteEmitterInstance.ReleaseBonusNote(parentTransform.localPosition, score);
    }
    /// <summary>
    /// Get InUse propoerty.
    /// </summary>
    /// <value>
    /// True if object is InUse, otherwise false.
    /// </value>
    public bool InUse {
        get {
            return inUse;
        }
    }
    /// <summary>
    /// Start Note animation path.
    /// </summary>
    /// <param name="path">The path 0..6.</param>
    /// <param name="delta">The delta of animation time.</param>
    /// <returns>True if Use of note success, otherwise false.</returns>
    public virtual bool Use(int path, float delta = 0.0f) {
        // A note already on a path is refused, so the caller must pick another.
        if (inUse)
            return false;
        if (DebuggerLog.NoteEmitter)
            Debug.Log(string.Format("NOTE USE {0}, detla {1}", GetType().Name, delta), this);
        GameStats.Instance.NoteEmitted();
        noteState = NoteState.Use;
        inUse = true;
        // Reset so that Drop counts a miss unless this use ends in a catch.
        catched = false;
        this.path = path;
        // Rewinding, setting time to delta and sampling place the note delta seconds along its
        // path in this same frame.
        parentAnimation.Rewind(movePath[path]);
        parentAnimation.Play(movePath[path]);
        parentAnimation[movePath[path]].time = delta;
        parentAnimation.Sample();
        noteAnimation.Play(slowRotation);
        return true;
    }
    /// <summary>
    /// Drop this instance.
    /// </summary>
    public virtual bool Drop() {
        if (!inUse)
            return false;
        // Drop also ends caught notes, so only uncaught ones count as missed.
        if (!catched)
            GameStats.Instance.NoteMissed();
        inUse = false;
        noteState = NoteState.Unused;
        // Flare and transforms go back to the pooled defaults.
        lanceFlareComponent.brightness = 0.0f;
        lanceFlareComponent.color = lanceFlareColorDict[Enums.ScoreZone.Good];
        parentAnimation.Stop();
        noteAnimation.Stop();
        parentTransform.localPosition = parentOrginLPosition;
        noteTransform.localScale = noteOrginLScale;
        noteTransform.localEulerAngles = noteOrginLRotation;
        return true;
    }
    /// <summary>
    /// Catch this instance.
    /// </summary>
    public virtual bool Catch() {
        if (!inUse)
            return false;
        catched = true;
        noteState = NoteState.Catch;
        NoteEmitter.gameUIInstance.IncreaseCaughtNoteAmount();
        // Stops the path movement so the note stays where it was caught.
        parentAnimation.Stop();
        noteAnimation.CrossFade(fastRotation, 0.2f);
        return true;
    }
    /// <summary>
    /// Releases this instance.
    /// </summary>
    public virtual void Release() {
    }
    /// <summary>
    /// Given score on key enter pre good area.
    /// </summary>
    public virtual void EnterKey_PreGood() {
        scoreZone = Enums.ScoreZone.Good;
        // Turns the flare on as the note enters the key area. ExitKey and Drop set it back to 0.
        lanceFlareComponent.brightness = 10.0f;
        lanceFlareComponent.color = lanceFlareColorDict[scoreZone];
        // Registers with the key on this note's own path.
        pianoInstance.keys[path].AddNote(this);
    }
    /// <summary>
    /// Used by PianoKey to set score to excellent bonus.
    /// </summary>
    public void PreExcellent() {
        scoreZone = Enums.ScoreZone.Excellent;
        lanceFlareComponent.color = lanceFlareColorDict[scoreZone];
        if (ExcellentZoneReached != null)
            ExcellentZoneReached();
    }
    /// <summary>
    /// Used by PianoKey to set score to great bonus.
    /// </summary>
    public void Perfect() {
        scoreZone = Enums.ScoreZone.Perfect;
        lanceFlareComponent.color = lanceFlareColorDict[scoreZone];
        // Listeners are told first, then the bot presses and releases this note's key.
        if (PerfectZoneReached != null)
            PerfectZoneReached();
        if (Saver.Instance.enableBot) {
            BotCatch();
        }
    }
    /// <summary>
    /// Emulate touch for bot
    /// </summary>
    protected virtual void BotCatch() {
        pianoInstance.Piano_Action(InputPhase.InputBegan, path);
        pianoInstance.Piano_Action(InputPhase.InputEnded, path);
    }
    /// <summary>
    /// Used by PianoKey to set score to excellent normal.
    /// </summary>
    public void PostExcellent() {
        // Unlike PreExcellent, this raises no event.
        scoreZone = Enums.ScoreZone.Excellent;
        lanceFlareComponent.color = lanceFlareColorDict[scoreZone];
    }
    /// <summary>
    /// Used by PianoKey to set score to great normal.
    /// </summary>
    public void PostGood() {
        scoreZone = Enums.ScoreZone.Good;
        lanceFlareComponent.color = lanceFlareColorDict[scoreZone];
    }
    /// <summary>
    /// Called when note leaving piano key area.
    /// </summary>
    public virtual void ExitKey() {
        // Skips notes already dropped, whose flare and key state Drop has reset.
        if (!inUse)
            return;
        lanceFlareComponent.brightness = 0.0f;
        // The multiplier resets only when RemoveNote returns true.
        if (pianoInstance.keys[path].RemoveNote(this)) {
            scoreEmitterInstance.ResetMultiplier();
        }
    }
}
