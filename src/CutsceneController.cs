using System;
using System.Linq;
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

/// <summary>
/// Cutscene movie logic
/// Plays each animation according to the "Take" struct
/// </summary>
public class CutsceneController : BaseCutsceneController
{
	private const float fade_length = 0.6666666666f; // 40 frames:  2/3 of a second

	public MovieFinishedMode movieFinishMode;
	public Fade fadeScript;
	public TapToSkipTexturePlayback tapToSkip;

	/// <summary>
	/// Take setups;
	/// Assign the object references and animations from this structure.
	/// In the Awake method, All cutscenes materials are reset if they were
	/// faded out or if the cutscene stops before the fade out is complete
	/// This dictates which animation runs and when, with a blend margin.
	/// </summary>
	public Take[] takes;
	public int startTake = 0;
	/// <summary>
	/// The currentTake is used to track which animation is playing
	/// </summary>
	[NonSerialized] public int currentTake = -1;
	public int specialTakeSyncIndex = -1;

	/// <summary>
	/// How long each animation overlaps the next animation
	/// </summary>
	public float blendMargin = 0.2f;
	[NonSerialized] public AnimationState state;
	[NonSerialized] public float globalTime;

	private AudioSource musicAudio;
	public float specialTakeSyncValue = 0;

	Color clr_white = new Color(1f, 1f, 1f, 1f);
	private Color color = new Color(1f, 1f, 1f, 1f), nextColor = new Color(1f, 1f, 1f, 1f);
	[NonSerialized] public float currentTime;

	private int nextTake = 0;
	private int blendState = 0;
	
	private float lastStateLen = 0;
	private AnimationState nextState = null;
	
	private float totalTime = 0f;

	private bool requestSkip = false;

	private void Awake() 
	{
		Saver.Instance.Init();

		Saver.Instance.CursorAutoHide = true;
		Saver.Instance.HideCursor();

		fadeScript = Fade.Instance;
		if (tapToSkip == null)
		{
			tapToSkip = FindObjectOfType<TapToSkipTexturePlayback>();
		}

		// reset the materials to be sure they are all visible
		// because some animations lave leave general alphas lower
		foreach(Take take in takes)
			take.ResetMaterials();
	 
		fadeScript = Fade.Instance;
		if (movieFinishMode != MovieFinishedMode.Interactive || Saver.Instance.movieBackToMenuOverride)
			SceneLoader.Instance.Hide();
	}
	
	System.Collections.IEnumerator Start()
	{
		globalTime = 0f;

		DeactivateAll();

		currentTake = startTake - 1;

		fadeScript.SetFadeFrame(Fade.FadeMode.In, false, 0f);
		fadeScript.enabled = false;
		yield return 0;
		yield return 0;
		
		SceneLoader.Instance.Hide();
		
		AudioListener.volume = Saver.Instance.MasterVolume;
		musicAudio = GetComponent<AudioSource>();
		musicAudio.volume = 0.9f;
		musicAudio.spatialBlend = 0f;
		musicAudio.Play();
		NextTake();

		totalTime = state.time - Time.deltaTime;

		fadeScript.StartFade(
			Fade.FadeMode.In,
			false,
			delegate() {
				if (tapToSkip != null)
				{
					tapToSkip.StartTapToSkip();
				}
			},
			0,
			fade_length
		);
	}

	/// <summary>
	/// Deactivate all takes
	/// </summary>
	void DeactivateAll()
	{
		foreach(Take take in takes)
		{
			take.animtionObject.playAutomatically = false;
			take.AdjustCam();

			take.root.SetActive(false);
		}
	}

	/// <summary>
	/// Activate the specified take
	/// </summary>
	void Activate(int take)
	{
		if (DebuggerLog.Cutscene) Debug.Log("Activate " + take);
		takes[take].root.SetActive(true);

		foreach(Material material in takes[take].materials)
		{
			material.color = clr_white;
		}
	}

	/// <summary>
	/// Deactivate the specified take
	/// </summary>
	void Deactivate(int take)
	{
		if (DebuggerLog.Cutscene) Debug.Log("Deactivate " + take);
		takes[take].root.SetActive(false);
	}

	/// <summary>
	/// Go to the next take
	/// </summary>
	public void NextTake()
	{
		if (currentTake >= 0 && state != null)
		{
			globalTime += state.length - blendMargin;

			if (specialTakeSyncIndex >= 0 && currentTake == specialTakeSyncIndex - 1)
			{
				if (DebuggerLog.Cutscene) Debug.Log("Commencing fast forward " + specialTakeSyncValue);
				globalTime += specialTakeSyncValue;
			}

			Deactivate(currentTake);

			musicAudio.time = globalTime;
		}

		currentTake++;
        if (currentTake == takes.Length)
        {
			musicAudio.Stop();
			musicAudio.Play();
			globalTime = 0f;
            currentTake = 0;
        }

		Activate(currentTake);
		state = takes[currentTake].animtionObject[takes[currentTake].animationName];
		takes[currentTake].animtionObject.Play(takes[currentTake].animationName);
	}

