/*
 * Shifts the pivots of the two face groups in opposite directions on narrower screens, and leaves
 * them centred at 16:9.
 */
using UnityEngine;
using UnityEngine.UI;

public class VersusPanel : MonoBehaviour
{
    public const float MIN_ASPECT = 1.25f;
    public const float MAX_ASPECT = 16f / 9f;

    public VS_GUI_Camera guiCamera;

    public Image[] leftFaces;
    public Image[] rightFaces;
    public RectTransform[] faceParentTransforms;

    void Awake()
    {
        UpdateSelection();
        UpdateResolution();
    }

    /// <summary>
    /// Clamps the aspect to the range 1.25 to 16/9 and maps it to k from 0 to 1, giving an offset
    /// from 0.015 down to 0. At 4:3, k is about 0.16 and the offset about 0.0126, so the pivots
    /// become about 0.513 and 0.487. At least two face parents are required.
    /// </summary>
    private void UpdateResolution()
    {
        float aspect = guiCamera.cam.aspect;
        aspect = Mathf.Clamp(guiCamera.cam.aspect, MIN_ASPECT, MAX_ASPECT);
        float k = (aspect - MIN_ASPECT) / (MAX_ASPECT - MIN_ASPECT);
        float pivotOffset = Mathf.Lerp(0.015f, 0f, k);
        var pivot = faceParentTransforms[0].pivot;
        pivot.x = 0.5f + pivotOffset;
        faceParentTransforms[0].pivot = pivot;
        pivot = faceParentTransforms[1].pivot;
        pivot.x = 0.5f - pivotOffset;
        faceParentTransforms[1].pivot = pivot;
    }

    public void UpdateSelection()
    {
    }
}
