/*
 * Holds a texture atlas as a ScriptableObject: the atlas texture, its material and a list of
 * frames, each with its pixel rectangle on the atlas, packing flags, trimmed source rectangle and
 * four UV corners. ImportAtlas stores its inputs, binds the texture to the material and calls
 * Reimport. CreateSpriteObject turns one frame into a child GameObject with a Sprite component and
 * a quad mesh. It reads the frame's textureRect for size and its uvRect array, which
 * RecalculateUVRect must have filled beforehand. ParseFrameName normalises raw names, and
 * FindSpriteIndexByName finds a frame by exact name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
[Serializable]
public class SpriteAsset : ScriptableObject
{
    public string designation;
    public string path;
    public Texture2D texture;

    public Material material;
    public TextAsset description;

    public List<SpriteAssetFrame> frames;
    public List<SpriteAssetEvent> events;

    public Vector2 commonSize = Vector2.zero;
    public bool useOriginalFrameNames = false;

    public void ImportAtlas(string name, string path, TextAsset description, Texture2D texture, Material material)
    {
        this.designation = name;
        this.path = path;
        this.description = description;
        this.texture = texture;
        this.material = material;
        // The atlas goes onto the shared material, so every sprite mesh built with this material
        // samples it; a null material throws here.
        this.material.mainTexture = this.texture;
        Reimport();
    }

    /// <summary>
    /// Builds a child object for frames[frameIdx], scaled by sizePercent, so the quad is the
    /// frame's pixel width and height times sizePercent in local units; frameIdx must be a valid
    /// index.
    /// </summary>
    public void CreateSpriteObject(int frameIdx, float sizePercent, Transform parent)
    {
        GameObject go = new GameObject(frames[frameIdx].name);
        Transform tr = go.transform;
        tr.parent = parent;

        tr.localPosition = Vector3.zero;
        tr.localRotation = Quaternion.identity;
        tr.localScale = Vector3.one;

        Vector3 localOffset = Vector3.zero;
        // The offset puts the trimmed sprite where its centre lay in the untrimmed source image,
        // with y flipped because source rects count downward. E.g. xMin 10, width 20 gives x 20;
        // sourceSize.y 100, yMin 10, height 20 gives y = 100 - 10 - 10 = 80.
        localOffset.x = frames[frameIdx].spriteSouceUvRect.xMin + frames[frameIdx].spriteSouceUvRect.width/2f;
        localOffset.y = frames[frameIdx].sourceSize.y - frames[frameIdx].spriteSouceUvRect.yMin - frames[frameIdx].spriteSouceUvRect.height/2f;

        // The offset uses the same factor as the vertices, so position and size stay in
        // proportion.
        localOffset *= sizePercent;
        tr.localPosition = localOffset;

        Sprite sprite = go.AddComponent( typeof( Sprite ) ) as Sprite;

        sprite.spriteAsset = this;
        sprite.frame = frames[frameIdx];
        sprite.frameIdx = frameIdx;
        sprite.sizePercent = sizePercent;

        Mesh me = new Mesh();

        Rect r = frames[ frameIdx ].textureRect;

        // Quad centred on the origin, with corners top-left, top-right, bottom-right, bottom-left,
        // matching uvRect[0..3] from RecalculateUVRect. E.g. a 64x32 frame gives x ±32 and y ±16
        // before scaling.
        Vector3[] verts = new Vector3[4] {
        new Vector3( r.width/-2f, r.height/2f, 0f), new Vector3(r.width/2f, r.height/2f, 0f ),
        new Vector3( r.width/2f, r.height/-2f, 0f), new Vector3( r.width/-2f, r.height/-2f, 0f ) };

        for ( int i = 0; i < verts.Length; i++ )
            verts[i] *= sizePercent;

        // Two triangles, 0-1-2 and 2-3-0, cover the quad with clockwise winding, which Unity
        // treats as front-facing.
        int[] tris = new int[6] { 0, 1, 2, 2, 3, 0 };

        // Vertices and UVs are copied into the Sprite's own arrays, which must hold at least four
        // entries. The mesh then takes its vertex array from the Sprite.
        for ( int i = 0; i < verts.Length; i++ )
            sprite.meshVertices[i] = verts[i];
        // uvRect is null until RecalculateUVRect runs, so this loop needs that call first.
        for ( int i = 0; i < frames[ frameIdx ].uvRect.Length; i++ )
            sprite.meshUvs[i] = frames[ frameIdx ].uvRect[i];
        me.vertices = sprite.meshVertices;
        me.triangles = tris;
        Vector2[] uvs = sprite.meshUvs;
        // The same UVs go to both the primary and the secondary UV channel.
        me.uv = me.uv2 = uvs;
        me.uv2 = uvs;
        me.RecalculateBounds();
        me.RecalculateNormals();
        ( go.GetComponent( typeof( MeshFilter ) ) as MeshFilter ).mesh = me;
        ( go.GetComponent( typeof( MeshRenderer ) ) as MeshRenderer ).material = this.material;

        // Wake is called only after the frame data, mesh and material are all assigned.
        sprite.Wake();
    }

    /// <summary>
    /// Linear search with exact, case-sensitive matching; returns the first matching index, or -1
    /// when nothing matches or frames is empty.
    /// </summary>
    public int FindSpriteIndexByName(string name)
    {
        for (int i=0; i < this.frames.Count; i++)
        {
            if (this.frames[i].name.Equals(name))
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>
    /// Parallel tables: a character at index i of plChars maps to engChars[i], so both must keep
    /// the same length and order.
    /// </summary>
    static char[] plChars = {'ą', 'ć', 'ę', 'ł', 'ń', 'ó', 'ś', 'ź', 'ż', 'Ą', 'Ć', 'Ę', 'Ł', 'Ń', 'Ó', 'Ś', 'Ź', 'Ż'};
    static char[] engChars = {'a', 'c', 'e', 'l', 'n', 'o', 's', 'z', 'z', 'A', 'C', 'E', 'L', 'N', 'O', 'S', 'Z', 'Z'};

    /// <summary>
    /// Each run of whitespace becomes one underscore, listed Polish letters become ASCII, and
    /// ".png" or ".PNG" is removed anywhere in the string. E.g. "Łódź  pod.png" gives "Lodz_pod";
    /// mixed-case ".Png" stays.
    /// </summary>
    public static string ParseFrameName(string name)
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        bool wasSpace = false;
        for(int i=0; i<name.Length; i++)
        {
            if(Char.IsWhiteSpace(name[i]))
            {
                if(!wasSpace)
                {
                    sb.Append('_');
                    wasSpace = true;
                }
            }
            else
            {
                int charIdx = Array.IndexOf(plChars, name[i]);
                if(charIdx >= 0)
                {
                    sb.Append(engChars[charIdx]);
                }
                else
                {
                    sb.Append(name[i]);
                }
                wasSpace = false;
            }
        }
        return sb.ToString().Replace(".png", string.Empty).Replace(".PNG", string.Empty);
    }

    public void Reimport() {}

    private void FindSpriteObjects() {}

}

[Serializable]
public partial class SpriteAssetFrame
{
    public string name;
    public Rect textureRect;
    public Vector2[] uvRect;
    public bool rotated;
    public bool trimmed;
    public Rect spriteSouceUvRect;
    public Vector2 sourceSize;

    /// <summary>
    /// Builds a frame from description strings: rects go through SetRect, and each flag is true
    /// only for the exact text "true". uvRect stays null until RecalculateUVRect is called.
    /// </summary>
    public SpriteAssetFrame(string _name, string _frame, string _rotated, string _trimmed, string _spriteSourceFrame, string _sourceSize)
    {
        SetName(_name);
        SetRect(ref this.textureRect, _frame);
        SetFlag(ref this.rotated, _rotated);
        SetFlag(ref this.trimmed, _trimmed);
        SetRect(ref this.spriteSouceUvRect, _spriteSourceFrame);
        SetSourceSize(_sourceSize);
    }
    
    private void SetName(string text)
    {
        this.name = text;
    }

    private void SetFlag(ref bool flag, string text)
    {
        // Any other text, such as "True" or "1", yields false.
        flag = text.Equals("true");
    }

    /// <summary>
    /// Cuts the width from three characters after the first 'w' up to two before the first 'h', and
    /// the height from three after 'h' up to '}'. E.g. {"w":64,"h":32} gives 64 and 32. float.Parse
    /// follows the current culture.
    /// </summary>
    private void SetSourceSize(string text)
    {
        var xPos = text.Substring(text.IndexOf('w')+3, text.IndexOf('h') - text.IndexOf('w')-5);
        var yPos = text.Substring(text.IndexOf('h')+3, text.IndexOf('}') - text.IndexOf('h')-3);
        this.sourceSize.x = float.Parse(xPos);
        this.sourceSize.y = float.Parse(yPos);
    }

    /// <summary>
    /// Converts textureRect, whose y counts down from the top, into four UVs normalised to 0..1
    /// with y counting up, in quad corner order. E.g. an unrotated rect at 0,0 of size 64x32 on a
    /// 256x256 texture gives top 256 and bottom 224, so corner 0 is (0, 1) and corner 2 is (0.25,
    /// 0.875).
    /// </summary>
    public void RecalculateUVRect(int textureWidth, int textureHeight)
    {
        float left = 0f;
        float top =  0f;

        float right = 0f;
        float bottom = 0f;

        this.uvRect = new Vector2[4];

        if(!this.rotated)
        {
           left = this.textureRect.xMin;
           top = textureHeight - this.textureRect.yMin;

           right = this.textureRect.xMax;
           bottom = textureHeight - this.textureRect.yMax;
        }
        else
        {
           left = this.textureRect.xMin;
           top = textureHeight - this.textureRect.yMin;

           right = this.textureRect.xMin + this.textureRect.height;
           bottom =  textureHeight - (this.textureRect.yMin + this.textureRect.width);
        }

        if(!this.rotated)
        {
            this.uvRect[0] = new Vector2(left, top);
            this.uvRect[1] = new Vector2(right, top);
            this.uvRect[2] = new Vector2(right, bottom);
            this.uvRect[3] = new Vector2(left, bottom);
        }
        else
        {
            // The corner order is shifted by one step, so the quad's top-left takes the
            // footprint's top-right, undoing the packing rotation.
            this.uvRect[0] = new Vector2(right, top);
            this.uvRect[1] = new Vector2(right, bottom);
            this.uvRect[2] = new Vector2(left, bottom);
            this.uvRect[3] = new Vector2(left, top);
        }

        // Division normalises to 0..1; a zero texture width or height yields infinities or NaN.
        for(int i=0; i < this.uvRect.Length; i++)
        {
            this.uvRect[i].x /= textureWidth;
            this.uvRect[i].y /= textureHeight;
        }
    }
}

[Serializable]
public class SpriteAssetEvent
{

}
