/// <summary>
/// Handler called by an InvokeDelagate keyframe with the keyframe's id and its parameter
/// </summary>
public delegate void InvokeDelagateHandler(int id, object param);

/// <summary>
/// Calls a handler once, with the keyframe id and a parameter, when the keyframe is reached; then it has finished
/// </summary>
public class InvokeDelagate : IAnimateKeyFrame
{
	public int Id;
	protected InvokeDelagateHandler handler;
	protected object param;
	protected bool invoked;

	public InvokeDelagate(int id, InvokeDelagateHandler handler, object param = null)
	{
		this.Id = id;
		this.handler = handler;
		this.param = param;
	}

	public bool Update()
	{
		if (!invoked)
		{
			invoked = true;
			if (handler != null)
			{
				handler(Id, param);
			}
		}
		return false;
	}

	public void Start()
	{
		invoked = false;
	}

	public void Stop()
	{
		invoked = true;
	}

	public bool IsEqual(object obj)
	{
		return obj == this;
	}

	public int GetId()
	{
		return Id;
	}
}
