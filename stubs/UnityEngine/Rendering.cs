// Stand-in for Unity's renderers, materials, meshes, textures and assets. There is no GPU: each keeps what is
// set on it, so the scripts read back the colors, materials and textures they set.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine {
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public sealed class Texture2D : Texture {
        [NonSerialized] byte[] data;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap) {
            this.width = width;
            this.height = height;
            data = new byte[width * height * 4];
        }

        public void LoadRawTextureData(byte[] raw) { data = (byte[])raw.Clone(); }

        public void Apply() { }
    }

    public class Material : Object {
        public Color color = Color.white;
        public Texture mainTexture;

        public Material() { }

        public Material(Material source) {
            color = source.color;
            mainTexture = source.mainTexture;
            name = source.name;
        }
    }

    public class Renderer : Component {
        public bool enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];
        [NonSerialized] bool instanced;

        public Material sharedMaterial {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { m_Materials = new[] { value }; instanced = false; }
        }

        /// <summary>As in Unity, the first access makes this renderer's own copies of its materials.</summary>
        public Material material {
            get { return materials.Length > 0 ? m_Materials[0] : null; }
            set { m_Materials = new[] { value }; instanced = true; }
        }

        public Material[] materials {
            get {
                if (!instanced) {
                    for (int i = 0; i < m_Materials.Length; i++) {
                        if (m_Materials[i] != null) m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
                    }
                    instanced = true;
                }
                return (Material[])m_Materials.Clone();
            }
            set { m_Materials = (Material[])value.Clone(); instanced = true; }
        }

        public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }

        public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }

    }

    public class MeshRenderer : Renderer { }

    public sealed class LineRenderer : Renderer {
    }

    public sealed class TrailRenderer : Renderer {
        public float time;
    }

    public sealed class ParticleEmitter : Component {
        public bool emit;
        public bool enabled = true;
    }

    public sealed class LensFlare : Behaviour {
        public float brightness;
        public Color color = Color.white;
    }

    public sealed class Mesh : Object {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
        public Vector2[] uv = new Vector2[0];
        public Vector2[] uv2 = new Vector2[0];
        public Bounds bounds;

        public void RecalculateBounds() {
            if (vertices.Length == 0) {
                bounds = new Bounds();
                return;
            }
            Vector3 min = vertices[0], max = vertices[0];
            foreach (Vector3 v in vertices) {
                min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
                max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
            }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        public void RecalculateNormals() { }
    }

    public sealed class MeshFilter : Component {
        public Mesh sharedMesh;

        public Mesh mesh {
            get { return sharedMesh; }
            set { sharedMesh = value; }
        }
    }

    public sealed class Sprite : Object {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) {
            return new Sprite { texture = texture, rect = rect, name = texture == null ? "Sprite" : texture.name };
        }
    }

    public sealed class TextAsset : Object {
        readonly string content;

        public TextAsset() : this(string.Empty) { }

        public TextAsset(string text) { content = text ?? string.Empty; }

        public string text { get { return content; } }

        public byte[] bytes { get { return Encoding.UTF8.GetBytes(content); } }
    }

    public class ScriptableObject : Object {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)Activator.CreateInstance(typeof(T)); }
    }

    [Serializable]
    public class Gradient {
        public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };

        public Color Evaluate(float time) {
            if (colorKeys.Length == 0) return Color.white;
            if (time <= colorKeys[0].time) return colorKeys[0].color;
            for (int i = 1; i < colorKeys.Length; i++) {
                if (time <= colorKeys[i].time) {
                    GradientColorKey a = colorKeys[i - 1], b = colorKeys[i];
                    return Color.Lerp(a.color, b.color, Mathf.InverseLerp(a.time, b.time, time));
                }
            }
            return colorKeys[colorKeys.Length - 1].color;
        }
    }

    [Serializable]
    public struct GradientColorKey {
        public Color color;
        public float time;

        public GradientColorKey(Color color, float time) { this.color = color; this.time = time; }
    }
}
