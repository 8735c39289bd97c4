/*
 * Button whose background sprite shows the autosearch pause state, and whose countdown text and
 * radial fill follow a LobbyTimer every frame. Start shows the paused sprite. With no timer set it
 * shows 10.00 and an empty fill.
 */
using UnityEngine;
using UnityEngine.UI;

public class AutoSearchButton : GUIButton {

    public UnityEngine.Sprite[] toggle;
    public Image buttonBkg;
    public Image timerBkg;
    public Text timerText;
    public LobbyTimer lobbyTimer;
    
	protected override void Start () {
        base.Start();
        this.PauseAutosearch();
        this.UpdateTimer();
	}

    public void PauseAutosearch()
    {
        // toggle needs at least two sprites: index 0 for paused, index 1 for resumed.
        this.buttonBkg.sprite = this.toggle[0];
    }

    public void ResumeAutosearch()
    {
        this.buttonBkg.sprite = this.toggle[1];
    }

	protected virtual void Update () {
        this.UpdateTimer();
	}

    protected void UpdateTimer()
    {
        if (this.lobbyTimer == null)
        {
            this.timerText.text = 10.0f.ToString("00.00");
            this.timerBkg.fillAmount = 0.0f;
        }
        else
        {
            // Example: timeOut 10 and ElapsedTime 2.5 show "07.50" with a fill of 0.25.
            this.timerText.text = (this.lobbyTimer.timeOut - this.lobbyTimer.ElapsedTime).ToString("00.00");
            this.timerBkg.fillAmount = this.lobbyTimer.ElapsedTime / this.lobbyTimer.timeOut;
        }
    }

    public void SetLobbyTimer(LobbyTimer lobbyTimer)
    {
        this.lobbyTimer = lobbyTimer;
    }

    public void SetVisible(bool state)
    {
        this.gameObject.SetActive(state);
    }

}
