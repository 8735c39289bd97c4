using UnityEngine;

/// <summary>
/// "Non-paused" ScaleToLocalX: scales a localScale.x on unscaled time,
/// so it also runs while the game is paused (Time.timeScale = 0).
/// It re-implements IAnimateKeyFrame so that its Update replaces the scaled-time one.
/// </summary>
public class NPScaleToLocalX : ScaleToLocalX, IAnimateKeyFrame
{
	public NPScaleToLocalX(int id, Transform obj, float end, float duration, Ease easeFunction)
		: base(id, obj, end, duration, easeFunction)
	{
	}

	public new bool Update()
	{
		elapsed += Time.unscaledDeltaTime;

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
}
