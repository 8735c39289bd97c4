using System;
using UnityEngine;

[Serializable]
public class TweenPositionObject : BaseTweenObject
{
    public Vector3 tweenValue;

    private Vector3 _startValue;

    public TweenPositionObject()
    {
        tweenType = TweenType.TweenPosition;
    }

    public Vector3 startValue
    {
        get { return _startValue; }
        set { _startValue = value; }
    }
}

[Serializable]
public class TweenRotationObject : BaseTweenObject
{
    //These rotations are euler angles, Quaternion.euler
    public Vector3 tweenValue;

    private Vector3 _startValue;

    public TweenRotationObject()
    {
        tweenType = TweenType.TweenRotation;
    }

    public Vector3 startValue
    {
        get { return _startValue; }
        set { _startValue = value; }
    }
}

[Serializable]
public class TweenAlphaObject : BaseTweenObject
{
    public float tweenValue;

    private float _startValue;

    public TweenAlphaObject()
    {
        tweenType = TweenType.TweenAlpha;
    }

    public float startValue
    {
        get { return _startValue; }
        set { _startValue = value; }
    }
}
