/*
 * Short-lived score marker for one note. Setup sizes, places and tints the indicator and shows the
 * note's percentage. UpdateAdditionalScore shows a running extra percentage with an animation
 * while the caller keeps feeding values. Update destroys the object, after passing maximumZ to
 * GameStats.Instance.RemoveObject, in the first frame where no extra score is active and none of
 * anims is playing.
 */
using UnityEngine;

public class VisualNoteStats : MonoBehaviour
{
    public GameObject indicator;

    public GameObject scoreZonePerfect;
    public GameObject scoreZoneExcellent;

    public SpriteText scoreText;
    public SpriteText additionalScoreText;

    protected StatsScaleMagnifier magnifierScript;

    public Animation[] anims;

    public float maximumZ;
    bool isAdditional;

    private void Awake()
    {
        // Cached once, because UpdateAdditionalScore changes its magnifier on every call.
        magnifierScript = additionalScoreText.GetComponent<StatsScaleMagnifier>();
    }

    public void Setup(bool isBlack, float percent, Enums.ScoreZone scoreZone, Color color)
    {
        // Black notes get a narrower indicator (x scale 3) at local z 0; others are 4.8 wide and
        // placed at local z 5.
        if (isBlack)
        {
            indicator.transform.localScale = new Vector3(3, 1, 1);
            Vector3 localPos = indicator.transform.localPosition;
            localPos.z = 0;
            indicator.transform.localPosition = localPos;
        }
        else
        {
            indicator.transform.localScale = new Vector3(4.8f, 1, 1);
            Vector3 localPos = indicator.transform.localPosition;
            localPos.z = 5;
            indicator.transform.localPosition = localPos;
        }

        // Percent is a fraction from 0 to 1: 0.876 shows as 88%.
        scoreText.Text = string.Format("{0}%", Mathf.RoundToInt(percent * 100));

        gameObject.SetActive(true);

        switch (scoreZone)
        {
            case Enums.ScoreZone.Perfect:
                break;
            case Enums.ScoreZone.Excellent:
                break;
        }

        // The material property gives this renderer its own material instance, so the tint does
        // not change other indicators.
        indicator.GetComponent<Renderer>().material.color = color;
    }

    public void UpdateAdditionalScore(float value)
    {
        isAdditional = true;

        if (!additionalScoreText.gameObject.activeInHierarchy)
        {
            additionalScoreText.gameObject.SetActive(true);
        }

        additionalScoreText.Text = string.Format("{0}%", Mathf.RoundToInt(value * 100));

        if (!additionalScoreText.GetComponent<Animation>().isPlaying)
        {
            additionalScoreText.GetComponent<Animation>().Play("TotalScore");
        }

        // The scale grows with the value: 0.5 gives a magnifier of 1.5.
        magnifierScript.magnifier = 1f + value;
    }

    public void EndUpdateAdditionalScore()
    {
        // Plays the closing clip once per run of updates; clearing the flag also stops it from
        // keeping the object alive.
        if (isAdditional)
        {
            isAdditional = false;
            additionalScoreText.GetComponent<Animation>().Play("Indicator");
        }
    }

    bool isPlayingAnims()
    {
        if (isAdditional) return true;

        for (int i = 0; i < anims.Length; i++)
        {
            if (anims[i].isPlaying)
                return true;
        }

        return false;
    }

    private void Update()
    {
        // Clips in anims must already be playing by the first active frame, or the object is
        // removed at once whenever no extra score is shown.
        if (!isPlayingAnims())
        {
            GameStats.Instance.RemoveObject(maximumZ);
            Destroy(this.gameObject);
        }
    }
}
