/*
 * Manages the four scene cameras for display mode changes and temporary shutdowns.
 * ConfigureDisplay runs the base setup, then for pad-and-TV or pad-only mode sets the specials
 * camera's depth and height, switches the GUI layout and realigns every AspectAlign under that
 * camera's parent. PushConfig records each camera's enabled flag and PopConfig restores it, so a
 * DisableCameras call made after a push can be undone.
 */
using UnityEngine;

public class SceneCameraConfig : BaseCamerasConfig {
	
	#region Public	
	#region Variables	
	public Camera Camera2D;
	public Camera Camera3D;
	public Camera CameraSpecials;
	public Camera GUICamera;

	public AudioSource[] audioSources;
	#endregion
	
	#endregion

	#region Public
	#region Functions
	// just in case we want to turn off the cameras temporarily

	public void DisableCameras()
	{
		Camera[] cameras = GetCameras();
		
		for (int i = 0; i < cameras.Length; i++)
		{
			cameras[i].enabled = false;
		}
	}

	public void PushConfig()
	{
		Camera[] cameras = GetCameras();

		camsEnableState = new bool[cameras.Length];
		
		for (int i = 0; i < cameras.Length; i++)
		{
			camsEnableState[i] = cameras[i].enabled;
		}
	}

	public void PopConfig()
	{
		if (camsEnableState == null)
		{
			return;
		}

		Camera[] cameras = GetCameras();

		// Restores only as many cameras as both arrays cover; PopConfig before any PushConfig
		// returns early.
		for (int i = 0; i < Mathf.Min(cameras.Length, camsEnableState.Length); i++)
		{
			cameras[i].enabled = camsEnableState[i];
		}
	}

	#endregion

	#endregion

	#region Internal

	private Camera[] allCameras;

	#region Functions

	/// <summary>
	/// Grab all the Cameras of the scene
	/// </summary>
	Camera[] GetCameras(){	
		// PushConfig and PopConfig match saved flags to cameras by this fixed order.
		Camera[] cameras = {Camera2D, Camera3D, CameraSpecials, GUICamera} ;
		return cameras;		
	}
	
	public override void ConfigureDisplay(WiiUDisplayMode mode)
	{
		base.ConfigureDisplay(mode);
		if (allCameras==null)
		{
			allCameras = GetCameras();

		}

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

	protected bool[] camsEnableState;

	void ConfigurePadAndTV()
	{
		if (DebuggerLog.GlobalLog) Debug.Log("ConfigurePadAndTV");        

		CameraSpecials.enabled = true;
		// Depth 3 draws the specials camera above cameras of lower depth; pad-only mode sets it to
		// 0.
		CameraSpecials.depth = 3;
		//if specials camera is pointing to game screen then
		Vector3 pos = CameraSpecials.transform.localPosition;
		pos.y = 4;
		CameraSpecials.transform.localPosition = pos;
		
		GameGUI.Instance.SetTVandDRC();

		RealignSpecials();
	}
	
	void ConfigurePadOnly()
	{
		if (DebuggerLog.GlobalLog) Debug.Log("ConfigurePadOnly");        

		CameraSpecials.enabled = true;
		CameraSpecials.depth = 0;
		//if specials camera is pointing to game screen then
		Vector3 pos = CameraSpecials.transform.localPosition;
		pos.y = 0;
		CameraSpecials.transform.localPosition = pos;
		
		GameGUI.Instance.SetTVOnly();

		RealignSpecials();

			
	}

	void RealignSpecials()
	{
		//realign specials
		AspectAlign[] specialsToAlign =CameraSpecials.transform.parent.gameObject.GetComponentsInChildren<AspectAlign>(true);
		for (int i = 0; i < specialsToAlign.Length; i++)
		{
			specialsToAlign[i].Align(true);
		}
	}

	#endregion

	#endregion
}
