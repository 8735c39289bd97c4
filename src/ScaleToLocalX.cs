using UnityEngine;

/// <summary>
/// Simple animation script for scaling a localScale.x from a start to an end value
/// </summary>
public class ScaleToLocalX : IAnimateKeyFrame
{
	public int Id;
	protected EaseFloat easeFloatDelegate;
	protected Transform obj;
	protected float valueStart;
	protected float valueEnd;
	protected float duration;
	protected float elapsed;
	protected float delta;
	
	public ScaleToLocalX(int id, Transform obj, float end, float duration, Ease easeFunction)
	{
		this.Id = id;
		this.obj = obj;
		this.duration = duration;
		this.valueEnd = end;
		this.easeFloatDelegate = Animate.FloatDelegates[(int)easeFunction];
	}
	
	public bool Update()
	{
		elapsed += Time.deltaTime;
		
		if (elapsed > duration)
		{
			Vector3 scale = obj.localScale;
			scale.x = valueEnd;
			obj.localScale = scale;
			return false;
		}

		Vector3 scale2 = obj.localScale;
		scale2.x = easeFloatDelegate(elapsed, valueStart, delta, duration);
		obj.localScale = scale2;
		return true;
	}
	
	public void Start()
	{
		elapsed = 0f;
		valueStart = obj.localScale.x;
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
