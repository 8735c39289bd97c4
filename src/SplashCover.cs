/*
 * Keeps one splash camera object alive across scene loads and shows it only while it is marked
 * visible and the display mode is GamePadAndTV. Instance finds an existing SplashCover or
 * instantiates the Prefabs/SplashCover resource, and Initialize marks it DontDestroyOnLoad.
 * ConfigureDisplay reapplies visibility whenever the display mode is set.
 */
using System;
using UnityEngine;

public class SplashCover : BaseCamerasConfig
{
	protected const string SPLASH_RESOURCE = "Prefabs/SplashCover";

	protected static SplashCover _instance;

	public Camera splashCam;

	protected bool _initialized;

	protected bool IsVisible;

	public static SplashCover Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = (UnityEngine.Object.FindObjectOfType(typeof(SplashCover)) as SplashCover);
				if (_instance == null)
				{
					GameObject go = UnityEngine.Object.Instantiate(Resources.Load(SPLASH_RESOURCE, typeof(GameObject))) as GameObject;
					go.name = "SplashCover";
					_instance = go.GetComponent<SplashCover>();
				}
				_instance.Initialize();
			}
			return _instance;
		}
	}

	public void Initialize()
	{
		if (_initialized)
		{
			return;
		}
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
		_initialized = true;
		// Each SplashCover that initializes, including one woken later, becomes the static
		// instance.
		_instance = this;
	}

	protected override void Awake()
	{
		base.Awake();
		Initialize();
	}

	public bool SetVisible(bool state)
	{
		// Returns the previous flag, so SetVisible(false) after a true state returns true.
		bool wasVisible = IsVisible;
		IsVisible = state;
		AdjustVisible();
		return wasVisible;
	}

	public void AdjustVisible()
	{
		// Any mode other than GamePadAndTV hides the object even while IsVisible is true.
		if (IsVisible && Saver.Instance.displayMode == WiiUDisplayMode.GamePadAndTV)
		{
			if (DebuggerLog.GlobalLog)
			{
				Debug.Log("SPLASH ACTIVE: TRUE");
			}
			base.gameObject.SetActive(true);
		}
		else
		{
			if (DebuggerLog.GlobalLog)
			{
				Debug.Log("SPLASH ACTIVE: FALSE");
			}
			base.gameObject.SetActive(false);
		}
	}

	public override void ConfigureDisplay(WiiUDisplayMode mode)
	{
		base.ConfigureDisplay(mode);
		switch (mode)
		{
		case WiiUDisplayMode.GamePadAndTV:
			ConfigurePadAndTV();
			break;
		case WiiUDisplayMode.GamePadOnly:
			ConfigurePadOnly();
			break;
		}
	}

	private void ConfigurePadAndTV()
	{
		Instance.AdjustVisible();
	}

	private void ConfigurePadOnly()
	{
		Instance.AdjustVisible();
	}
}
