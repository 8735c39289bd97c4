/*
 * Animates the Chopin figure from note events. A caught note starts random move clips on the arms,
 * and also on the head and coat when they are not already moving. A missed note plays a
 * disapproval clip. LateUpdate puts idle clips back on each frame, so the random picks only run
 * from the idle state unless they are forced.
 */
using UnityEngine;
public class ChopinFigure : BaseFigure {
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
    readonly string[] frontAnimationName = new string[1] { "Disapproval" };
    readonly string[] coatAnimationName = new string[4] { "Idle", "MoveWeak", "MoveAverage", "MoveStrong" };

	int randomArm;
    int armRandomAnimation;
    int headRandomAnimation;
	int coatRandomAnimation;

	/// <summary>
	/// Missed notes are timed with noteMissedTime, not counted; it starts at -1, so the first miss
	/// always takes the head branch.
	/// </summary>
	int missedNotesCounter;
	float noteMissedTime = -1;

	public override void OnNoteCaught() {
		// Play animation on idle anim. (random)
		base.OnNoteCaught ();

		// The picks are 0, 1 or 2, since the upper bound is exclusive. Each case tries the arms
		// that are idling and falls back to forcing one arm, or both in case 2, when neither arm
		// is idle.
		randomArm = Random.Range(0, 3);
		switch (randomArm) {
		case 0:
			// Short-circuit: when the left arm is idle and gets a clip, the right arm is not
			// tried.
			if (!PlayLeftArmRandomAnimation(false) && !PlayRightArmRandomAnimation(false))
				PlayLeftArmRandomAnimation (true);
			break;
		case 1:
			if (!PlayRightArmRandomAnimation(false) && !PlayLeftArmRandomAnimation(false))
				PlayRightArmRandomAnimation (true);
			break;
		case 2:
			if (!PlayLeftArmRandomAnimation(false) && !PlayRightArmRandomAnimation(false)) {
				PlayLeftArmRandomAnimation (true);
				PlayRightArmRandomAnimation (true);
			}
			break;
		}

		PlayHeadRandomMoveAnimation ();
		PlayCoatRandomAnimation ();
        PlayFootAnimation();
    }

	bool PlayRightArmRandomAnimation(bool force) {
		if (force || rightArmAnimation.IsPlaying (armAnimationName [0])) {
			// Range(1, 7) gives 1 to 6, so Idle at index 0 is never picked.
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

	void PlayHeadRandomMoveAnimation() {
		if(!(headAnimation.IsPlaying(headAnimationName[1]) 
			|| headAnimation.IsPlaying(headAnimationName[2]) 
			|| headAnimation.IsPlaying(headAnimationName[3]))) {
			// Picks 1 to 3, the three move clips, never Idle or Disapproval; nothing new starts
			// while a move clip is still playing.
			headRandomAnimation=(Random.Range (1, 4));
			headAnimation.Blend(headAnimationName[headRandomAnimation], 0.1f);
		}
	}

	void PlayCoatRandomAnimation() {
        // Each coat part rolls its own clip, 1 to 3, and only while that part is idle.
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

	public override void OnNoteMissed ()
    {
        base.OnNoteMissed();

		// Example: misses at 10.0 s and 10.3 s are 0.3 s apart, so the second one plays the front
		// clip; a miss more than 0.5 s after the last one blends the head clip instead.
		if (noteMissedTime > 0 && Time.time - noteMissedTime < 0.50f)
        {
			if (!frontAnimation.isPlaying) {
				frontAnimation.Play (frontAnimationName [0]);
			}

		} else {
			headAnimation.Blend (headAnimationName [4]);
		}
		noteMissedTime = Time.time;
    }

	/// <summary>
	/// When an arm's clips have stopped, Play puts it back on Idle. The head is forced back to Idle
	/// whenever Idle isn't among its playing clips.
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
