/// <summary>
/// Runs its keyframes together; it finishes when all of them have finished.
/// </summary>
public class SimultaneousKeyFrame : IAnimateKeyFrame
{
	public int Id;
	protected IAnimateKeyFrame[] keyFrames;
	protected bool[] running;

	public SimultaneousKeyFrame(int id, params IAnimateKeyFrame[] keyFrames)
	{
		this.Id = id;
		this.keyFrames = keyFrames ?? new IAnimateKeyFrame[0];
		this.running = new bool[this.keyFrames.Length];
	}

	public bool Update()
	{
		bool anyRunning = false;
		for (int i = 0; i < keyFrames.Length; i++)
		{
			if (!running[i])
			{
				continue;
			}

			if (keyFrames[i].Update())
			{
				anyRunning = true;
			}
			else
			{
				running[i] = false;
			}
		}
		return anyRunning;
	}

	public void Start()
	{
		for (int i = 0; i < keyFrames.Length; i++)
		{
			running[i] = keyFrames[i] != null;
		}

		for (int i = 0; i < keyFrames.Length; i++)
		{
			if (running[i])
			{
				keyFrames[i].Start();
			}
		}
	}

	public void Stop()
	{
		for (int i = 0; i < keyFrames.Length; i++)
		{
			if (running[i])
			{
				running[i] = false;
				keyFrames[i].Stop();
			}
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
