/*
 * Registers the first started instance as a shared singleton, hands that instance to Piano, and
 * plays camera animation clips by key index, but only when no clip is already playing.
 */
using UnityEngine;

public class SoundEffects : MonoBehaviour
{
	private bool initialized;
	public Animation mainCameraAnimation;
	private readonly string[] mainCameraFakeSounds = new string[]
	{
		"FakeSound0",
		"FakeSound1",
		"FakeSound2",
		"FakeSound3",
		"FakeSound4",
		"FakeSound5",
		"FakeSound6"
	};
	private static SoundEffects instance = null;

	public static SoundEffects Instance
	{
		get
		{
			return instance;
		}
	}

	public void Initialize()
	{
		if (initialized)
		{
			return;
		}
		if (Instance != null)
		{
			return;
		}
		instance = this;
		if (instance != null)
		{
			initialized = true;
		}
	}

	private void Start()
	{
		Initialize();
		FillPianoStaticFields();
	}

	private void FillPianoStaticFields()
	{
		Piano.soundEffectsInstance = instance;
	}

	public void PlayFakeSound(int keyNr)
	{
		if (mainCameraAnimation.isPlaying)
		{
			return;
		}
		// keyNr must be 0 to 6, since the array holds seven clip names.
		mainCameraAnimation.Play(mainCameraFakeSounds[keyNr]);
	}
}
