/*
 * Plays the versus intro before a stage. Both figures slide in from the sides, each from one own
 * width away; the VS mark and song title scale up with a bounce, and an announcement plays. Then
 * the screen fades and the next scene by build index is loaded through the Loading level. Start
 * hides all children, offsets the figures and builds a keyframe sequence. PlayAnimation, reached
 * 1.5 s later through two Invokes, shows the children again and hands the sequence to Animate.
 * Between the two MayFF keyframes, a key press or touch fades out early and loads the stage.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Enums;

public class VersusAnimation : BaseCamerasConfig
{
    public Camera MainCamera;

	public Transform           frederic;
	public Transform           opponent;
	public Transform                  vs;
	public Transform           songTitle;
    public AudioSource[] audioSources;
	public AudioSource         audioSource;
	public AudioClip       announcement;
    public AudioClip                 sfx;
    public string         stageToLoadName;
    public string         stageIntroName;

	public float startAnimationDelayTime   = 1.0f;
	public float figureAnimationTime       = 0.5f;
	public float vsAnimationTime           = 0.5f;
    public float songTitleAnimationTime    = 0.5f;
    public bool         allowFastForward   = true;


	private float fredericStartLPosX;
	private float opponentStartLPosX;
	private float fredericEndLPosX;
	private float opponentEndLPosX;
    private SequenceKeyFrame seqKeyFrame;

    /// <summary>
    /// True only between the two MayFF keyframes; Update permits fast-forward only then.
    /// </summary>
    private bool mayFastForwardNow;

    private bool wasPlaying;

    protected override void Awake()
    {
        base.Awake();
        Saver.Instance.Init();
        Saver.Instance.CursorAutoHide = true;
        Saver.Instance.HideCursor();
        SceneLoader.Instance.Hide();
        this.audioSource.volume = 0.9f;
        this.audioSource.spatialBlend = 0.0f;

        AudioListener.volume = Saver.Instance.MasterVolume;
    }

    protected override void Start()
	{
        base.Start();

	    for (int i=0; i<this.transform.childCount; i++)
	    {
	       this.transform.GetChild( i ).gameObject.SetActive( false );
	    }

		this.fredericEndLPosX = this.frederic.localPosition.x;
		this.opponentEndLPosX = this.opponent.localPosition.x;

		Vector3 pos = this.frederic.localPosition;
		Sprite sprite = (this.frederic.GetComponent( typeof( Sprite ) ) as Sprite);
		// Moves frederic left by its rendered width: frame pixel width times sizePercent times the
		// world x scale. E.g. 200 px at 0.01 with scale 1 moves it 2 units. frederic must carry a
		// Sprite component.
		pos.x -= sprite.frame.textureRect.width * sprite.sizePercent * Mathf.Abs( sprite.transform.lossyScale.x );
		this.frederic.localPosition = pos;


		pos = this.opponent.localPosition;

		sprite = (this.opponent.GetComponent( typeof( Sprite ) ) as Sprite);

        // The opponent may have no Sprite; then its renderer's world bounds width gives the same
        // offset.
        if( sprite != null)
        {
            pos.x += sprite.frame.textureRect.width * sprite.sizePercent * Mathf.Abs( sprite.transform.lossyScale.x );
		    this.opponent.localPosition = pos;
        }
        else
        {
			pos.x += this.opponent.GetComponent<Renderer>().bounds.size.x;
			this.opponent.localPosition = pos;
        }

		// VS starts at zero size on both axes and the song title at zero width, so the ScaleTo
		// keyframes grow them to 1.
		Vector3 scl = new Vector3( 0.0f, 0.0f, 1.0f );
		this.vs.localScale = scl;

		scl = new Vector3( 0.0f, 1.0f, 1.0f );
		this.songTitle.localScale = scl;

		Fade.Instance.Prepare( Fade.FadeMode.In, false, 0.0f);

		// The delay after the announcement uses announcement.length, so announcement must be
		// assigned here even though PlayFightAnnouncement checks it for null. Fast-forward is
		// switched off before the closing fade-out and LoadStage.
		this.seqKeyFrame = new SequenceKeyFrame(0, new IAnimateKeyFrame[] {
            new DelayKeyframe( -1, 0.5f ),
            new InvokeDelagate(-1, this.MayFF, true ),
            new FadeScriptKeyFrame (0, Fade.FadeMode.In, 0.5f ),
            new InvokeDelagate(  2, this.PlaySFX, null),
            new MoveToLocalX( 3, this.frederic, this.fredericEndLPosX, this.figureAnimationTime, Ease.Linear ),
            new InvokeDelagate(  4, this.PlaySFX, null),
            new MoveToLocalX( 5, this.opponent, this.opponentEndLPosX, this.figureAnimationTime, Ease.Linear ),
            new SimultaneousKeyFrame( 6,
            new IAnimateKeyFrame[]
            {
                new InvokeDelagate(  0, this.PlaySFX, null), // sound
                new ScaleToLocalX( 1, this.vs, 1f, this.vsAnimationTime, Ease.EaseOutBounce ),
                new ScaleToLocalY( 2, this.vs, 1f, this.vsAnimationTime, Ease.EaseOutBounce ),
            }),
            new InvokeDelagate(  7, this.PlaySFX, null),
            new ScaleToLocalX(   8, this.songTitle, 1f, this.songTitleAnimationTime, Ease.EaseOutBounce ),
            new InvokeDelagate(  9, this.PlayFightAnnouncement, null),
            new DelayKeyframe( 10, this.announcement.length ),
            new InvokeDelagate(-1, this.MayFF, false ),
            new FadeScriptKeyFrame ( 0, Fade.FadeMode.Out, 0.5f),
            new InvokeDelagate( 12, this.LoadStage, null)
        });

        // Two chained Invokes delay the animation by 0.5 s and then 1 s.
        this.Invoke("PlayMovie", 0.5f);
	}

    private void PlayMovie()
    {
        this.Invoke("PlayAnimation", 1.0f);
    }

    /// <summary>
    /// param carries the bool given in the keyframe; any other type would throw on the unboxing
    /// cast.
    /// </summary>
    private void MayFF(int id, object param)
    {
        this.mayFastForwardNow = (bool)param;
    }

    private void PlayAnimation()
    {
        for (int i=0; i<this.transform.childCount; i++)
        {
           this.transform.GetChild( i ).gameObject.SetActive( true );
        }

        Animate.Instance.StartKeyFrame( this.seqKeyFrame );
    }

    private void PlaySFX(int id, object param)
    {
        if(sfx != null)
        {
            this.audioSource.PlayOneShot( sfx );
        }
    }

    private void PlayFightAnnouncement(int id, object param)
    {
        if(this.announcement != null)
        {
            this.audioSource.PlayOneShot( this.announcement );
        }
    }

    private void LoadStage(int id, object param)
    {
        // The next scene by build index is stored in Saver, and the Loading level is opened in its
        // place.
        Saver.Instance.sceneToLoad = SceneManager.GetActiveScene().buildIndex + 1;
        SceneLoader.Instance.LoadLevelAsync( (int)Enums.LevelIndex.Loading, false, null);
    }

    void Update()
    {
        // allowFastForward is cleared on the first press, so only one early fade starts.
        if(this.mayFastForwardNow && this.allowFastForward)
        {
            if(Input.anyKeyDown || Input.touchCount > 0)
            {
                if(DebuggerLog.GlobalLog == true)
                {
                    Debug.Log("ANY: " + Input.anyKeyDown + ", TC: " + Input.touchCount);
                }
                this.allowFastForward = false;
                Fade.Instance.StartFade( Fade.FadeMode.Out, false, this.OnFadeFinished , 0f, 0.5f );
            }
        }
    }

    void OnFadeFinished()
    {
        this.LoadStage(-1, null);
    }

    void LateUpdate()
    {
    }

    /// <summary>
    /// With true, pauses the audio source if it is playing and remembers that it was. With false,
    /// calls Play only in that case. A second true while paused resets the memory to false.
    /// </summary>
    public void SetCamerasEnable(bool state)
    {
        if(state)
        {
            this.wasPlaying = this.audioSource.isPlaying;

            if( this.wasPlaying)
            {
                this.audioSource.Pause();
            }
        }
        else
        {
            if(this.wasPlaying)
            {
                this.audioSource.Play ();
            }
        }
    }

    /// <summary>
    /// Both handled display modes enable the main camera; other modes keep whatever the base call
    /// set.
    /// </summary>
    public override void ConfigureDisplay(WiiUDisplayMode mode)
    {
      base.ConfigureDisplay(mode);
      switch(mode)
      {
      case WiiUDisplayMode.GamePadAndTV: ConfigurePadAndTV(); break;
      case WiiUDisplayMode.GamePadOnly: ConfigurePadOnly(); break;
      }
    }

    void ConfigurePadAndTV()
    {
        this.MainCamera.enabled = true;
    }

    void ConfigurePadOnly()
    {
        this.MainCamera.enabled = true;
    }
}
