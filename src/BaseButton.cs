/*
 * Lays out a six-part button in both edit and play mode. ResizeButton places the left and right
 * caps and sets the width of the centre piece, once for the main layer and once for the shadow
 * layer. ApplyColor tints the three shadow parts with backgroundColor. Both do nothing unless
 * exactly six parts are assigned.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class BaseButton : MonoBehaviour 
{
	public RectTransform[] buttonParts;
	public float width = 2.0f;
	public Color backgroundColor;
	public Text text;
	public UnityEngine.UI.Button button;
	public bool autoResize = false;
	
	void Awake()
	{
		if(button == null)
		{
			button = GetComponent<UnityEngine.UI.Button>();
		}
	}
	
	/// <summary>
	/// Lets the layout be run from the inspector using the width field.
	/// </summary>
	[ContextMenu("Resize")]
	public void Resize()
	{
		ResizeButton(width);
	}
	
	protected void ResizeButton(float width)
	{
		// Expected order is 0 to 2 for the main left, right and centre parts, and 3 to 5 for the
		// shadow left, right and centre parts.
		if(buttonParts.Length != (2 + 2 + 2))
		{
			return;
		}
		
		// Widths under 1 are raised to 1.
		if(width < 1.0f)
			width = 1.0f;
		
		var halfWidth = width*0.5f;
		// Main caps sit 0.05 further out than the shadow caps. Example: width 2 puts the main caps
		// at ±1.05 and the shadow caps at ±1.0, with centre widths of 1.75 and 1.8.
		var halfButtonOffRightWidth = halfWidth + 0.05f;
		var halfButtonOffWidth = halfWidth;
		var buttonWidth = width;
		
		//BUTTON OFFS
		//Left
		var tmplpos = buttonParts[0].localPosition;
		tmplpos.x = -halfButtonOffRightWidth;
		buttonParts[0].localPosition = tmplpos;
		
		//Right
		tmplpos = buttonParts[1].localPosition;
		tmplpos.x = halfButtonOffRightWidth;
		buttonParts[1].localPosition = tmplpos;
		
		//Center
		var tmpsd = buttonParts[2].sizeDelta;
		tmpsd.x = buttonWidth - 0.25f;
		buttonParts[2].sizeDelta = tmpsd;
		
		//BUTTON OFFS SHADOWS
		//Left
		tmplpos = buttonParts[3].localPosition;
		tmplpos.x = -halfButtonOffWidth;
		buttonParts[3].localPosition = tmplpos;
		
		//Right
		tmplpos = buttonParts[4].localPosition;
		tmplpos.x = halfButtonOffWidth;
		buttonParts[4].localPosition = tmplpos;

		//Center
		tmpsd = buttonParts[5].sizeDelta;
		tmpsd.x = buttonWidth - 0.2f;
		buttonParts[5].sizeDelta = tmpsd;
	}
	
	void Update () 
	{
	}
	
	void ApplyColor()
	{
		if(buttonParts.Length != (2 + 2 + 2))
		{
			return;
		}
		
		var color = backgroundColor;
		
		// Parts 3 to 5 must each carry an Image component.
		buttonParts[3].GetComponent<Image>().color = color;
		buttonParts[4].GetComponent<Image>().color = color;
		buttonParts[5].GetComponent<Image>().color = color;
	}
}
