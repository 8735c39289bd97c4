/// <summary>
/// Runs its keyframes one after another: each one starts when the previous one has finished
/// (in the same frame, so instant keyframes such as InvokeDelagate don't cost a frame).
/// </summary>
public class SequenceKeyFrame : IAnimateKeyFrame
{
	public int Id;
	protected IAnimateKeyFrame[] keyFrames;
	/// <summary>
	/// Index of the running keyframe; keyFrames.Length when none runs
	/// </summary>
	protected int current;

	public SequenceKeyFrame(int id, params IAnimateKeyFrame[] keyFrames)
	{
		this.Id = id;
		this.keyFrames = keyFrames ?? new IAnimateKeyFrame[0];
		this.current = this.keyFrames.Length;
	}

	public bool Update()
	{
		while (current < keyFrames.Length)
		{
			if (keyFrames[current].Update())
			{
				return true;
			}

			current++;
			StartCurrent();
		}
		return false;
	}

	public void Start()
	{
		current = 0;
		StartCurrent();
	}

	/// <summary>
	/// Starts the keyframe at "current", skipping empty slots
	/// </summary>
	private void StartCurrent()
	{
		while (current < keyFrames.Length && keyFrames[current] == null)
		{
			current++;
		}

		if (current < keyFrames.Length)
		{
			keyFrames[current].Start();
		}
	}

	public void Stop()
	{
		if (current < keyFrames.Length)
		{
			int stopped = current;
			current = keyFrames.Length;
			keyFrames[stopped].Stop();
		}
	}

	public bool IsEqual(object obj)
	{
		if (obj == null)
		{
			return false;
		}

		if (obj == this)
		{
			return true;
		}

		for (int i = 0; i < keyFrames.Length; i++)
		{
			if (keyFrames[i] != null && (obj == keyFrames[i] || keyFrames[i].IsEqual(obj)))
			{
				return true;
			}
		}
		return false;
	}

	public int GetId()
	{
		return Id;
	}
}
