using UnityEngine;

/// <summary>
/// Holds only a level index set in the inspector and has no runtime behaviour.
/// </summary>
public class MovieSelectButton : MonoBehaviour
{
    public Enums.LevelIndex movieLevel;

    // Use this for initialization
    public void Start()
    {
    }
}
