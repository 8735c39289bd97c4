using UnityEngine;

/// <summary>
/// Shows the level's score on the game GUI: starts GameGUI.ShowScore(mode)
/// and finishes when GameGUI reports that the score show is over.
/// </summary>
public class GUIScoreKeyFrame : IAnimateKeyFrame
{
	public int Id;
	protected int mode;
	protected GameGUI gui;
	protected bool running;

	public GUIScoreKeyFrame(int id, int mode)
	{
		this.Id = id;
		this.mode = mode;
	}

	public bool Update()
	{
		if (!running || gui == null)
		{
			running = false;
			return false;
		}

		running = gui.IsScoreShowInProgress;
		return running;
	}

	public void Start()
	{
		gui = GameGUI.Instance;
		running = gui != null;
		if (running)
		{
			gui.ShowScore(mode);
		}
	}

	/// <summary>
	/// Stops waiting for the score show
	/// </summary>
	public void Stop()
	{
		running = false;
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
