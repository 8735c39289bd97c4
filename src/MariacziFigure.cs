/*
 * Animates a figure's head, guitar and sombrero from BaseFigure events. A perfect-zone hit moves
 * the head only if it is idle, but always starts a random non-idle guitar clip. A bonus note plays
 * a random sombrero clip chosen from all three, Normal included. LateUpdate returns the head,
 * guitar and sombrero to their first clip once they stop.
 */
using UnityEngine;

public class MariacziFigure : BaseFigure
{
    public Animation legsAnimation;
    public Animation bodyAnimation;
    public Animation headAnimation;
    public Animation guitarAnimation;
    public Animation sombreroAnimation;

    readonly string[] bodyAnimationName = new string[] { "Idle", "Idle2" };
    readonly string[] headAnimationName = new string[] { "Idle", "MoveLeft", "MoveRight" };
    readonly string[] guitarAnimationName = new string[] { "Idle", "MoveLow", "MoveMedium", "MoveHigh" };
    readonly string[] sombreroAnimationName = new string[] { "Normal", "Damage", "Disapproval" };

    int randomAnimation;
    int randomAnimationComponent;

    public override void OnPerfectZoneReached()
    {
        PlayHeadRandomAnimation(false);
        PlayGuitarRandomAnimation(true);
    }
    bool PlayHeadRandomAnimation(bool force)
    {
        // Without force, acts only while the idle clip plays, so a running move is not cut short.
        if (!force && !headAnimation.IsPlaying(headAnimationName[0]))
            return false;

        // Picks 1 or 2, never Idle at 0; randomAnimation is shared by all three pickers.
        randomAnimation = Random.Range(1, headAnimationName.Length);
        headAnimation.CrossFade(headAnimationName[randomAnimation], 0.2f);
        return true;
    }
    bool PlayGuitarRandomAnimation(bool force)
    {
        if (!force && !guitarAnimation.IsPlaying(guitarAnimationName[0]))
            return false;

        // Picks 1 to 3, skipping Idle.
        randomAnimation = Random.Range(1, guitarAnimationName.Length);
        guitarAnimation.CrossFade(guitarAnimationName[randomAnimation], 0.2f);
        return true;
    }
    bool PlaySombreroRandomAnimation(bool force)
    {
        if (!force && !sombreroAnimation.IsPlaying(sombreroAnimationName[0]))
            return false;

        // Starts at 0, so Normal can be picked as well as Damage or Disapproval.
        randomAnimation = Random.Range(0, sombreroAnimationName.Length);
        sombreroAnimation.CrossFade(sombreroAnimationName[randomAnimation], 0.2f);
        return true;
    }
    public override void OnBonusNoteEmitted()
    {
        base.OnBonusNoteEmitted();
        PlaySombreroRandomAnimation(true);
    }
    // currently not in used
    private bool PlayBodyAnimation(bool force)
    {
        if (!force && bodyAnimation.isPlaying)
            return false;

        bodyAnimation.Play(bodyAnimationName[0]);
        return true;
    }

    void LateUpdate()
    {
        if (!headAnimation.isPlaying)
            headAnimation.Play(headAnimationName[0]);

        if (!guitarAnimation.isPlaying)
            guitarAnimation.Play(guitarAnimationName[0]);

        if (!sombreroAnimation.isPlaying)
            sombreroAnimation.Play(sombreroAnimationName[0]);
    }
}
