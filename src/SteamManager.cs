/*
 * Keeps one SteamManager component alive that starts the Steam API in Awake, pumps its callbacks
 * every Update and shuts it down in OnDestroy. Extra components destroy their GameObject, and only
 * the registered instance shuts the API down.
 */
using System;
using System.Text;
using Steamworks;
using UnityEngine;

[DisallowMultipleComponent]
internal class SteamManager : MonoBehaviour
{
	private static SteamManager Instance
	{
		get
		{
			return SteamManager.s_instance ?? new GameObject("SteamManager").AddComponent<SteamManager>();
		}
	}

	public static SteamManager CreateInstanceIfNecessary(GameObject hintGameObject)
	{
		if (SteamManager.s_instance)
		{
			return SteamManager.s_instance;
		}
		if (hintGameObject == null)
		{
			hintGameObject = new GameObject("SteamManager");
		}
		// AddComponent runs Awake at once, which stores the new component in s_instance, so the
		// return below yields it.
		hintGameObject.AddComponent<SteamManager>();
		return SteamManager.s_instance;
	}

	public static bool Initialized
	{
		get
		{
			return SteamManager.Instance.m_bInitialized;
		}
	}

	private static void SteamAPIDebugTextHook(int nSeverity, StringBuilder pchDebugText)
	{
		Debug.LogWarning(pchDebugText);
	}

	private void Awake()
	{
		if (SteamManager.s_instance != null)
		{
			UnityEngine.Object.Destroy(base.gameObject);
			return;
		}
		SteamManager.s_instance = this;
		m_bInitialized = SteamAPI.Init();
		s_EverInialized |= m_bInitialized;
	}

	private void Update()
	{
		if (m_bInitialized)
		{
			SteamAPI.RunCallbacks();
		}
	}

	private void OnDestroy()
	{
		// A duplicate destroyed by Awake returns here and leaves the live instance and the API
		// untouched.
		if (SteamManager.s_instance != this)
		{
			return;
		}
		SteamManager.s_instance = null;
		if (m_bInitialized)
		{
			SteamAPI.Shutdown();
		}
	}

	public const uint steam_appid = 0U;

	private static SteamManager s_instance;

	private static bool s_EverInialized;

	private bool m_bInitialized;

	private SteamAPIWarningMessageHook_t m_SteamAPIWarningMessageHook;
}
