using System;
using System.Collections.Generic;
using UnityEngine;

// A 3D text: its text laid out as one quad per glyph of its bitmap font (a BMFont definition, FontStore).
// Without a font it only keeps its text.
[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class SpriteText : MonoBehaviour
{
	public enum Anchor
	{
		UpperLeft,
		UpperCenter,
		UpperRight,
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		LowerLeft,
		LowerCenter,
		LowerRight
	}

	public string Text
	{
		get
		{
			return this.text;
		}
		set
		{
			this.text = value ?? string.Empty;
			this.LayoutText();
		}
	}

	private void Start()
	{
		this.LayoutText();
	}

	// One quad per glyph: lines split at '\n', kerning applied, the block placed by anchor and its lines aligned
	// to the anchor's side. characterSize is the height of a line in local units.
	private void LayoutText()
	{
		SpriteFont spriteFont = FontStore.GetFont(this.font);
		MeshFilter filter = base.GetComponent<MeshFilter>();
		if (spriteFont == null || filter == null || spriteFont.lineHeight <= 0)
		{
			return;
		}

		string[] lines = (this.text ?? string.Empty).Split('\n');
		float scale = this.characterSize / (float)spriteFont.lineHeight;
		float lineStep = (float)spriteFont.lineHeight * this.lineSpacing;
		float totalHeight = lineStep * (float)(lines.Length - 1) + (float)spriteFont.lineHeight;
		int column = (int)this.anchor % 3;
		int row = (int)this.anchor / 3;
		float top = (row == 0) ? 0f : ((row == 1) ? (totalHeight / 2f) : totalHeight);

		List<Vector3> vertices = new List<Vector3>();
		List<Vector2> uvs = new List<Vector2>();
		List<Color> colors = new List<Color>();
		List<int> triangles = new List<int>();

		for (int n = 0; n < lines.Length; n++)
		{
			string line = lines[n];
			float width = SpriteText.LineWidth(spriteFont, line);
			float x = (column == 0) ? 0f : ((column == 1) ? (-width / 2f) : -width);
			float y = top - lineStep * (float)n;
			bool hasPrev = false;
			char prev = '\0';
			for (int i = 0; i < line.Length; i++)
			{
				SpriteChar sc = spriteFont.GetSpriteChar(line[i]);
				if (sc == null)
				{
					continue;
				}
				if (hasPrev)
				{
					x += sc.GetKerning(prev);
				}
				float left = x + sc.xOffset;
				float right = left + spriteFont.GetCharWidth(sc);
				float glyphTop = y - sc.yOffset;
				float glyphBottom = glyphTop - spriteFont.GetCharHeight(sc);

				int first = vertices.Count;
				vertices.Add(new Vector3(left, glyphTop, 0f) * scale);
				vertices.Add(new Vector3(right, glyphTop, 0f) * scale);
				vertices.Add(new Vector3(right, glyphBottom, 0f) * scale);
				vertices.Add(new Vector3(left, glyphBottom, 0f) * scale);
				uvs.Add(new Vector2(sc.UVs.xMin, sc.UVs.yMax));
				uvs.Add(new Vector2(sc.UVs.xMax, sc.UVs.yMax));
				uvs.Add(new Vector2(sc.UVs.xMax, sc.UVs.yMin));
				uvs.Add(new Vector2(sc.UVs.xMin, sc.UVs.yMin));
				for (int k = 0; k < 4; k++)
				{
					colors.Add(this.color);
				}
				triangles.Add(first);
				triangles.Add(first + 1);
				triangles.Add(first + 2);
				triangles.Add(first + 2);
				triangles.Add(first + 3);
				triangles.Add(first);

				x += sc.xAdvance;
				prev = line[i];
				hasPrev = true;
			}
		}

		Mesh mesh = filter.mesh;
		if (mesh == null)
		{
			mesh = new Mesh();
			filter.mesh = mesh;
		}
		mesh.triangles = new int[0];
		mesh.vertices = vertices.ToArray();
		mesh.uv = uvs.ToArray();
		mesh.colors = colors.ToArray();
		mesh.triangles = triangles.ToArray();
		mesh.RecalculateBounds();
	}

	// The advance of a line in the font's pixels, kerning included.
	private static float LineWidth(SpriteFont spriteFont, string line)
	{
		float width = 0f;
		bool hasPrev = false;
		char prev = '\0';
		for (int i = 0; i < line.Length; i++)
		{
			SpriteChar sc = spriteFont.GetSpriteChar(line[i]);
			if (sc == null)
			{
				continue;
			}
			if (hasPrev)
			{
				width += sc.GetKerning(prev);
			}
			width += sc.xAdvance;
			prev = line[i];
			hasPrev = true;
		}
		return width;
	}

	[SerializeField]
	private string text = string.Empty;

	public TextAsset font;

	public float characterSize = 1f;

	public float lineSpacing = 1f;

	public SpriteText.Anchor anchor = SpriteText.Anchor.MiddleCenter;

	public Color color = Color.white;
}
