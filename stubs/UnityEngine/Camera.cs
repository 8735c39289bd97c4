// Stand-in for Unity's Camera (projection between world and screen, no rendering) and the 3D/2D colliders with
// Physics.Raycast against their boxes.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public sealed class Camera : Behaviour {
        public bool orthographic;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public float farClipPlane = 1000f;
        public float depth;
        public int cullingMask = -1;
        public Color backgroundColor = Color.black;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        [NonSerialized] float fixedAspect = -1f;

        public static Camera main {
            get {
                foreach (Camera c in allCameras) if (c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        public static Camera[] allCameras {
            get {
                List<Camera> list = new List<Camera>();
                foreach (Camera c in Engine.AllComponents<Camera>()) {
                    if (c.isActiveAndEnabled) list.Add(c);
                }
                list.Sort((a, b) => a.depth.CompareTo(b.depth));
                return list.ToArray();
            }
        }

        public static int allCameraCount { get { return allCameras.Length; } }

        public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); } }

        public float aspect {
            get { return fixedAspect > 0f ? fixedAspect : pixelRect.height > 0f ? pixelRect.width / pixelRect.height : 1f; }
            set { fixedAspect = value; }
        }

        public void ResetAspect() { fixedAspect = -1f; }

        Vector2 Extent(float viewDepth) {
            float h = orthographic ? orthographicSize : viewDepth * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
            return new Vector2(h * aspect, h);
        }

        public Vector3 WorldToScreenPoint(Vector3 position) {
            Vector3 v = transform.InverseTransformPoint(position);
            Vector2 e = Extent(v.z);
            Rect px = pixelRect;
            float nx = e.x != 0f ? v.x / e.x : 0f, ny = e.y != 0f ? v.y / e.y : 0f;
            return new Vector3(px.x + (nx + 1f) * 0.5f * px.width, px.y + (ny + 1f) * 0.5f * px.height, v.z);
        }

        public Ray ScreenPointToRay(Vector3 position) {
            Rect px = pixelRect;
            float nx = (position.x - px.x) / px.width * 2f - 1f, ny = (position.y - px.y) / px.height * 2f - 1f;
            if (orthographic) {
                Vector2 e = Extent(0f);
                return new Ray(transform.TransformPoint(new Vector3(nx * e.x, ny * e.y, 0f)), transform.forward);
            }
            Vector2 unit = Extent(1f);
            Vector3 dir = transform.rotation * new Vector3(nx * unit.x, ny * unit.y, 1f);
            return new Ray(transform.position, dir);
        }
    }

    public class Collider : Component {
        public bool enabled = true;

        /// <summary>The box in the collider's local space.</summary>
        internal virtual Bounds LocalBox { get { return new Bounds(Vector3.zero, Vector3.one); } }

        public Bounds bounds {
            get {
                Bounds local = LocalBox;
                Matrix4x4 m = transform.localToWorldMatrix;
                Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
                for (int i = 0; i < 8; i++) {
                    Vector3 corner = local.center + Vector3.Scale(local.extents, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                    Vector3 w = m.MultiplyPoint(corner);
                    min = new Vector3(Mathf.Min(min.x, w.x), Mathf.Min(min.y, w.y), Mathf.Min(min.z, w.z));
                    max = new Vector3(Mathf.Max(max.x, w.x), Mathf.Max(max.y, w.y), Mathf.Max(max.z, w.z));
                }
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }
    }

    public sealed class BoxCollider : Collider {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override Bounds LocalBox { get { return new Bounds(center, size); } }
    }

    public class Collider2D : Behaviour { }

    public sealed class BoxCollider2D : Collider2D {
        public Vector2 size = Vector2.one;
    }

    public struct RaycastHit {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public static class Physics {
        public const int DefaultRaycastLayers = -5;

        public static bool Raycast(Ray ray, out RaycastHit hit) { return Raycast(ray, out hit, Mathf.Infinity, DefaultRaycastLayers); }

        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) { return Raycast(ray, out hit, maxDistance, DefaultRaycastLayers); }

        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask) {
            RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask);
            hit = hits.Length > 0 ? hits[0] : new RaycastHit();
            return hits.Length > 0;
        }

        /// <summary>Every enabled collider of an active object on the mask that the ray meets, nearest first.</summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask) {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in Engine.AllComponents<Collider>()) {
                if (!c.enabled || !c.gameObject.activeInHierarchy || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float distance;
                if (c.bounds.IntersectRay(ray, out distance) && distance <= maxDistance) {
                    hits.Add(new RaycastHit { collider = c, distance = distance, point = ray.GetPoint(distance) });
                }
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }
    }

    public struct LayerMask {
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        int m_Mask;

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int mask) { return new LayerMask { m_Mask = mask }; }

        public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }

    }
}
