/*
 * Sets up a menu scene. Awake initialises Saver, hides SceneLoader, sizes this canvas to the
 * camera's orthographic view, locks input and prepares a fade-in. Start waits two frames, then
 * starts the fade-in, whose completion callback unlocks input.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;

public class VS_GUI_Camera : MonoBehaviour
{
    public Camera cam;
    public EventSystem eventSystem;

    protected bool inputLocked;

    void Awake()
    {
        Saver.Instance.Init();
        SceneLoader.Instance.Hide();

		this.AdjustCanvasSize();
        this.DisableInput();

        Fade.Instance.Prepare( Fade.FadeMode.In, false, 0.0f);
    }

    IEnumerator Start()
    {
        yield return 0;
        yield return 0;

        Fade.Instance.StartFade( Fade.FadeMode.In, false, delegate
                                                     {
                                                         this.EnableInput();
                                                     }, 0.0f, 2f/3f);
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

	private void AdjustCanvasSize()
	{
		// E.g. orthographicSize 5 at 16:9 gives a 10 by about 17.78 canvas in world units.
		float sceneDefHeight = 2f * this.cam.orthographicSize;
		float sceneDefWidth = sceneDefHeight * this.cam.aspect;

		RectTransform rectTransform = this.GetComponent<RectTransform>();
		rectTransform.SetSizeWithCurrentAnchors( RectTransform.Axis.Vertical, sceneDefHeight);
		rectTransform.SetSizeWithCurrentAnchors( RectTransform.Axis.Horizontal, sceneDefWidth);
	}
}
