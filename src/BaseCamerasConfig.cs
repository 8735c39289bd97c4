/*
 * Base for components that set up cameras for the display mode stored in Saver. An instance
 * registers itself with Saver on Awake and on every level load. ConfigureDisplay records the
 * current mode and then calls the overload that takes a mode, which subclasses override to do the
 * actual setup.
 */
using UnityEngine;

public class BaseCamerasConfig : MonoBehaviour
{
    public bool autoConfig = false;
    private bool _baseCameraInitialized = false;
    private WiiUDisplayMode currentDisplayMode = WiiUDisplayMode.GamePadOnly;

    protected virtual void Awake()
    {
        Saver.Instance.RegisterConfigurableCamera(this);
    }

    public virtual void OnLevelWasLoaded(int level)
    {
        Saver.Instance.RegisterConfigurableCamera(this);
    }

    protected virtual void Start()
    {
        if (this.autoConfig)
            this.ConfigureDisplay();
    }

    void OnEnable()
    {
        // Reconfigures on enable only the first time, or when Saver's mode differs from the one
        // last applied.
        if (_baseCameraInitialized == false  ||  currentDisplayMode != Saver.Instance.displayMode)
        {
            ConfigureDisplay();
        }
    }
    
    public virtual void ConfigureDisplay(bool force = false)
    {
        // The parameter is overwritten with true, so the check below never returns early and every
        // call applies the mode again.
        force = true;
        if (force == false &&  _baseCameraInitialized 
            && currentDisplayMode == Saver.Instance.displayMode)
        {
            return;
        }
        
        currentDisplayMode = Saver.Instance.displayMode;
        
        _baseCameraInitialized = true;
        
        if (DebuggerLog.GlobalLog)
        {
            Debug.Log(string.Format("{0}: {1}", GetType().Name, currentDisplayMode), this);
        }
        
        ConfigureDisplay(currentDisplayMode);
    }
    
    /// <summary>
    /// Empty in the base; subclasses supply the setup for each mode.
    /// </summary>
    public virtual void ConfigureDisplay(WiiUDisplayMode mode)
    {
        
    }
}
