using System;
using UnityEngine;

/// <summary>
/// One shot of a cutscene: the objects under <see cref="root"/>, the animation that plays them, the camera that
/// films them and the materials that fade when the next shot blends in.
/// </summary>
[Serializable]
public class Take
{
    private const float MovieAspect = 16f / 9f;

    public GameObject root;
    public Animation animtionObject;
    public string animationName;
    public Camera cam;
    public Material[] materials = new Material[0];

    /// <summary>
    /// Makes every material of the shot fully visible again, as a blend may have left it faded.
    /// </summary>
    public void ResetMaterials()
    {
        for (int i = 0; i < materials.Length; i++)
        {
            Color color = materials[i].color;
            color.a = 1f;
            materials[i].color = color;
        }
    }

    /// <summary>
    /// Letterboxes the shot's camera to the movie's 16:9 frame.
    /// </summary>
    public void AdjustCam()
    {
        if (cam == null)
            return;

        cam.rect = new Rect(0f, 0f, 1f, 1f);
        float ratio = cam.aspect / MovieAspect;
        Rect rect = cam.rect;
        if (ratio < 1f)
        {
            rect.height = ratio;
            rect.y = 0.5f * (1f - rect.height);
        }
        else
        {
            rect.width = 1f / ratio;
            rect.x = 0.5f * (1f - rect.width);
        }
        cam.rect = rect;
    }
}
