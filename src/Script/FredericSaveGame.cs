/*
 * Stores a quick save in PlayerPrefs as one Base64 string and restores it into the running scene.
 * Initialize filters the inspector list down to components that implement ISaveGameSupport, and
 * that array's order fixes the layout. WriteNow writes a header (format version, active scene
 * build index) and then each component's section in array order. ReadNow checks the header and
 * reads the sections back in the same order. When auto save is on, Update drives UpdateSaveGame on
 * a timer; the Write and Read wrappers turn any exception into a logged false.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.IO;
using System.Collections.Generic;

public class FredericSaveGame : MonoBehaviour
{
  public static int Version = 301;

  public MonoBehaviour[] saveGameComponents;

  private ISaveGameSupport[] saveGameSupport;

  protected const string SaveGamePlayerPrefsKey = "QuickSave";

  protected static FredericSaveGame _instance;

  /// <summary>
  /// Lazily finds an existing instance in the scene, or else adds one to the main camera's
  /// GameObject.
  /// </summary>
  public static FredericSaveGame Instance
  {
    get
    {
      if (_instance == null)
      {
        _instance = FindObjectOfType(typeof(FredericSaveGame)) as FredericSaveGame;
        if (_instance == null)
        {
          _instance = Camera.main.gameObject.AddComponent<FredericSaveGame>();
          _instance.Initialize();
        }
      }
      return _instance;
    }
  }

  void Awake()
  {
    // Assigned unconditionally, so the most recently awakened instance replaces any earlier one.
    _instance = this;
    nextTimeAutoSaved = Time.time + saveTimeInterval;
    Initialize();
  }

  bool initialized;

  /// <summary>
  /// The flag lets both Awake and the Instance getter call this, while the list is built only once.
  /// </summary>
  public void Initialize()
  {
    if (initialized)
    {
      return;
    }

    initialized = true;

    List<ISaveGameSupport> list = new List<ISaveGameSupport>();
    for (int i = 0; i < saveGameComponents.Length; i++)
    {
      // Entries that don't implement ISaveGameSupport are dropped; the rest keep their inspector
      // order, which is the order sections are written and read.
      if (saveGameComponents[i] is ISaveGameSupport)
      {
        list.Add(saveGameComponents[i] as ISaveGameSupport);
      }
    }

    saveGameSupport = list.ToArray();
  }

  /// <summary>
  /// Returns false at the first component that refuses; with no components it returns true.
  /// </summary>
  public bool CanWrite()
  {
    for (int i = 0; i < saveGameSupport.Length; i++)
    {
      if (!saveGameSupport[i].CanWrite())
      {
        if (DebuggerLog.GlobalLog) Debug.LogWarning("Cannot write at the moment", saveGameSupport[i] as MonoBehaviour);
        return false;
      }
    }
    return true;
  }

  /// <summary>
  /// Any exception from WriteNow is logged and turned into false, so callers never see it thrown.
  /// </summary>
  protected bool Write()
  {
    bool ret = false;

    try
    {
      WriteNow();
      ret = true;
    }
    catch (System.Exception ex)
    {
      if (DebuggerLog.GlobalLog) Debug.LogWarning(ex.ToString());
      ret = false;
    }
    return ret;
  }

  protected void WriteNow()
  {
    if (DebuggerLog.GlobalLog) Debug.Log("Writing save game now");

    using (MemoryStream stream = new MemoryStream())
    {
      using (GameBinaryWriter writer = new GameBinaryWriter(stream))
      {
        // The header is two ints, version then scene build index; ReadNow and
        // GetSaveGameLevel_Internal read them back in this same order.
        writer.Write(Version);
        writer.Write(SceneManager.GetActiveScene().buildIndex);

        for (int i = 0; i < saveGameSupport.Length; i++)
        {
          saveGameSupport[i].Write(writer);
        }
      }

      string data = Convert.ToBase64String(stream.ToArray());

      if (DebuggerLog.GlobalLog) Debug.Log("Saving game to player prefs");

      PlayerPrefs.SetString(SaveGamePlayerPrefsKey, data);
    }
  }

  protected bool Read()
  {
    bool ret = false;

    try
    {
      ReadNow();
      ret = true;
    }
    catch (System.Exception ex)
    {
      if (DebuggerLog.GlobalLog) Debug.LogWarning(ex.ToString());
      ret = false;
    }
    return ret;
  }

  protected void ReadNow()
  {
    if (DebuggerLog.GlobalLog) Debug.Log("Reading savegame");

    // A missing key and an empty string are both treated as no save.
    string data = PlayerPrefs.GetString(SaveGamePlayerPrefsKey, null);

    if (string.IsNullOrEmpty(data))
    {
      throw new UnityException("Quick save PlayerPrefs key not found");
    }

    using (MemoryStream dataReader = new MemoryStream(Convert.FromBase64String(data)))
    {
      using (GameBinaryReader reader = new GameBinaryReader(dataReader))
      {
        int version = reader.ReadInt32();
        if (version != FredericSaveGame.Version)
        {
          throw new UnityException(string.Format("Unknown save game version \"{0}\", expected \"{1}\"", version, FredericSaveGame.Version));
        }
        int level = reader.ReadInt32();
        // Example: a save written in scene 3 and loaded in scene 4 throws here, so Read logs it
        // and returns false.
        if (level != SceneManager.GetActiveScene().buildIndex)
        {
          throw new UnityException(string.Format("Trying to load save from incorrect level {0}, expected {1}", level, SceneManager.GetActiveScene().buildIndex));
        }

        for (int i = 0; i < saveGameSupport.Length; i++)
        {
          saveGameSupport[i].Read(reader);
        }

        // Leftover bytes mean the components read less than they wrote; the stored save is
        // deleted, but this load still goes on.
        if (dataReader.Position != dataReader.Length)
        {
          if (DebuggerLog.GlobalLog) Debug.LogError(string.Format("There's more data in savefile but game doesnt want them! Pos: {0}, Len {1}", dataReader.Position, dataReader.Length));
          DeleteSaveGame();
        }

        // Runs only after every component has read its own section.
        for (int i = 0; i < saveGameSupport.Length; i++)
        {
          saveGameSupport[i].InitializeAfterLoad();
        }
      }
    }
  }

  public static bool ValidateSaveGame()
  {
    return false;
  }

  public static int GetSaveGameLevel()
  {
    return -1;
  }

  /// <summary>
  /// Reads only the header: it throws if there is no save or the version differs, and it does no
  /// scene check.
  /// </summary>
  protected static int GetSaveGameLevel_Internal()
  {
    string data = PlayerPrefs.GetString(SaveGamePlayerPrefsKey, null);

    if (string.IsNullOrEmpty(data))
    {
      throw new UnityException("Quick save PlayerPrefs key not found");
    }

    int level = -1;

    using (MemoryStream dataReader = new MemoryStream(Convert.FromBase64String(data)))
    {
      using (GameBinaryReader reader = new GameBinaryReader(dataReader))
      {
        int version = reader.ReadInt32();
        if (version != FredericSaveGame.Version)
        {
          throw new UnityException(string.Format("Unknown save game version \"{0}\", expected \"{1}\"", version, FredericSaveGame.Version));
        }
        level = reader.ReadInt32();
      }
    }
    return level;
  }

  public static bool HasSaveGame()
  {
    return false;
  }


  public static void DeleteSaveGame()
  {
    PlayerPrefs.DeleteKey(SaveGamePlayerPrefsKey);
  }

  public bool WriteSaveGame()
  {
    return true;
  }

  public bool ReadSaveGame()
  {
    return (HasSaveGame() && Read());
  }


  public static bool enableAutoSave = false;


  public static float saveTimeInterval = 5.0f;
  private float nextTimeAutoSaved = -1.0f;

  void Update()
  {
    if (enableAutoSave)
    {
      UpdateSaveGame();
    }
  }

  /// <summary>
  /// force skips both the Play state check and the timer. On a timed write, e.g. nextTimeAutoSaved
  /// 10 at Time.time 12, the write runs and the next one is due at 17.
  /// </summary>
  public void UpdateSaveGame(bool force = false)
  {
    if (DebuggerLog.GlobalLog) Debug.Log("UpdateSaveGame: " + force);
    if (NoteEmitter.gameUIInstance == null)return;
    //Chequeamos si no esta en gameOver o endReached
    if (!force && NoteEmitter.gameUIInstance.gameState != GameGUI.GameState.Play)return;

    if (DebuggerLog.GlobalLog) Debug.Log("Time check");

    if (force || (!force && nextTimeAutoSaved < Time.time))
    {

      if (DebuggerLog.GlobalLog) Debug.Log("Write save game");
      if (WriteSaveGame())
      {
        nextTimeAutoSaved = Time.time + saveTimeInterval;
        if (DebuggerLog.GlobalLog) Debug.Log("Save game written successfully");
      }
    }
  }

}
