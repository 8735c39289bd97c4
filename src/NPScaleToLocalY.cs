using UnityEngine;

/// <summary>
/// "Non-paused" ScaleToLocalY: scales a localScale.y on unscaled time,
/// so it also runs while the game is paused (Time.timeScale = 0).
/// It re-implements IAnimateKeyFrame so that its Update replaces the scaled-time one.
/// </summary>
public class NPScaleToLocalY : ScaleToLocalY, IAnimateKeyFrame
{
	public NPScaleToLocalY(int id, Transform obj, float end, float duration, Ease easeFunction)
		: base(id, obj, end, duration, easeFunction)
	{
	}

	public new bool Update()
	{
		elapsed += Time.unscaledDeltaTime;

		if (elapsed > duration)
		{
			Vector3 scale = obj.localScale;
			scale.y = valueEnd;
			obj.localScale = scale;
			return false;
		}

		Vector3 scale2 = obj.localScale;
		scale2.y = easeFloatDelegate(elapsed, valueStart, delta, duration);
		obj.localScale = scale2;
		return true;
	}
}
