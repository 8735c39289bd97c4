/*
 * Figure built from separate Animation components for the left arm, right arm, head, piano and
 * head renderer. A caught note or the perfect zone starts random move clips. A bonus note starts a
 * disapproval. Damage level 1 switches the head to damaged variants, and level 2 locks the piano
 * on its damage clip. LateUpdate sends each component back to its idle clip when it stops. It also
 * ends a disapproval by restoring the resting head once that clip is no longer enabled.
 */
using UnityEngine;

public class BobFigure : BaseFigure {
	
	/// <summary>
	/// Basic Animation
	/// </summary>
	public Animation leftArmAnimation;
	public Animation rightArmAnimation;
	public Animation headAnimation;
	public Animation pianoAnimation;
	
	/// <summary>
	/// Special disapproval animation
	/// </summary>
	public Animation headRendererAnimation;

	private readonly string[] leftArmAnimationName = { "Idle", "MoveNormalLow", 
		"MoveNormalMedium", "MoveNormalHigh", "MoveSlideLow", 
		"MoveSlideMedium", "MoveSlideHigh" };
	
	private readonly string[] rightArmAnimationName = { "Idle1", "Idle2" };
	private readonly string[] headAnimationName = { "Idle1", "MoveLeft", 
		"MoveRight" };
	private readonly string[] pianoAnimationName = { "Idle", "MoveHigh", 
		"MoveAverage", "MoveLow", "Disapproval", "Damage" };
	
	private readonly string[] headRendererAnimationName = { "Normal", "Damage"
		, "Idle2", "DisapprovalDamage" };
	
	/// <summary>
	/// Index of the resting head clip in headRendererAnimationName: 0 normally, 1 after damage
	/// level 1.
	/// </summary>
	private int currentHead = 0;
	/// <summary>
	/// Index of the disapproval head clip: 2 normally, 3 after damage level 1.
	/// </summary>
	private int currentHeadDisapproval = 2;
	
	/// <summary>
	/// Once set, the random and disapproval piano clips are skipped so the damage clip stays.
	/// </summary>
	private bool isPianoDamaged = false;
	private bool isPlayingDisapproval = false;
	
	private int randomArmAnimation = 0;
	private int randomPianoAnimation = 0;
	private int randomHeadAnimation = 0;
	
#region PERFECT ZONE
	public override void OnPerfectZoneReached() {
		base.OnPerfectZoneReached();
		
		PlayLeftArmRandomAnimation();
		PlayPianoRandomAnimation();
		PlayHeadRandomAnimation();
	}
#endregion

#region NOTE CATCHED EVENT
	public override void OnNoteCaught() {
		base.OnNoteCaught();
		
		PlayLeftArmRandomAnimation();
		PlayPianoRandomAnimation();
		PlayHeadRandomAnimation();
	}
#endregion
	
#region BONUS NOTE
	public override void OnBonusNoteEmitted() {
		base.OnBonusNoteEmitted();
		
		// Crossfades the right arm to its second idle clip.
		rightArmAnimation.CrossFade(rightArmAnimationName[1]);
		if(isPianoDamaged == false) 
			pianoAnimation.Play(pianoAnimationName[4]);
		headRendererAnimation.Play(headRendererAnimationName[currentHeadDisapproval]);
		isPlayingDisapproval = true;
		
	}
#endregion

#region RANDOM ARM ANIMATION
	private bool PlayLeftArmRandomAnimation() {
		
		// Random.Range with ints excludes the upper bound, so this picks 1 to 6 and never the Idle
		// clip at 0.
		randomArmAnimation = Random.Range(1, leftArmAnimationName.Length);
		leftArmAnimation.CrossFade(leftArmAnimationName[randomArmAnimation], 0.1f);
		return true;
	}
#endregion

#region RANDOM PIANO ANIMATION
	private void PlayPianoRandomAnimation() {
		
		if(isPlayingDisapproval || isPianoDamaged) {
			return;
		}
		// Range(1, 4) picks 1 to 3, the three move clips, leaving out Idle, Disapproval and
		// Damage.
		randomPianoAnimation = Random.Range(1, pianoAnimationName.Length - 2);
		pianoAnimation.CrossFade(pianoAnimationName[randomPianoAnimation], 0.1f);
		
	}
#endregion

#region Head Random Animation
	private void PlayHeadRandomAnimation() {
		
		// The head moves only while its idle clip plays, so a move already running is not cut
		// short.
		if(headAnimation.IsPlaying(headAnimationName[0]) == false) {
			return;
		}
		
		randomHeadAnimation = Random.Range(1, headAnimationName.Length);
		headAnimation.CrossFade(headAnimationName[randomHeadAnimation], 0.1f);
	}
#endregion

#region Special Damage
	public override void SetDamageLevel(int level) {
		
		base.SetDamageLevel(level);
		
		switch(level) {
			
		case 1:
			currentHead = 1;
			currentHeadDisapproval = 3;
			// A disapproval in progress switches to its damaged variant, so the state flag in
			// LateUpdate keeps tracking the clip that is actually playing.
			if(isPlayingDisapproval) {
				headRendererAnimation.Play(headRendererAnimationName[currentHeadDisapproval]);
			} else {
				headRendererAnimation.Play(headRendererAnimationName[currentHead]);
			}
			break;
			
		case 2:
			pianoAnimation.Play(pianoAnimationName[5]);
			isPianoDamaged = true;
			break;
			
		}
		
	}
#endregion

	private void LateUpdate() {

		// The disapproval counts as over once its clip state is no longer enabled, and the resting
		// head comes back.
		if(isPlayingDisapproval && 
			!headRendererAnimation[headRendererAnimationName[currentHeadDisapproval]].enabled) {
			headRendererAnimation.Play(headRendererAnimationName[currentHead]);
		}
		
		// Worked out again each frame from the clip state, not kept from the bonus event.
		isPlayingDisapproval = headRendererAnimation[headRendererAnimationName[currentHeadDisapproval]].enabled;
		
		if(!headAnimation.isPlaying) {
			headAnimation.Play(headAnimationName[0]);
		}
		
		if(!leftArmAnimation.isPlaying) {
			leftArmAnimation.Play(leftArmAnimationName[0]);
		}
		
		if(!rightArmAnimation.isPlaying) {
			rightArmAnimation.Play(rightArmAnimationName[0]);
		}
		
		if(!pianoAnimation.isPlaying) {
			pianoAnimation.Play(pianoAnimationName[0]);
		}
		
	}
}
