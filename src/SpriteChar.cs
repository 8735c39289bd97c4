/*
 * Holds one glyph's texture rectangle, placement offsets and advance, plus optional kerning tables
 * keyed by the preceding character.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SpriteChar
{
	public float GetKerning(char prevChar)
	{
		if (this.kernings == null)
		{
			return 0f;
		}
		// A missing entry leaves 0, so unlisted pairs get no kerning.
		float result = 0f;
		this.kernings.TryGetValue(prevChar, out result);
		return result;
	}

	public int id;

	public Rect UVs;

	public float xOffset;

	public float yOffset;

	public float xAdvance;

	[NonSerialized]
	public Dictionary<char, float> kernings;

	[NonSerialized]
	public Dictionary<char, float> origKernings;
}
