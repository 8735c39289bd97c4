/*
 * Animates the witch doctor figure through four separate Animation components. A perfect zone
 * moves the head only if it is idling, and forces a random arm clip. A bonus note forces a random
 * face clip and the body's Disapproval clip. LateUpdate restarts the idle clip of the head, body
 * and arm whenever one has stopped; the face is not restarted there.
 */
using UnityEngine;

public class WitchDoctorFigure : BaseFigure
{
    public Animation bodyAnimation;
    public Animation headAnimation;
    public Animation faceAnimation;
    public Animation armAnimation;

    private int randomAnimation = 0;
    private int randomAnimationComponent = 0;

    readonly string[] bodyAnimationName = new string[] { "Idle", "Idle2", "Disapproval" };
    readonly string[] headAnimationName = new string[] { ("Idle"), ("MoveLeft"), ("MoveRight") };
    readonly string[] faceAnimationName = new string[] { "Normal", "Damage", "Disapproval"};
    readonly string[] armAnimationName = new string[] { "Idle", "MoveNormalLow", "MoveNormalMedium", "MoveNormalHigh" };

    public override void OnPerfectZoneReached()
    {
        base.OnPerfectZoneReached();

        PlayHeadRandomAnimation(false);
        PlayArmRandomAnimation(true);
    }

    bool PlayHeadRandomAnimation(bool force)
    {
        // Without force, the head reacts only from its idle clip, so a running move is not
        // interrupted.
        if (!force && !headAnimation.IsPlaying(headAnimationName[0]))
            return false;
        
        // Integer Random.Range excludes the maximum, so this picks index 1 or 2 and never the idle
        // clip.
        randomAnimation = Random.Range(1, headAnimationName.Length);
        headAnimation.CrossFade(headAnimationName[randomAnimation], 0.2f);
        return true;
    }
    bool PlayFaceRandomAnimation(bool force)
    {
        if (!force && !faceAnimation.IsPlaying(faceAnimationName[0]))
            return false;
        
        randomAnimation = Random.Range(0, faceAnimationName.Length);
        faceAnimation.CrossFade(faceAnimationName[randomAnimation], 0.2f);
        return true;
    }
    bool PlayArmRandomAnimation(bool force)
    {
        if (!force && !armAnimation.IsPlaying(armAnimationName[0]))
            return false;
        
        // The range includes index 0, so the arm can also crossfade back to Idle; each switch
        // blends over 0.2 s.
        randomAnimation = Random.Range(0, armAnimationName.Length);
        armAnimation.CrossFade(armAnimationName[randomAnimation], 0.2f);
        return true;
    }

    public override void OnBonusNoteEmitted()
    {
        base.OnBonusNoteEmitted();

        PlayFaceRandomAnimation(true);
        PlayBodyAnimation(true);
    }

    bool PlayBodyAnimation(bool force)
    {
        if (!force && bodyAnimation.isPlaying)
            return false;

        // Always the Disapproval clip. Play stops other body clips in the same layer at once
        // instead of blending.
        bodyAnimation.Play(bodyAnimationName[2]);
        return true;
    }

    void LateUpdate()
    {
        if (!headAnimation.isPlaying)
            headAnimation.Play(headAnimationName[0]);

        if (!bodyAnimation.isPlaying)
            bodyAnimation.Play(bodyAnimationName[0]);

        if (!armAnimation.isPlaying)
            armAnimation.Play(armAnimationName[0]);
    }
}
