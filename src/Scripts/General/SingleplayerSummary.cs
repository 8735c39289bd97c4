/*
 * Fills and animates the single-player results panel. SetValues puts the score, accuracy, combo
 * and caught-note counts into four texts and turns on stars, while Start reads the difficulty and
 * hides every difficulty badge. StartPresentation runs a coroutine that bounces in the matching
 * badge, animates the badge together with the score text, and swaps the score text to targetScore.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class SingleplayerSummary : MonoBehaviour {

	public Text[] pl1Stats;
	public GameObject[] pl1Stars;
	public GameObject[] difficulties;

	private int difficulty;

	public int targetScore;

	public void Start()
	{
		// The difficulty is used later as an index into difficulties, so each value needs a badge.
		difficulty = (int)Saver.Instance.difficulty;
		
		for (int i = 0 ; i < difficulties.Length ; i++)
		{
			difficulties[i].SetActive(false);
		}
	}
    
    public void SetValues(int score, int targetScore, int stars, int accuracy, int comboAmout, int notesCatched)
	{
        this.targetScore = targetScore;
		pl1Stats[0].text = score.ToString();
		pl1Stats[1].text = accuracy.ToString() + " %";
		pl1Stats[2].text = comboAmout.ToString();
		pl1Stats[3].text = notesCatched.ToString();
		for (int i = 0; i < pl1Stars.Length; i++)
		{
			// For example, with stars set to 2 and three objects, the first two are active.
			pl1Stars[i].SetActive(i < stars);
		}
	}

	public void StartPresentation()
	{
		StartCoroutine (ScorePresentation ());	
	}

	public void StopPresentation()
	{
		// This stops every coroutine on this component, including a presentation that is partway
		// through.
		StopAllCoroutines ();
        
	}
	
	private IEnumerator ScorePresentation ()
    {
		yield return new WaitForSeconds (0.5f);

		Transform diff = difficulties[difficulty].transform;
		diff.gameObject.SetActive(true);
		float startScale = diff.localScale.x;
		// The badge starts at twice its scale before the bounce animation.
		diff.localScale = new Vector3(startScale * 2.0f, startScale * 2.0f, 1.0f);

		yield return new WaitForKeyFrame(
			new SequenceKeyFrame(0, 
			    new IAnimateKeyFrame[] {
					new SimultaneousKeyFrame(2,
						new IAnimateKeyFrame[] {
						    new NPScaleToLocalX(3, diff, startScale, 1.0f, Ease.EaseOutBounce),
						    new NPScaleToLocalY(4, diff, startScale, 1.0f, Ease.EaseOutBounce)
						}
				    )
				}
			)
		);

		Transform textTr = pl1Stats[0].transform;
		float textScale = textTr.localScale.x;
		yield return new WaitForKeyFrame (
			new SequenceKeyFrame(0, 
			    new IAnimateKeyFrame[] {
					new SimultaneousKeyFrame(2,
						new IAnimateKeyFrame[] {
						    new NPScaleToLocalX(3, diff, 0.0f, 1.0f, Ease.EaseOutExpo),
						    new NPScaleToLocalY(4, diff, 0.0f, 1.0f, Ease.EaseOutExpo),
						    new NPScaleToLocalX(5, textTr, 0.0f, 1.0f, Ease.EaseOutExpo),
						    new NPScaleToLocalY(6, textTr, 0.0f, 1.0f, Ease.EaseOutExpo)
						}
				    )
				}
			)
		);

		// The score text switches to targetScore only after the second animation has finished.
		pl1Stats[0].text = targetScore.ToString();

		yield return new WaitForKeyFrame(
			new SequenceKeyFrame(0, 
			    new IAnimateKeyFrame[] {
					new SimultaneousKeyFrame(2,
						new IAnimateKeyFrame[] {
						    new NPScaleToLocalX(5, textTr, textScale, 1.0f, Ease.EaseOutBounce),
						    new NPScaleToLocalY(6, textTr, textScale, 1.0f, Ease.EaseOutBounce)
						}
				    )
				}
			)
		);
		
		if (DebuggerLog.GlobalLog) { Debug.Log("3 " + Time.unscaledTime); }
    }
}
