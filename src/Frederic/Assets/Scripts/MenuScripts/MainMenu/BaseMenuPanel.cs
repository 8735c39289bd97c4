using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base for every main menu panel. MainMenu always calls Show before OnVisible and Hide before
/// OnHidden. `state` records only those callbacks, not whether the GameObject is active.
/// </summary>
public class BaseMenuPanel : MonoBehaviour
{
    public MainMenu mainMenu;
    public Selectable[] buttons;

    public MenuPanel panel;
    public MenuPanel goBackPanel;

    public bool isPopup;
    public bool hasBackButton;
    public bool hasFrederic;
    public bool hasSpeakers;

    public Layer backButtonLayer = Layer.UI;
    public Layer panelLayer = Layer.UI;

    public PanelState State
    {
        get
        {
            return state;
        }
        set
        {
            SetPanelState(value);
        }
    }
    protected PanelState state;

    public GameObject selected;

    /// <summary>
    /// Indicates if the back button has focus.
    /// </summary>
    public bool hasFocus;

    virtual protected void Start()
    {
    }

    /// <summary>
    /// Panels start inactive. MainMenu.Start calls this before it requests the first panel.
    /// </summary>
    virtual public void Initialize()
    {
        gameObject.SetActive(false);
    }

    virtual public void Show()
    {
        gameObject.SetActive(true);
    }

    virtual public void Hide()
    {
        gameObject.SetActive(false);
    }

    virtual public void OnHidden()
    {
        state = PanelState.Hidden;
    }

    virtual public void OnVisible()
    {
        state = PanelState.Visible;
    }

    /// <summary>
    /// Callback invoked when escape or the back button is hit.
    /// </summary>
    virtual public void OnGoBack()
    {
        if (isPopup)
            mainMenu.ClosePopup();
        else if (goBackPanel != MenuPanel.None)
            mainMenu.ShowPanel(goBackPanel);
    }

    /// <summary>
    /// On losing focus, the current selection is stored so it comes back when focus returns. The
    /// back button is never stored, so focus returns to one of the panel's own controls.
    /// </summary>
    virtual public void SetFocus(bool hasFocus)
    {
        this.hasFocus = hasFocus;

        if (hasFocus)
            mainMenu.SetSelectedGameObject(selected);
        else if (mainMenu.currentSelectedGameObject != null && mainMenu.currentSelectedGameObject != mainMenu.backButtonScript.gameObject)
            selected = mainMenu.currentSelectedGameObject;
    }

    /// <summary>
    /// Sets the internal menu panel state. This is not the state of the GameObject itself but a higher level
    /// definition of the panel state.
    /// </summary>
    /// <param name="newState"></param>
    virtual public void SetPanelState(PanelState newState)
    {
        state = newState;
    }

    virtual protected void Update()
    {
        // Escape acts only for the focused panel, and only while input is unlocked and the back
        // button is active and interactable, the same rule that gates a click on it.
        if (Input.GetKeyDown(KeyCode.Escape) && mainMenu.IsCloseButtonEnabled && hasFocus)
        {
            OnGoBack();
        }
    }
}
