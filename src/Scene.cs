/*
 * Sets up and runs one game scene. Awake initialises the saver and, in multiplayer, the
 * multiplayer scene. Start instantiates both players' figures from Resources, fits the backdrop to
 * the camera aspect and poses the scene animation at time 0. Each LateUpdate clamps the scene
 * camera's orthographic size and position to bounds that change with zoom, then places every plan
 * in proportion to where the camera sits within those bounds. Camera points, NPC animation
 * triggers and developer keys for swapping figures, speed, pause and results are also handled
 * here, and the static Instance is found lazily.
 */
using UnityEngine;
using System.Collections.Generic;

public class Scene : MonoBehaviour {
	/// <summary>
	/// Used only in multiplayer mode; if left unassigned in the inspector, Awake fetches it from
	/// this GameObject.
	/// </summary>
	public MultiplayerGameScene multiplayerScene;

	#region PUBLIC

	#region VARIABLES
	#region figures
	public Enums.Figure defaultPlayerCharacter;
	/// <summary>
	/// Indexed by the integer value of Enums.Figure, so each array needs an entry for every figure
	/// value LoadFigure may receive, including the 0 to 15 range that ReloadFigure cycles through.
	/// </summary>
	public Transform[]  player1Slots;
	public Transform[]  player2Slots;

	public Enums.Figure defaultVsCharacter = Enums.Figure.Jarry;

	/// <summary>
	/// One-element arrays rebuilt by LoadCharacters and ReloadFigure; element 0 is the live figure.
	/// </summary>
	public BaseFigure[] figure1;
	public BaseFigure[] figure2;
	public Transform specialsParent;
	#endregion

	#region scene

	/// <summary>
	/// Picks the designed aspect from _aspects, so only values 0 and 1 are in range.
	/// </summary>
	public SceneAspect sceneAspect;
	public float MaxAspectPosition = 100;
	/// <summary>
	/// Each plan is repositioned every frame by ClampScenePlansValues from the camera's relative
	/// position.
	/// </summary>
	public List<Plan> planList = new List<Plan>(); 
	
	/// <summary>
	/// The order of the points is the timeline that CurrentTime sums.
	/// </summary>
	public List<Point> pointList = new List<Point>();		
	public Animation[] NPCAnimationArray;
	public List<NPC> NPCList = new List<NPC>();
	
	public Camera sceneCamera;

	public Transform sceneCameraTransfigure;
	public Transform sceneTransfigure;
	
	/// <summary>
	/// The size range; the two position ranges below are the camera bounds at the minimum and the
	/// maximum size.
	/// </summary>
	public FloatMinMax sceneCameraSize;
	public Vector2MinMax sceneCameraPositionMinSize;
	public Vector2MinMax sceneCameraPositionMaxSize;
	
	/// <summary>
	/// In the editor the camera is clamped only with clampSceneCamera set, and the plans only with
	/// both flags set.
	/// </summary>
	public bool clampSceneCamera;
	public bool clampScenePlans;


	#endregion

	#endregion	
	#region FUNCTIONS

