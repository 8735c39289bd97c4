using System;

/// <summary>
/// What a tween object animates.
/// </summary>
public enum TweenType
{
    TweenPosition,
    TweenRotation,
    TweenAlpha
}

/// <summary>
/// Base of the tween settings (position, rotation, alpha); each subclass sets its type.
/// </summary>
[Serializable]
public class BaseTweenObject
{
    public TweenType tweenType;
}
