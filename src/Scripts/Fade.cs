using UnityEngine;
using System;

/// <summary>
/// Helper property for Waiting for "Fade In" to finish.
/// use "yield return new WaitForFade()"
/// </summary>
public class WaitForFade : CustomYieldInstruction
{
  Fade fade;

  public WaitForFade()
  {
    fade = Fade.Instance;
  }

  /// <summary>
  /// Mirrors IsWorking of the instance captured in the constructor.
  /// </summary>
  public override bool keepWaiting
  {
    get
    {
      return fade.IsWorking;
    }
  }
}

/// <summary>
/// Script to fade in/out current scene.
/// Needs to be included in a camera (fadeCamera) and plane (fadeRenderer) placed in front of camera.
/// </summary>
public class Fade : MonoBehaviour
{
  public enum FadeMode
  {
    In,     //Fade In (Full to 0 Alpha)
    Out,    //Fade Out (0 to Full Alpha)
  }

  /// <summary>
  /// Speed of fading
  /// </summary>
  public const float defaultSpeed = 1.5f;

  /// <summary>
  /// About 2/3 s, which matches defaultSpeed 1.5 per second.
  /// </summary>
  public const float defaultDuration = 0.66666666f;

  protected float FadeSpeed = defaultSpeed;

  public delegate void FadeFinishedEventHandler(Fade fade, FadeMode mode);

  public event FadeFinishedEventHandler FadeFinished;

  private static Fade _instance;

  public static Fade Instance
  {
    get
    {
      if (_instance == null)
      {
        _instance = (Fade)FindObjectOfType(typeof(Fade));
        if (_instance == null)
        {
          // Initialize is guarded, so calling it on an instance that ran Awake does nothing.
          _instance = Saver.Instance.fadeScript;
        }

        _instance.Initialize();
      }
      return _instance;
    }
  }



  /// <summary>
  /// Mode of Fading (fade in/out)
  /// </summary>
  public FadeMode Mode
  {
    get
    {
      return mode;
    }
  }

  // Always keep single instance

  private void Awake()
  {
    if (_instance == null)
    {
      _instance = this;
    }

    Initialize();
  }

  private void Initialize()
  {
    if (_initialized)
    {
      return;
    }
    _initialized = true;

    if ( fadeRenderer == null )
    {
      fadeRenderer = GetComponent<Renderer>();
    }

    // Starts fully black with audio at 0, and disabled so nothing updates until StartFade.
    FadeMat.color = black;
    SetAudioVol(0);
    enabled = false;
  }

  void OnFadeFinished()
  {
    if (DebuggerLog.GlobalLog) Debug.Log(string.Format("FadeFinished {0}, \"{1}\"", mode, name), this);


    if (fadeFinishedAction != null)
    {
      fadeFinishedAction();
      fadeFinishedAction = null;
    }

    if (FadeFinished != null)
    {
      FadeFinished(this, mode);
    }
  }

  public void SetFadeFrame(FadeMode fadeMode, bool resume = false, float startValue = 0)
  {
    Prepare(fadeMode, resume, startValue);
    // Stop anim
    enabled = false;
  }

  public void Prepare(FadeMode fadeMode, bool resume = false, float startValue = 0)
  {
    gameObject.SetActive(true);
    if ( fadeRenderer == null )
    {
      fadeRenderer = GetComponent<Renderer>();
    }
    fadeRenderer.enabled = true;
    mode = fadeMode;
    // Completion fires on the second update that reaches the end value.
    finishFrames = 2;
    this.enabled = false;
    if (!resume)
    {

      // startValue is fade progress. For In, 0.25 gives alpha 0.75 and volume 0.25.
      if (mode == FadeMode.In)
      {
        SetAlpha(1.0f - startValue);
        SetAudioVol(startValue);
      }

      if (mode == FadeMode.Out)
      {
        SetAlpha(startValue);
        SetAudioVol(1.0f - startValue);
      }

      // Progress is reset only when not resuming.
      elapsed = startValue;
    }
  }

  public Material FadeMat
  {
    get
    {
      if (fadeMat == null)
      {
        if (fadeRenderer == null)
        {
          fadeRenderer = GetComponent<Renderer>();
        }
        // Renderer.material returns a per-renderer material instance, cached here.
        fadeMat = fadeRenderer.material;
      }
      return fadeMat;
    }
  }

  private void SetAudioVol(float vol)
  {
    for (int i = 0; i < audioSrc.Length; i++)
    {
      audioSrc[i].volume = vol;
    }

    // Listener volume is scaled by the master volume from Saver.
    if (fadeAudioListener)
      AudioListener.volume = vol * Saver.Instance.MasterVolume;
  }

