using UnityEngine;
/// <summary>
/// Class for figure for NeN genre.
/// </summary>
public class NeNFigure : BaseFigure
{
    public Animation leftArmAnimation;
    public Animation headAnimation;
    public Animation speakerAnimation;
    public Animation headRendererAnimation;
    protected bool isPlayingDisapproval;
    protected int currentHead;
    protected AnimationState headRendererDisapprovalState;
    private int randomArmAnimation;
    private int randomHeadAnimation;
    private int randomSpeakerAnimation;
    /// <summary>
    /// Index 0 is the idle fallback used by LateUpdate. Index 7 is played only by
    /// OnBonusNoteEmitted. The random pick stays between them.
    /// </summary>
    private readonly string[] leftArmAnimationName = {"Idle", "MoveNormalLow", "MoveNormalMedium", "MoveNormalHigh", "MoveSlideLow", "MoveSlideMedium", "MoveSlideHigh", "Dissaproval"};
    private readonly string[] headAnimationName = {"Idle", "MoveRight", "MoveLeft"};
    private readonly string[] speakerAnimationName = {"Idle", "MoveHigh", "MoveAverage", "MoveLow"};
    private readonly string[] headRendererAnimationName = {"Normal", "Damage", "Dissaproval"};
    /// <summary>
    /// Initializes the specified data.
    /// </summary>
    /// <param name="data">The data.</param>
    public override void Initialize (SpecialData data)
    {
        base.Initialize (data);
        isPlayingDisapproval = false;
        currentHead = 0;
        // Cached so LateUpdate can tell when the one-shot disapproval clip has finished by
        // checking enabled.
        headRendererDisapprovalState = headRendererAnimation [headRendererAnimationName [2]];
    }
    /// <summary>
    /// Called when perfect zone reached.
    /// </summary>
    public override void OnPerfectZoneReached ()
    {
        base.OnPerfectZoneReached ();
        PlayLeftArmRandomAnimation ();
        PlayHeadRandomAnimation ();
        PlaySpeakerRandomAnimation ();
    }
    /// <summary>
    /// Called when bonus note emitted.
    /// </summary>
    public override void OnBonusNoteEmitted ()
    {
        base.OnBonusNoteEmitted ();
        leftArmAnimation.CrossFade (leftArmAnimationName [7], 0.1f);
        // Rewind before Play so a disapproval that is already running starts again from the
        // beginning.
        headRendererAnimation.Rewind (headRendererAnimationName [2]);
        headRendererAnimation.Play (headRendererAnimationName [2]);
        // LateUpdate uses this flag to put the head back to currentHead when the clip ends.
        isPlayingDisapproval = true;
    }
    /// <summary>
    /// Plays random left arm animation.
    /// </summary>
    private void PlayLeftArmRandomAnimation ()
    {
        // Integer Random.Range excludes the upper bound, so with 8 names this gives 1..6. It never
        // picks Idle or Dissaproval.
        randomArmAnimation = Random.Range (1, leftArmAnimationName.Length - 1);
        leftArmAnimation.CrossFade (leftArmAnimationName [randomArmAnimation], 0.1f);
    }
    /// <summary>
    /// Plays random head animation.
    /// </summary>
    private void PlayHeadRandomAnimation ()
    {
        // Gives 1 or 2, so MoveRight or MoveLeft, never Idle.
        randomHeadAnimation = Random.Range (1, 3);
        headAnimation.Play (headAnimationName [randomHeadAnimation]);
    }
    /// <summary>
    /// Plays random speaker animation.
    /// </summary>
    private void PlaySpeakerRandomAnimation ()
    {
        // Gives 1..3 of the four names, skipping Idle.
        randomSpeakerAnimation = Random.Range (1, speakerAnimationName.Length);
        speakerAnimation.CrossFade (speakerAnimationName [randomSpeakerAnimation], 0.1f);
    }
    /// <summary>
    /// Sets the damage level.
    /// </summary>
    /// <param name="level">The level.</param>
    public override void SetDamageLevel (int level)
    {
        base.SetDamageLevel (level);
        // Only level 1 switches the head to Damage. While disapproval plays, the head is only
        // stored, and LateUpdate applies it afterwards.
        if (level == 1) {
            currentHead = 1;
            if (!isPlayingDisapproval) {
                headRendererAnimation.Play (headRendererAnimationName [currentHead]);
            }
        }
    }
    /// <summary>
    /// LateUpdate restores the head after "Dissaproval" and the idle animations once they stop.
    /// </summary>
    private void LateUpdate ()
    {
        // Restores the stored head only on the frame the disapproval state turns off.
        if (isPlayingDisapproval && !headRendererDisapprovalState.enabled) {
            headRendererAnimation.Play (headRendererAnimationName [currentHead]);
        }
        // Resyncs the flag with the real state so the restore above runs once per disapproval.
        isPlayingDisapproval = headRendererDisapprovalState.enabled;
        // Each part falls back to its idle clip whenever its last one-shot clip has stopped.
        if (!leftArmAnimation.isPlaying) {
            leftArmAnimation.Play (leftArmAnimationName [0]);
        }
        if (!headAnimation.isPlaying) {
            headAnimation.Play (headAnimationName [0]);
        }
        if (!speakerAnimation.isPlaying) {
            speakerAnimation.Play (speakerAnimationName [0]);
        }
    }
}
