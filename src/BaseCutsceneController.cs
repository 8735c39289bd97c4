/*
 * Base for cutscene controllers: OnCutsceneFinished calls the optional callback, and DisableAll is
 * an empty hook for subclasses.
 */
using UnityEngine;

public class BaseCutsceneController : MonoBehaviour
{
    /// <summary>
    /// Not serialized by Unity, so it can only be assigned from code.
    /// </summary>
    [System.NonSerialized]
    public System.Action onCutsceneFinished;

    public void OnCutsceneFinished()
    {
        if(onCutsceneFinished != null)
        {
            onCutsceneFinished();
        }
    }

    public virtual void DisableAll()
    {
        
    }
}
