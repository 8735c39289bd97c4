/*
 * A UI Button that reports clicks and visual state changes to a CharacterSelectScene, passing
 * itself and its figure, and plays its click sound through Saver.
 */
using UnityEngine.UI;

public class UIButtonBase : UnityEngine.UI.Button
{
    public CharacterSelectScene characterSelect;
    public Enums.Figure figure;
    public Image head;
    public Enums.SFX sfxClick;

    protected override void Awake()
    {
        base.Awake();
        this.onClick.AddListener(this.OnClicked);
    }

    public void OnClicked()
    {
        this.characterSelect.OnPressed( this );
        Saver.Instance.PlaySFX( sfxClick );
    }

    /// <summary>
    /// Replaces the base transition without calling it, so no colour or sprite transition runs;
    /// Pressed and any other state trigger no callback.
    /// </summary>
    protected override void DoStateTransition (SelectionState state, bool instant)
    {
        switch (state)
        {
            case SelectionState.Normal: this.characterSelect.OnButtonNormal( this, this.figure); break;
            case SelectionState.Highlighted: this.characterSelect.OnButtonHighlighted( this, this.figure);  break;
            case SelectionState.Disabled: this.characterSelect.OnDisabled( this, this.figure ); break;
        }
    }
}
