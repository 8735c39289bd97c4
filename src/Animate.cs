using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs keyframe animations (IAnimateKeyFrame).
/// StartKeyFrame calls the keyframe's Start() once, then Animate calls its Update() every frame
/// (whatever Time.timeScale is) until it returns false. StopKeyFrame interrupts it and calls its Stop().
/// One Animate lives in the current scene: Instance finds it or creates it on a new GameObject,
/// so its keyframes end with the scene whose objects they animate.
/// </summary>
public class Animate : MonoBehaviour
{
	/// <summary>
	/// Easing functions, indexed by (int)Ease
	/// </summary>
	public static readonly EaseFloat[] FloatDelegates = CreateFloatDelegates();

	private static Animate instance;

	public static Animate Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType(typeof(Animate)) as Animate;
				if (instance == null)
				{
					GameObject go = new GameObject("Animate");
					instance = go.AddComponent<Animate>();
				}
			}
			return instance;
		}
	}

	/// <summary>
	/// Started keyframes; one is removed when it finishes or is stopped
	/// </summary>
	private readonly List<IAnimateKeyFrame> running = new List<IAnimateKeyFrame>();

	private void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
	}

	private void OnDestroy()
	{
		running.Clear();
		if (instance == this)
		{
			instance = null;
		}
	}

	/// <summary>
	/// Starts a keyframe: Start() now, then Update() every frame until it returns false.
	/// Starting a keyframe that is already running starts it again from the beginning.
	/// </summary>
	public void StartKeyFrame(IAnimateKeyFrame keyFrame)
	{
		if (keyFrame == null)
		{
			return;
		}

		for (int i = running.Count - 1; i >= 0; i--)
		{
			if (running[i] == keyFrame)
			{
				running.RemoveAt(i);
				keyFrame.Stop();
			}
		}

		if (DebuggerLog.Animate) Debug.Log("Animate: start " + keyFrame.GetType().Name + " " + keyFrame.GetId());

		running.Add(keyFrame);

		try
		{
			keyFrame.Start();
		}
		catch (Exception e)
		{
			Debug.LogException(e);
			running.Remove(keyFrame);
		}
	}

	/// <summary>
	/// Stops a running keyframe (and any running keyframe that IsEqual to it) and calls its Stop().
	/// </summary>
	public void StopKeyFrame(IAnimateKeyFrame keyFrame)
	{
		if (keyFrame == null)
		{
			return;
		}

		for (int i = running.Count - 1; i >= 0; i--)
		{
			IAnimateKeyFrame current = running[i];
			if (current == keyFrame || current.IsEqual(keyFrame))
			{
				running.RemoveAt(i);

				if (DebuggerLog.Animate) Debug.Log("Animate: stop " + current.GetType().Name + " " + current.GetId());

				try
				{
					current.Stop();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}
	}

	private void Update()
	{
		if (running.Count == 0)
		{
			return;
		}

		// keyframes may start or stop keyframes while they run
		IAnimateKeyFrame[] keyFrames = running.ToArray();
		for (int i = 0; i < keyFrames.Length; i++)
		{
			IAnimateKeyFrame keyFrame = keyFrames[i];
			if (!running.Contains(keyFrame))
			{
				continue;
			}

			bool keepRunning;
			try
			{
				keepRunning = keyFrame.Update();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				keepRunning = false;
			}

			if (!keepRunning)
			{
				running.Remove(keyFrame);
				if (DebuggerLog.Animate) Debug.Log("Animate: finished " + keyFrame.GetType().Name + " " + keyFrame.GetId());
			}
		}
	}

	#region Easing functions

	private static EaseFloat[] CreateFloatDelegates()
	{
		EaseFloat[] delegates = new EaseFloat[Enum.GetValues(typeof(Ease)).Length];
		delegates[(int)Ease.Linear] = Linear;
		delegates[(int)Ease.EaseOutBounce] = EaseOutBounce;
		delegates[(int)Ease.EaseOutCirc] = EaseOutCirc;
		delegates[(int)Ease.EaseOutInQuad] = EaseOutInQuad;
		delegates[(int)Ease.EaseInBack] = EaseInBack;
		delegates[(int)Ease.EaseOutExpo] = EaseOutExpo;
		return delegates;
	}

	private static float Linear(float t, float b, float c, float d)
	{
		if (d <= 0f) return b + c;
		return c * t / d + b;
	}

	private static float EaseOutBounce(float t, float b, float c, float d)
	{
		if (d <= 0f) return b + c;
		t /= d;
		if (t < 1f / 2.75f)
		{
			return c * (7.5625f * t * t) + b;
		}
		if (t < 2f / 2.75f)
		{
			t -= 1.5f / 2.75f;
			return c * (7.5625f * t * t + 0.75f) + b;
		}
		if (t < 2.5f / 2.75f)
		{
			t -= 2.25f / 2.75f;
			return c * (7.5625f * t * t + 0.9375f) + b;
		}
		t -= 2.625f / 2.75f;
		return c * (7.5625f * t * t + 0.984375f) + b;
	}

	private static float EaseOutCirc(float t, float b, float c, float d)
	{
		if (d <= 0f) return b + c;
		t = t / d - 1f;
		return c * Mathf.Sqrt(Mathf.Max(0f, 1f - t * t)) + b;
	}

	private static float EaseOutQuad(float t, float b, float c, float d)
	{
		t /= d;
		return -c * t * (t - 2f) + b;
	}

	private static float EaseInQuad(float t, float b, float c, float d)
	{
		t /= d;
		return c * t * t + b;
	}

	private static float EaseOutInQuad(float t, float b, float c, float d)
	{
		if (d <= 0f) return b + c;
		if (t < d / 2f)
		{
			return EaseOutQuad(t * 2f, b, c / 2f, d);
		}
		return EaseInQuad(t * 2f - d, b + c / 2f, c / 2f, d);
	}

	private static float EaseInBack(float t, float b, float c, float d)
	{
		if (d <= 0f) return b + c;
		const float s = 1.70158f;
		t /= d;
		return c * t * t * ((s + 1f) * t - s) + b;
	}

	private static float EaseOutExpo(float t, float b, float c, float d)
	{
		if (d <= 0f || t >= d) return b + c;
		return c * (-Mathf.Pow(2f, -10f * t / d) + 1f) + b;
	}

	#endregion
}
