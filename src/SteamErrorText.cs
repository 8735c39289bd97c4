/*
 * Quits the application on the first key, mouse, joystick or touch input once two seconds of
 * unscaled time have passed since Awake.
 */
using UnityEngine;

public class SteamErrorText : MonoBehaviour
{
	private void Awake()
	{
		this.exitAllowTime = Time.unscaledTime + 2f;
	}

	private void Update()
	{
		if (Time.unscaledTime < this.exitAllowTime)
		{
			return;
		}
		bool joystickButtonDown = false;
		// Scans every joystick button KeyCode from Joystick1Button0 through Joystick8Button19
		// inclusive.
		for (KeyCode keyCode = KeyCode.Joystick1Button0; keyCode <= KeyCode.Joystick8Button19; keyCode++)
		{
			if (Input.GetKeyDown(keyCode))
			{
				joystickButtonDown = true;
				break;
			}
		}
		if (Input.anyKeyDown || !string.IsNullOrEmpty(Input.inputString) || Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || joystickButtonDown || Input.touchCount > 0)
		{
			if (DebuggerLog.GlobalLog)
			{
				Debug.Log("Quit");
			}
			Application.Quit();
		}
	}

	private float exitAllowTime;
}
