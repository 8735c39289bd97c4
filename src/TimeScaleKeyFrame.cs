using UnityEngine;

/// <summary>
/// Simple animation script for easing Time.timeScale from a start to an end value
/// </summary>
public class TimeScaleKeyFrame : IAnimateKeyFrame
{
	public int Id;
	protected EaseFloat easeFloatDelegate;
	protected float valueStart;
	protected float valueEnd;
	protected float duration;
	protected float elapsed;
	protected float delta;
	protected float startTime;
	
	public TimeScaleKeyFrame(int id, float end, float duration, Ease easeFunction)
	{
		this.Id = id;
		this.duration = duration;
		this.valueEnd = end;
		this.easeFloatDelegate = Animate.FloatDelegates[(int)easeFunction];
	}
	
	public bool Update()
	{
	    elapsed = Time.realtimeSinceStartup - startTime;
		
		if (elapsed > duration)
		{
			Time.timeScale = valueEnd;
			return false;
		}

		Time.timeScale = easeFloatDelegate(elapsed, valueStart, delta, duration);
		return true;
	}
	
	public void Start()
	{
		startTime = Time.realtimeSinceStartup;
		elapsed = 0f;
		valueStart = Time.timeScale;
		delta = valueEnd - valueStart;
	}
	public void Stop()
	{}
	
	public bool IsEqual(object obj)
	{ return false; } // not supported
	
	public int GetId()
	{
		return Id;
	}
}
