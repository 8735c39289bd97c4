using System;
using UnityEngine;

// A 3D text in the scene: it keeps the text it shows.
public class SpriteText : MonoBehaviour
{
	public string Text
	{
		get
		{
			return this.text;
		}
		set
		{
			this.text = value ?? string.Empty;
		}
	}

	[SerializeField]
	private string text = string.Empty;
}
