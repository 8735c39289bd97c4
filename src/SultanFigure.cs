/*
 * Drives a figure's body and head Animations in response to BaseFigure events. A caught note
 * crossfades the head to MoveLeft and the body to Disapproval. A missed note picks random non-idle
 * clips, and a bonus note plays the body's Disapproval. LateUpdate returns each part to Idle once
 * its clip stops.
 */
using UnityEngine;

public class SultanFigure : BaseFigure
{
	public Animation bodyAnimation;
	public Animation headAnimation;
	public Animation headRendererAnimation;

	readonly string[] bodyAnimationName = {
		"Idle",
		"Disapproval",
        "MoveNormalHigh",
        "MoveNormalMedium",
        "MoveNormalLow"
	};

	readonly string[] headAnimationName = {
		"Idle",
		"MoveLeft",
		"MoveRight"
	};

	public SultanFigure()
	{
	}

    public override void OnNoteCaught()
    {
        base.OnNoteCaught();

        this.headAnimation.CrossFade( this.headAnimationName[1], 0.1f );
        this.bodyAnimation.CrossFade( this.bodyAnimationName[1], 0.1f );
    }

    public override void OnNoteMissed()
    {
        base.OnNoteMissed();

        // Integer Random.Range excludes its upper bound and starts at 1, so Idle at index 0 is
        // never picked; the body chooses among 1 to 4.
        this.headAnimation.CrossFade( this.headAnimationName[ Random.Range( 1, this.headAnimationName.Length) ], 0.1f );
        this.bodyAnimation.CrossFade( this.bodyAnimationName[ Random.Range( 1, this.bodyAnimationName.Length) ], 0.1f );
    }

    public override void OnBonusNoteEmitted()
    {
        base.OnBonusNoteEmitted();

        this.bodyAnimation.Play( this.bodyAnimationName[1] );
    }

    void LateUpdate()
    {
        if( !this.bodyAnimation.isPlaying )
        {
            this.bodyAnimation.Play( this.bodyAnimationName[0] );
        }

        if( !this.headAnimation.isPlaying )
        {
           this.headAnimation.Play( this.headAnimationName[0] );
        }
    }
}
