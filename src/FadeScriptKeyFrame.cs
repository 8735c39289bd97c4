using UnityEngine;

/// <summary>
/// Fades the scene in or out with the Fade script (Fade.Instance) over a given duration;
/// it finishes when the fade is done.
/// </summary>
public class FadeScriptKeyFrame : IAnimateKeyFrame
{
	public int Id;
	protected Fade.FadeMode mode;
	protected float duration;
	protected Fade fade;
	protected bool finished = true;

	public FadeScriptKeyFrame(int id, Fade.FadeMode mode, float duration)
	{
		this.Id = id;
		this.mode = mode;
		this.duration = duration;
	}

	public bool Update()
	{
		if (finished)
		{
			return false;
		}

		// the fade may also end without its callback: hidden by the scene loader or restarted by another script
		if (fade == null || !fade.IsWorking)
		{
			finished = true;
			return false;
		}
		return true;
	}

	public void Start()
	{
		finished = false;
		fade = Fade.Instance;
		if (fade == null)
		{
			finished = true;
			return;
		}
		BeginFade();
	}

	/// <summary>
	/// Starts the fade with OnFadeFinished as its callback
	/// </summary>
	protected virtual void BeginFade()
	{
		fade.StartFade(mode, false, OnFadeFinished, 0f, duration);
	}

	protected void OnFadeFinished()
	{
		finished = true;
	}

	/// <summary>
	/// Stops waiting; the fade itself runs on to its end
	/// </summary>
	public void Stop()
	{
		finished = true;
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
