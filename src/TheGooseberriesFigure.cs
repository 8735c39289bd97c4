/*
 * Animates a figure's right arm, head, leg, face renderer and sparks from BaseFigure events.
 * Reaching the perfect zone triggers a random arm move and a random head turn. A bonus note plays
 * the Disapproval face. Damage levels 1, 2 and 3 switch the face to Damage, play sparks, and play
 * the leg's Damage clip respectively. LateUpdate returns each stopped part to its rest clip, using
 * currentHeadAnimation for the face.
 */
using UnityEngine;

public class TheGooseberriesFigure : BaseFigure
{
	public Animation rightArmAnimation;
	public Animation headAnimation;
	public Animation legAnimation;
	public Animation headRendererAnimation;
	public Animation sparksAnimation;

	readonly string[] rightArmAnimationName = {
		"Idle",
		"MoveNormalLow",
		"MoveNormalMedium",
		"MoveNormalHigh",
		"MoveSlideLow",
		"MoveSlideMedium",
	    "MoveSlideHigh"
	};

	readonly string[] headAnimationName = {
		"Idle",
		"MoveRight",
		"MoveLeft"
	};

	readonly string[] legAnimationName = {
		"Idle",
		"Damage"
	};

	readonly string[] sparksAnimationName = {
		"Damage"
	};

	readonly string[] headRendererAnimationName = {
		"Damage",
		"Normal",
		"Disapproval"
	};

	bool isPlayingDisapproval;
	int randomArmAnimation;
	int randomHeadAnimation;
	/// <summary>
	/// Index of the resting face in headRendererAnimationName. It starts at 1 (Normal) and becomes
	/// 0 (Damage) at damage level 1, so later faces fall back to Damage.
	/// </summary>
	int currentHeadAnimation = 1;

	public TheGooseberriesFigure()
	{
	}

	public override void OnPerfectZoneReached()
    {
        base.OnPerfectZoneReached();

        this.PlayRightArmRandomAnimation();
        this.PlayHeadRandomAnimation();
    }

    public override void OnBonusNoteEmitted()
    {
        base.OnBonusNoteEmitted();

        this.headRendererAnimation.Play( this.headRendererAnimationName[2] );
    }

	private void PlayRightArmRandomAnimation()
	{
	    // The exclusive maximum gives 1 to 6, so any move can be picked but never Idle.
	    this.randomArmAnimation = Random.Range( 1, this.rightArmAnimationName.Length);
        this.rightArmAnimation.CrossFade(
            this.rightArmAnimationName[this.randomArmAnimation],
            0.1f
               );
	}

    private void PlayHeadRandomAnimation()
	{
	    // Picks 1 or 2, MoveRight or MoveLeft; the literal 3 equals headAnimationName's length.
	    this.randomHeadAnimation = Random.Range( 1, 3);
        this.headAnimation.Play( this.headAnimationName[this.randomHeadAnimation] );
	}

    public override void SetDamageLevel(int level)
    {
        base.SetDamageLevel( level );

        // Each level triggers only its own effect; any other level leaves these animations
        // unchanged after the base call.
        switch(level)
        {
            case 1:
            this.currentHeadAnimation = 0;
            this.headRendererAnimation.Play( this.headRendererAnimationName[this.currentHeadAnimation] );
            break;

            case 2:
            this.sparksAnimation.Play( this.sparksAnimationName[0] );
            break;

            case 3:
            this.legAnimation.Play( this.legAnimationName[1] );
            break;
        }
    }

    void LateUpdate()
    {
        if( !this.rightArmAnimation.isPlaying )
        {
            this.rightArmAnimation.Play( this.rightArmAnimationName[0] );
        }

        if( !this.headAnimation.isPlaying )
        {
            this.headAnimation.Play( this.headAnimationName[0] );
        }

        if( !this.legAnimation.isPlaying )
        {
            this.legAnimation.Play( this.legAnimationName[0] );
        }

        if( !this.headRendererAnimation.isPlaying )
        {
            this.headRendererAnimation.Play( this.headRendererAnimationName[this.currentHeadAnimation] );
        }
    }
}
