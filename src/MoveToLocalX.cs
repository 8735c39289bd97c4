using UnityEngine;

/// <summary>
/// Simple animation script for moving a localPosition.x from a start to an end value
/// </summary>
public class MoveToLocalX : IAnimateKeyFrame
{
	public int Id;
	protected EaseFloat easeFloatDelegate;
	protected Transform obj;
	protected float valueStart;
	protected float valueEnd;
	protected float duration;
	protected float elapsed;
	protected float delta;

	public MoveToLocalX(int id, Transform obj, float end, float duration, Ease easeFunction)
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
			Vector3 pos = obj.localPosition;
			pos.x = valueEnd;
			obj.localPosition = pos;
			return false;
		}

		Vector3 pos2 = obj.localPosition;
		pos2.x = easeFloatDelegate(elapsed, valueStart, delta, duration);
		obj.localPosition = pos2;
		return true;
	}

	public void Start()
	{
		elapsed = 0f;
		valueStart = obj.localPosition.x;
		delta = valueEnd - valueStart;
	}

	public void Stop()
	{}

	public bool IsEqual(object obj)
	{
		return obj != null && (obj == this || obj == (object)this.obj);
	}

	public int GetId()
	{
		return Id;
	}
}
