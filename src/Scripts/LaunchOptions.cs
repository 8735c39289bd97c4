/*
 * Reads launch settings once into a lazily created singleton that other code queries through
 * read-only properties. When the logging option is on, reading the settings switches on many
 * DebuggerLog categories at once.
 */
using System;
using UnityEngine;

public class LaunchOptions
{
    private static LaunchOptions _instance;

    private bool _touchInput;
    private bool _cheats;
    private bool _logMePlenty;
    private bool _touchDebugger;
    private bool _startover;
    private bool _developer;

    /// <summary>
    /// Invitation lobby id
    /// </summary>
    private ulong _inviteLobbyId;

    public static LaunchOptions Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new LaunchOptions();
                // Values are read once, on first access. Any exception is caught inside
                // ReadValues, so the instance is still returned with its defaults.
                _instance.ReadValues();
            }
            return _instance;
        }
    }

    public bool touchInput { get { return _touchInput; } }

    public bool cheats { get { return _cheats; } }

    public bool logMePlenty { get { return _logMePlenty; } }

    public bool touchDebugger { get { return _touchDebugger; } }

    public bool startover { get { return _startover; } }
    
    public bool developer { get { return true; } }

    public ulong inviteLobbyID { get { return _inviteLobbyId; } }

    /// <summary>
    /// Any nonzero lobby id counts as an invitation.
    /// </summary>
    public bool HasLobbyInvitation { get { return _inviteLobbyId != 0; } }

    private void ReadValues()
    {
        try
        {
            ReadValuesInternal();
        }
        catch (Exception ex)
        {
            if (DebuggerLog.GlobalLog)
                Debug.LogWarning(ex);
        }
    }

    private void ReadValuesInternal()
    {
        if (_cheats)
        {
            _developer = true;
        }

        // These flags are static, so turning them on here affects logging across the whole
        // program.
        if (_logMePlenty)
        {
            DebuggerLog.Loading = true;
            DebuggerLog.GlobalLog = true;
            DebuggerLog.Animate = true;
            DebuggerLog.NoteEmitter = true;
            DebuggerLog.Cutscene = true;
            DebuggerLog.Multiplayer = true;
            DebuggerLog.Platform = true;
            DebuggerLog.UI = true;
            DebuggerLog.Menu = true;
        }
    }
}
