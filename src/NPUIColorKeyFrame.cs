using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// "Non-paused" animation of a UI graphic's color (e.g. a Text) from its current to a target color,
/// on unscaled time so it also runs while the game is paused (Time.timeScale = 0).
/// </summary>
public class NPUIColorKeyFrame : IAnimateKeyFrame
{
	public int Id;
	protected EaseFloat easeFloatDelegate;
	protected Graphic obj;
	protected Color valueStart;
	protected Color valueEnd;
	protected float duration;
	protected float elapsed;

	public NPUIColorKeyFrame(int id, Graphic obj, Color end, float duration, Ease easeFunction)
	{
		this.Id = id;
		this.obj = obj;
		this.duration = duration;
		this.valueEnd = end;
		this.easeFloatDelegate = Animate.FloatDelegates[(int)easeFunction];
	}

	public bool Update()
	{
		elapsed += Time.unscaledDeltaTime;

		if (elapsed > duration)
		{
			obj.color = valueEnd;
			return false;
		}

		Color color = new Color(
			easeFloatDelegate(elapsed, valueStart.r, valueEnd.r - valueStart.r, duration),
			easeFloatDelegate(elapsed, valueStart.g, valueEnd.g - valueStart.g, duration),
			easeFloatDelegate(elapsed, valueStart.b, valueEnd.b - valueStart.b, duration),
			easeFloatDelegate(elapsed, valueStart.a, valueEnd.a - valueStart.a, duration));
		obj.color = color;
		return true;
	}

	public void Start()
	{
		elapsed = 0f;
		valueStart = obj.color;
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
