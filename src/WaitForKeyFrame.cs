using UnityEngine;

/// <summary>
/// Waits in a coroutine until a keyframe has finished:
/// use "yield return new WaitForKeyFrame(keyFrame)".
/// The keyframe is not given to Animate: the first poll starts it and every poll updates it,
/// so the coroutine that waits drives it.
/// </summary>
public class WaitForKeyFrame : CustomYieldInstruction
{
	private IAnimateKeyFrame keyFrame;
	private bool started;
	private bool finished;

	public WaitForKeyFrame(IAnimateKeyFrame keyFrame)
	{
		this.keyFrame = keyFrame;
	}

	public override bool keepWaiting
	{
		get
		{
			if (finished)
			{
				return false;
			}

			if (keyFrame == null)
			{
				finished = true;
				return false;
			}

			if (!started)
			{
				started = true;
				keyFrame.Start();
			}

			if (!keyFrame.Update())
			{
				finished = true;
			}

			return !finished;
		}
	}
}
