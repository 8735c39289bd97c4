using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

// A bitmap font read from an AngelCode BMFont text definition:
//   common lineHeight=32 base=26 scaleW=256 scaleH=256 ...
//   char id=65 x=10 y=20 width=18 height=22 xoffset=0 yoffset=4 xadvance=17 ...
//   kerning first=65 second=86 amount=-2
// Sizes and offsets stay in the definition's pixels; UVs are fractions of the texture, bottom-left origin.
public class SpriteFont
{
	public SpriteFont(TextAsset fontDef)
	{
		this.fontDef = fontDef;
		this.Load(fontDef.text);
	}

	public SpriteChar GetSpriteChar(char ch)
	{
		SpriteChar result;
		this.chars.TryGetValue(ch, out result);
		return result;
	}

	// The glyph's size in the definition's pixels.
	public float GetCharWidth(SpriteChar sc)
	{
		return sc.UVs.width * (float)this.texWidth;
	}

	public float GetCharHeight(SpriteChar sc)
	{
		return sc.UVs.height * (float)this.texHeight;
	}

	private void Load(string definition)
	{
		List<string> tags = new List<string>();
		List<Dictionary<string, string>> lines = new List<Dictionary<string, string>>();
		string[] rows = definition.Split('\n');
		for (int i = 0; i < rows.Length; i++)
		{
			string tag;
			Dictionary<string, string> values = SpriteFont.ParseLine(rows[i].Trim(), out tag);
			if (tag.Length > 0)
			{
				tags.Add(tag);
				lines.Add(values);
			}
		}

		for (int i = 0; i < tags.Count; i++)
		{
			if (tags[i] == "common")
			{
				this.lineHeight = SpriteFont.GetInt(lines[i], "lineHeight");
				this.baseHeight = SpriteFont.GetInt(lines[i], "base");
				this.texWidth = SpriteFont.GetInt(lines[i], "scaleW");
				this.texHeight = SpriteFont.GetInt(lines[i], "scaleH");
			}
		}

		for (int i = 0; i < tags.Count; i++)
		{
			if (tags[i] != "char")
			{
				continue;
			}
			int id = SpriteFont.GetInt(lines[i], "id");
			if (id < 0 || id > (int)char.MaxValue)
			{
				continue;
			}
			SpriteChar sc = new SpriteChar();
			sc.id = id;
			float x = (float)SpriteFont.GetInt(lines[i], "x");
			float y = (float)SpriteFont.GetInt(lines[i], "y");
			float w = (float)SpriteFont.GetInt(lines[i], "width");
			float h = (float)SpriteFont.GetInt(lines[i], "height");
			if (this.texWidth > 0 && this.texHeight > 0)
			{
				sc.UVs = new Rect(x / (float)this.texWidth, 1f - (y + h) / (float)this.texHeight, w / (float)this.texWidth, h / (float)this.texHeight);
			}
			sc.xOffset = (float)SpriteFont.GetInt(lines[i], "xoffset");
			sc.yOffset = (float)SpriteFont.GetInt(lines[i], "yoffset");
			sc.xAdvance = (float)SpriteFont.GetInt(lines[i], "xadvance");
			this.chars[(char)id] = sc;
		}

		for (int i = 0; i < tags.Count; i++)
		{
			if (tags[i] != "kerning")
			{
				continue;
			}
			int first = SpriteFont.GetInt(lines[i], "first");
			int second = SpriteFont.GetInt(lines[i], "second");
			float amount = (float)SpriteFont.GetInt(lines[i], "amount");
			SpriteChar sc;
			if (first < 0 || first > (int)char.MaxValue || second < 0 || second > (int)char.MaxValue || !this.chars.TryGetValue((char)second, out sc))
			{
				continue;
			}
			if (sc.kernings == null)
			{
				sc.kernings = new Dictionary<char, float>();
				sc.origKernings = new Dictionary<char, float>();
			}
			sc.kernings[(char)first] = amount;
			sc.origKernings[(char)first] = amount;
		}
	}

	// "char id=65 x=10 ..." into its tag ("char") and its key=value pairs; values may be quoted.
	private static Dictionary<string, string> ParseLine(string line, out string tag)
	{
		Dictionary<string, string> values = new Dictionary<string, string>();
		int i = 0;
		while (i < line.Length && !char.IsWhiteSpace(line[i]))
		{
			i++;
		}
		tag = line.Substring(0, i);
		while (i < line.Length)
		{
			while (i < line.Length && char.IsWhiteSpace(line[i]))
			{
				i++;
			}
			int keyStart = i;
			while (i < line.Length && line[i] != '=' && !char.IsWhiteSpace(line[i]))
			{
				i++;
			}
			string key = line.Substring(keyStart, i - keyStart);
			if (i >= line.Length || line[i] != '=')
			{
				continue;
			}
			i++;
			string value;
			if (i < line.Length && line[i] == '"')
			{
				int end = line.IndexOf('"', i + 1);
				if (end < 0)
				{
					end = line.Length;
				}
				value = line.Substring(i + 1, end - i - 1);
				i = end + 1;
			}
			else
			{
				int valueStart = i;
				while (i < line.Length && !char.IsWhiteSpace(line[i]))
				{
					i++;
				}
				value = line.Substring(valueStart, i - valueStart);
			}
			if (key.Length > 0)
			{
				values[key] = value;
			}
		}
		return values;
	}

	private static int GetInt(Dictionary<string, string> values, string key)
	{
		string text;
		int result;
		if (values.TryGetValue(key, out text) && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
		{
			return result;
		}
		return 0;
	}

	public TextAsset fontDef;

	public int lineHeight;

	public int baseHeight;

	public int texWidth;

	public int texHeight;

	private Dictionary<char, SpriteChar> chars = new Dictionary<char, SpriteChar>();
}
