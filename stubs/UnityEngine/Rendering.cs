// Stand-in for the engine's renderers and 3D/2D physics: Material, Renderer, SpriteRenderer
// (sprite, colour, sorting as plain data; the screen dump reads them), box colliders, and
// Physics.Raycast against the active, enabled BoxColliders/BoxCollider2Ds along a ray.
using System;
using System.Linq;
using StandIns;

namespace UnityEngine
{
    public class Material : Object
    {
        internal Material() { }
    }

    public class Renderer : Component
    {
        bool enabledFlag = true;
        public bool enabled { get { return enabledFlag; } set { enabledFlag = value; } }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        /// <summary>
        /// Gives a zero-size box at the position, unlike Unity, whose bounds enclose the rendered
        /// geometry.
        /// </summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;
        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }

        // The sprite's extent in the world: its rect in units around its pivot, through the transform.
        public override Bounds bounds
        {
            get
            {
                if (m_Sprite == null) return new Bounds(transform.position, Vector3.zero);
                Rect r = m_Sprite.rect;
                float ppu = m_Sprite.pixelsPerUnit;
                Vector3 a = transform.TransformPoint(new Vector3(-m_Sprite.pivot.x / ppu, -m_Sprite.pivot.y / ppu));
                Vector3 b = transform.TransformPoint(new Vector3((r.width - m_Sprite.pivot.x) / ppu, (r.height - m_Sprite.pivot.y) / ppu));
                var bounds = new Bounds(a, Vector3.zero);
                bounds.Encapsulate(b);
                return bounds;
            }
        }
    }

    public class Collider : Component
    {
        bool enabledFlag = true;
        public bool enabled { get { return enabledFlag; } set { enabledFlag = value; } }
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        public override Bounds bounds
        {
            get
            {
                // Only two opposite corners go through the transform, so under rotation this box
                // can be smaller than the box Unity gives around the whole rotated collider.
                var b = new Bounds(transform.TransformPoint(center - size * 0.5f), Vector3.zero);
                b.Encapsulate(transform.TransformPoint(center + size * 0.5f));
                return b;
            }
        }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public override Bounds bounds
        {
            get
            {
                var b = new Bounds(transform.TransformPoint(offset - size * 0.5f), Vector3.zero);
                b.Encapsulate(transform.TransformPoint(offset + size * 0.5f));
                return b;
            }
        }
    }

    public struct RaycastHit
    {
        internal Component hitCollider;
        public Transform transform { get { return hitCollider == null ? null : hitCollider.transform; } }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance) { return Raycast(ray, out hit, maxDistance, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask)
        {
            float distance;
            var c = RaycastCollider(ray, maxDistance, layerMask, out distance);
            hit = new RaycastHit { hitCollider = c, distance = distance, point = ray.GetPoint(distance) };
            return c != null;
        }

        internal static Component RaycastCollider(Ray ray, float maxDistance)
        {
            float d;
            return RaycastCollider(ray, maxDistance, DefaultRaycastLayers, out d);
        }

        // The nearest box along the ray (a 2D box is a flat box at its object's depth).
        static Component RaycastCollider(Ray ray, float maxDistance, int layerMask, out float distance)
        {
            Component best = null;
            distance = 0;
            foreach (var go in Engine.All.Where(g => g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0))
                foreach (var c in go.components)
                {
                    Bounds b;
                    // A BoxCollider2D is hit here too, and every other 3D collider shape is
                    // skipped; Unity's 3D raycast ignores 2D colliders.
                    if (c is BoxCollider && ((Collider)c).enabled) b = ((Collider)c).bounds;
                    else if (c is BoxCollider2D && ((Collider2D)c).enabled) b = ((Collider2D)c).bounds;
                    else continue;
                    float t;
                    if (Hits(ray, b, out t) && t <= maxDistance && (best == null || t < distance)) { best = c; distance = t; }
                }
            return best;
        }

        static bool Hits(Ray ray, Bounds b, out float t)
        {
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            Vector3 min = b.min, max = b.max;
            for (int i = 0; i < 3; i++)
            {
                float o = ray.origin[i], d = ray.direction[i];
                if (Math.Abs(d) < 1e-8f) { if (o < min[i] || o > max[i]) { t = 0; return false; } continue; }
                float t1 = (min[i] - o) / d, t2 = (max[i] - o) / d;
                tmin = Math.Max(tmin, Math.Min(t1, t2));
                tmax = Math.Min(tmax, Math.Max(t1, t2));
            }
            // A ray that starts inside a box hits it at distance 0, unlike Unity, which does not
            // detect colliders that contain the ray's origin.
            t = Math.Max(tmin, 0);
            return tmax >= tmin && tmax >= 0;
        }
    }

    public static class StaticBatchingUtility
    {
        /// <summary>
        /// Does nothing; Unity combines the objects' meshes.
        /// </summary>
        public static void Combine(GameObject[] gos, GameObject staticBatchRoot) { }
    }
}
