/*
 * Tracks whether the Steam overlay is open and announces each change through GameOverlayActivated.
 * The callback is registered only when SteamManager reports Steam initialized; otherwise
 * IsOverlayActive stays false.
 */
using Steamworks;
using UnityEngine;

public class SteamUtilities
{
	public SteamUtilities()
	{
		this.isOverlayActive = false;
		if (!SteamManager.Initialized)
		{
			return;
		}
		this.CreateCallbacks();
	}

	private void CreateCallbacks()
	{
		this.m_GameID = new CGameID(SteamUtils.GetAppID());
		this.m_GameOverlayActivated = Callback<GameOverlayActivated_t>.Create(new Callback<GameOverlayActivated_t>.DispatchDelegate(this.OnGameOverlayActivated));
	}

	private void OnGameOverlayActivated(GameOverlayActivated_t pCallback)
	{
		// Nonzero m_bActive means the overlay opened.
		if (pCallback.m_bActive != 0)
		{
			this.isOverlayActive = true;
			if (DebuggerLog.Platform)
			{
				Debug.Log("Steam Overlay has been activated");
			}
		}
		else
		{
			this.isOverlayActive = false;
			if (DebuggerLog.Platform)
			{
				Debug.Log("Steam Overlay has been closed");
			}
		}
		// Raised after the flag changes, so handlers reading IsOverlayActive see the same value
		// they receive.
		if (this.GameOverlayActivated != null)
		{
			this.GameOverlayActivated(this.IsOverlayActive);
		}
	}

	public event GameOverlayActivatedEventHandler GameOverlayActivated;

	public bool IsOverlayActive
	{
		get
		{
			return this.isOverlayActive;
		}
	}

	private CGameID m_GameID;

	private bool isOverlayActive;

	/// <summary>
	/// Held in a field so the registration stays referenced as long as this object.
	/// </summary>
	protected Callback<GameOverlayActivated_t> m_GameOverlayActivated;
}
