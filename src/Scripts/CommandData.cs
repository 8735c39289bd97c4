using System;
using UnityEngine;

/// <summary>
/// Serializable so Unity can store it in assets and show it in the inspector.
/// </summary>
[Serializable]
public class CommandData
{
    public Command cmd;

    /// <summary>
    /// Start time of the Note
    /// </summary>
    public float time;

    /// <summary>
    /// Path which the note will follow
    /// </summary>
    public int path;

    /// <summary>
    /// Slide direction (if note is slide note)
    /// </summary>
    public int slideDirection;

    /// <summary>
    /// Duration time (for LongNote).
    /// </summary>
    public float length;

    /// <summary>
    /// Only these three commands count as notes; any other Command value returns false.
    /// </summary>
    public bool IsNoteCommand
    {
      get
      {
        return (cmd == Command.NormalNote || cmd == Command.LongNote || cmd == Command.SlideNote);
      }
    }

    public override String ToString()
    {
      return string.Format("Cmd: {0}, time: {1}, path: {2}, slideDir: {3}, len: {4}", cmd, time, path, slideDirection, length );
    }
}
