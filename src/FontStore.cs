/*
 * Caches one SpriteFont per font definition asset, matched by reference. GetFont returns the
 * cached entry or builds and appends a new one; outside play mode it rebuilds the cached entry on
 * every lookup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class FontStore
{
	public static SpriteFont GetFont(TextAsset fontDef)
	{
		if (fontDef == null)
		{
			return null;
		}
		for (int i = 0; i < FontStore.fonts.Length; i++)
		{
			if (FontStore.fonts[i].fontDef == fontDef)
			{
				if (!Application.isPlaying)
				{
					FontStore.fonts[i] = new SpriteFont(fontDef);
				}
				return FontStore.fonts[i];
			}
		}
		SpriteFont f = new SpriteFont(fontDef);
		FontStore.AddFont(f);
		return f;
	}

	private static void AddFont(SpriteFont f)
	{
		// Grows the array by exactly one slot per new font, copying every existing entry.
		SpriteFont[] newFonts = new SpriteFont[FontStore.fonts.Length + 1];
		FontStore.fonts.CopyTo(newFonts, 0);
		newFonts[FontStore.fonts.Length] = f;
		FontStore.fonts = newFonts;
	}

	private static SpriteFont[] fonts = new SpriteFont[0];
}
