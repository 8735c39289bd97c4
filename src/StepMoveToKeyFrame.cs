using UnityEngine;

/// <summary>
/// Simple animation script for moving an object from a start to an end value
/// </summary>
public class StepMoveToKeyFrame : IAnimateKeyFrame
{
    public const float MinArrivalDistance = 0.005f;

	public Transform Source;
	public Vector3 Destination;
    public float Speed;
	public Vector3 StartPos;
	public float Elapsed;
	public int Steps;
	public float fSteps;
	public float fStepElapsed;
	public float fCurrent;
	public int Id;
	
	private bool isPlaying;

    public StepMoveToKeyFrame(int id, Transform src, Vector3 dst, float speed, int steps) 
	{
		this.Source = src;
		this.Destination = dst;
		this.Speed = speed;
		this.Id = id;
		this.Steps = steps;
		this.fSteps = 1f / (float)Steps;
	}

	public bool Update()
	{
		this.Elapsed += Time.deltaTime * Speed;
		fStepElapsed += Time.deltaTime * Speed;
		if (this.Elapsed > 1f)
		{
			isPlaying = false;
			this.Elapsed = 1f;
			this.fCurrent = 1f;
		}

		while (isPlaying && fStepElapsed > fSteps)
		{
			fStepElapsed -= fSteps;
			this.fCurrent += fSteps;
		}

		Source.localPosition = Vector3.Lerp(StartPos, Destination, fCurrent);
		return isPlaying;
	}
	
	public void Start()
	{
		this.StartPos = Source.localPosition;
		Elapsed = 0f;
		this.fStepElapsed = 0f;
		this.fCurrent = 0f;
		this.isPlaying = true;
	}
	public void Stop()
	{}
	
	public bool IsEqual(object obj)
	{ return false; } // not supported
	
	public int GetId()
	{
		return Id;
	}
}
