using UnityEngine;

/// <summary>
/// Waits a number of seconds of game time (Time.deltaTime), e.g. between the keyframes of a sequence
/// </summary>
public class DelayKeyframe : IAnimateKeyFrame
{
	public int Id;
	protected float delay;
	protected float elapsed;

	public DelayKeyframe(int id, float delay)
	{
		this.Id = id;
		this.delay = delay;
	}

	public bool Update()
	{
		elapsed += Time.deltaTime;
		return elapsed < delay;
	}

	public void Start()
	{
		elapsed = 0f;
	}

	public void Stop()
	{}

	public bool IsEqual(object obj)
	{
		return obj == this;
	}

	public int GetId()
	{
		return Id;
	}
}
