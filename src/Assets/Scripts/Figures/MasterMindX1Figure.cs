/*
 * Drives the separately animated parts of a figure (arms, head, shoe, ipad and head renderer) in
 * response to game events passed down from BaseFigure. A perfect-zone hit starts random non-idle
 * clips on the right arm, head and shoe. A bonus note plays disapproval on the left arm and head
 * renderer. Damage level 1 switches the head look and level 2 plays the ipad damage clip.
 * LateUpdate puts any stopped part back on its idle clip and restores the head look once
 * disapproval ends, so Initialize must run first to cache the disapproval state it polls.
 */
using UnityEngine;

public class MasterMindX1Figure : BaseFigure
{
    public Animation leftArmAnimation;
    public Animation rightArmAnimation;
    public Animation headAnimation;
    public Animation shoeAnimation;
    public Animation ipadAnimation;
    public Animation headRendererAnimation;

    /// <summary>
    /// Index into headRendererAnimationName of the look to return to after disapproval: 0 (Normal)
    /// at start, 1 (Damage) from damage level 1 on.
    /// </summary>
    protected int currentHead = 0;
    /// <summary>
    /// Set when disapproval starts and refreshed every LateUpdate from the cached state, so it
    /// turns false once the clip stops.
    /// </summary>
    protected bool isPlayingDisapproval = false;
    /// <summary>
    /// Cached in Initialize; LateUpdate reads its enabled flag each frame.
    /// </summary>
    protected AnimationState headRendererDisapprovalState;

    int randomArmAnimation;
    int randomHeadAnimation;
    int randomShoeAnimation;

    readonly string[] leftArmAnimationName = new string[] { "Idle", "Dissaproval" };
    readonly string[] rightArmAnimationName = new string[] { "Idle", "MoveNormalLow", "MoveNormalMedium", "MoveNormalHigh", "MoveSlideLow", "MoveSlideMedium", "MoveSlideHigh" };
    readonly string[] headAnimationName = new string[] { "Idle", "MoveRight", "MoveLeft" };
    readonly string[] shoeAnimationName = new string[] { "Idle", "MoveHigh", "MoveLow" };
    readonly string[] ipadAnimationName = new string[] { "Idle", "Damage" };
    readonly string[] headRendererAnimationName = new string[] { "Normal", "Damage", "Dissaproval" };

    public override void Initialize(SpecialData data)
    {
        base.Initialize(data);
        currentHead = 0;
        isPlayingDisapproval = false;
        headRendererDisapprovalState = headRendererAnimation[headRendererAnimationName[2]];
    }
    public override void OnPerfectZoneReached()
    {
        base.OnPerfectZoneReached();

        PlayRightArmRandomAnimation();
        PlayHeadRandomAnimation();
        PlayShoeRandomAnimation();
    }
    public override void OnBonusNoteEmitted()
    {
        base.OnBonusNoteEmitted();
        leftArmAnimation.Play(leftArmAnimationName[1]);
        headRendererAnimation.Play(headRendererAnimationName[2]);
        isPlayingDisapproval = true;
    }
    void PlayRightArmRandomAnimation()
    {
        // Random.Range with ints excludes the upper bound, so this picks 1 to 6 and never the Idle
        // clip at 0.
        randomArmAnimation = Random.Range(1, rightArmAnimationName.Length);
        rightArmAnimation.CrossFade(rightArmAnimationName[randomArmAnimation], 0.1f);
    }
    void PlayHeadRandomAnimation()
    {
        // Picks 1 or 2 (MoveRight or MoveLeft); the bound 3 equals headAnimationName.Length.
        randomHeadAnimation = Random.Range(1, 3);
        headAnimation.Play(headAnimationName[randomHeadAnimation]);
    }
    void PlayShoeRandomAnimation()
    {
        randomShoeAnimation = Random.Range(1, shoeAnimationName.Length);

        shoeAnimation.CrossFade(shoeAnimationName[randomShoeAnimation], 0.1f);
    }
    public override void SetDamageLevel(int level)
    {
        base.SetDamageLevel(level);

        switch (level)
        {
            case 1:
                currentHead = 1;
                // While disapproval is showing, the damage look is only recorded; LateUpdate plays
                // it when disapproval ends.
                if (!isPlayingDisapproval)
                    headRendererAnimation.Play(headRendererAnimationName[currentHead]);
                break;
            case 2:
                ipadAnimation.Play(ipadAnimationName[1]);
                break;
        }
    }
    void LateUpdate()
    {
        // Disapproval was running last frame and has now stopped, so play the recorded head look
        // (Normal or Damage).
        if (isPlayingDisapproval && !headRendererDisapprovalState.enabled)
            headRendererAnimation.Play(headRendererAnimationName[currentHead]);
        isPlayingDisapproval = headRendererDisapprovalState.enabled;

        // Each part falls back to its first (Idle) clip whenever nothing is playing on it.
        if (!leftArmAnimation.isPlaying)
            leftArmAnimation.Play(leftArmAnimationName[0]);

        if (!rightArmAnimation.isPlaying)
            rightArmAnimation.Play(rightArmAnimationName[0]);

        if (!headAnimation.isPlaying)
            headAnimation.Play(headAnimationName[0]);

        if (!shoeAnimation.isPlaying)
            shoeAnimation.Play(shoeAnimationName[0]);

        if (!ipadAnimation.isPlaying)
            ipadAnimation.Play(ipadAnimationName[0]);
    }
}
