/*
 * Runs the startup splash as a coroutine that shows the logo and then the second image, fading
 * each in and out, and finally loads the Loading level. Escape skips the splash only while
 * enableFastForward is set. That window runs from the end of the first fade-in to the end of the
 * three-second hold on the second image.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SplashScene : MonoBehaviour
{
	public Image logo;

	public Image designed;

	public Image whiteBkg;

	public AudioSource designedAudio;

	protected bool enableFastForward;

	private void Awake()
	{
		// Saver settings are initialized here so that Start can read MasterVolume.
		Saver.Instance.Init();
	}

	private IEnumerator Start()
	{
		Fade.Instance.Prepare(Fade.FadeMode.In, false, 0f);
		AudioListener.volume = Saver.Instance.MasterVolume;
		yield return 0;
		SceneLoader.Instance.Hide();
		yield return 0;
		whiteBkg.enabled = false;
		designed.enabled = false;
		logo.enabled = true;
		Fade.Instance.StartFade(Fade.FadeMode.In, false, null, 0f, Fade.defaultDuration);
		yield return new WaitForFade();
		this.enableFastForward = true;
		designedAudio.Play();
		yield return new WaitForSeconds(1f);
		Fade.Instance.StartFade(Fade.FadeMode.Out, false, null, 0f, Fade.defaultDuration);
		yield return new WaitForFade();
		whiteBkg.enabled = true;
		designed.enabled = true;
		logo.enabled = false;
		Fade.Instance.StartFade(Fade.FadeMode.In, false, null, 0f, Fade.defaultDuration);
		yield return new WaitForFade();
		yield return new WaitForSeconds(3f);
		this.enableFastForward = false;
		Fade.Instance.StartFade(Fade.FadeMode.Out, false, null, 0f, Fade.defaultDuration);
		yield return new WaitForFade();
		whiteBkg.enabled = false;
		designed.enabled = false;
		OnSplashFinished();
		yield break;
	}

	private void OnSplashFinished()
	{
		SceneLoader.Instance.LoadLevelAsync((int)Enums.LevelIndex.Loading, false, null);
	}

	public void OnSkip()
	{
		if (!this.enableFastForward)
		{
			return;
		}
		this.enableFastForward = false;
		base.StopCoroutine("Start");
		// If a fade is already running, the next level loads at once; otherwise a fade-out runs
		// first and calls OnSplashFinished when it ends.
		if (Fade.Instance.IsWorking)
		{
			OnSplashFinished();
		}
		else
		{
			Fade.Instance.StartFade(Fade.FadeMode.Out, true, new Action(OnSplashFinished), 0f, Fade.defaultDuration);
		}
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			OnSkip();
		}
	}
}
