using UnityEngine;
using System.Collections;
using System.Runtime.InteropServices;

//Globe travel scene shown between levels
public class Globe : BaseCamerasConfig
{
    //Animation component playing the travel clips
    public Animation camAnim;
    //The traveling object on the globe
    public Transform karoca;
    //Draws a dotted line along the travel path
    public LRend lrend;
    //Reference to the fade script
    public Fade fadeScript;
    //Allows fading out once the travel animation has started
    private bool canForceFadeout;
    //Travel animation clips
    private AnimationClip[] trip;

    /// <summary>
    /// Set once the clip's length has elapsed. KarocaMove clears it.
    /// </summary>
    public bool AnimationFinished;

    //Per clip flag, 1 mirrors the traveling object horizontally
    private int[] ObjectRotation = new int[] { 
        0, 0, 1, 0, 0, 0, 0, 0, 1};

    //True while a fade is running
    private bool isFading =true;

    public Camera cam;

    private static int _moveto=0;
    protected override void Awake()
    {
        base.Awake();
        // Saver is initialised before its cursor settings are used.
        Saver.Instance.Init();
        Saver.Instance.CursorAutoHide = true;
        Saver.Instance.HideCursor();

        SceneLoader.Instance.Hide();

        fadeScript = Fade.Instance;
        //Travel sound settings
        Camera.main.GetComponent<AudioSource>().volume=0.9f;
        // A spatial blend of 0 plays the travel sound as 2D, so its volume does not depend on the
        // listener position.
        Camera.main.GetComponent<AudioSource>().spatialBlend=0f;
        AudioListener.volume = Saver.Instance.MasterVolume;
    }

    protected override void Start()
    {
        // Time is restored to normal speed because the WaitForSeconds waits below depend on it.
        Time.timeScale = 1.0f;
        base.Start();

        //Load the travel clips
        trip=new AnimationClip[9];
        for (int i=0;i<9;i++)
        {
            // Clip i is named trip_(i+1)_Anim. The 9 clips match the 9 ObjectRotation flags and
            // the 0..8 clamp in MoveTo.
            trip[i] = camAnim.GetComponent<Animation>().GetClip("trip_" + (i + 1) + "_Anim");
        }

        //Setup the requested flight
        KarocaMove(MoveTo());
        //Prepare the fade in
        fadeScript.Prepare(Fade.FadeMode.In, false, 0.0f);

        StartCoroutine(PlayFadeDelayed());
    }

    //Fade in after a couple of frames
    IEnumerator PlayFadeDelayed()
    {
        // Waits two frames before starting the fade in.
        yield return 0;
        yield return 0;

        fadeScript.StartFade(Fade.FadeMode.In, false, OnFadeFin, 0.0f, 0.6666667f);
    }

    //Fade Complete
    void OnFadeFin()
    {
        isFading = false;
    }

    //Set the flight to play next
    public static void MoveTo(int moveNum)
    {
        // Clamped so the index always falls within the 9 clips.
        _moveto = Mathf.Clamp(moveNum, 0, 8);
    }

    public static int MoveTo()
    {
        return _moveto;
    }


    /// <summary>
    /// Play a travel clip 
    /// </summary>
    /// <param name="clipNum">The move to clip</param>
    /// <returns>Null</returns>
    IEnumerator PlayClip(int clipNum)
    {
        //Mirror the traveling object if requested for this clip
        Vector3 v = karoca.localScale;
        // A flag of 1 forces a negative x scale and 0 forces a positive one. The sign is flipped
        // only when needed, so repeated calls do not toggle it.
        if (ObjectRotation[clipNum] == 0)
        {
            if(v.x<0)
                v.x *= -1.0f;
        }
        else
        {
            if(v.x>0)
                v.x *= -1.0f;
        }

        karoca.localScale = v;

        //Snap the clip to its first frame
        camAnim.clip = trip[clipNum];
        // Plays the clip, samples it at time 0 and disables the state, so the first frame is posed
        // without advancing while the fade in runs.
        camAnim.Play();
        camAnim[camAnim.clip.name].time = 0f;
        camAnim.Sample();
        camAnim[camAnim.clip.name].enabled = false;
        //Wait until it faded in
        while (isFading)
        {
            yield return 0;
        }

        // Restarts the clip once the fade in has finished.
        camAnim.clip = trip[clipNum];
        camAnim.Play();
        canForceFadeout = true;
        // Resumes no earlier than the next frame, so the object has moved onto its path before the
        // line starts and the clip stops.
        yield return new WaitForSeconds(0.00001f);

        //Draw line to show the path
        lrend.StartLine();
        camAnim.Stop();

        // One-second pause before the travel plays.
        yield return new WaitForSeconds(1.0f);

        Camera.main.GetComponent<AudioSource>().Play();
        camAnim.Play();

        //Wait until the clip should be completed
        yield return new WaitForSeconds(camAnim.clip.length);
        // This relies on the clip playing at normal speed for its full length.
        AnimationFinished = true;

        Camera.main.GetComponent<AudioSource>().Stop();

        //Fade out and leave the scene
        if(canForceFadeout)
        {
            // This branch is reached only if the player has not skipped. A skip clears the flag in
            // Update and leaves the scene through its own fade.
            canForceFadeout=false;
            isFading = true;
            fadeScript.StartFade(Fade.FadeMode.Out, false,OnFadeFin,0, 0.6666667f);

            //Wait for fade to finish
            while (isFading)
            {
                yield return 0;
            }

            OnForceFadeFin();
        }
    }
    //Start playing the given flight
    public void KarocaMove(int moveNum)
    {
        AnimationFinished = false;

        StartCoroutine(PlayClip(moveNum));
    }

    //Skip the travel on any key
    void Update()
    {
        // A skip is accepted only after the travel clip has started, which is when canForceFadeout
        // becomes true.
        if (canForceFadeout && FredericHelpers.AnyKeyDown)
        {
            canForceFadeout = false;
            fadeScript.StartFade(Fade.FadeMode.Out, false, OnForceFadeFin, 0, 0.6666667f);
        }
    }

    void OnForceFadeFin()
    {
        // The pending scene is consumed once. Resetting it to -1 keeps it from being reused on a
        // later globe visit.
        if (Saver.Instance.sceneAfterMovieAndGlobe >= 0)
        {
            Saver.Instance.sceneToLoad = Saver.Instance.sceneAfterMovieAndGlobe;
            Saver.Instance.sceneAfterMovieAndGlobe = -1;
        }
        else
        {
            if (DebuggerLog.GlobalLog)
                Debug.LogWarning("No scene selected after globe!");
        }

        SceneLoader.Instance.LoadLevelAsync((int)Enums.LevelIndex.Loading);
    }

    /// <summary>
    /// Configures camera to display mode
    /// </summary>
    /// <param name="mode">Desired display mode</param>
    public override void ConfigureDisplay(WiiUDisplayMode mode)
    {
        base.ConfigureDisplay(mode);

        switch (mode)
        {
            case WiiUDisplayMode.GamePadAndTV:
                ConfigurePadAndTV();
                break;
            case WiiUDisplayMode.GamePadOnly:
                ConfigurePadOnly();
                break;
        }
    }

    private void ConfigurePadAndTV()
    {

    }

    private void ConfigurePadOnly()
    {

    }


}
