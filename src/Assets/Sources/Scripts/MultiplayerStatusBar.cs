/*
 * Drives a status-bar message with an animated dot suffix and an error state. ChangeStatusMsg sets
 * the text and shows or hides the bar. ShowDots places the dot label beside the text, and
 * UpdateClientStateMsgStatus, which its owner must call every frame, cycles the dots. Errors go
 * through ShowErrorMessage, then OnErrorPressed or OnErrorOk, after which DelayButton hides the
 * bar and notifies MultiplayerManager.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class MultiplayerStatusBar : MonoBehaviour
{
    /// <summary> Status Bar message text.</summary>
    public Text statusMsg;

    /// <summary> Status Bar waiting indicator.</summary>
    public Text statusDots;

    /// <summary> Status Bar object.</summary>
    public GameObject parentObj;
    public GameObject closeBtnObj;

    // Waiting animation dots.
    float dotTime;
    int dotCount;

    public bool isButtonVisible;

    public enum ButtonsId
    {
        Ok
    }

    

    /// <summary> Hide Status Bar back button.</summary>
    public void HideButton()
    {
        closeBtnObj.SetActive(false);
        this.isButtonVisible = false;
    }

    public void ShowButton()
    {
    }

    /// <summary> Initial state. Sets the back button.</summary>
    void Start()
    {
        HideButton();
    }

    /// <summary> Show Status Bar message.</summary>
    public void ShowStatusMsg()
    {
        parentObj.SetActive(true);
    }

    /// <summary> Hide Status Bar message.</summary>
    public void HideStatusMsg()
    {
        HideButton();
        parentObj.SetActive(false);
        this.isButtonVisible = false;
    }

    ///////////////////////////////////////////////////////////////////////////////
    // MultiplayerStatusBar::ChangeStatusMsg()
    // Set status message.

    public void ChangeStatusMsg(MessageTextID msgId, bool show)
    {
        // The enum value indexes MultiplayerManager.messages directly, so the enum order must
        // match that array.
        ChangeStatusMsg(MultiplayerManager.messages[(int)msgId], show);
    }
    public void ChangeStatusMsg(string msg, bool show)
    {
        // Null and empty both clear and hide the bar; nothing happens at all when statusMsg is
        // unassigned.
        if (string.IsNullOrEmpty(msg))
        {
            if (statusMsg != null)
            {
                statusMsg.text = string.Empty;
                this.HideStatusMsg();
            }
        }
        else if (statusMsg != null)
        {
            if (!this.statusMsg.gameObject.activeSelf) { this.statusMsg.gameObject.SetActive(true); }
            statusMsg.text = msg;
            if (show)
            {
                this.ShowStatusMsg();
                this.ShowDots();
            }
            else
            {
                this.HideStatusMsg();
                this.HideDots();
            }
        }
    }
    ///////////////////////////////////////////////////////////////////////////////
    // MultiplayerStatusBar::UpdateClientStateMsgStatus()
    // UI Periodic Update.

    public void UpdateClientStateMsgStatus()
    {
        // Multiplying by 4 advances one step every 0.25 s, so none, one and two dots repeat every
        // 0.75 s; for example, dotTime 5.3 gives 5 % 3 = 2 dots.
        dotTime += Time.deltaTime * 4.0f;
        dotCount = Mathf.FloorToInt(dotTime) % 3;

        string dotStr = string.Empty;
        for (int i = 0; i < dotCount; i++)
        {
            dotStr += ".";
        }

        // Dots are written only while a message is showing, so an empty message leaves the dots
        // label unchanged.
        if (statusMsg.text.Length > 0)
        {
            statusDots.text = dotStr;
        }
    }

    public void ShowDots()
    {
        if (statusMsg.text.Length == 0)
        {
            statusDots.text = string.Empty;
            return;
        }
        this.statusDots.gameObject.SetActive(true);
        Vector3 updatePos = statusMsg.transform.position;
        // Half the scaled preferred width reaches the text's right edge when the text is centered
        // on its position, and 1.75 world units add a gap before the dots.
        updatePos.x += statusMsg.preferredWidth * statusMsg.transform.localScale.x * 0.5f + 1.75f;

        statusDots.transform.position = updatePos;
    }

    public void HideDots()
    {
        statusDots.text = string.Empty;
        this.statusDots.gameObject.SetActive(false);
    }

    ///////////////////////////////////////////////////////////////////////////
    // MultiplayerStatusBar::ShowErrorMessage()
    // Show error message and back to main menu/prev screen button.

    public void ShowErrorMessage(MessageTextID msgId)
    {
        this.ShowErrorMessage(MultiplayerManager.messages[(int)msgId]);
    }
    private void ShowErrorMessage(string msg)
    {
        // The message is shown with dots, and HideDots then removes them, so an error appears
        // without the waiting animation.
        this.ChangeStatusMsg(msg, true);
        this.HideButton();
        this.HideDots();
        this.ShowButton();
    }

    ///////////////////////////////////////////////////////////////////////////////
    // MultiplayerStatusBar::OnErrorOk()

    public void OnErrorOk()
    {
        this.StartCoroutine("DelayButton");                
    }

    public void OnErrorPressed()
    {
        this.OnErrorOk();        
    }

    private IEnumerator DelayButton()
    {
        // Hiding waits 0.1333 s after the press, and isButtonVisible is cleared before the
        // manager's OnErrorButtonOk runs.
        yield return new WaitForSeconds(0.1333f);
        this.isButtonVisible = false;
        this.HideStatusMsg();
        MultiplayerManager.Instance.OnErrorButtonOk();
    }
}