  private void SetAlpha(float alpha)
  {
    Color col = FadeMat.color;
    col.a = alpha;
    FadeMat.color = col;
  }

  /// <summary>
  /// Start fade by passing mode in<br/>
  /// <para>Fade "from" full to 0 Alpha (fade in).</para>
  /// <para>If "Resume" is true, keeps Alpha Value from previous fade to keep 
  /// fadding from current different Alpha value.</para>
  /// <para>If you want to start at some point and you want to get callback use both SetFadeFrame and "Resume = true".</para>
  /// <para>"onFinish" will be invoked after finish fading.</para>
  /// </summary>
  /// <param name="fadeMode"></param>
  /// <param name="resume"></param>
  public void StartFade(FadeMode fadeMode, bool resume = false, Action onFinshed = null, float startValue = 0, float duration = defaultDuration)
  {
    // A non-positive duration falls back to the default. FadeSpeed is 1/duration, so 0.5 s gives 2
    // per second.
    if ( duration <= 0.0f )
    {
      duration = defaultDuration;
    }
    FadeSpeed = 1.0f / duration;

    if (DebuggerLog.GlobalLog) Debug.Log(string.Format("Fade {0}, resume {1}, start value {2}", fadeMode, resume, startValue), this);

    // The earlier callback is replaced and will not be invoked.
    if (fadeFinishedAction != null)
    {
      Debug.LogWarning("Previous fade wasnt cleared, Is playing: " + IsWorking);
    }


    fadeFinishedAction = onFinshed;

    finishFrames = 2;

    // resume is honoured only while a fade is running. Reversing mid-fade mirrors progress: Out at
    // 0.3 (alpha 0.3) becomes In at 0.7, alpha 1-0.7 = 0.3, so there is no jump.
    if (!enabled || !gameObject.activeInHierarchy)
    {
      resume = false;
    }
    else
      if( mode != fadeMode )
        elapsed = 1.0f - elapsed;

    Prepare(fadeMode, resume, startValue);
    // Start Script
    enabled = true;
    
  }

  public void Hide()
  {
    if (IsWorking)
    {
      Debug.LogWarning("Hiding working Fade!");
    }
    gameObject.SetActive(false);
  }

  private void SetValue(float normTime)
  {
    float a_val = 0;
    if (mode == FadeMode.Out)
    {
      a_val = Mathf.Lerp(0, 1, normTime);
    }

    if (mode == FadeMode.In)
    {
      a_val = Mathf.Lerp(1, 0, normTime);
    }

    SetAlpha(a_val);
    SetAudioVol(1.0f - a_val );
  }

  protected void Update()
  {
    // Clamped to 0.1 s so a long frame can't skip most of the fade; unscaled, so it runs while
    // paused.
    float clampedTime = Mathf.Clamp(Time.unscaledDeltaTime, 0, 0.1f);
    elapsed += clampedTime * FadeSpeed;
    UpdateValues(elapsed);

  }

  public bool IsWorking
  {
    get
    {
      return gameObject.activeInHierarchy && enabled && elapsed < 1.0f;
    }
  }

  bool UpdateValues(float elapsed)
  {
    // The parameter shadows the field; the clamp to 1 affects only this call.
    bool finish = elapsed >= 1.0f;

    if (finish)
    {
      elapsed = 1;
    }

    SetValue(elapsed);

    if (finish)
    {
      if (--finishFrames == 0)
      {
        // A finished Fade In deactivates the object; a Fade Out stays visible, covering the
        // screen.
        bool hide = mode == FadeMode.In;
        // Clear status
        if (hide)
        {
          Hide();
        }

        enabled = false;

        OnFadeFinished();

        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// Fires the finish callbacks without setting the final alpha or volume.
  /// </summary>
  public void Abort()
  {
    bool hide = mode == FadeMode.In;
    // Clear status
    if (hide)
    {
      Hide();
    }

    enabled = false;
    OnFadeFinished();
  }

  /// <summary>
  /// Sets progress directly; the finish logic runs once time reaches 1 on two calls.
  /// </summary>
  public void InteractiveFade(FadeMode fadeMode, float time)
  {
    mode = fadeMode;
    UpdateValues(time);
  }

  public AudioSource[] audioSrc;
  public Renderer fadeRenderer;
  private Material fadeMat;
  public bool fadeAudioListener;

  private Color black = new Color(0, 0, 0, 1);

  private FadeMode mode;

  private float elapsed;

  int finishFrames = 2;

  protected Action fadeFinishedAction;

  private bool _initialized;
}
