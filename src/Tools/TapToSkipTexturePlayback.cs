/*
 * Shows a "tap to skip" prompt over a cutscene and turns a confirming tap into a skip. Input stays
 * locked until StartTapToSkip or EnableInput is called. The first tap, or OnGigantButtonPressed,
 * fades the prompt in for two unscaled seconds. A further tap while the prompt is mostly visible
 * and Fade is idle locks input and calls CutsceneController.RequestSkip. AdjustCamera letterboxes
 * the camera toward 16:9 and sizes this RectTransform to the camera's orthographic view.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TapToSkipTexturePlayback : MonoBehaviour
{
    public MovieFinishedMode     movieFinishMode;
    public CutsceneController cutsceneCtrl;
    public Fade                          fadeScript;
    public Camera                              cam;
    public EventSystem                eventSystem;
    public Text                        tapToSkip;

    public bool                      inputLocked;

    public float                    targetAlpha;
    public float                   currentAlpha;
    public bool                      tappedOnce;
    public bool                       finalFade;
    public float                   tapFadeOutTime;
    protected bool                  skipRequest;

    void Awake()
    {
        this.AdjustCamera();
        this.DisableInput();

        this.fadeScript = Fade.Instance;


        if(this.cutsceneCtrl == null)
        {
            this.cutsceneCtrl = GameObject.FindObjectOfType<CutsceneController>();
        }

    }


    /// <summary>
    /// The prompt starts fully transparent; AdjustCamera runs again one frame later.
    /// </summary>
    IEnumerator Start()
    {
        this.targetAlpha = 0.0f;
        this.currentAlpha = 0.0f;
        this.SetTapToSkipColor( 0.0f );


        yield return 0;

        this.AdjustCamera();
    }

    public void StartTapToSkip()
    {
        this.EnableInput();
    }

    public void SetTapToSkipColor(float colorA)
    {
        Color color = this.tapToSkip.color;
        color.a = colorA;
        this.tapToSkip.color = color;
    }

    public void EnableInput()
    {
        this.eventSystem.enabled = true;
        this.inputLocked = false;
    }

    public void DisableInput()
    {
        this.eventSystem.enabled = false;
        this.inputLocked = true;
    }

    /// <summary>
    /// scaler is the aspect relative to 16:9. From a full viewport, a 4:3 screen (aspect 1.333)
    /// gives scaler 0.75, height 0.75 and y 0.125, leaving bars above and below. A wider screen
    /// shrinks the width, e.g. aspect 2.333 gives scaler 1.3125, width about 0.762 and x about
    /// 0.119.
    /// </summary>
    public void AdjustCamera()
    {
        Rect viewPort = this.cam.rect;
        float scaler = this.cam.aspect / (16f/9f);
        Rect backup = viewPort;

        viewPort.height = viewPort.height * scaler;
        viewPort.y = 0.5f * (1.0f - viewPort.height);

        if (this.cam.aspect > 16.0f / 9.0f)
        {
            viewPort.width = viewPort.width / scaler;
            viewPort.x = 0.5f * (1.0f - viewPort.width);
        }

        this.cam.rect = viewPort;

        viewPort = backup;

        // Height is twice orthographicSize, the full visible height in world units, and width is
        // that times the aspect.
        float sceneDefHeight = 2f * this.cam.orthographicSize;
        float sceneDefWidth = sceneDefHeight * this.cam.aspect;

        RectTransform rectTransform = this.GetComponent<RectTransform>();
        rectTransform.SetSizeWithCurrentAnchors( RectTransform.Axis.Vertical, sceneDefHeight);
        rectTransform.SetSizeWithCurrentAnchors( RectTransform.Axis.Horizontal, sceneDefWidth);
    }


    void Update()
    {
        // Eases toward targetAlpha at a rate of 8 per unscaled second, so the prompt still fades
        // while Time.timeScale is 0.
        this.currentAlpha = Mathf.Lerp( this.currentAlpha, this.targetAlpha,
                                       Time.unscaledDeltaTime * 8.0f );

        this.SetTapToSkipColor( this.currentAlpha );

        if( !this.inputLocked )
        {
            if( !this.skipRequest )
            {
                // A pending request from OnGigantButtonPressed is kept; otherwise any touch or key
                // press this frame sets one.
                this.skipRequest = (Input.touchCount > 0) || Input.anyKeyDown;
            }

            if( this.skipRequest )
            {
                this.skipRequest = false;

                if( !this.tappedOnce )
                {
                    this.tappedOnce = true;
                    this.targetAlpha = 1.0f;
                    this.tapFadeOutTime = Time.unscaledTime + 2.0f;
                }
                else if( this.currentAlpha > 0.8f && !this.fadeScript.IsWorking )
                {
                    this.DisableInput();
                    this.finalFade = true;
                    this.cutsceneCtrl.RequestSkip();
                }
            }
        }

        // Two seconds after the first tap the prompt fades out, and the next tap again only shows
        // it. tapFadeOutTime starts at 0, so this branch also runs every frame before any tap.
        if(Time.unscaledTime > this.tapFadeOutTime)
        {
            this.targetAlpha = 0.0f;
            this.tappedOnce = false;
        }
    }

    public void OnFinalFadeFinished()
    {
    }

    /// <summary>
    /// The request is handled only while input is unlocked; until then it stays pending.
    /// </summary>
    public void OnGigantButtonPressed()
    {
        this.skipRequest = true;
    }
}
