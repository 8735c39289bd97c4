/*
 * Shows one difficulty choice. Availability hides the button and the score text together and
 * clears the stars when unavailable. SetStars lights the first N star objects.
 */
using UnityEngine;
using UnityEngine.UI;

public class DiffcultyButton : MonoBehaviour
{
    public UnityEngine.UI.Button button;
    public Text score;
    public GameObject[] stars;

    public void SetAvailable(bool available)
    {
        button.gameObject.SetActive(available);
        score.enabled = available;

        if (!available)
        {
            SetStars(0);
        }
    }

    public void SetStars(int stars)
    {
        // With three star objects, SetStars(2) activates indexes 0 and 1; zero or a negative value
        // turns them all off.
        for (int i = 0; i < this.stars.Length; i++)
        {
            this.stars[i].SetActive(i < stars);
        }
    }

    public void SetScore(int score)
    {
        this.score.text = score.ToString();
    }
}
