using UnityEngine;

/// <summary>
/// Plays a level's finisher cutscene over the running level:
/// loads the cutscene scene additively through the SceneLoader, puts its controller in
/// Interactive mode (so it loads no scene when it ends) and hooks onCutsceneFinished.
/// It finishes when the cutscene reports that it has finished, and then disables the cutscene.
/// </summary>
public class FinisherMovieKeyFrame : IAnimateKeyFrame
{
	public int Id;
	/// <summary>
	/// Build index of the cutscene scene
	/// </summary>
	protected int level;
	protected BaseCutsceneController cutscene;
	protected bool loading;
	protected bool finished = true;

	public FinisherMovieKeyFrame(int id, int level)
	{
		this.Id = id;
		this.level = level;
	}

	public bool Update()
	{
		if (!finished)
		{
			return true;
		}

		ReleaseCutscene();
		return false;
	}

	public void Start()
	{
		finished = false;
		cutscene = null;
		// restarted while the cutscene still loads: that load brings it
		if (loading)
		{
			return;
		}
		loading = true;

		if (DebuggerLog.Cutscene) Debug.Log("FinisherMovieKeyFrame: loading cutscene " + level);
		SceneLoader.Instance.LoadLevelAsync(level, true, OnLevelLoaded);
	}

	void OnLevelLoaded()
	{
		loading = false;

		cutscene = Object.FindObjectOfType(typeof(BaseCutsceneController)) as BaseCutsceneController;
		if (cutscene == null)
		{
			Debug.LogWarning("FinisherMovieKeyFrame: no cutscene in scene " + level);
			finished = true;
			return;
		}

		CutsceneController controller = cutscene as CutsceneController;
		if (controller != null)
		{
			controller.movieFinishMode = MovieFinishedMode.Interactive;
		}

		HandheldVideoPlayback playback = cutscene as HandheldVideoPlayback;
		if (playback != null)
		{
			playback.movieFinishMode = MovieFinishedMode.Interactive;
		}

		cutscene.onCutsceneFinished += OnCutsceneFinished;

		// stopped while it loaded: it leaves the screen to the level at once
		if (finished)
		{
			ReleaseCutscene();
		}
	}

	void OnCutsceneFinished()
	{
		if (DebuggerLog.Cutscene) Debug.Log("FinisherMovieKeyFrame: cutscene finished " + level);
		finished = true;
	}

	/// <summary>
	/// Unhooks and disables the cutscene (its cameras and objects leave the screen to the level)
	/// </summary>
	void ReleaseCutscene()
	{
		if (cutscene == null)
		{
			cutscene = null;
			return;
		}

		cutscene.onCutsceneFinished -= OnCutsceneFinished;
		cutscene.DisableAll();
		cutscene = null;
	}

	/// <summary>
	/// Stops the cutscene (the one still loading is disabled when it has loaded)
	/// </summary>
	public void Stop()
	{
		finished = true;
		ReleaseCutscene();
	}

	public bool IsEqual(object obj)
	{
		return obj == this;
	}

	public int GetId()
	{
		return Id;
	}
}
