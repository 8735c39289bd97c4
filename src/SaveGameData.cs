using UnityEngine;
using System.Runtime.CompilerServices;

/// <summary>
/// These are static readonly rather than const, so they cannot be used as switch case labels.
/// </summary>
public static class IOErrorCode
{
    public static readonly int SUCCESS = 0;
    public static readonly int ERROR_READ = 1;
    public static readonly int ERROR_WRITE = 2;
    public static readonly int DONT_EXISTS = 3;
    public static readonly int ERROR_CODE_SAVE_STATUS_DEVICE_FULL = 1550100;
    public static readonly int ERROR_CODE_GX2_DRC_DETACH = 1650101;
}

public class SaveGameData
{    
	#region Internal
	public string saveGamePath;	
    public byte[] data;
    public int status;
    public SaveGameOperation operation;
    protected bool isWorking;

    //save game data <- writes to disk with Saver.TryWriteBuffer
    public SaveGameData(string saveGamePath, byte[] data)
    {
        this.saveGamePath = saveGamePath;
        this.data = data;
        this.status = 0;
        this.isWorking = true;
        operation = SaveGameOperation.Write;
    }
    //load game data -> load from disk with Saver.TryReadBuffer
    public SaveGameData(string saveGamePath)
    {
        this.saveGamePath = saveGamePath;
        // Stays null until Saver.TryReadBuffer fills it.
        this.data = null;
        this.status = 0;
        this.isWorking = true;
        operation = SaveGameOperation.Read;
    }
    
    public bool IsWorking
    {
        // Both accessors lock on this instance, so a polling thread sees the value set by the
        // worker thread.
        [MethodImpl(MethodImplOptions.Synchronized)]
        get
        {
            return isWorking;
        }
        [MethodImpl(MethodImplOptions.Synchronized)]
        private set
        {
            isWorking = value;
        }
    }


    /// <summary>
    /// Writes or reads a saveGame and updates the Saver with IsWorking = false and the error code.
    /// The way it will work depends on the operation value.
    /// </summary>
    public void Execute()
    {
        // Reset before each run so Saver only has to overwrite status when something fails.
        status = IOErrorCode.SUCCESS;
                   
        // Any other operation value skips I/O but still clears IsWorking.
        switch(operation)
        {
        case SaveGameOperation.Write:
            Saver.TryWriteBuffer(this);
            break;
        case SaveGameOperation.Read:
            Saver.TryReadBuffer(this);
            break;
        }

        // Cleared last, so a poller that sees false can read status and data.
        IsWorking = false;
    }

    /// <summary>
    /// Executes the save game on a new thread.
    /// </summary>
    /// <param name="state">Expect a SaveGameData instance.</param>
    public static void ExecuteSaveGame(object state)
    {
        ((SaveGameData)state).Execute();             
    }  
	#endregion	
}