	/// <summary>
	/// FindObjectOfType runs only while the cached reference is null, so later reads reuse the
	/// stored instance.
	/// </summary>
	public static Scene Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<Scene>();
			}			
			return instance;
		}
	}

	void Awake()
    {
		// Saver must be initialised before its Mode is read below.
		Saver.Instance.Init();
		Saver.Instance.CursorAutoHide = false;

		SceneLoader.Instance.Hide();

		if (Saver.Instance.Mode==GameMode.Multiplayer)
		{
			if (multiplayerScene==null)
			{
				multiplayerScene = GetComponent<MultiplayerGameScene>();
			}			
			multiplayerScene.Initialize();
		}
    }
	
	void Start()
    {		
		// Figures load first, then the backdrop is fitted to the aspect, then the scene animation
		// is posed at its start.
		LoadCharacters();

		StartedFromFixedPosition();

		SampleAnimation();
    }

	private void SampleAnimation()
	{
		Animation anim = NoteEmitter.Instance.sceneAnimation;

		// Needed to sample time 0 (start state)
		anim.Play();
		AnimationState state =  anim[anim.clip.name];
		state.enabled = true;
		state.time = 0.0f;
		anim.Sample();
		// Disabling the state after sampling leaves objects at the time-0 pose without the clip
		// advancing.
		state.enabled = false;
	}

	void LoadCharacters()
    {
		// load player 1 brinz
		Enums.Figure figure = defaultPlayerCharacter = Saver.Instance.Mode==GameMode.Multiplayer? Saver.Instance.Player1Figure : defaultPlayerCharacter;
		// In multiplayer the saved choices replace the inspector defaults, and each choice is
		// written back to defaultPlayerCharacter or defaultVsCharacter so ReloadFigure steps from
		// the figure actually loaded.
		figure1 = new BaseFigure[1] { LoadFigure(figure, true) };

		// load player 2/CPU brinz
		figure = defaultVsCharacter = Saver.Instance.Mode==GameMode.Multiplayer? Saver.Instance.Player2Figure : defaultVsCharacter;
		figure2 = new BaseFigure[1] { LoadFigure(figure, false) };
	}

	BaseFigure LoadFigure(Enums.Figure figure, bool player1)
    {
        // Unknown falls back to Chopin, so the slot lookup and the prefab paths get a concrete
        // figure.
        if (figure == Enums.Figure.Unknown)
        {
            figure = Enums.Figure.Chopin;
        }

        if (DebuggerLog.GlobalLog) Debug.Log("Loading figure: " + figure);        

		// The figure's enum value picks its slot; for example, a figure with value 3 goes under
		// player1Slots[3] or player2Slots[3].
		Transform parent = player1? player1Slots[(int)figure] : player2Slots[(int)figure];				

		string figureName = figure.ToString();
		// Both prefab paths are built from the enum name, so Prefabs/AttacksHits/<Name>AttacksHits
		// and Prefabs/Figures/<Name>Figure must exist under a Resources folder.
		GameObject figureSpecialsGo = Instantiate(Resources.Load<GameObject>(string.Format("Prefabs/AttacksHits/{0}AttacksHits",figureName)));

		figureSpecialsGo.transform.parent =  specialsParent.transform; 
		figureSpecialsGo.transform.localPosition = new Vector3(0f, 0f, 5f); 
		SpecialData specialData = figureSpecialsGo.GetComponent<SpecialData>();
		

		// The figure's local transform is reset so it takes the slot's placement exactly.
		GameObject figureGo = Instantiate(Resources.Load<GameObject>(string.Format("Prefabs/Figures/{0}Figure",figureName)));
		figureGo.transform.parent = parent;
		figureGo.transform.localPosition = Vector3.zero;
		figureGo.transform.localRotation = Quaternion.identity;
		figureGo.transform.localScale = Vector3.one;
		BaseFigure loadedFigure =  figureGo.GetComponent<BaseFigure>();
		// The figure keeps this specials component, and ReloadFigure later reads it through
		// specialData to destroy its object.
		loadedFigure.Initialize(specialData);

		return loadedFigure;
    }

	float GetSceneAspect()
	{
		// The enum's integer value indexes _aspects: 0 gives 4/3 and 1 gives 16/9.
		return _aspects[(int)sceneAspect];
	}

	void StartedFromFixedPosition()
	{
		Camera cam = transform.GetComponentInChildren<Camera>();
		float aspect = cam.aspect;
		
		float sceneAspect = GetSceneAspect();

		//***********  AspectAlign   ***********
 		float totalScenicWidth = sceneCameraPositionMaxSize.maxValue.x - sceneCameraPositionMaxSize.minValue.x + sceneCameraSize.maxValue * sceneAspect * 2;
		// Worked example: max size 5, max-size x bounds -10..10, sceneAspect 4/3 and screen 16/9
		// give total = 20 + 13.33 = 33.33. Removing the extra width 2 * (8.89 - 6.67) = 4.44
		// leaves 28.89, so factor = 0.867.
		float currentScenicWidth = totalScenicWidth - 2 * (sceneCameraSize.maxValue * aspect - sceneCameraSize.maxValue * sceneAspect);		
		// Clamp01 keeps a screen narrower than sceneAspect from producing a factor above 1.
		float factor = Mathf.Clamp01(currentScenicWidth / totalScenicWidth);
		transform.localScale = new Vector3(factor, 1, 1);

		// The camera x bounds shrink by the extra half-width on each side; in the example diff is
		// 2.22, giving -7.78..7.78. A narrower screen gives a negative diff and widens them.
		float diff = sceneCameraSize.maxValue * aspect - sceneCameraSize.maxValue * sceneAspect;
		sceneCameraPositionMaxSize.minValue.x += diff;
		sceneCameraPositionMaxSize.maxValue.x -= diff;
		//***********  =========   ***********
		Transform scene = transform.FindChild("Scene");
		// Scaling the child by 1/factor cancels the parent's x squeeze. Lerp then moves its x
		// toward MaxAspectPosition by t = (aspect - sceneAspect) / (16/9 - 4/3), clamped to 0..1.
		// So a 4/3 design on a 16/9 screen lands exactly at MaxAspectPosition, and a screen no
		// wider than sceneAspect keeps x unchanged.
		scene.localScale = new Vector3(1f / factor * scene.localScale.x, scene.localScale.y, scene.localScale.z); 

		//***********  Position Fix - Not on France   ***********
		scene.localPosition = new Vector3 (Mathf.Lerp(scene.localPosition.x, MaxAspectPosition, (aspect - sceneAspect) / (16f/9f - 4f/3f)), scene.localPosition.y, scene.localPosition.z);
	}
	
	void StartIreland()
	{
		Camera cam = transform.GetComponentInChildren<Camera>();
		float aspect = cam.aspect;
		
		float sceneAspect = (4f/3f);

		//***********  AspectAlign   ***********
 		float totalScenicWidth = sceneCameraPositionMaxSize.maxValue.x - sceneCameraPositionMaxSize.minValue.x + sceneCameraSize.maxValue * sceneAspect * 2;
		float currentScenicWidth = totalScenicWidth - 2 * (sceneCameraSize.maxValue * aspect - sceneCameraSize.maxValue * sceneAspect);		
		float factor = currentScenicWidth / totalScenicWidth;
		transform.localScale = new Vector3(factor, 1, 1);

		float diff = sceneCameraSize.maxValue * aspect - sceneCameraSize.maxValue * sceneAspect;
		sceneCameraPositionMaxSize.minValue.x += diff;
		sceneCameraPositionMaxSize.maxValue.x -= diff;
		//***********  =========   ***********
		Transform scene = transform.FindChild("Scene");
		scene.localScale = new Vector3(1f / factor * scene.localScale.x, scene.localScale.y, scene.localScale.z); 



		//***********  Position Fix - Not on France   ***********
		float x = scene.localPosition.x * factor;
		scene.localPosition = new Vector3 (x, scene.localPosition.y, scene.localPosition.z);
	}

	void StartFrance()
	{
		Camera cam = transform.GetComponentInChildren<Camera>();
		float aspect = cam.aspect;
		
		float sceneAspect = (4f/3f);

		//***********  AspectAlign   ***********
 		float totalScenicWidth = sceneCameraPositionMaxSize.maxValue.x - sceneCameraPositionMaxSize.minValue.x + sceneCameraSize.maxValue * sceneAspect * 2;
		float currentScenicWidth = totalScenicWidth - 2 * (sceneCameraSize.maxValue * aspect - sceneCameraSize.maxValue * sceneAspect);		
		float factor = currentScenicWidth / totalScenicWidth;
		transform.localScale = new Vector3(factor, 1, 1);

		float totalPositionWidth = sceneCameraPositionMaxSize.maxValue.x - sceneCameraPositionMaxSize.minValue.x;
		float positionDiff = (totalPositionWidth - totalPositionWidth * factor) / 2;
		sceneCameraPositionMaxSize.minValue.x += positionDiff;
		sceneCameraPositionMaxSize.maxValue.x -= positionDiff;
		//***********  =========   ***********
		Transform scene = transform.FindChild("Scene");
		scene.localScale = new Vector3(1f / factor * scene.localScale.x, scene.localScale.y, scene.localScale.z); 

		//Centering at the Arc de Triomphe
		float x = scene.localPosition.x * factor + (scene.localPosition.x - scene.localPosition.x * factor) / 2;
		scene.localPosition = new Vector3 (x, scene.localPosition.y, scene.localPosition.z);
	}

	public void AddPoint()
	{
		// Does nothing until both camera references are assigned; the stored position drops z
		// because Point holds a Vector2.
		if(sceneCamera == null || sceneCameraTransfigure == null)
			return;
		
		pointList.Add(new Point(sceneCameraTransfigure.position, sceneCamera.orthographicSize));
	}
	
	public void RemovePoint(Point point)
	{
		pointList.Remove(point);
	}

	Vector3 sceneCameraPosition;
	public void DisplayPoint(Point point)
	{			
		sceneCameraPosition = point.position;
		// Keeps the camera's current z, so only x, y and size come from the point.
		sceneCameraPosition.z = sceneCameraTransfigure.position.z;
		sceneCameraTransfigure.position = sceneCameraPosition;
		sceneCamera.orthographicSize = point.cameraSize;
		// The camera clamp must run first, because the plan clamp reads the position and bounds
		// that it stores.
		ClampSceneCameraValues();
		ClampScenePlansValues();
	}
	
	public void MovePointUp(Point point)
	{
		if(pointList.IndexOf(point) == 0)
			return;
		
		int index = pointList.IndexOf(point);
		// Inserting one slot earlier shifts the original to index + 1, which is then removed; for
		// example, A,B,P with P at 2 becomes A,P,B,P and then A,P,B.
		pointList.Insert(index - 1, point);
		pointList.RemoveAt(index + 1);
	}
	
	public void MovePointDown(Point point)
	{
		if(pointList.IndexOf(point) == pointList.Count - 1)
			return;
		
		int index = pointList.IndexOf(point);
		// Inserting at index + 2 places the copy after the next point, then removing index drops
		// the original; for example, A,P,B with P at 1 becomes A,P,B,P and then A,B,P.
		pointList.Insert(index + 2, point);
		pointList.RemoveAt(index);
	}
	
	float time;
	public float CurrentTime
	{
		get
		{		
			// Recomputed on every read; for example, points with move/stay 1/2 and 0.5/1 give 4.5.
			time = 0;
			
			for(int i = 0; i < pointList.Count; i++)
			{
				time += pointList[i].moveDuration + pointList[i].stayDuration;	
			}
			
			return time;
		}
	}

	public float TimeLeft
	{
		get
		{
			// The main camera's audio clip length serves as the full timeline, so the result is
			// negative when the points run past the clip.
			return Camera.main.GetComponent<AudioSource>().clip.length - CurrentTime;
		}
	}
		
	//playanimation and blend to move
	public void PlayNPCClip(AnimationEvent evt)
	{		
		// Only the first NPC whose invokeName matches the event's string parameter reacts.
		string clipName = evt.stringParameter;
		for (int i = 0; i < NPCList.Count; i++)
		{
			if (NPCList[i].invokeName.Equals(clipName))
			{
				// A running animation blends toward the Move clip instead of restarting; an idle
				// one plays its default clip.
				if (NPCList[i].animation.isPlaying)
                {
                    if (DebuggerLog.GlobalLog) Debug.Log("NPC Blend: " + NPCList[i].animation.name +  ", has move " +(NPCList[i].animation.GetClip(NPCMoveAnimationName)!=null), NPCList[i].animation);        
					NPCList[i].animation.Blend(NPCMoveAnimationName);
				}
				else
				{                    
                    if (DebuggerLog.GlobalLog) Debug.Log("NPC Play: " + NPCList[i].animation.name, NPCList[i].animation);                    
					NPCList[i].animation.Play();
				}
				break;
			}
		}
	}

	private string NPCMoveAnimationName = "Move";

	public void AddNPC()
	{
		// New NPCs start on the first animation, so NPCAnimationArray must not be empty.
		NPCList.Add(new NPC(NPCAnimationArray[0]));
	}
	
	public void RemoveNPC(int idx)
	{
		NPCList.RemoveAt(idx);
	}

	public void ChangeNPCAnimationIdxUp(int idx)
	{
		// Steps the NPC one entry back in NPCAnimationArray and renames its trigger to match; at
		// the first entry, or if its animation is not in the array, nothing changes.
		if (NPCAnimationArray[0].Equals(NPCList[idx].animation))
			return;

		for (int i = 1; i < NPCAnimationArray.Length; i++)
		{	
			if (NPCAnimationArray[i].Equals(NPCList[idx].animation))
			{
				NPCList[idx].animation = NPCAnimationArray[i - 1];
				NPCList[idx].invokeName = NPCList[idx].animation.name;
				break;
			} 
		}
	}

	public void ChangeNPCAnimationIdxDown(int idx)
	{
		// GetUpperBound(0) is Length - 1; this mirrors ChangeNPCAnimationIdxUp, stepping one entry
		// forward and stopping at the last.
		if (NPCAnimationArray[NPCAnimationArray.GetUpperBound(0)].Equals(NPCList[idx].animation))
			return;

		for (int i = NPCAnimationArray.GetUpperBound(0) - 1; i >= 0; i--)
		{	
			if (NPCAnimationArray[i].Equals(NPCList[idx].animation))
			{
				NPCList[idx].animation = NPCAnimationArray[i + 1];
				NPCList[idx].invokeName = NPCList[idx].animation.name;
				break;
			} 
		}
	}

	public void ClampSceneCameraValues() {
		// In play mode clamping always runs; in the editor it runs only when clampSceneCamera is
		// set.
		if (!Application.isPlaying && !clampSceneCamera)
			return;
		
		sceneCameraLPosition = sceneCameraTransfigure.localPosition;
		
		sceneCamera.orthographicSize = Mathf.Clamp(sceneCamera.orthographicSize, 
		                                           sceneCameraSize.minValue, 
		                                           sceneCameraSize.maxValue);
		
		// The percent is 0 at minimum size and 1 at maximum; equal min and max sizes make the
		// divisor zero.
		sceneCameraSizePercent = (sceneCamera.orthographicSize - sceneCameraSize.minValue)
									/(sceneCameraSize.maxValue - sceneCameraSize.minValue);
		
		// Each bound moves linearly from its min-size value to its max-size value by the percent.
		// For example, sizes 3..5 at size 4 give 0.5, and x bounds -2..2 at min and -10..10 at max
		// give -6..6.
		sceneCameraPositionCurrentSize.minValue.x = sceneCameraPositionMinSize.minValue.x + 
																	(sceneCameraPositionMaxSize.minValue.x - 
																	 sceneCameraPositionMinSize.minValue.x)
																 *	sceneCameraSizePercent;
		
		sceneCameraPositionCurrentSize.maxValue.x = sceneCameraPositionMaxSize.maxValue.x - 
																	(sceneCameraPositionMaxSize.maxValue.x	- 
																	 sceneCameraPositionMinSize.maxValue.x)
															     *	(1f - sceneCameraSizePercent);
		
		sceneCameraPositionCurrentSize.minValue.y = sceneCameraPositionMinSize.minValue.y + 
																	(sceneCameraPositionMaxSize.minValue.y - 
																	 sceneCameraPositionMinSize.minValue.y)
																 *	 sceneCameraSizePercent;
		
		sceneCameraPositionCurrentSize.maxValue.y = sceneCameraPositionMaxSize.maxValue.y -
																	(sceneCameraPositionMaxSize.maxValue.y	-
																	 sceneCameraPositionMinSize.maxValue.y)
																*	(1f - sceneCameraSizePercent);
		
		sceneCameraLPosition.x = Mathf.Clamp(sceneCameraLPosition.x, 
		                                     sceneCameraPositionCurrentSize.minValue.x,
		                                     sceneCameraPositionCurrentSize.maxValue.x
		                                     );
		
		sceneCameraLPosition.y = Mathf.Clamp(sceneCameraLPosition.y, 
		                                     sceneCameraPositionCurrentSize.minValue.y,
		                                     sceneCameraPositionCurrentSize.maxValue.y
		                                     );
		
		sceneCameraTransfigure.localPosition = sceneCameraLPosition;
	}
	
	public void ClampScenePlansValues()
	{
		// Editor runs need both flags, since this method depends on values left by the camera
		// clamp.
		if (!Application.isPlaying)
		{
			if (!clampSceneCamera || !clampScenePlans)
				return;
		}

		// The camera position as a 0..1 fraction of the current bounds; for example, x 0 within
		// -6..6 gives 0.5. Equal bounds make the divisor zero.
		sceneCameraPositionAndSizePercent.x = (sceneCameraLPosition.x - sceneCameraPositionCurrentSize.minValue.x) 
											/ (sceneCameraPositionCurrentSize.maxValue.x - sceneCameraPositionCurrentSize.minValue.x);

		sceneCameraPositionAndSizePercent.y = (sceneCameraLPosition.y - sceneCameraPositionCurrentSize.minValue.y) 
											/ (sceneCameraPositionCurrentSize.maxValue.y - sceneCameraPositionCurrentSize.minValue.y);

		for (int i = 0; i < planList.Count; i++)
		{
			scenePlanLPosition = planList[i].transfigure.localPosition;

			// Each plan sits at the same fraction between its own min and max, so a plan with a
			// narrower range moves less; for example, 0.5 between -1 and 1 gives 0.
			scenePlanLPosition.x = planList[i].minPosition.x + (planList[i].maxPosition.x - planList[i].minPosition.x) 

											* sceneCameraPositionAndSizePercent.x;

			scenePlanLPosition.y = planList[i].minPosition.y + (planList[i].maxPosition.y - planList[i].minPosition.y) 
											* sceneCameraPositionAndSizePercent.y;

			planList[i].transfigure.localPosition = scenePlanLPosition;
		}
	}
	
	/// <summary>
	/// Working state written by ClampSceneCameraValues and read by ClampScenePlansValues.
	/// </summary>
	float sceneCameraSizePercent;
	Vector2 sceneCameraPositionAndSizePercent;
	Vector2MinMax sceneCameraPositionCurrentSize = new Vector2MinMax();
	Vector3 sceneCameraLPosition;
	Vector3 scenePlanLPosition;

	#endregion

	#region Internal
	void LateUpdate() {
		// Running in LateUpdate clamps after Update calls have moved the camera this frame.
		ClampSceneCameraValues();
		ClampScenePlansValues();

		// Every shortcut below is ignored unless the launch is in developer mode.
		if (LaunchOptions.Instance.developer)
		{
			// cheat speed
			bool speed = Input.GetKey(Cheats.Speed);
			// Acts only on the press and release edges, tracked through wasSpeed, so the time
			// scale is set once per change rather than every frame.
			if (!wasSpeed && speed)
			{
				// 10 times faster!
				Time.timeScale = 10f;
			}
			else if (wasSpeed && !speed)
			{
				Time.timeScale = 1f;
			}
			wasSpeed = speed;
			
			
			if (Input.GetKeyDown(Cheats.player_1_Next))
			{
				ReloadFigure(1, 0);
			}
			else if (Input.GetKeyDown(Cheats.player_1_Prev))
			{
				ReloadFigure(-1, 0);
			}
			
			if (Input.GetKeyDown(Cheats.player_2_Next))
			{
				ReloadFigure(1, 1);
			}
			else if (Input.GetKeyDown(Cheats.player_2_Prev))
			{
				ReloadFigure(-1, 1);
			}
			
			if (Input.GetKeyDown(Cheats.Pause))
			{
				// Any scale above 0.1, including the 10x speed, counts as running and is paused;
				// resuming always returns to 1.
				if (Time.timeScale > 0.1f)
				{
					// pause
					Time.timeScale = 0f;
				}
				else
				{
					// resume
					Time.timeScale = 1f;
				}
			}

			// The result shortcuts are skipped while a special is playing.
			if (Input.GetKeyDown(Cheats.Win) && !GameGUI.Instance.IsPlayingSpecial)
			{
				NoteEmitter.Instance.CheatFinish(1f);
			}

			if (Input.GetKeyDown(Cheats.Lose) && !GameGUI.Instance.IsPlayingSpecial)
			{
				NoteEmitter.Instance.CheatFinish(0f);
			}

			if (Input.GetKeyDown(Cheats.WinSpecial) && !GameGUI.Instance.IsPlayingSpecial)
			{
				NoteEmitter.Instance.CheatSpecial(true);
			}

			if (Input.GetKeyDown(Cheats.LoseSpecial) && !GameGUI.Instance.IsPlayingSpecial)
			{
				NoteEmitter.Instance.CheatSpecial(false);
			}
		}
	}
	
	public void ReloadFigure(int dir, int player)
	{

		// Swapping is refused while a special is playing, matching the result shortcuts.
		if (GameGUI.Instance.IsPlayingSpecial)
		{
			if (DebuggerLog.GlobalLog) Debug.LogWarning("No can do - special is playing...");			
			return;
		}

		BaseFigure[] figure = (player == 0 ? figure1 : figure2); 
		
		// DestroyImmediate removes the old specials object and figure at once, after their events
		// are disconnected, before the replacement is loaded into the same slot.
		if (figure.Length > 0 && figure[0] != null)
		{
			figure[0].DisconnectEvents();
			DestroyImmediate(figure[0].specialData.gameObject);
			DestroyImmediate(figure[0].gameObject);
		}
		else
		{
			figure = new BaseFigure[1];
		}

		// Steps from the stored default and wraps within 0..15; for example, 15 + 1 = 16 becomes
		// 0, and 0 - 1 = -1 becomes 15.
		int newIndex = player == 0 ? (int)defaultPlayerCharacter + dir : (int)defaultVsCharacter + dir;
		
		if (newIndex < 0)
		{
			newIndex = 15;
		}
		else if (newIndex > 15)
		{
			newIndex = 0;
		}

		figure[0] = LoadFigure((Enums.Figure)newIndex, player == 0 ? true : false);
		
		// The array, which may be newly created, is written back together with the new default so
		// the next step starts from it.
		if (player == 0)
		{
			defaultPlayerCharacter = (Enums.Figure)newIndex;
			figure1 = figure;
		}
		else
		{
			defaultVsCharacter = (Enums.Figure)newIndex;
			figure2 = figure;
		}
	}

	#endregion

	#endregion

	#region INTERNAL

	#region VARIABLES
	/// <summary>
	/// Indexed by SceneAspect's integer value in GetSceneAspect.
	/// </summary>
	private static readonly float[] _aspects = new float[2] { 4f/3f, 16f/9f };
	private static Scene instance = null;
	/// <summary>
	/// Speed key state from the previous frame.
	/// </summary>
	private bool wasSpeed;

	#endregion
	#endregion
	#region CLASSES

	/// <summary>
	/// A layer whose local position ClampScenePlansValues sets between minPosition and maxPosition.
	/// </summary>
	[System.Serializable]
	public class Plan 
	{
		public Transform transfigure;
		public Vector2 minPosition;		
		public Vector2 maxPosition;		
	}

	/// <summary>
	/// A camera stop; both durations start at zero and feed CurrentTime.
	/// </summary>
	[System.Serializable]
	public class Point 
	{	
		public Vector2 position;
		public float cameraSize;
		public float moveDuration;	
		public float stayDuration;

		public Point(Vector2 position, float cameraSize)
		{
			this.position = position;
			this.cameraSize = cameraSize;
			
			moveDuration = 0;
			stayDuration = 0;
		}
	}
	
	/// <summary>
	/// invokeName is matched against animation event strings in PlayNPCClip and defaults to the
	/// animation's name.
	/// </summary>
	[System.Serializable]
	public class NPC
	{
		public Animation animation;
		
		public string invokeName;
		public float invokeTime;
		
		public NPC(Animation animation)
		{
			this.animation = animation;
			
			invokeName = animation.name;
			invokeTime = 0;
		}
	}

	/*Must be positive. Both values are the same regarding scale or video***/
	[System.Serializable]
	public class Vector2MinMax
	{
		public Vector2 minValue;
		public Vector2 maxValue;
		
		public Vector2MinMax()
		{
			
		}
	}
	
	/*Must be positive***/
	[System.Serializable]
	public class FloatMinMax
	{
		public float minValue;
		public float maxValue;	
					
		public FloatMinMax()
		{
			
		}
	}

	#endregion
}
