/*
 * Spawns rhythm-game notes from a scripted command list timed against the music, and saves and
 * restores a session in progress. Each LateUpdate reads the music clock plus NoteDelay and walks
 * the difficulty's command list from `currentItem` onward. Every note command first queues its
 * path in `releaseNotePathList`; the matching release method then takes the front path, picks the
 * white or black pool by path number, and activates the first free note there. Write and Read walk
 * the same fixed section order with position checkpoints, and InitializeAfterLoad then applies the
 * restored timings. The static Instance belongs to the first emitter that initializes.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

[RequireComponent(typeof(Animation))]
public class NoteEmitter : MonoBehaviour, ISaveGameSupport
{
	public GameGUI gameGUI;

	public MultiplayerGameScene multiplayerScene;
	public MultiplayerManager multiManager;

	public Special[] specialBackgroungs;
	public GameObject[] specialCovers;
	
	public CommandDataContainer normalContainer;
	public CommandDataContainer hardContainer;
	private CommandDataContainer container;
	/// <summary>
	/// Index of the next entry in `container.data` that UpdateNotes has not yet handled. StartGame
	/// resets it to 0, and it is saved and restored with the session.
	/// </summary>
	private int currentItem = 0;

	public Enums.LevelIndex stage;

	public string sceneName, versusName;

	#region SaveSupport

	/// <summary>
	/// Read stores timing values here, and InitializeAfterLoad later applies them to the animations
	/// and the GUI.
	/// </summary>
	private float _saveAnimationTime;
	private float _saveSceneTime;
	private int _saveTimeSamples;

	#endregion

	private static NoteEmitter instance;
	
	private bool initialized = false;

	public AudioSource musicAudioSource;

	public float musicStartDelay = 0f;
	public float releaseNoteDelay = 0f;

    public float noteBezierTime = 2f;
    public float noteEventTime = 1f;
	/// <summary>
	/// Lead time in seconds added to the music clock, so a command stamped 10.0 s fires once music
	/// time reaches 9.85 s.
	/// </summary>
	public static float NoteDelay = 0.150f;

	public NotePath[] notePaths;

	public NormalNote[] normalWhiteNotes;
	public NormalNote[] normalBlackNotes;
	public LongNote[] longWhiteNotes;
	public LongNote[] longBlackNotes;
	public SlideNote[] slideWhiteNote;
	public SlideNote[] slideBlackNote;
	public BonusNote[] bonusNotes;

    public static GameGUI gameUIInstance;

	public Animation sceneAnimation;

	private Enums.Difficulty difficulty;
	private string animationName;
	private bool peerReady = false;

	public Transform[] playerSlots;
	public BaseFigure[] singlePlayerFigures;

	/// <summary>
	/// FIFO of path numbers. ChangeReleaseNotePathNow appends, and each Release*Now call consumes
	/// index 0, so the two calls must stay paired and in order.
	/// </summary>
	private List<int> releaseNotePathList = new List<int>();

	#region SelectTrack vars

	/// <summary>
	/// Four-slot tables. Awake corrects slots 0 and 1 from the normal container and slots 2 and 3
	/// from the hard container.
	/// </summary>
	public int[] maxScoreValue = new int[]{ 96828, 96828, 110262, 110262 };
	public int[] maxComboAmount = new int[]{ 21, 21, 24, 24 };
	public int[] noteAmount = new int[]{ 215, 215, 246, 246 };
	public int[] normalNoteAmount = new int[]{ 100, 100, 100, 100 };
	public int[] longNoteAmount = new int[]{ 100, 100, 100, 100 };
	public int[] slideNoteAmount = new int[]{ 100, 100, 100, 100 };
	public int[] bonusNoteAmount = new int[]{ 10, 10, 10, 10 };

	#endregion

	/// <summary>
	/// Treats the seven pools as one flat index range in a fixed order: normal white, normal black,
	/// long white, long black, slide white, slide black, bonus. For example, with 10 normal white
	/// and 8 normal black notes, i = 12 fails the first test (12 &lt; 10), passes the second (12
	/// &lt; 18) and returns normalBlackNotes[2]. An index past every pool returns null.
	/// </summary>
	public Note GetNote( int i )
	{
		int timesToAdd = 0;
		if( i < timesToAdd+normalWhiteNotes.Length ) return normalWhiteNotes[i-timesToAdd];

		timesToAdd += normalWhiteNotes.Length;
		if( i < timesToAdd+normalBlackNotes.Length ) return normalBlackNotes[i-timesToAdd];

		timesToAdd += normalBlackNotes.Length;
		if( i < timesToAdd+longWhiteNotes.Length ) return longWhiteNotes[i-timesToAdd];

		timesToAdd += longWhiteNotes.Length;
		if( i < timesToAdd+longBlackNotes.Length ) return longBlackNotes[i-timesToAdd];

		timesToAdd += longBlackNotes.Length;
		if( i < timesToAdd+slideWhiteNote.Length ) return slideWhiteNote[i-timesToAdd];

		timesToAdd += slideWhiteNote.Length;
		if( i < timesToAdd+slideBlackNote.Length ) return slideBlackNote[i-timesToAdd];

		timesToAdd += slideBlackNote.Length;
		if( i < timesToAdd+bonusNotes.Length ) return bonusNotes[i-timesToAdd];


		timesToAdd += bonusNotes.Length;
		
		if (DebuggerLog.GlobalLog)
			Debug.LogWarning( string.Format("Index {0} out of range, note not found", i) );
		
		return null;
	}

	/// <summary>
	/// Inverse of GetNote, using the same pool order and offsets, so GetNote(GetNoteID(n)) gives
	/// back n. Returns -1 when the note is in no pool.
	/// </summary>
	public int GetNoteID( Note note )
	{
		int timesToAdd = 0;
		int index = Array.IndexOf( normalWhiteNotes, note );
		if( index >= 0 ) return timesToAdd+index;

		timesToAdd += normalWhiteNotes.Length;
		index = Array.IndexOf( normalBlackNotes, note );
		if( index >= 0 ) return timesToAdd+index;

		timesToAdd += normalBlackNotes.Length;
		index = Array.IndexOf( longWhiteNotes, note );
		if( index >= 0 ) return timesToAdd+index;

		timesToAdd += longWhiteNotes.Length;
		index = Array.IndexOf( longBlackNotes, note );
		if( index >= 0 ) return timesToAdd+index;
		
		timesToAdd += longBlackNotes.Length;
		index = Array.IndexOf( slideWhiteNote, note );
		if( index >= 0 ) return timesToAdd+index;

		timesToAdd += slideWhiteNote.Length;
		index = Array.IndexOf( slideBlackNote, note );
		if( index >= 0 ) return timesToAdd+index;

		timesToAdd += slideBlackNote.Length;
		index = Array.IndexOf( bonusNotes, note );
		if( index >= 0 ) return timesToAdd+index;

		timesToAdd += bonusNotes.Length;
		
		if (DebuggerLog.GlobalLog)
			Debug.LogWarning( "Note not found "+note.name, note );

		return -1;
	}

	#region SaveSupport

	/// <summary>
	/// A save is allowed only while the current difficulty's event animation is enabled and every
	/// path also reports that it can be written.
	/// </summary>
	public bool CanWrite()
	{
		if( !GetComponent<Animation >()[animationName].enabled ) return false;
		
		for(int i = 0; i < notePaths.Length; i++) 
		{
			if( !notePaths[i].CanWrite() ) return false;
		}
		
		return true;
	}

	/// <summary>
	/// Read must mirror this layout field for field. The layout is: header values, the path queue
	/// (count, or -1 for null), each path's state, then each note pool, the score and the GUI, each
	/// section preceded by a position marker.
	/// </summary>
	public void Write(GameBinaryWriter writer)
	{
		writer.Write( (int)difficulty );
		writer.Write( animationName );
		writer.Write( GetComponent<Animation >()[animationName].time );
		writer.Write( sceneAnimation[sceneAnimation.clip.name].time );
		writer.Write( musicAudioSource.timeSamples );
		writer.Write( Saver.cheats );
		writer.Write( currentItem );

		if( releaseNotePathList == null )
		{
			writer.Write( -1 );
		}
		else
		{
			writer.Write( releaseNotePathList.Count );
			for(int i = 0; i < releaseNotePathList.Count; i++) writer.Write( releaseNotePathList[i] );
		}
		
		for(int i = 0; i < notePaths.Length; i++) notePaths[i].Write( writer );
		
		// Each marker is the stream offset just before the marker itself. CheckPosition compares
		// it with the reader's offset at the same point, so a section that wrote more or fewer
		// bytes than it reads surfaces at the next checkpoint.
		writer.Write( writer.BaseStream.Position );
		WriteNotes( writer, normalWhiteNotes );
		writer.Write( writer.BaseStream.Position );
		WriteNotes( writer, normalBlackNotes );
	 
		writer.Write( writer.BaseStream.Position );
		WriteNotes( writer, longWhiteNotes );
		writer.Write( writer.BaseStream.Position );
		WriteNotes( writer, longBlackNotes );

		writer.Write( writer.BaseStream.Position );
		WriteNotes( writer, slideWhiteNote );
		writer.Write( writer.BaseStream.Position );
		WriteNotes( writer, slideBlackNote );

		writer.Write( writer.BaseStream.Position );
		WriteNotes( writer, bonusNotes );

		writer.Write( writer.BaseStream.Position );
		ScoreEmitter.Instance.Write( writer );
		
		writer.Write( writer.BaseStream.Position );
		gameUIInstance.Write( writer );
		writer.Write( writer.BaseStream.Position );
	}

	/// <summary>
	/// For each note writes an InUse flag, and writes the note's own data only when the note is
	/// active. Reading back needs pools of the same length and order.
	/// </summary>
	protected void WriteNotes(GameBinaryWriter writer, Array arrOfNotes)
	{
		foreach( Note item in arrOfNotes)
		{
			bool inUse = item.InUse;
			writer.Write(inUse);
			if( inUse ) item.Write( writer );
		}
	}

	/// <summary>
	/// A note whose flag is false is left as it is, not reset.
	/// </summary>
	protected void ReadNotes(GameBinaryReader reader, Array arrOfNotes)
	{
		foreach( Note item in arrOfNotes)
		{
			bool inUse = reader.ReadBoolean();
			if( inUse ) item.Read( reader );
		}
	}

	/// <summary>
	/// The timing values go to the `_save` fields rather than straight into the animations.
	/// `container` is not set here; SetOnePlayerGame calls SetDifficulty before reading the save.
	/// </summary>
	public void Read(GameBinaryReader reader)
	{
		difficulty = (Enums.Difficulty)reader.ReadInt32();

		animationName = reader.ReadString();
		_saveAnimationTime = reader.ReadSingle();

		_saveSceneTime = reader.ReadSingle();
		_saveTimeSamples = reader.ReadInt32();

		Saver.cheats = reader.ReadBoolean();
		currentItem = reader.ReadInt32();

		int count = reader.ReadInt32();
		// A count of -1 stands for a null list at save time, and this restores that null.
		if( count < 0 ) releaseNotePathList = null;
		else
		{
			releaseNotePathList = new List<int>();
			for(int i = 0; i < count; i++) releaseNotePathList.Add(reader.ReadInt32());
		
		}


		for(int i = 0; i < notePaths.Length; i++) notePaths[i].Read( reader );
		
		CheckPosition(reader, "NotePath");
		ReadNotes( reader, normalWhiteNotes );
		CheckPosition(reader, "normalWhiteNotes");
		ReadNotes( reader, normalBlackNotes );
		CheckPosition(reader, "normalBlackNotes");

		ReadNotes( reader, longWhiteNotes );
		CheckPosition(reader, "longWhiteNotes");
		ReadNotes( reader, longBlackNotes );
		CheckPosition(reader, "longBlackNotes");

		ReadNotes( reader, slideWhiteNote );
		CheckPosition(reader, "slideWhiteNote");
		ReadNotes( reader, slideBlackNote );
		CheckPosition(reader, "slideBlackNote");

		ReadNotes( reader, bonusNotes );
		CheckPosition(reader, "bonusNotes");

		ScoreEmitter.Instance.Read( reader );
		CheckPosition(reader, "ScoreEmitter");

		gameUIInstance.Read( reader );
		CheckPosition(reader, "gameUIInstance");


	}

	/// <summary>
	/// Takes the reader's position before reading the 8-byte marker, which matches where Write
	/// recorded it. A mismatch is only logged, and reading goes on.
	/// </summary>
	private void CheckPosition(GameBinaryReader reader, string checkPointName)
	{
		long currentPosition = reader.BaseStream.Position;
		long savedPosition = reader.ReadInt64();
		if( savedPosition != currentPosition )
		{
			if( DebuggerLog.GlobalLog) Debug.LogWarning( string.Format("Checkpoint \"{0}\" failed, saved {1}, current {2}", checkPointName, currentPosition, savedPosition ) );
		}
	}

	/// <summary>
	/// Each animation is restarted, moved to its saved time, and sampled so the pose appears at
	/// once. The music is stopped, and its saved sample position goes to the GUI instead of to the
	/// audio source.
	/// </summary>
	public void InitializeAfterLoad()
	{
		GetComponent<Animation >().Play( animationName );
		GetComponent<Animation >()[animationName].time = _saveAnimationTime;	
		GetComponent<Animation >().Sample();

		sceneAnimation.Play();
		sceneAnimation[sceneAnimation.clip.name].time = _saveSceneTime;
		sceneAnimation.Sample();

		musicAudioSource.Stop();
		gameUIInstance.timeSamples = _saveTimeSamples;

		for(int i = 0; i < notePaths.Length; i++) notePaths[i].InitializeAfterLoad();
		
		ScoreEmitter.Instance.InitializeAfterLoad();
		gameUIInstance.InitializeAfterLoad();
	}
	#endregion

	public static NoteEmitter Instance
	{
		get { return instance; }
	}
	
	/// <summary>
	/// The first emitter to call this claims the static instance. A later emitter returns early and
	/// stays uninitialized.
	/// </summary>
	public void Initialize()
	{
		if (initialized)	return;
		if ( Instance != null ) return;
		
		instance = this;
		
		if (instance != null) 
			initialized = true;
	}

	/// <summary>
	/// Commands with negative times are skipped by UpdateNotes and never spawn, so they are removed
	/// from the expected counts. For example, 15 such commands in normalContainer turn 215 into 200
	/// for slots 0 and 1.
	/// </summary>
	void Awake() 
	{
		// if negative time == number of notes disapearing
		noteAmount[0] -= GetNegativeNotesCount( normalContainer );
		noteAmount[1] -= GetNegativeNotesCount( normalContainer );
		noteAmount[2] -= GetNegativeNotesCount( hardContainer );
		noteAmount[3] -= GetNegativeNotesCount( hardContainer );
		Initialize();
	}

	/// <summary>
	/// Counts only note commands; other command types with negative times are not counted.
	/// </summary>
	private int GetNegativeNotesCount( CommandDataContainer container )
	{
		int count = 0;
		for( int i = 0; i < container.data.Length; ++i )
		{
			if( container.data[i].IsNoteCommand && container.data[i].time < 0 ) 
				count++;
		}
		
		if (DebuggerLog.GlobalLog) Debug.Log( "Negatives "+count );

		return count;
	}

	// Use this for initialization
	void Start () 
	{
		// Returns at once if Awake already ran Initialize on this emitter.
		Initialize();
		// Creates a child AudioSource for sound effects. It is parented to the music source with
		// an identity local transform, so both sit at the same point, and it is registered in
		// Saver.
		GameObject child = new GameObject( "AudioSource", typeof(AudioSource) );
		child.tag = "SFXAudioSource";
		child.transform.parent = musicAudioSource.transform;
		child.transform.localPosition = Vector3.zero;
		child.transform.localRotation = Quaternion.identity;
		child.transform.localScale = Vector3.one;
		Saver.Instance.sfxAudioSource = child.GetComponent<AudioSource >();
		Saver.Instance.sfxAudioSource.volume = Saver.DEFAULT_AUDIO_VOL;
		Saver.Instance.sfxAudioSource.spatialBlend = Saver.DEFAULT_SPATIAL_BLEND;

		AudioListener.volume = Saver.Instance.MasterVolume;

        musicAudioSource.volume = Saver.DEFAULT_AUDIO_VOL;
		musicAudioSource.spatialBlend = Saver.DEFAULT_SPATIAL_BLEND;

		FillPianoStaticFields();
		
		// Any mode other than these three leaves the game without a setup, and nothing starts.
		switch( Saver.Instance.Mode )
		{
		case GameMode.SinglePlayer: case GameMode.ChapterSelect: 
			SetOnePlayerGame(); 
			break;
		case GameMode.Multiplayer: 
			SetTwoPlayersGame(); 
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Easy and Normal share one event animation and container, and Hard and Chopin share the
	/// other. Any other value leaves both unchanged.
	/// </summary>
	private void SetDifficulty( Enums.Difficulty difficulty )
	{
		switch( difficulty )
		{
		case Enums.Difficulty.Easy: case Enums.Difficulty.Normal: 
			animationName = "NormalMusicEvents";
			container = normalContainer;
			break;
		case Enums.Difficulty.Hard: case Enums.Difficulty.Chopin: 
			animationName = "HardMusicEvents";
			container = hardContainer;
			break;
		}
	}

	/// <summary>
	/// A save is resumed only if its level matches this scene's build index, and a resumed game
	/// starts paused. If the read fails, the save is deleted and the Loading scene is opened with
	/// MainMenu as its target. A save for another scene is deleted, and a fresh game starts after 2
	/// s.
	/// </summary>
	private void SetOnePlayerGame()
	{
		SetDifficulty( Saver.Instance.difficulty );
		
		FredericSaveGame.Instance.Initialize();
		if( FredericSaveGame.HasSaveGame() )
		{
			int levelToLoad = FredericSaveGame.GetSaveGameLevel();
			if( levelToLoad == UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex )
			{
				if( FredericSaveGame.Instance.ReadSaveGame() ) 
				{
					gameUIInstance.PauseGameNow( false );
				}
				else
				{
					FredericSaveGame.DeleteSaveGame();
					if (DebuggerLog.GlobalLog) Debug.LogWarning ("Error while reading existing savegame...  exiting to menu");
					Saver.Instance.sceneToLoad = (int)Enums.LevelIndex.MainMenu;
					SceneLoader.Instance.LoadLevelAsync( (int)Enums.LevelIndex.Loading, false, null);
				}
			}
			else 
			{
				if( DebuggerLog.GlobalLog) Debug.LogWarning( string.Format( "Incorrect application level, expected {0}, current {1}", levelToLoad,  UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex ) );
				FredericSaveGame.DeleteSaveGame();
				Invoke("StartGame", 2f );
			}
		}
		else 
		{
			Invoke("StartGame", 2f );
		}
		
	}

	/// <summary>
	/// Called by name through Invoke, so renaming it breaks those calls. Resetting `currentItem`
	/// replays commands from the beginning of the list.
	/// </summary>
	public void StartGame()
	{
		gameGUI.EnableInput();
		TraceCollider.Instance.EnableInput();
		
		currentItem = 0;
		StartMusic();
		if(sceneAnimation != null)
		{
			sceneAnimation.Play();
		}
	}

	private void FillPianoStaticFields()
	{
		Piano.noteEmitterInstance = instance;
	}
	
	/// <summary>
	/// This wrapper and the other two AnimationEvent wrappers take their argument from the event's
	/// int or float parameter.
	/// </summary>
	public void ChangeReleaseNotePath(AnimationEvent evt)
	{
		ChangeReleaseNotePathNow(evt.intParameter);
	}
	
	public void ChangeReleaseNotePathNow(int path)
	{
		releaseNotePathList.Add(path);
		gameUIInstance.IncreaseReleasedNoteAmount();
	}

	/// <summary>
	/// Paths 0, 2, 4 and 6 map to white, and paths 1, 3 and 5 map to black. Any other number falls
	/// back to white, so path 3 uses the black pools and path 9 uses the white ones.
	/// </summary>
	public Enums.NoteColor GetReleaseNoteColor( int path )
	{
		switch( path )
		{
		case 0:	case 2:	case 4:	case 6: 
			return Enums.NoteColor.White;
		case 1: case 3: case 5:
			return Enums.NoteColor.Black;
		}
		return  Enums.NoteColor.White;
	}
	
	/// <summary>
	/// The queue must not be empty; indexing an empty list throws ArgumentOutOfRangeException. If
	/// every note in the chosen pool is in use, no note appears.
	/// </summary>
	public void ReleaseNormalNote(float timeDelta = 0 )
	{
		if( GetReleaseNoteColor(releaseNotePathList[0]) == Enums.NoteColor.Black )
		{
			for (int i = 0; i < normalBlackNotes.Length; i++)
			{
				if ( !normalBlackNotes[i].InUse)
				{
					normalBlackNotes[i].Use(releaseNotePathList[0], timeDelta);
					break;
				}
				if( i == normalBlackNotes.Length -1 )
				{
					break;
				}
			}
		} 
		else
		{
			for (int i = 0; i < normalWhiteNotes.Length; i++)
			{
				if (!normalWhiteNotes[i].InUse)
				{
					normalWhiteNotes[i].Use(releaseNotePathList[0], timeDelta);
					break;
				}
				if( i == normalWhiteNotes.Length -1 )
				{
					break;
				}
			}
		}
		
		// The path is removed even when no note was free, which keeps later queue entries aligned
		// with their commands.
		releaseNotePathList.RemoveAt(0);
	}
	
	public void ReleaseLongNote(AnimationEvent evt)
	{
		ReleaseLongNoteNow(evt.floatParameter);
	}

	/// <summary>
	/// `length` is divided by 1000 before it is passed on; for example, 1500 becomes 1.5. The queue
	/// precondition and the full-pool behaviour are the same as in ReleaseNormalNote.
	/// </summary>
	public void ReleaseLongNoteNow(float length, float delta = 0f)
	{
		
		if( GetReleaseNoteColor(releaseNotePathList[0]) == Enums.NoteColor.Black )
		{
			for (int i = 0; i < longBlackNotes.Length; i++)
			{
				if (!longBlackNotes[i].InUse)
				{
					longBlackNotes[i].Use(releaseNotePathList[0],
					                      length / 1000, delta);
					break;
				}
				if( i == longBlackNotes.Length -1 )
				{
					break;
				}
			}
		} 
		else
		{
			for (int i = 0; i < longWhiteNotes.Length; i++)
			{
				if (!longWhiteNotes[i].InUse)
				{
					longWhiteNotes[i].Use(releaseNotePathList[0],
					                      length / 1000, delta);
					break;
				}
				if( i == longWhiteNotes.Length -1 )
				{
					break;
				}
			}
		}
		
		releaseNotePathList.RemoveAt(0);
	}
	
	public void ReleaseSlideNote(AnimationEvent evt)
	{
		ReleaseSlideNoteNow(evt.intParameter);
	}

	/// <summary>
	/// `side` is cast straight to NoteSlideDirection, so it must be a value of that enum.
	/// </summary>
	public void ReleaseSlideNoteNow(int side, float delta = 0f)
	{
		if( GetReleaseNoteColor(releaseNotePathList[0]) == Enums.NoteColor.Black )
		{
			for (int i = 0; i < slideBlackNote.Length; i++)
			{
				if (!slideBlackNote[i].InUse)
				{
					slideBlackNote[i].Use(releaseNotePathList[0], (Enums.NoteSlideDirection)side, delta);
					break;
				}
				if( i == slideBlackNote.Length -1 )
				{
					break;
				}
			}
		} 
		else
		{
			for (int i = 0; i < slideWhiteNote.Length; i++)
			{
				if (!slideWhiteNote[i].InUse)
				{
					slideWhiteNote[i].Use(releaseNotePathList[0], (Enums.NoteSlideDirection)side, delta);
					break;
				}
				if( i == slideWhiteNote.Length -1 )
				{
					break;
				}
			}
		}
		
		releaseNotePathList.RemoveAt(0);
	}
	
	public void ReleaseSpecialAttack()
	{
		gameUIInstance.GenerateEvent();
	}
	
	/// <summary>
	/// Does not touch the path queue. When every bonus note is in use, the request is dropped.
	/// </summary>
	public void ReleaseBonusNote(Vector3 lPosition,  int score)
	{
		for (int i = 0; i < bonusNotes.Length; ++i)
		{
			if (!bonusNotes[i].InUse)
			{
				bonusNotes[i].Use(lPosition, score, 0f);
				break;
			}
			if( i == bonusNotes.Length -1 )
			{
				return;
			}
		}
	}
	
	public void StartMusic()
	{
		musicAudioSource.Play();
	}
	
	public void EventStub()
	{
	}
	
	public void EndOfMusic()
	{
		gameUIInstance.ShowStatistics();
	}

	public void PlayPathShakeAnimation(int pathNr, bool loop)
	{
		notePaths[pathNr].PlayShakeAnimation(loop);
	}

	public void StopPathShakeAnimation(int pathNr)
	{
		notePaths[pathNr].StopShakeAnimation();
	}
	
	private void SetTwoPlayersGame()
	{
		TraceCollider.Instance.DisableInput();
		SetDifficulty( Saver.Instance.difficulty );

		multiManager = MultiplayerManager.Instance;
		multiplayerScene.OnGameLoaded();
	}

	public void OnGameReady()
	{
		multiplayerScene.OnGameReady();
	}

	#region Multyplayer

	private void ConnectGKExtensionEvents()
	{
	}

	public void DisconnectGKExtensionEvents()
	{
	}

	/// <summary>
	/// Checks `peerReady` once per frame until DataReceived sets it. It then starts broadcasting
	/// and schedules StartGame 2 s later.
	/// </summary>
	IEnumerator BroadcastDataCoroutine()
	{
		while(!peerReady) 
		{
			yield return 0;
		}
		gameUIInstance.StartBroadcastingData();
		Invoke("StartGame", 2f );

	}

	/// <summary>
	/// Only the first byte counts: BitConverter.ToBoolean returns true for any nonzero byte.
	/// </summary>
	private void DataReceived(byte[] data)
	{
		if(data == null || data.Length == 0 ) return;

		peerReady =  System.BitConverter.ToBoolean(data, 0);
	}
	
	private void SessionLost(string peerID)
	{
		SessionLost();
	}

	private void SessionLost()
	{
		DisconnectGKExtensionEvents();
	}
	#endregion

	void OnApplicationQuit()
	{
		if(DebuggerLog.GlobalLog) Debug.Log("OnApplicationQuit");
		SessionLost();
	}

    /// <summary>
    /// Only the pause transition acts. Single-player pauses, while multiplayer forfeits through
    /// ChickenedOut.
    /// </summary>
    void OnApplicationPause( bool pause )
    {
		if(DebuggerLog.GlobalLog) Debug.Log( "OnPause: " + pause);
		if( !pause ) return;

		if( Saver.Instance.Mode != GameMode.Multiplayer )
		{
			PauseGame();
		}
		else
		{
			MultiplayerManager.Instance.ChickenedOut();
		}
    }

	/// <summary>
	/// Losing focus pauses outside multiplayer, and gaining focus calls ResumeGame.
	/// </summary>
	void OnApplicationFocus( bool focus )
	{
		if(DebuggerLog.GlobalLog) Debug.Log( "OnFocus: " + focus);
		if( focus )
		{
			ResumeGame();
		}
		else
		{
			if( Saver.Instance.Mode != GameMode.Multiplayer )
			{
				PauseGame();
			}
		}
	}

    private void PauseGame()
    {
		if(DebuggerLog.GlobalLog) Debug.Log("Entering pause");
		
		if(gameUIInstance != null)
		{
			gameUIInstance.PauseGame( true );
		}
    }

    private void ResumeGame()
    {
		if(gameUIInstance != null)
		{
		}
    }

	/// <summary>
	/// While the music is stopped or paused, the command cursor stays where it is.
	/// </summary>
	void LateUpdate()
	{
		if ( musicAudioSource.isPlaying )
		{
			UpdateNotes(musicAudioSource.time + NoteDelay);
		}
	}

	/// <summary>
	/// These three helpers queue a path and release at once, so the release takes that same path.
	/// The lateness is `time - data.time`; for example, time 10.15 and a command at 10.10 give
	/// 0.05.
	/// </summary>
	private void CMDReleaseNote(CommandData data, float time)
	{
		ChangeReleaseNotePathNow(data.path );
		ReleaseNormalNote(time - data.time);
	}

	private void CMDLongNote(CommandData data, float time)
	{
		ChangeReleaseNotePathNow(data.path);
		ReleaseLongNoteNow( data.length, time - data.time);
	}

	private void CMDSlideNote(CommandData data, float time)
	{
		ChangeReleaseNotePathNow(data.path);
		ReleaseSlideNoteNow( data.slideDirection, time - data.time );
	}

	/// <summary>
	/// Command types not listed here are ignored.
	/// </summary>
	public void SendCommand(CommandData data, float time)
	{
		switch ( data.cmd )
		{
		case Command.Special:
			ReleaseSpecialAttack();
			break;
		case Command.EndMusic:
			EndOfMusic();
			break;
		case Command.NormalNote:
			CMDReleaseNote(data, time);
			break;
		case Command.LongNote:	
			CMDLongNote(data, time);
			break;
		case Command.SlideNote:
			CMDSlideNote(data, time);
			break;
		}
	}

	/// <summary>
	/// Acts only in the Play state. A negative `advantage` keeps the GUI's current percentage.
	/// </summary>
	public void CheatFinish(float advantage = 1f)
	{
		if( gameGUI.gameState == GameGUI.GameState.Play ) 
		{
			if(DebuggerLog.GlobalLog) Debug.Log("FINISHED " + advantage);
			if( musicAudioSource.isPlaying ) musicAudioSource.Stop();
			if( sceneAnimation != null ) sceneAnimation.Stop();
			if( advantage >= 0 ) gameGUI.advantagePercent = advantage;
			EndOfMusic();
		}
	}

	public void CheatSpecial(bool isChopinAttacker)
	{
		if( gameGUI.gameState == GameGUI.GameState.Play )
		{
			gameGUI.Cheat_ShowSpecial(isChopinAttacker);
		}
	}

	/// <summary>
	/// Handles every command due by `time` within a single frame, so one long frame can release
	/// several notes. Commands with negative times still move the cursor but send nothing.
	/// </summary>
	private void UpdateNotes(float time)
	{
		while( currentItem < container.data.Length  && container.data[currentItem].time <= time)
		{
			if( container.data[currentItem].time >= 0 )
            {
                SendCommand(container.data[currentItem], time );
			}

			currentItem ++;
		}
	}
}
