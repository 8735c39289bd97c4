/// <summary>
/// A keyframe of the Animate system.
/// Start() is called once when it is started, then Update() once a frame until it returns false.
/// Stop() is called when it is stopped before it has finished.
/// </summary>
public interface IAnimateKeyFrame
{
	/// <summary>
	/// Advances the keyframe by one frame; returns false when it has finished.
	/// </summary>
	bool Update();

	/// <summary>
	/// Prepares the keyframe to run (reads its start values).
	/// </summary>
	void Start();

	/// <summary>
	/// Interrupts the keyframe before it has finished.
	/// </summary>
	void Stop();

	/// <summary>
	/// True when this keyframe is, contains or animates the given object.
	/// </summary>
	bool IsEqual(object obj);

	/// <summary>
	/// The id given as the first constructor argument.
	/// </summary>
	int GetId();
}
