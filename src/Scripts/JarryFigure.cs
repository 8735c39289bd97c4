using UnityEngine;

/// <summary>
/// Jarry is the main character the player holds responsible for.
/// </summary>
public class JarryFigure : BaseFigure {
    
    /// <summary>
    /// Jarry's left hand animation
    /// </summary>
	public Animation leftHandAnimation;
    /// <summary>
    /// Jarry's right hand animation
    /// </summary>
	public Animation rightHandAnimation;
    /// <summary>
    /// Jarry's left piano animation
    /// </summary>
	public Animation leftPianoAnimation;
    /// <summary>
    /// Jarry's right piano animation
    /// </summary>
	public Animation rightPianoAnimation;
    /// <summary>
    /// Jarry's head animation
    /// </summary>
	public Animation headAnimation;
    /// <summary>
    /// Jarry's upper body animation
    /// </summary>
	public Animation frontAnimation;
    /// <summary>
    /// Jarry's death state signal
    /// </summary>
	public Animation lightSignalGlow;
    /// <summary>
    /// Jarry's death screen
    /// </summary>
	public Animation blueScreenAnimation;
    /// <summary>
    /// Jarry's piano animation flag  
    /// </summary>
	protected int currentPianoAnimation;

    /// <summary>
    /// Flag to hold which hand of jarry is dictating the rhythm
    /// </summary>
    private int randomHand;
    /// <summary>
    /// Flag to indicate which animation on the hand to play
    /// </summary>
	private int randomHandAnimation;

    /// <summary>
    /// Animations to use for each hand
    /// </summary>
	readonly string[] handAnimationName = { "Idle", "MoveNormalLow", "MoveNormalMedium", "MoveNormalHigh", "MoveSlideLow", "MoveSlideMedium", "MoveSlideHigh" };
    /// <summary>
    /// Animations to use for piano
    /// </summary>
	readonly string[] pianoAnimationName = { "Move", "Damage" };
    /// <summary>
    /// Animations to use for the head
    /// </summary>
	readonly string[] headAnimationName = { "Idle", "Approval" };
    /// <summary>
    /// Animations to use for the front body
    /// </summary>
	readonly string[] frontAnimationName = { "Disapproval" };

    /// <summary>
    /// Send a message to Jarry informing a note has been catched correctly
    /// </summary>
    public override void OnNoteCaught()
	{
		base.OnNoteCaught();

        // The int Random.Range excludes its max, so this gives 0, 1 or 2.
        randomHand = Random.Range(0,3);

        // Case 0 prefers the left hand and case 1 the right. Case 2 prefers the left, but forces
        // both hands when both are busy.
        switch(randomHand)
        {
            case 0: 
                if(!PlayLeftHandRandomAnimation(false))
                {
                    if(!PlayRightHandRandomAnimation(false))
                    {
                        PlayLeftHandRandomAnimation(true);
                    }
                }
                break;
            case 1:
                if(!PlayRightHandRandomAnimation(false))
                {
                    if(!PlayLeftHandRandomAnimation(false))
                    {
                        PlayRightHandRandomAnimation(true);
                    }
                }
                break;
            case 2:
                if(!PlayLeftHandRandomAnimation(false))
                {
                    if(!PlayRightHandRandomAnimation(false))
                    {
                        PlayLeftHandRandomAnimation(true);
                        PlayRightHandRandomAnimation(true);
                    }
                }
                break;
        }
	}
    /// <summary>
    /// Increate Jarry's damage
    /// </summary>
    /// <param name="level">New damage level</param>
	public override void SetDamageLevel(int level)
	{
        base.SetDamageLevel(level);
		switch (level)
		{
		    // From level 1 the left piano uses the Damage clip in later crossfades. Levels 2 and 3
		    // start one-off effects. Other levels only reach the base.
		    case 1: currentPianoAnimation = 1;
                    leftPianoAnimation.Play("Damage");
                    break;
		    case 2: blueScreenAnimation.Play("Damage");
                    break;
		    case 3: lightSignalGlow.Play();
                    break;
		}
	}
    /// <summary>
    /// Message informing Jarry a note has been mised
    /// </summary>
    public override void OnNoteMissed()
	{
		base.OnNoteMissed();
		// The approval clip is not restarted while it is already playing.
		if (headAnimation.IsPlaying(headAnimationName[1])) return;
		headAnimation.Blend(headAnimationName[1]);
	}
    /// <summary>
    /// Message informing Jarry that it must catched the next bonus note
    /// </summary>
    public override void OnBonusNoteEmitted()
	{
		base.OnBonusNoteEmitted();
		// Does nothing while the front clip plays. The right piano is stopped so it does not move
		// during this clip.
		if (frontAnimation.isPlaying) return;
		frontAnimation.Play(frontAnimationName[0]);
		if (rightPianoAnimation.isPlaying)
			rightPianoAnimation.Stop();
	}
    /// <summary>
    /// Play random animation on left hand and left piano
    /// </summary>
    /// <param name="force">Force animation overwrite if called</param>
    /// <returns></returns>
    private bool PlayLeftHandRandomAnimation(bool force)
    {
        // Without force, a hand takes a new clip only while idle. Returning false lets the caller
        // try the other hand.
        if(!force && !leftHandAnimation.IsPlaying(handAnimationName[0]))
        {
            return false;
        }
        
        // The range starts at 1, so Idle at index 0 is never picked. The result is 1..6.
        randomHandAnimation = Random.Range(1,handAnimationName.Length);
        
        leftHandAnimation.Play(handAnimationName[randomHandAnimation]);
        
        // currentPianoAnimation is 0 for Move or 1 for Damage after damage level 1.
        leftPianoAnimation.CrossFade(pianoAnimationName[currentPianoAnimation],0.1f);

        return true;
    }
    /// <summary>
    /// Play random animation on right hand and right piano
    /// </summary>
    /// <param name="force">Force animation overwrite if called</param>
    /// <returns></returns>
    private bool PlayRightHandRandomAnimation(bool force)
    {
        if(!force && !rightHandAnimation.IsPlaying(handAnimationName[0]))
        {
            return false;
        }
        
        randomHandAnimation = Random.Range(1,handAnimationName.Length);
        
        rightHandAnimation.Play(handAnimationName[randomHandAnimation]);
        
        // The right piano is not restarted while the front clip plays.
        if(!frontAnimation.isPlaying)
            rightPianoAnimation.CrossFade(pianoAnimationName[0], 0.1f);

        return true;
    }
    private void LateUpdate()
    {
        // Hands and head fall back to their idle loops once other clips end.
        if (!leftHandAnimation.isPlaying)
            leftHandAnimation.Play(handAnimationName[0]);
        if (!rightHandAnimation.isPlaying)
            rightHandAnimation.Play(handAnimationName[0]);
        if (!headAnimation.IsPlaying(headAnimationName[0]))
            headAnimation.Play(headAnimationName[0]);
    }
}
