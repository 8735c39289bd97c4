using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;

/// <summary>
/// The multiplayer lobby's canvas camera. Brings the scene in (hides the loader, fades in) and owns the
/// lobby's input: the uGUI EventSystem and the camera's PhysicsRaycaster, whose event mask decides
/// which layer the pointer reaches (the message panel's layer while it is shown, the UI layer otherwise).
/// </summary>
public class GUI_Camera : MonoBehaviour
{
    private static GUI_Camera instance;

    public Camera cam;
    public EventSystem eventSystem;
    public PhysicsRaycaster physicsRaycaster;

    public static GUI_Camera Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(GUI_Camera)) as GUI_Camera;
            }

            return instance;
        }
    }

    void Awake()
    {
        instance = this;

        if (cam == null)
            cam = GetComponent<Camera>();
        if (physicsRaycaster == null && cam != null)
            physicsRaycaster = cam.GetComponent<PhysicsRaycaster>();
        if (eventSystem == null)
            eventSystem = FindObjectOfType(typeof(EventSystem)) as EventSystem;

        Saver.Instance.Init();
        SceneLoader.Instance.Hide();

        this.AdjustCanvasSize();
        this.DisableInput();

        Fade.Instance.Prepare(Fade.FadeMode.In, false, 0.0f);
    }

    IEnumerator Start()
    {
        // wait 2 frames for everything to be initialized correctly
        yield return 0;
        yield return 0;

        Fade.Instance.StartFade(Fade.FadeMode.In, false, delegate
                                                     {
                                                         this.EnableInput();
                                                     }, 0.0f, Fade.defaultDuration);
    }

    public void EnableInput()
    {
        if (DebuggerLog.Menu) Debug.Log("EnableInput");
        if (this.eventSystem != null)
            this.eventSystem.enabled = true;
    }

    public void DisableInput()
    {
        if (DebuggerLog.Menu) Debug.Log("DisableInput");
        if (this.eventSystem != null)
            this.eventSystem.enabled = false;
    }

    /// <summary>
    /// Sets the layers the pointer reaches through this camera (a layer mask: 1024 the message panel, 32 the UI).
    /// </summary>
    public void SetPhysicsLayer(int layerMask)
    {
        if (this.physicsRaycaster != null)
            this.physicsRaycaster.eventMask = layerMask;
    }

    /// <summary>
    /// The message panel's back button (after an error): leaves multiplayer for the main menu, as the
    /// panel does in a match and the lobby's own back button does from its menu screen.
    /// </summary>
    public void OnMessagePanelGoBack()
    {
        this.DisableInput();
        Fade.Instance.StartFade(Fade.FadeMode.Out, false, this.OnGoBackFadeFinished, 0f, Fade.defaultDuration);
    }

    private void OnGoBackFadeFinished()
    {
        Saver.Instance.sceneToLoad = (int)Enums.GameScene.MainMenu;
        MultiplayerManager.Sepuku();
        SceneLoader.Instance.LoadLevelAsync((int)Enums.GameScene.LoadingScreen);
    }

    /// <summary>
    /// Fits this canvas to the camera's view.
    /// </summary>
    private void AdjustCanvasSize()
    {
        RectTransform rectTransform = this.GetComponent<RectTransform>();
        if (rectTransform == null || this.cam == null)
            return;

        float sceneDefHeight = 2f * this.cam.orthographicSize;
        float sceneDefWidth = sceneDefHeight * this.cam.aspect;

        rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, sceneDefHeight);
        rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, sceneDefWidth);
    }
}
