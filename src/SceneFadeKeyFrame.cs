using UnityEngine;

/// <summary>
/// Fades the current scene in or out with the scene's Fade (Fade.Instance) at the default fade duration,
/// carrying on from the present alpha when a fade is already running (as the scene's own fades do);
/// it finishes when the fade is done.
/// </summary>
public class SceneFadeKeyFrame : FadeScriptKeyFrame
{
	public SceneFadeKeyFrame(int id, Fade.FadeMode mode)
		: base(id, mode, Fade.defaultDuration)
	{
	}

	protected override void BeginFade()
	{
		fade.StartFade(mode, true, OnFadeFinished, 0f, duration);
	}
}
