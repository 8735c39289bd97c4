using System;
using UnityEngine;

// A bitmap font, known to FontStore by its definition asset.
public class SpriteFont
{
	public SpriteFont(TextAsset fontDef)
	{
		this.fontDef = fontDef;
	}

	public TextAsset fontDef;
}
