/*
 * Drives one pooled score popup. Its text shows score × multiplier, and its state moves from
 * ScaleUp, through an optional ScaleDown wait until the scale-up time has passed, to
 * ScaleDownAnim. When OnScaleDownFinished runs, the points go to the total through the static
 * ScoreEmitter reference and the popup returns to the pool. Save and restore record the values,
 * the time since release, the state and the current animation position.
 */
using UnityEngine;

public class SingleScore : MonoBehaviour, ISaveGameSupport {
	
	private static string scaleUp = "ScaleUp";
	private static string scaleDown = "ScaleDown";
	
	/// <summary>
	/// Static, so it is shared by every popup; Read overwrites it for all of them.
	/// </summary>
	private static Vector3 orginPosition = Vector3.zero;
	private static Vector3 additionalPosition = new Vector3(0.0f, 0.2f, -0.3f);
	/// <summary>
	/// A scale-down requested sooner than this many seconds after release is postponed until that
	/// time.
	/// </summary>
	private static float scaleUpAnimationTime = 0.5f;
	
	public static ScoreEmitter scoreEmitterInstance;
	
	public Animation animationComponent;
	public Transform transfigure;
	public SpriteText spriteText;
	
	private int scoreValue = 0;
	private int multiplierValue = 1;
	private bool inUse = false;
    [System.NonSerialized]
    public bool includeInCombo;

    private float releaseTime;

    private ScoreState state = ScoreState.NotUsed;

    public enum ScoreState
    {
        NotUsed,
        Used,
        ScaleUp,
        ScaleDown,
        ScaleDownAnim
    }


    #region ISaveGameSupport

    public bool CanWrite()
    {
        return true;
    }

    public void Write(GameBinaryWriter writer)
    {
        writer.Write(spriteText.Text);
        writer.Write(scoreValue);
        writer.Write(multiplierValue);
        writer.Write(inUse);
        // Stored relative to now, usually as the negative elapsed time. Read adds the current time
        // back. For example, a popup released 0.2 s before saving and loaded at time 100 gets
        // releaseTime 99.8, so a later scale-down waits 0.3 s more.
        writer.Write(releaseTime - Time.time);
        writer.Write((int)state);
        writer.Write(orginPosition);
        writer.Write(transfigure.position);
        // In ScaleUp and ScaleDown only the scale-up clip has run, so its position is what gets
        // saved.
        switch (state)
        {
            case ScoreState.ScaleUp:
            case ScoreState.ScaleDown:
                writer.Write(animationComponent[scaleUp].enabled);
                if (animationComponent[scaleUp].enabled)
                {
                    writer.Write(animationComponent[scaleUp].time);
                }
                break;
            case ScoreState.ScaleDownAnim:
                writer.Write(animationComponent[scaleDown].enabled);
                if (animationComponent[scaleDown].enabled)
                {
                    writer.Write(animationComponent[scaleDown].time);
                }
                break;
            default:
                break;
        }
    }

    public void Read(GameBinaryReader reader)
    {
        spriteText.Text = reader.ReadString();
        scoreValue = reader.ReadInt32();
        multiplierValue = reader.ReadInt32();
        inUse = reader.ReadBoolean();
        releaseTime = Time.time + reader.ReadSingle();
        state = (ScoreState)reader.ReadInt32();
        orginPosition = reader.ReadVector3();
        transfigure.position = reader.ReadVector3();
        switch (state)
        {
            case ScoreState.ScaleUp:
            case ScoreState.ScaleDown:
                // Plays the clip and seeks to the saved time, or to its end when the clip had
                // already finished; Sample applies that pose at once.
                animationComponent.Play(scaleUp);
                if (reader.ReadBoolean())
                {
                    animationComponent[scaleUp].time = reader.ReadSingle();
                    animationComponent.Sample();
                }
                else
                {
                    animationComponent[scaleUp].normalizedTime = 1f;
                    animationComponent.Sample();
                }
                if (state == ScoreState.ScaleDown)
                {
                    PlayScaleUpAnimation();
                }
                break;
            case ScoreState.ScaleDownAnim:
                animationComponent.Play(scaleDown);
                if (reader.ReadBoolean())
                {
                    animationComponent[scaleDown].time = reader.ReadSingle();
                    animationComponent.Sample();
                }
                else
                {
                    animationComponent[scaleDown].normalizedTime = 1f;
                    animationComponent.Sample();
                }
                break;
            default:
                break;
        }
    }

    public void InitializeAfterLoad()
    {
    }

    #endregion

    public bool InUse
	{
		get {
			return inUse;
		}
	}
	
	/// <summary>
	/// Updates the text using the multiplier already set; the Multiplier setter does not refresh
	/// it.
	/// </summary>
	public int Score
	{
		set {
			scoreValue = value;
			spriteText.Text = (scoreValue * multiplierValue).ToString();
		}
		get {
			return scoreValue;
		}
	}
    
    public void IncreaseScore(int additionalScore)
    {
        scoreValue += additionalScore;
        spriteText.Text = (scoreValue * multiplierValue).ToString();
    }
	
	public int Multiplier
	{
		set {
			multiplierValue = value;
		}
		get {
			return multiplierValue;
		}
	}
	
	/// <summary>
	/// Applies the fixed offset above the given point.
	/// </summary>
	public Vector3 Position
	{
		set {
			transfigure.position = value + additionalPosition;
		}
	}

    public void PlayScaleUpAnimation()
	{
		inUse = true;
        state = ScoreState.ScaleUp;
        animationComponent.Play(scaleUp);
        releaseTime = Time.time;
    }
    
    /// <summary>
    /// For example, when it is called 0.2 s after release, Invoke calls it again 0.3 s later, and
    /// state stays ScaleDown while it waits.
    /// </summary>
    public void PlayScaleDownAnimation()
    {
        state = ScoreState.ScaleDown;

        if (Time.time - releaseTime < scaleUpAnimationTime)
        {
            Invoke("PlayScaleDownAnimation", scaleUpAnimationTime - (Time.time - releaseTime));
            return;
        }

        state = ScoreState.ScaleDownAnim;
        animationComponent.Play(scaleDown);
    }
	
	/// <summary>
	/// Adds score × multiplier to the total, counted in the combo only if includeInCombo is set,
	/// then frees the popup for ReleaseSingleScore.
	/// </summary>
	public void OnScaleDownFinished()
	{
		scoreEmitterInstance.IncreaseTotalScore(scoreValue * multiplierValue, includeInCombo);
		
		transfigure.position = orginPosition;
		scoreValue = 0;
		multiplierValue = 1;
		
		inUse = false;
        state = ScoreState.NotUsed;
    }
}
