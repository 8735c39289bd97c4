/*
 * A slide note lets the player drag an arrow across piano keys in one direction after catching it,
 * scoring each key passed. Catching subscribes Piano_Input to every key collider. Each touched key
 * further along the direction moves the arrow target and restarts a 0.25-second release timer,
 * while a key not further along, lifting the note's own key, or the timer running out calls
 * InvokeRelease. InvokeRelease unsubscribes, stops the arrow coroutine, plays the scale-down and
 * schedules cleanup. Write and Read save and restore this state in the same field order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SlideNote : Note
{
	private float catchTime;
	private float cleanTime;
	/// <summary>
	/// Static, so one flag is shared by every SlideNote.
	/// </summary>
	private static bool moving;
	/// <summary>
	/// Both map a key collider to its key index or position; looking up a collider that is not in
	/// them throws.
	/// </summary>
	public static Dictionary<BroadcastCollider, int> pianoKeysBrodcastColliderDict;
	public static Dictionary<BroadcastCollider, Vector3> pianoKeysPositionDict;
	public Animation arrowAnimation;
	public Transform arrowTransform;
	private Enums.NoteSlideDirection direction;
	private int arrowCurrentPath;
	private Vector3 arrowDestinationPosition;
	private static Vector3 arrowOrginLPosition = Vector3.zero;
	protected string arrowLeft = "ArrowLeft";
	protected string arrowRight = "ArrowRight";
	private readonly string arrowPositionCoroutineName = "ArrowPositionCoroutine";
	private readonly string invokeRealeaseMethodName = "InvokeRelease";
	/// <summary>
	/// Seconds the note waits for the next key before it releases.
	/// </summary>
	private float invokeReleaseTime = 0.25f;

	public static bool Moving
	{
		get
		{
			return moving;
		}
	}

	public override void Write(GameBinaryWriter writer)
	{
		base.Write(writer);
		writer.Write(moving);
		writer.Write((int)direction);
		writer.Write(arrowCurrentPath);
		writer.Write(arrowTransform.position);
		writer.Write(arrowDestinationPosition);
		// Read branches on noteState after base.Read, so each state's tail must match field for
		// field.
		switch (noteState)
		{
		case NoteState.Use:
			switch (direction)
			{
			case Enums.NoteSlideDirection.Left:
				writer.Write(arrowAnimation[arrowLeft].enabled);
				if (arrowAnimation[arrowLeft].enabled)
				{
					writer.Write(arrowAnimation[arrowLeft].time);
				}
				break;
			case Enums.NoteSlideDirection.Right:
				writer.Write(arrowAnimation[arrowRight].enabled);
				if (arrowAnimation[arrowRight].enabled)
				{
					writer.Write(arrowAnimation[arrowRight].time);
				}
				break;
			}
			break;
		case NoteState.Catch:
			// Catch and Drop store seconds elapsed since the catch or release, not absolute times.
			writer.Write(Time.time - catchTime);
			break;
		case NoteState.Drop:
			writer.Write(Time.time - cleanTime);
			writer.Write(noteAnimation[scaleDown].enabled);
			if (noteAnimation[scaleDown].enabled)
			{
				writer.Write(noteAnimation[scaleDown].time);
			}
			break;
		}
	}

	public override void Read(GameBinaryReader reader)
	{
		base.Read(reader);
		moving = reader.ReadBoolean();
		direction = (Enums.NoteSlideDirection)reader.ReadInt32();
		arrowCurrentPath = reader.ReadInt32();
		arrowTransform.transform.position = reader.ReadVector3();
		arrowDestinationPosition = reader.ReadVector3();
		switch (noteState)
		{
		case NoteState.Use:
		{
			if (reader.ReadBoolean())
			{
				switch (direction)
				{
				case Enums.NoteSlideDirection.Left:
					arrowAnimation.Play(arrowLeft);
					arrowAnimation[arrowLeft].time = reader.ReadSingle();
					arrowAnimation.Sample();
					break;
				case Enums.NoteSlideDirection.Right:
					arrowAnimation.Play(arrowRight);
					arrowAnimation[arrowRight].time = reader.ReadSingle();
					arrowAnimation.Sample();
					break;
				}
			}
			break;
		}
		case NoteState.Catch:
			arrowAnimation.Stop();
			ConnectPianoKeysDelegates();
			UpdateArrowPosition(pianoInstance.keys[arrowCurrentPath].brodcastCollider);
			// Remaining release delay, clamped to at least 0.1; for example, 0.1 seconds elapsed
			// at save gives 0.25 - 0.1 = 0.15.
			catchTime = invokeReleaseTime - reader.ReadSingle();
			if (catchTime < 0.1f)
			{
				catchTime = 0.1f;
			}
			StartCoroutine(arrowPositionCoroutineName);
			Invoke(invokeRealeaseMethodName, catchTime);
			// Turns catchTime back into an absolute time so a later Write yields the same elapsed
			// value: with a 0.15 delay, catchTime = now + 0.15 - 0.25 = now - 0.1.
			catchTime = Time.time + catchTime - invokeReleaseTime;
			break;
		case NoteState.Drop:
			cleanTime = noteAnimation[scaleDown].length - reader.ReadSingle();
			if (cleanTime < 0.1f)
			{
				cleanTime = 0.1f;
			}
			DisconnectPianoKeysDelegates();
			noteAnimation.Play(scaleDown);
			if (reader.ReadBoolean())
			{
				noteAnimation[scaleDown].time = reader.ReadSingle();
				noteAnimation.Sample();
			}
			Invoke(cleanObjectMethodName, cleanTime);
			// Same back-conversion as catchTime, measured against the scale-down clip length.
			cleanTime = Time.time + cleanTime - noteAnimation[scaleDown].length;
			break;
		}
	}

	public void Use(int path, Enums.NoteSlideDirection slideDirection, float delta = 0f)
	{
		if (!base.Use(path, delta))
		{
			return;
		}
		direction = slideDirection;
		arrowCurrentPath = path;
		switch (direction)
		{
		case Enums.NoteSlideDirection.Left:
			arrowAnimation.Play(arrowLeft);
			break;
		case Enums.NoteSlideDirection.Right:
			arrowAnimation.Play(arrowRight);
			break;
		}
	}

	public override bool Drop()
	{
		if (!base.Drop())
		{
			return false;
		}
		arrowAnimation.Stop();
		arrowTransform.localPosition = arrowOrginLPosition;
		return true;
	}

	public override bool Catch()
	{
		if (!base.Catch())
		{
			return false;
		}
		moving = true;
		GameStats.Instance.NoteCatched(Enums.NoteType.Slide, scoreZone);
		arrowAnimation.Stop();
		ConnectPianoKeysDelegates();
		UpdateArrowPosition(pianoInstance.keys[path].brodcastCollider);
		scoreEmitterInstance.ReleaseSingleScore(this, parentTransform.position, scoreZone);
		// With the bot on, the score gets path for Left and 6 - path for Right; path 2 gives 2 and
		// 4.
		if (Saver.Instance.enableBot)
		{
			switch (direction)
			{
			case Enums.NoteSlideDirection.Left:
				scoreEmitterInstance.GetNoteSingleScore(this).IncreaseScore(path);
				break;
			case Enums.NoteSlideDirection.Right:
				scoreEmitterInstance.GetNoteSingleScore(this).IncreaseScore(6 - path);
				break;
			}
		}
		// Recorded so that Write can store the elapsed time while in the Catch state.
		catchTime = Time.time;
		StartCoroutine(arrowPositionCoroutineName);
		Invoke(invokeRealeaseMethodName, invokeReleaseTime);
		return true;
	}

	private IEnumerator ArrowPositionCoroutine()
	{
		while (inUse)
		{
			// Eases toward the target with factor deltaTime * 10, about a sixth of the remaining
			// distance per frame at 60 fps.
			arrowTransform.position = Vector3.Lerp(arrowTransform.position, arrowDestinationPosition, Time.deltaTime * 10f);
			for (int i = 0; i < pianoInstance.keys.Length; i++)
			{
				if (pianoInstance.keys[i].IsPressed)
				{
					break;
				}
			}
			yield return 0;
		}
	}

	private void UpdateArrowPosition(BroadcastCollider brodcastCollider)
	{
		arrowDestinationPosition.x = pianoKeysPositionDict[brodcastCollider].x;
		// Keeps the arrow's current height, so only x and z follow the key.
		arrowDestinationPosition.y = arrowTransform.position.y;
		arrowDestinationPosition.z = pianoKeysPositionDict[brodcastCollider].z;
	}

	/// <summary>
	/// Paired with DisconnectPianoKeysDelegates in InvokeRelease and in the Drop branch of Read.
	/// </summary>
	private void ConnectPianoKeysDelegates()
	{
		for (int i = 0; i < pianoInstance.keys.Length; i++)
		{
			pianoInstance.keys[i].brodcastCollider.Input += Piano_Input;
		}
	}

	private void DisconnectPianoKeysDelegates()
	{
		for (int i = 0; i < pianoInstance.keys.Length; i++)
		{
			pianoInstance.keys[i].brodcastCollider.Input -= Piano_Input;
		}
	}

	private void Piano_Input(InputPhase inputPhase, BroadcastCollider brodcastCollider)
	{
		if (inputPhase == InputPhase.InputFocusOn)
		{
			// Any new key touch cancels the pending release, which is rescheduled below only if
			// the arrow advanced.
			CancelInvoke(invokeRealeaseMethodName);
			switch (direction)
			{
			case Enums.NoteSlideDirection.Left:
				// Left needs a lower index than the arrow's current key: with the arrow on 4,
				// touching 2 moves it there and adds oneKeyValue, while touching 5 releases the
				// note.
				if (pianoKeysBrodcastColliderDict[brodcastCollider] < arrowCurrentPath)
				{
					arrowCurrentPath = pianoKeysBrodcastColliderDict[brodcastCollider];
					UpdateArrowPosition(brodcastCollider);
					scoreEmitterInstance.GetNoteSingleScore(this).IncreaseScore(scoreEmitterInstance.oneKeyValue);
				}
				else
				{
					InvokeRelease();
					return;
				}
				break;
			case Enums.NoteSlideDirection.Right:
				if (pianoKeysBrodcastColliderDict[brodcastCollider] > arrowCurrentPath)
				{
					arrowCurrentPath = pianoKeysBrodcastColliderDict[brodcastCollider];
					UpdateArrowPosition(brodcastCollider);
					scoreEmitterInstance.GetNoteSingleScore(this).IncreaseScore(scoreEmitterInstance.oneKeyValue);
				}
				else
				{
					InvokeRelease();
					return;
				}
				break;
			}
			Invoke(invokeRealeaseMethodName, invokeReleaseTime);
		}
		else if (inputPhase == InputPhase.InputEnded && pianoKeysBrodcastColliderDict[brodcastCollider] == path)
		{
			// Reached only when the lifted key is the note's own path; lifting other keys is
			// ignored.
			CancelInvoke(invokeRealeaseMethodName);
			InvokeRelease();
		}
	}

	private void InvokeRelease()
	{
		// Once inUse is false, a late timer or input call does nothing.
		if (!inUse)
		{
			return;
		}
		noteState = NoteState.Drop;
		moving = false;
		DisconnectPianoKeysDelegates();
		StopCoroutine(arrowPositionCoroutineName);
		noteAnimation.Blend(scaleDown);
		scoreEmitterInstance.RemoveSingleScore(this);
		cleanTime = Time.time;
		Invoke(cleanObjectMethodName, noteAnimation[scaleDown].length);
		pianoInstance.Piano_Action(InputPhase.InputEnded, path);
	}

	protected override void BotCatch()
	{
		// The bot catches by simulating a key press on the note's path through the piano.
		pianoInstance.Piano_Action(InputPhase.InputBegan, path);
	}

	public override void Release()
	{
		if (!inUse)
		{
			return;
		}
	}

	public override void EnterKey_PreGood()
	{
		base.EnterKey_PreGood();
	}

	public override void ExitKey()
	{
		base.ExitKey();
	}
}
