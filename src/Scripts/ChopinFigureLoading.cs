/*
 * Uses the same clip name tables and random-pick helpers as the in-game Chopin figure, but on a
 * plain MonoBehaviour with no note callbacks. Each frame, LateUpdate returns stopped arms to Idle
 * and keeps the head on Idle.
 */
using UnityEngine;

public class ChopinFigureLoading : MonoBehaviour {
	public Animation leftArmAnimation;
	public Animation rightArmAnimation;
	public Animation headAnimation;
	public Animation footAnimation;
	public Animation frontAnimation;
    public Animation coatTopAnimation;
    public Animation coatBottomAnimation;

    readonly string[] armAnimationName = new string[7] { "Idle", "MoveNormalLow", "MoveNormalMedium", "MoveNormalHigh", "MoveSlideLow", "MoveSlideMedium", "MoveSlideHigh" };
    readonly string[] headAnimationName = new string[5] { "Idle", "MoveLow", "MoveMedium", "MoveHigh", "Disapproval" };
	readonly string[] footAnimationName = new string[1] { "Move" };
    readonly string[] coatAnimationName = new string[4] { "Idle", "MoveWeak", "MoveAverage", "MoveStrong" };

    int armRandomAnimation;
    int headRandomAnimation;
	int coatRandomAnimation;



	/// <summary>
	/// When forced, or when this arm is on Idle, it crossfades to a random move clip from 1 to 6
	/// and returns true; otherwise it returns false.
	/// </summary>
	bool PlayRightArmRandomAnimation(bool force) {
		if (force || rightArmAnimation.IsPlaying (armAnimationName [0])) {
			armRandomAnimation=(Random.Range (1, armAnimationName.Length));
			rightArmAnimation.CrossFade(armAnimationName[armRandomAnimation], 0.1f);
			return true;
		}
		return false;
	}
	bool PlayLeftArmRandomAnimation(bool force) {
		if (force || leftArmAnimation.IsPlaying (armAnimationName [0])) {
			armRandomAnimation=(Random.Range (1, armAnimationName.Length));
			leftArmAnimation.CrossFade(armAnimationName[armRandomAnimation], 0.1f);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Starts a random head move, 1 to 3, only when no head move clip is playing.
	/// </summary>
	void PlayHeadRandomMoveAnimation() {
		if(!(headAnimation.IsPlaying(headAnimationName[1]) 
			|| headAnimation.IsPlaying(headAnimationName[2]) 
			|| headAnimation.IsPlaying(headAnimationName[3]))) {
			headRandomAnimation=(Random.Range (1, 4));
			headAnimation.Blend(headAnimationName[headRandomAnimation], 0.1f);
		}
	}

	/// <summary>
	/// The top and bottom coat parts each roll their own clip from 1 to 3, and only while idle.
	/// </summary>
	void PlayCoatRandomAnimation() {
        if (coatBottomAnimation.IsPlaying(coatAnimationName[0]))
        {
            coatRandomAnimation = (Random.Range(1, coatAnimationName.Length));
            coatBottomAnimation.Blend(coatAnimationName[coatRandomAnimation]);
        }

        if (coatTopAnimation.IsPlaying(coatAnimationName[0]))
        {
            coatRandomAnimation = (Random.Range(1, coatAnimationName.Length));
            coatTopAnimation.Blend(coatAnimationName[coatRandomAnimation]);
        }
    }

	void PlayFootAnimation() {
		if (!footAnimation.isPlaying) {
			footAnimation.Play(footAnimationName[0]);
		}
	}

	/// <summary>
	/// Play on the idle clip runs only when an arm has stopped, or when the head isn't on Idle.
	/// </summary>
	void LateUpdate() {
		if (!leftArmAnimation.isPlaying)
			leftArmAnimation.Play(armAnimationName[0]);
		if (!rightArmAnimation.isPlaying)
			rightArmAnimation.Play(armAnimationName[0]);
		if (!headAnimation.IsPlaying(headAnimationName[0]))
			headAnimation.Play(headAnimationName[0]);
	}
}
