/*
 * Animates the cowboy figure from game events. Reaching the perfect zone starts random arm, foot
 * and head clips. A missed note or a bonus note stops the feet and plays the body disapproval
 * clip, and foot clips wait until that clip ends. Damage level 1 switches the head renderer clip,
 * and LateUpdate returns idle parts to their rest clips.
 */
using System;
using UnityEngine;


public class CowboyFigure : BaseFigure
{
  readonly string[] armAnimationName = new string[7] { "Idle", "MoveNormalLow", "MoveNormalMedium", "MoveNormalHigh", "MoveSlideLow", "MoveSlideMedium", "MoveSlideHigh" };
  readonly string[] footAnimationName = new string[2] { "MoveLow", "MoveHigh" };
  readonly string[] headAnimationName = new string[4] { "Idle", "MoveLeft", "MoveRight", "Damage" };
  readonly string[] bodyAnimationName = new string[1] { "Disapproval" };
  readonly string[] headRendererAnimationName = new string[2] { "Normal", "Damage" };

  public Animation leftArmAnimation;
  public Animation rightArmAnimation;
  public Animation footAnimation;
  public Animation headAnimation;
  public Animation bodyAnimation;
  public Animation headRendererAnimation;


    int randomArmAnimation;
    int randomFootAnimation;
    int randomHeadAnimation;

  public override void OnPerfectZoneReached()
  {
    base.OnPerfectZoneReached();
    // The left arm is always forced; the right arm only changes if it is on Idle.
    PlayLeftArmRandomAnimation(true);
    PlayRightArmRandomAnimation(false);
    PlayFootRandomAnimation();
    PlayHeadRandomAnimation();
  }

  public override void OnNoteMissed()
  {
    base.OnNoteMissed();
    // A disapproval clip already playing is left to finish rather than restarted;
    // OnBonusNoteEmitted has no such check and restarts it.
    if( bodyAnimation.isPlaying )
      return;
    
    footAnimation.Stop();
    bodyAnimation.Play(bodyAnimationName[0]);
  }

  public override void OnBonusNoteEmitted()
  {
    base.OnBonusNoteEmitted();
    footAnimation.Stop();
    bodyAnimation.Play(bodyAnimationName[0]);
  }



  bool PlayLeftArmRandomAnimation(bool force)
  {
      if (force || leftArmAnimation.IsPlaying(armAnimationName[0]))
      {
        randomArmAnimation = UnityEngine.Random.Range(1, armAnimationName.Length);
        // Play, not CrossFade, so the arm switches clips at once; the pick is 1 to 6, never Idle.
        leftArmAnimation.Play(armAnimationName[randomArmAnimation]);
        return true;
      }
    return false;
  }

  bool PlayRightArmRandomAnimation(bool force)
  {
      if (force || rightArmAnimation.IsPlaying(armAnimationName[0]))
      {
        randomArmAnimation = UnityEngine.Random.Range(1, armAnimationName.Length);
        rightArmAnimation.Play(armAnimationName[randomArmAnimation]);
        return true;
      }
    return false;
  }

  void PlayFootRandomAnimation()
  {
      // Feet stay still while any foot clip or the disapproval clip is playing; otherwise it picks
      // MoveLow or MoveHigh (0 or 1).
      if (footAnimation.isPlaying || bodyAnimation.isPlaying)
      {
          return;
      }

      randomFootAnimation = UnityEngine.Random.Range(0, footAnimationName.Length);
      footAnimation.Play(footAnimationName[randomFootAnimation]);      
  }

    void PlayHeadRandomAnimation()
    {
      if(!(headAnimation.IsPlaying(headAnimationName[1]) 
        || headAnimation.IsPlaying(headAnimationName[2])))
    {
            // Picks 1 or 2, MoveLeft or MoveRight, only when neither is playing.
            randomHeadAnimation = UnityEngine.Random.Range(1, 3);
            headAnimation.CrossFade(headAnimationName[randomHeadAnimation], 0.1f);
            return;
        }      
    }

  public override void SetDamageLevel(int level)
  {
    base.SetDamageLevel(level);
    // Only level 1 changes the head renderer clip; other levels leave it as it is.
    if( level == 1 )
    {
      headRendererAnimation.Play(headRendererAnimationName[1]);
    }
  }

  void LateUpdate() {
      if (!leftArmAnimation.isPlaying)
          leftArmAnimation.Play(armAnimationName[0]);
      if (!rightArmAnimation.isPlaying)
          rightArmAnimation.Play(armAnimationName[0]);
      // The head goes back to Idle only once neither side move clip is playing.
      if (!headAnimation.IsPlaying(headAnimationName[1]) 
      && !headAnimation.IsPlaying(headAnimationName[2]))      
          headAnimation.Play(headAnimationName[0]);
  }
}
