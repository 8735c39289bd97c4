using UnityEngine;
/// <summary>
/// Class for the note in generic song.
/// </summary>
public class NormalNote : Note {
    /// <summary>
    /// Time.time at the moment of catch. After Read it is rebuilt with the same meaning, so a later
    /// save writes the right elapsed time.
    /// </summary>
    private float cleanTime;
    /// <summary>
    /// Writes this instance.
    /// </summary>
    public override void Write(GameBinaryWriter writer) {
        base.Write(writer);
        switch (noteState) {
            case NoteState.Catch:
                // Saves the time elapsed since the catch rather than an absolute time, so the
                // value still means the same after a load.
                writer.Write(Time.time - cleanTime);
                writer.Write(noteAnimation[scaleDown].enabled);
                if (noteAnimation[scaleDown].enabled)
                    writer.Write(noteAnimation[scaleDown].time);
                break;
        }
    }
    /// <summary>
    /// Reads this instance.
    /// </summary>
    public override void Read(GameBinaryReader reader) {
        base.Read(reader);
        switch (noteState) {
            case NoteState.Catch:
                // Remaining time until Drop. For example, a clip length of 0.5 with 0.2 elapsed
                // gives 0.3.
                cleanTime = noteAnimation[scaleDown].length - reader.ReadSingle();
                noteAnimation.Play(scaleDown);
                if (reader.ReadBoolean())
                    noteAnimation[scaleDown].time = reader.ReadSingle();
                else
                    noteAnimation[scaleDown].normalizedTime = 1.0f;
                noteAnimation.Sample();
                // Drop is never scheduled sooner than 0.1 s after a load.
                if (cleanTime < 0.1f)
                    cleanTime = 0.1f;
                Invoke(cleanObjectMethodName, cleanTime);
                // Turns this back into a catch time. In the example it becomes Time.time - 0.2, so
                // a new Write gives the same elapsed value.
                cleanTime = Time.time + cleanTime - noteAnimation[scaleDown].length;
                break;
        }
    }
    /// <summary>
    /// Starts note on specified path.
    /// </summary>
    /// <param name="path">The path.</param>
    /// <returns>true if use success</returns>
    public override bool Use(int path, float delta = 0) {
        return base.Use(path, delta);
    }
    /// <summary>
    /// Drop this instance.
    /// </summary>
    /// <returns>true if drop success</returns>
    public override bool Drop() {
        if (!base.Drop())
            return false;
        return true;
    }
    /// <summary>
    /// Catch this instance.
    /// </summary>
    /// <returns>true if catch success</returns>
    public override bool Catch() {
        if (!base.Catch())
            return false;
        noteAnimation.Blend(scaleDown);
        cleanTime = Time.time;
        GameStats.Instance.NoteCatched(Enums.NoteType.Normal, scoreZone);
        // Drop runs by name once ScaleDown ends. catched is already true, so no miss is counted.
        Invoke(cleanObjectMethodName, noteAnimation[scaleDown].length);
        scoreEmitterInstance.ReleaseSingleScore(this, parentTransform.position, scoreZone);
        scoreEmitterInstance.RemoveSingleScore(this);
        return true;
    }
    /// <summary>
    /// Releases this instance.
    /// </summary>
    public override void Release() {
        if (!inUse)
            return;
    }
    /// <summary>
    /// Called when [key enter pre good]
    /// </summary>
    public override void EnterKey_PreGood() {
        base.EnterKey_PreGood();
    }
    /// <summary>
    /// Called when [key exit]
    /// </summary>
    public override void ExitKey() {
        base.ExitKey();
    }
}
