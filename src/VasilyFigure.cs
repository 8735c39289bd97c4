/*
 * Animates a figure's arms, head, shoe, front overlay and face renderer from BaseFigure events.
 * Reaching the perfect zone plays random moves on the arms, head and shoe. A bonus note starts
 * Disapproval on the right arm, front overlay and face. While the front overlay plays,
 * isPlayingDisapproval holds and the right arm and face are not reset, so that pose is not cut
 * short. LateUpdate returns each stopped part to Idle and restores the face from currentHead.
 */
using UnityEngine;

public class VasilyFigure : BaseFigure
{
	public Animation rightArmAnimation;
	public Animation leftArmAnimation;
	public Animation headAnimation;
	public Animation shoeAnimation;
	public Animation frontAnimation;
	public Animation headRendererAnimation;

	readonly string[] rightArmAnimationName = {
		"Idle",
		"MoveNormalLow",
		"MoveNormalMedium",
		"MoveNormalHigh",
		"MoveSlideLow",
		"MoveSlideMedium",
	    "MoveSlideHigh",
        "Disapproval"
	};

	readonly string[] leftArmAnimationName = {
	    "Idle",
	    "MoveNormalLow"  ,
        "MoveNormalMedium",
        "MoveNormalHigh" ,
        "MoveSlideLow"   ,
        "MoveSlideMedium",
        "MoveSlideHigh"
	};

	readonly string[] headAnimationName = {
		"Idle",
		"MoveRight",
		"MoveLeft"
	};

	readonly string[] shoeAnimationName = {
		"Idle",
		"MoveHigh",
		"MoveLow"
	};

	readonly string[] frontAnimationName = {
		"Disapproval"
	};

	readonly string[] headRendererAnimationName = {
		"Normal",
		"Damage",
		"Disapproval"
	};

	/// <summary>
	/// Set by OnBonusNoteEmitted, then recomputed every LateUpdate from frontAnimation.isPlaying.
	/// </summary>
	bool isPlayingDisapproval;
	/// <summary>
	/// Index of the resting face: 0 (Normal) at first, and 1 (Damage) from damage level 1 on.
	/// </summary>
	int currentHead;
	int randomArmAnimation;
	int randomHeadAnimation;
	int randomShoeAnimation;

	public VasilyFigure()
	{
	}

    public override void OnPerfectZoneReached()
    {
        base.OnPerfectZoneReached();

        this.PlayArmRandomAnimation();
        this.PlayHeadRandomAnimation();
        this.PlayShoeRandomAnimation();
    }

	public override void OnBonusNoteEmitted()
	{
        base.OnBonusNoteEmitted();

		// Disapproval is the last right-arm entry, so indexing by Length - 1 relies on it staying
		// last.
		this.rightArmAnimation.CrossFade(
            this.rightArmAnimationName[this.rightArmAnimationName.Length - 1],
            0.1f
               );
		this.frontAnimation.Play( this.frontAnimationName[0] );
		this.headRendererAnimation.Play( this.headRendererAnimationName[2] );
		this.isPlayingDisapproval = true;
	}

    private void PlayArmRandomAnimation()
    {
        if( !this.isPlayingDisapproval )
        {
            // The exclusive maximum Length - 1 gives 1 to 6, skipping both Idle and the final
            // Disapproval. The right arm is left alone during Disapproval, but the left arm always
            // moves.
            this.randomArmAnimation = Random.Range( 1, this.rightArmAnimationName.Length - 1);
            this.rightArmAnimation.Play( this.rightArmAnimationName[this.randomArmAnimation] );
        }

        this.randomArmAnimation = Random.Range( 1, this.leftArmAnimationName.Length);
        this.leftArmAnimation.CrossFade(
            this.leftArmAnimationName[this.randomArmAnimation],
            0.1f
               );
    }

    private void PlayHeadRandomAnimation()
    {
        if( this.isPlayingDisapproval )
        {
            return;
        }

        // Restores the resting face and ends a leftover Disapproval arm pose before turning the
        // head.
        this.headRendererAnimation.Play(
            this.headRendererAnimationName[this.currentHead]
            );

        if( this.rightArmAnimation.IsPlaying( this.rightArmAnimationName[ this.rightArmAnimationName.Length -1 ]) )
        {
           this.rightArmAnimation.Play( this.rightArmAnimationName[0] );
        }

        // Picks 1 or 2, MoveRight or MoveLeft.
        this.randomHeadAnimation = Random.Range( 1, 3);
        this.headAnimation.Play( this.headAnimationName[this.randomHeadAnimation] );
    }

    private void PlayShoeRandomAnimation()
    {
        this.randomShoeAnimation = Random.Range( 1, 3);
        this.shoeAnimation.CrossFade(
            this.shoeAnimationName[this.randomShoeAnimation],
            0.1f
               );
    }

    public override void SetDamageLevel(int level)
    {
        base.SetDamageLevel( level );

        if(level == 1)
        {
            this.currentHead = 1;
            this.headRendererAnimation.Play( this.headRendererAnimationName[this.currentHead] );
        }
    }

    /// <summary>
    /// Order matters: the face is restored on the frame the front overlay stops, before the flag is
    /// cleared. After that, the flag mirrors the overlay for the checks below.
    /// </summary>
    void LateUpdate()
    {
        if( this.isPlayingDisapproval && !this.frontAnimation.isPlaying )
        {
            this.headRendererAnimation.Play( this.headRendererAnimationName[this.currentHead] );
        }

        this.isPlayingDisapproval = this.frontAnimation.isPlaying;

        if( !this.rightArmAnimation.isPlaying && !this.isPlayingDisapproval )
        {
            this.rightArmAnimation.Play( this.rightArmAnimationName[0] );
        }

        if( !this.leftArmAnimation.isPlaying )
        {
            this.leftArmAnimation.Play( this.leftArmAnimationName[0] );
        }

        // When the head finishes a move outside Disapproval, the face and right arm also return to
        // rest.
        if( !this.headAnimation.isPlaying )
        {
            if( !this.isPlayingDisapproval )
            {
                this.headRendererAnimation.Play( this.headRendererAnimationName[this.currentHead] );

                if( this.rightArmAnimation.IsPlaying( this.rightArmAnimationName[ this.rightArmAnimationName.Length -1 ]) )
                {
                   this.rightArmAnimation.Play( this.rightArmAnimationName[0] );
                }
            }

            this.headAnimation.Play( this.headAnimationName[0] );
        }

        if( !this.shoeAnimation.isPlaying )
        {
            this.shoeAnimation.Play( this.shoeAnimationName[0] );
        }
    }
}
