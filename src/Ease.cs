/// <summary>
/// Easing curves of the keyframe animations.
/// The value of each one indexes its function in Animate.FloatDelegates.
/// </summary>
public enum Ease
{
	Linear,
	EaseOutBounce,
	EaseOutCirc,
	EaseOutInQuad,
	EaseInBack,
	EaseOutExpo
}

/// <summary>
/// An easing function (Robert Penner's form): the value after "elapsed" of "duration" seconds
/// on the way from "start" to "start + delta".
/// </summary>
public delegate float EaseFloat(float elapsed, float start, float delta, float duration);
