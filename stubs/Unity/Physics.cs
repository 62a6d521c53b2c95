// Stand-in for the game engine's API (see README): keeps values, does the math, renders nothing.
namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        Collide
    }

    /// <summary>A set of layers as bits (bit n is layer n).</summary>
    public struct LayerMask
    {
        private int bits;

        public static implicit operator int(LayerMask mask) { return mask.bits; }
        public static implicit operator LayerMask(int bits) { return new LayerMask { bits = bits }; }

        /// <summary>No layer has a name here (the game sets layers by number), so every name gives -1.</summary>
        public static int NameToLayer(string layerName) { return -1; }
    }

    public static class Physics
    {
        /// <summary>Every layer.</summary>
        public const int DefaultRaycastLayers = ~0;

        /// <summary>
        /// The nearest hit, within maxDistance, on an enabled collider of an active object whose
        /// layer is in layerMask.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (GameObject go in GameObject.Scene)
            {
                if (!go.ActiveInHierarchy || (layerMask & (1 << go.layer)) == 0)
                    continue;
                foreach (Component c in go.Components)
                {
                    if (c is Collider col && col.enabled && col.RayTest(ray, out float t) && t <= maxDistance && (!found || t < hitInfo.Distance))
                    {
                        found = true;
                        hitInfo = new RaycastHit { collider = col, Distance = t };
                    }
                }
            }
            return found;
        }
    }

    /// <summary>
    /// A collider is a point at its transform's position, except a box (BoxCollider), which rays
    /// can hit.
    /// </summary>
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        /// <summary>The world-space box around the collider.</summary>
        public Bounds bounds
        {
            get
            {
                Bounds box = new Bounds();
                box.SetMinMax(transform.position, transform.position);
                return box;
            }
        }

        public Vector3 ClosestPointOnBounds(Vector3 position) { return bounds.ClosestPoint(position); }

        /// <summary>The point of the collider nearest to position.</summary>
        public Vector3 ClosestPoint(Vector3 position) { return ClosestPointOnBounds(position); }

        internal virtual bool RayTest(Ray ray, out float t)
        {
            t = 0f;
            return false;
        }
    }

    public class SphereCollider : Collider
    {
    }

    /// <summary>A unit box around its transform's position, in the transform's space.</summary>
    public class BoxCollider : Collider
    {
        /// <summary>A slab test in the box's own space; t stays in world units because the local direction is not renormalised.</summary>
        internal override bool RayTest(Ray ray, out float t)
        {
            Vector3 o = transform.InverseTransformPoint(ray.Origin);
            Vector3 d = transform.InverseTransformPoint(ray.Origin + ray.Direction) - o;
            float tMin = 0f, tMax = float.PositiveInfinity;
            t = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1E-9f)
                {
                    if (Mathf.Abs(o[i]) > 0.5f)
                        return false;
                    continue;
                }
                float t1 = (-0.5f - o[i]) / d[i], t2 = (0.5f - o[i]) / d[i];
                tMin = Mathf.Max(tMin, Mathf.Min(t1, t2));
                tMax = Mathf.Min(tMax, Mathf.Max(t1, t2));
                if (tMin > tMax)
                    return false;
            }
            t = tMin;
            return true;
        }
    }

    /// <summary>Keeps its shape; it sits on the link layer, which no raycast looks at.</summary>
    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; }
        public float height { get; set; }
        public int direction { get; set; }
    }
}
