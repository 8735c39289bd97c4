/*
 * Shows two players' results and a countdown drawn across several fill images. Start gives each
 * image a weight equal to its share of the total effective width (rect width times maxValues).
 * While the timer runs, Update advances unscaled time, fills the images in order by those weights,
 * and fires timeOutEvent when time runs out. ResumeTimeout starts or continues the timer, and
 * PauseTimeout halts it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class MultiplayerSummary : MonoBehaviour
{
    public UnityEngine.UI.Text[] pl1Stats;
    public UnityEngine.UI.Text[] pl2Stats;

    public UnityEngine.GameObject[] pl1Stars;
    public UnityEngine.GameObject[] pl2Stars;

    public UnityEngine.UI.Button nextButton;
    public UnityEngine.UI.Button playAgainButton;
    public UnityEngine.UI.Button menuButton;

    public UnityEngine.UI.Image[] timerImages;
    public UnityEngine.Events.UnityEvent timeOutEvent;

    public float[] maxValues;
    public float[] weights;
    private float elasped;
    private float timeOut;

    private bool isWorking = false;

    private void Start()
    {
        float[] width = new float[timerImages.Length];

        float maxWidth = float.MinValue;
        float widthSum = 0;

        for (int i = 0; i < timerImages.Length; i++)
        {
            // Effective width scales the image's width by the largest fill it may reach.
            width[i] = timerImages[i].GetComponent<RectTransform>().rect.width * maxValues[i];
            timerImages[i].fillAmount = 0;

            if (width[i] > maxWidth)
                maxWidth = width[i];

            widthSum += width[i];
        }

        weights = new float[timerImages.Length];
        // Weights add up to 1: effective widths 100 and 300 give 0.25 and 0.75.
        for (int i = 0; i < weights.Length; i++)
            weights[i] = width[i] / widthSum;
    }

    public void SetValuesPlayer1(int score, int stars, int accuracy, int comboAmout, int notesCatched)
    {
        pl1Stats[0].text = score.ToString();
        pl1Stats[1].text = accuracy.ToString() + " %";
        pl1Stats[2].text = comboAmout.ToString();
        pl1Stats[3].text = notesCatched.ToString();

        for (int i = 0; i < pl1Stars.Length; i++)
            pl1Stars[i].SetActive(i < stars);
    }

    public void SetValuesPlayer2(int score, int stars, int accuracy, int comboAmout, int notesCatched)
    {
        pl2Stats[0].text = score.ToString();
        pl2Stats[1].text = accuracy.ToString() + " %";
        pl2Stats[2].text = comboAmout.ToString();
        pl2Stats[3].text = notesCatched.ToString();

        for (int i = 0; i < pl2Stars.Length; i++)
            pl2Stars[i].SetActive(i < stars);
    }

    public void SetButtonsEnabled(bool state)
    {
        // Any exception while setting the buttons is swallowed; menuButton is not changed here.
        try
        {
            nextButton.interactable = state;
            playAgainButton.interactable = state;
        }
        catch { }
    }

    public void ClearValues()
    {
        // Bounds come from the player-2 arrays and are applied to player 1 as well.
        for (int i = 0; i < pl2Stats.Length; i++)
        {
            pl1Stats[i].text = "---";
            pl2Stats[i].text = "---";
        }

        for (int i = 0; i < pl2Stars.Length; i++)
        {
            pl1Stars[i].SetActive(false);
            pl2Stars[i].SetActive(false);
        }
    }

    public void ResumeTimeout(float timeOut)
    {
        isWorking = true;

        // A positive timeOut restarts the countdown from zero; zero or less resumes with the
        // previous elapsed time and limit.
        if (timeOut > 0)
        {
            elasped = 0;
            this.timeOut = timeOut;
        }
    }

    public void PauseTimeout()
    {
        isWorking = false;
    }

    protected void Update()
    {
        if (isWorking && !MultiplayerManager.Instance.ChickenOut)
        {
            // Unscaled time keeps the timer running even when Time.timeScale is 0.
            elasped += Time.unscaledDeltaTime;
            bool timedOut = elasped >= this.timeOut;

            elasped = Mathf.Clamp(elasped, 0, this.timeOut);

            // Progress from 0 to 1; each image takes its weight's slice: with weights 0.25 and
            // 0.75 at 0.5, the first image is full (capped at maxValues[0]) and the second is 1 -
            // 0.5/0.75, about 0.33.
            float currTimeout = elasped / this.timeOut;

            for (int i = 0; i < weights.Length; i++)
            {
                currTimeout -= weights[i];
                timerImages[i].fillAmount = Mathf.Clamp(1 - (currTimeout < 0 ? -currTimeout / weights[i] : 0), 0, maxValues[i]);
            }

            if (timedOut)
            {
                // Stopping first makes the event fire once until ResumeTimeout is called again.
                isWorking = false;
                timeOutEvent.Invoke();
            }
        }
    }
}
