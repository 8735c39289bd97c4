/*
 * Sprite button driven by BroadcastCollider input phases. A press selects it and records real
 * time. On release, Click fires at once only if MINIMUM_BUTTON_TIME has passed. Otherwise the
 * button waits, and Update fires Click once that time is reached, so each click shows the pressed
 * frame for at least 0.3 s. Losing focus cancels the press without a click, and regaining focus
 * after a press began selects it again.
 */
using UnityEngine;

public class Button : MonoBehaviour {

    /// <summary>
    /// Sprite frame numbers for each colour, normal and active.
    /// </summary>
    public const int VIOLETT_NORMAL = 24;
    public const int VIOLETT_ACTIVE = 35;
    public const int RED_NORMAL = 30;
    public const int RED_ACTIVE = 40;
    public const int YELLOW_NORMAL = 32;
    public const int YELLOW_ACTIVE = 42;
    public const int GREEN_NORMAL = 28;
    public const int GREEN_ACTIVE = 37;
    public const int BLUE_NORMAL = 30;
    public const int BLUE_ACTIVE = 33;

    /// <summary>
    /// Normal and active pairs for violet, red, yellow and green. The eight entries cover
    /// buttonType values 0 to 3 in GetButtonFrame.
    /// </summary>
    public static int[] button_index = new int[] { VIOLETT_NORMAL, VIOLETT_ACTIVE, RED_NORMAL, RED_ACTIVE, YELLOW_NORMAL, YELLOW_ACTIVE, GREEN_NORMAL, GREEN_ACTIVE };

    public event ClickEventHandler Click;

    public void OnClick(Button source)
    {
        if (Click != null)
        {
            Click(source);
        }
    }

#region VARIABLES
    public BroadcastCollider bcollider;
    public Sprite sprite;
    public SpriteText text;

    public ButtonType buttonType = ButtonType.Red;

    public float selectedScale = 0.9f;
    public float normalScale = 1.0f;

	public const float MINIMUM_BUTTON_TIME = 0.3f;

	/// <summary>
	/// Remembers that a press began on this button, so focus coming back while still held selects
	/// it again.
	/// </summary>
	private bool _beganSend = false;
	/// <summary>
	/// While waiting, all input is ignored until Update fires the deferred click.
	/// </summary>
	private bool _waiting = false;
	private float timeCur = 0;
	
	protected bool _pressed = false;

#endregion

	void Start () {

        bcollider.Input += bcollider_Input;
	
	}

    private void bcollider_Input(InputPhase inputPhase, BroadcastCollider broadcastCollider)
    {
		if(_waiting)
		{
			return;
		}
		
        if (_pressed == false && ((inputPhase == InputPhase.InputBegan) || (inputPhase == InputPhase.InputFocusOn && _beganSend == true) ))
        {
			_beganSend = true;
		    _pressed = true;

            SetSelected(true);
			
			// Real time ignores timeScale, so a paused or slowed game does not stretch the minimum
			// press time.
			timeCur = Time.realtimeSinceStartup;
        }
		
        if (inputPhase == InputPhase.InputEnded || inputPhase == InputPhase.InputFocusOff)
        {
            if (_pressed == true)
            {
            	_pressed = false;
				
				if(inputPhase == InputPhase.InputEnded)
				{
					// Example: pressed at 5.0 and released at 5.1 is only 0.1 s, so the button
					// waits, and Update clicks once more than 0.3 s have passed, after 5.3.
					if(Time.realtimeSinceStartup  - timeCur > MINIMUM_BUTTON_TIME)
					{
		                SetSelected(false);
		                _beganSend = false;
                        OnClick(this);
					}
					else if(inputPhase == InputPhase.InputEnded)
					{
                        _waiting = true;
					}
				}
				else
				{
					// Focus leaving deselects without a click. _beganSend stays set, so coming
					// back re-selects the button.
					SetSelected(false);
				}
            }
        }
    }
	
	void Update()
	{
		if(_waiting)
		{
            if (Time.realtimeSinceStartup - timeCur > MINIMUM_BUTTON_TIME)
            {
                _waiting = false;

                SetSelected(false);
                _beganSend = false;
                this.OnClick(this);
            }
		}
	}

    public int GetButtonFrame(bool selected)
    {
        // Example: a buttonType value of 2 with selected true reads index 5, which is
        // YELLOW_ACTIVE (42).
        return button_index[((int)buttonType * 2) + (selected ? 1 : 0)];
    }

    public virtual void SetSelected(bool selected)
    {
        if (selected)
        {
            sprite.ChangeFrame(GetButtonFrame(selected));
            text.transform.localScale = Vector3.one * selectedScale;
        }
        else
        {
            sprite.ChangeFrame(GetButtonFrame(selected));
            text.transform.localScale = Vector3.one* normalScale;
        }
    }
}
