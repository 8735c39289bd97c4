/*
 * Animates a figure's arms, face and piano from BaseFigure events. A perfect-zone hit plays random
 * non-idle left-arm and piano clips. A missed note blends the right arm to Idle2. A bonus note
 * plays right-arm and face disapproval. LateUpdate returns the arms and piano to their first clip
 * when stopped; the face has only the one clip.
 */
using UnityEngine;

public class MasterMindX0Figure : BaseFigure
{
    public Animation leftArmAnimation;
    public Animation rightArmAnimation;
    public Animation faceAnimation;
    public Animation pianoAnimation;

    int randomArmAnimation;
    int randomPianoAnimation;

    readonly string[] leftArmAnimationName = new string[] { "Idle", "MoveNormalLow", "MoveNormalMedium", "MoveNormalHigh", "MoveSlideLow", "MoveSlideMedium", "MoveSlideHigh" };
    readonly string[] rightArmAnimationName = new string[] { "Idle", "Idle2", "Disapproval" };
    readonly string[] faceAnimationName = new string[] { "Disapproval" };
    readonly string[] pianoAnimationName = new string[] { "Idle", "MoveHigh", "MoveAverage", "MoveLow" };


    public override void OnPerfectZoneReached()
    {
        base.OnPerfectZoneReached();

        PlayLeftArmRandomAnimation();
        PlayPianoRandomAnimation();
    }
    public override void OnNoteMissed()
    {
        base.OnNoteMissed();
        rightArmAnimation.CrossFade(rightArmAnimationName[1],0.1f);
    }
    public override void OnBonusNoteEmitted()
    {
        base.OnBonusNoteEmitted();
        // With no fade length given, Unity's default of 0.3 s is used.
        rightArmAnimation.CrossFade(rightArmAnimationName[2]);
        faceAnimation.Play(faceAnimationName[0]);
    }
    void PlayLeftArmRandomAnimation()
    {
        // Picks 1 to 6, so Idle is never chosen.
        randomArmAnimation = Random.Range(1, leftArmAnimationName.Length);

        leftArmAnimation.CrossFade(leftArmAnimationName[randomArmAnimation], 0.1f);
    }
    void PlayPianoRandomAnimation()
    {
        // Picks 1 to 3, skipping Idle.
        randomPianoAnimation = Random.Range(1, pianoAnimationName.Length);

        pianoAnimation.CrossFade(pianoAnimationName[randomPianoAnimation], 0.1f);
    }

    void LateUpdate()
    {
        if (!leftArmAnimation.isPlaying)
            leftArmAnimation.Play(leftArmAnimationName[0]);

        if (!rightArmAnimation.isPlaying)
            rightArmAnimation.Play(rightArmAnimationName[0]);

        if (!pianoAnimation.isPlaying)
            pianoAnimation.Play(pianoAnimationName[0]);
    }
}
