/*
 * Drives one chapter entry in a select panel. SetAvailable toggles the locked overlay, and also
 * button interactivity unless the entry is a bonus one. SetScore writes the best score as text.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChapterButton : MonoBehaviour
{
    public UnityEngine.UI.Button button;
    public Text score;
    public GameObject unavailable;

    public bool bonus;
    
    public void SetAvailable(bool available)
    {
        if(!bonus) button.interactable = available;
        unavailable.SetActive(!available);
    }
    
    public void SetScore(int scoreValue)
    {
        score.text = scoreValue.ToString();
    }

    public bool IsAvailable
    {
        get
        {
            return button.interactable;
        }
    }
}