	/// <summary>
	/// Main animation logic
	/// Handles song sync per take and blends
	/// </summary>
	void Update()
	{
		totalTime += Time.deltaTime;

		if (state != null)
		{
			if (state.enabled)
			{
				if (currentTake == takes.Length-1 && state.time > state.length - fade_length && !fadeScript.IsWorking)
				{
					fadeScript.StartFade(Fade.FadeMode.Out, false, onFinalFadeFinished, 1f-(state.length-state.time), fade_length);
					this.enabled = false;
					return;
				}
				
				if ( state.time > state.length - blendMargin )
				{
					if (currentTake < takes.Length-1 ) 
					{
						//if fade-out hasn't started yet: 
						if (blendState == 0)
						{
							//immediately start fade out
							blendState = 1;
							//set up next state
							nextTake = ( currentTake + 1 ) % takes.Length;
							Activate(nextTake);
							
							lastStateLen = state.length;
							
							nextState = takes[nextTake].animtionObject[takes[nextTake].animationName ];
							takes[nextTake].animtionObject.Play(takes[nextTake].animationName);
							
							float nextStateTime = totalTime - ( globalTime + state.time );
							if (DebuggerLog.Cutscene) Debug.Log(nextStateTime);
							nextState.time = nextStateTime;
							
							// use this trigger to catch sync problems with offsets
							if (specialTakeSyncIndex >= 0 && nextTake == specialTakeSyncIndex)
							{
								if (DebuggerLog.Cutscene) Debug.Log("Commencing fast forward " + specialTakeSyncValue);
								nextState.time += specialTakeSyncValue;
								lastStateLen += specialTakeSyncValue;
							}
							
							takes[currentTake].cam.depth = 1;
							takes[nextTake].cam.depth = -1;
						}

						// fade out:
						color.a = ( state.length - state.time ) / blendMargin;
						nextColor.a = 1f - color.a;
						for(int i=0;i < takes[currentTake].materials.Length;++i)
						  takes[currentTake].materials[i].color = color;
						
					}
					else
					{
						if (DebuggerLog.GlobalLog) Debug.Log("End of movie");
						this.enabled = false;
					}
				}
				else
				{
					blendState = 0;
				}
			}
			else // The overlapping next current animation has finished fading:
			{
				if (nextTake == 0)
				{
					musicAudio.Stop();
					musicAudio.Play();
					globalTime = 0f;
				}
				else
				{
					globalTime += lastStateLen - blendMargin;
				}
				blendState = 0;
				Deactivate(currentTake);
				
				currentTake = nextTake;
				state = nextState;

				for(int i=0;i < takes[currentTake].materials.Length;++i)
				  takes[currentTake].materials[i].color = clr_white;
			}
		}

		if (LaunchOptions.Instance.developer)
		{
		}

		if (tapToSkip == null)
		{
			// we only want to skip when the movie isn't being skipped by the "touch to skip" texture
			requestSkip = (
				Input.GetKeyDown(KeyCode.Escape) ||
				Input.GetMouseButtonDown(0) ||
				Input.GetMouseButtonDown(1) ||
				(Input.touchCount > 0 && !fadeScript.IsWorking));
		}

		if (requestSkip && !fadeScript.IsWorking)
		{
			requestSkip = false;
			fadeScript.StartFade(Fade.FadeMode.Out, false, onFinalFadeFinished, 0, fade_length);
		}
	}

	public void RequestSkip()
	{
		requestSkip = true;
	}

	//fade out complete:
	void onFinalFadeFinished()
	{
		if (DebuggerLog.Cutscene) Debug.Log("FADE FIN");

		this.enabled = false;
		
		bool additive = false;


		if (Saver.Instance.sceneAfterMovieAndGlobe >= 0)
		{
			Saver.Instance.sceneToLoad = (int)Enums.LevelIndex.Globe;
		}
		else if (Saver.Instance.movieBackToMenuOverride || movieFinishMode == MovieFinishedMode.BackToMenu)
		{
			Saver.Instance.sceneToLoad = (int)Enums.LevelIndex.MainMenu;
			if (Saver.Instance.Mode == GameMode.SinglePlayer)
			{
				Saver.Instance.justBeatTheGame = movieFinishMode == MovieFinishedMode.BackToMenu;
				if (Saver.Instance.justBeatTheGame && Saver.Instance.ContinueDifficulty < Enums.Difficulty.Extreme)
				{
					Saver.Instance.ContinueDifficulty++;
					Saver.Instance.ContinueLevel = Enums.FredericLevel.France;
				}
			}
		}
		else
		{
			Saver.Instance.sceneToLoad = SceneManager.GetActiveScene().buildIndex + 1;
		}

		AudioSource audio = GetComponent<AudioSource>();
		if (audio != null)
		{
			audio.volume = 0f;
		}

		if (onCutsceneFinished != null)
		{
			onCutsceneFinished();
		}

		if (movieFinishMode != MovieFinishedMode.Interactive || Saver.Instance.movieBackToMenuOverride)
		{
			SceneLoader.Instance.LoadLevelAsync((int)Enums.LevelIndex.Loading, additive);
		}
	}

	public override void DisableAll()
	{
		base.DisableAll();
		DeactivateAll();
		
		gameObject.SetActive(false);
		if (tapToSkip != null)
		{
			tapToSkip.gameObject.SetActive(false);
		}
	}
}
