/*
 * Holds a note lane's path and hit-window transforms and runs its "Shake" animation. Looping is
 * done by replaying the clip in LateUpdate whenever it has stopped. Only whether the shake state
 * is enabled, and its time, are saved.
 */
using UnityEngine;

[RequireComponent (typeof(LineRenderer))]
public class NotePath : MonoBehaviour, ISaveGameSupport
{
	public LineRenderer lineRenderer;

	public Transform[] bezierPathPoints;

	public Transform enterKey_PreGood;
	public Transform preExcellent;
	public Transform perfect;
	public Transform postExcellent;
	public Transform postGood;
	public Transform exitKey;

	public Transform endPath;
	
	public Animation animationComponent;
	private static readonly string shakeAnimation = "Shake";
	private bool loopAnimation = false;

	/// <summary>
	/// Passing false does not clear a loop that is already running; only StopShakeAnimation clears
	/// it.
	/// </summary>
	public void PlayShakeAnimation(bool loop)
	{
		if( loop ) loopAnimation = loop;
		animationComponent.Play(shakeAnimation);
	}

	/// <summary>
	/// Ends the looping, but the current playback runs to its end.
	/// </summary>
	public void StopShakeAnimation()
	{
		loopAnimation = false;
	}

	void LateUpdate()
	{
		if( loopAnimation == true && animationComponent.isPlaying == false )
		{
			animationComponent.Play(shakeAnimation);
		}
	}

	#region SaveSupport

	public bool CanWrite()
	{
		return true;
	}

	/// <summary>
	/// Writes a flag, and writes the time only when the flag is true; Read depends on that same
	/// order.
	/// </summary>
	public void Write(GameBinaryWriter writer)
	{
		writer.Write(	GetComponent<Animation >()[shakeAnimation].enabled );
		if( GetComponent<Animation >()[shakeAnimation].enabled ) writer.Write( GetComponent<Animation >()[shakeAnimation].time );
	}

	public void Read(GameBinaryReader reader)
	{
		if( reader.ReadBoolean() ) 
		{
			GetComponent<Animation >().Play(shakeAnimation);
			GetComponent<Animation >()[shakeAnimation].time = reader.ReadSingle();
			GetComponent<Animation >().Sample();
		}
	}

	public void InitializeAfterLoad()
	{

	}
	#endregion
}
