using System;
using UnityEngine;

// A mesh sprite: one quad showing one frame of its SpriteAsset (SpriteAsset.CreateSpriteObject makes them),
// which can be switched to another frame and clipped as a progress bar.
[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class Sprite : MonoBehaviour
{
    // The direction a progress bar grows in as its value goes from 0 to 1.
    public enum ProgressDirection
    {
        Left,
        Right,
        Top,
        Bottom
    }

    public SpriteAsset spriteAsset;
    public SpriteAssetFrame frame = new SpriteAssetFrame();
    public int frameIdx = 0;
    public float sizePercent = 1f;

    // The quad as the mesh has it: top-left, top-right, bottom-right, bottom-left.
    public Vector3[] meshVertices = new Vector3[4];
    public Vector2[] meshUvs = new Vector2[4];

    // The fraction of the frame shown in each direction, indexed by ProgressDirection.
    public float[] progressBar = new float[4] { 1f, 1f, 1f, 1f };

    // Where the quad sits from the transform (ChangeFrame2), and the trim offset of the frame it was made with.
    [SerializeField] private Vector3 quadOffset = Vector3.zero;
    [SerializeField] private Vector3 originOffset = Vector3.zero;
    [SerializeField] private bool hasOrigin = false;

    // Called once the sprite's asset, frame and mesh are set (SpriteAsset.CreateSpriteObject).
    public void Wake()
    {
        this.originOffset = FrameOffset(this.frame);
        this.hasOrigin = true;
    }

    // Shows frame index of the sprite asset, centered on the transform.
    public void ChangeFrame(int index)
    {
        this.frameIdx = index;
        if (this.spriteAsset == null || this.spriteAsset.frames == null)
        {
            return;
        }
        this.frame = this.spriteAsset.frames[index];
        this.quadOffset = Vector3.zero;
        UpdateMesh();
    }

    // Shows frame index moved by offset. Unless centered, the frame also keeps its place in its untrimmed
    // source image, relative to the frame the sprite was made with, so the frames of an animation line up.
    public void ChangeFrame2(int index, Vector3 offset, bool centered)
    {
        this.frameIdx = index;
        if (this.spriteAsset == null || this.spriteAsset.frames == null)
        {
            return;
        }
        if (!this.hasOrigin)
        {
            this.originOffset = FrameOffset(this.frame);
            this.hasOrigin = true;
        }
        this.frame = this.spriteAsset.frames[index];
        this.quadOffset = offset;
        if (!centered)
        {
            this.quadOffset += FrameOffset(this.frame) - this.originOffset;
        }
        UpdateMesh();
    }

    // Shows value (0..1) of the frame, growing in direction; the other directions keep their values.
    public void ProgressBar(ProgressDirection direction, float value)
    {
        this.progressBar[(int)direction] = Mathf.Clamp01(value);
        UpdateMesh();
    }

    // The center of the frame's trimmed image from the bottom-left corner of its source image, as
    // SpriteAsset.CreateSpriteObject places it.
    private Vector3 FrameOffset(SpriteAssetFrame f)
    {
        if (f == null)
        {
            return Vector3.zero;
        }
        Vector3 offset = Vector3.zero;
        offset.x = f.spriteSouceUvRect.xMin + f.spriteSouceUvRect.width / 2f;
        offset.y = f.sourceSize.y - f.spriteSouceUvRect.yMin - f.spriteSouceUvRect.height / 2f;
        return offset * this.sizePercent;
    }

    // Rebuilds the quad from the frame, its offset and the progress values, and hands it to the mesh.
    private void UpdateMesh()
    {
        float width = 0f;
        float height = 0f;
        Vector2[] uvs = null;
        if (this.frame != null)
        {
            width = this.frame.textureRect.width * this.sizePercent;
            height = this.frame.textureRect.height * this.sizePercent;
            uvs = this.frame.uvRect;
        }

        float left = 1f - this.progressBar[(int)ProgressDirection.Left];
        float right = this.progressBar[(int)ProgressDirection.Right];
        float bottom = 1f - this.progressBar[(int)ProgressDirection.Bottom];
        float top = this.progressBar[(int)ProgressDirection.Top];
        right = Mathf.Max(left, right);
        top = Mathf.Max(bottom, top);

        // corners as fractions of the frame, from its bottom-left: top-left, top-right, bottom-right, bottom-left
        Vector2[] corners = new Vector2[4] {
            new Vector2(left, top), new Vector2(right, top),
            new Vector2(right, bottom), new Vector2(left, bottom) };

        for (int i = 0; i < 4; i++)
        {
            Vector2 c = corners[i];
            this.meshVertices[i] = new Vector3((c.x - 0.5f) * width, (c.y - 0.5f) * height, 0f) + this.quadOffset;
            if (uvs != null && uvs.Length == 4)
            {
                // uvRect holds the frame's corners in the same order as the vertices
                Vector2 topUv = Vector2.Lerp(uvs[0], uvs[1], c.x);
                Vector2 bottomUv = Vector2.Lerp(uvs[3], uvs[2], c.x);
                this.meshUvs[i] = Vector2.Lerp(bottomUv, topUv, c.y);
            }
            else
            {
                this.meshUvs[i] = Vector2.zero;
            }
        }

        MeshFilter filter = GetComponent<MeshFilter>();
        if (filter == null)
        {
            return;
        }
        Mesh me = filter.mesh;
        if (me == null)
        {
            me = new Mesh();
            filter.mesh = me;
        }
        me.vertices = (Vector3[])this.meshVertices.Clone();
        me.triangles = new int[6] { 0, 1, 2, 2, 3, 0 };
        me.uv = (Vector2[])this.meshUvs.Clone();
        me.uv2 = (Vector2[])this.meshUvs.Clone();
        me.RecalculateBounds();
    }
}
