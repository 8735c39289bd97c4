using UnityEngine;
using UnityEngine.SceneManagement;

public class Subtitles : MonoBehaviour
{
    public TextAsset[] subtitles;
    public SpriteText[] texts;
    public Camera cam;

    void Start()
    {
        gameObject.SetActive(false);
    }
}
