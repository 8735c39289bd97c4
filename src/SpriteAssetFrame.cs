using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

// The other half of SpriteAssetFrame (SpriteAsset.cs): reading a rectangle of the texture-packer description.
public partial class SpriteAssetFrame
{
    // A blank frame, as Unity's serializer makes for an empty [Serializable] field (and needs to copy one).
    public SpriteAssetFrame()
    {
        this.name = string.Empty;
        this.uvRect = new Vector2[0];
    }

    // text is a rectangle of the texture-packer description: {"x":0,"y":0,"w":64,"h":32}
    // (the same form SetSourceSize reads), or the plist form {{0,0},{64,32}}: x, y, width, height in pixels
    // from the texture's top-left corner.
    private void SetRect(ref Rect rect, string text)
    {
        Dictionary<char, float> named = new Dictionary<char, float>();
        List<float> numbers = new List<float>();

        int i = 0;
        while (i < text.Length)
        {
            char c = text[i];
            if (char.IsDigit(c) || c == '-' || c == '.')
            {
                int start = i;
                i++;
                while (i < text.Length && (char.IsDigit(text[i]) || text[i] == '.' || text[i] == 'e' || text[i] == 'E' || text[i] == '-' || text[i] == '+'))
                {
                    i++;
                }
                numbers.Add(float.Parse(text.Substring(start, i - start), NumberStyles.Float, CultureInfo.InvariantCulture));
                continue;
            }
            if (c == 'x' || c == 'y' || c == 'w' || c == 'h')
            {
                // a key: x, "x", x= or "x": followed by its number
                int j = i + 1;
                while (j < text.Length && (text[j] == '"' || text[j] == ' ' || text[j] == ':' || text[j] == '='))
                {
                    j++;
                }
                int start = j;
                while (j < text.Length && (char.IsDigit(text[j]) || text[j] == '.' || text[j] == '-' || text[j] == 'e' || text[j] == 'E' || text[j] == '+'))
                {
                    j++;
                }
                if (j > start)
                {
                    named[c] = float.Parse(text.Substring(start, j - start), NumberStyles.Float, CultureInfo.InvariantCulture);
                    i = j;
                    continue;
                }
            }
            i++;
        }

        float value;
        if (named.Count > 0)
        {
            rect.x = named.TryGetValue('x', out value) ? value : 0f;
            rect.y = named.TryGetValue('y', out value) ? value : 0f;
            rect.width = named.TryGetValue('w', out value) ? value : 0f;
            rect.height = named.TryGetValue('h', out value) ? value : 0f;
        }
        else
        {
            rect.x = numbers.Count > 0 ? numbers[0] : 0f;
            rect.y = numbers.Count > 1 ? numbers[1] : 0f;
            rect.width = numbers.Count > 2 ? numbers[2] : 0f;
            rect.height = numbers.Count > 3 ? numbers[3] : 0f;
        }
    }
}
