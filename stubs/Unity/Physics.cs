// Stand-in for the game engine's API (see README): keeps values, does the math, renders nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal,
        Ignore,
        Collide
    }

    /// <summary>A set of layers as bits (bit n is layer n).</summary>
    public struct LayerMask
    {
        private static readonly List<string> names = new List<string>
        {
            "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null
        };

        private int m_Mask;

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int mask) { return new LayerMask { m_Mask = mask }; }

        /// <summary>The built-in layers have their usual numbers; any other name gets the next free number from 8, up to 31, then -1.</summary>
        public static int NameToLayer(string layerName)
        {
            int index = names.IndexOf(layerName);
            if (index >= 0)
                return index;
            if (string.IsNullOrEmpty(layerName) || names.Count > 31)
                return -1;
            names.Add(layerName);
            return names.Count - 1;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        /// <summary>
        /// The nearest hit, within maxDistance, on an enabled collider of an active object whose
        /// layer is in layerMask.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (GameObject go in GameObject.Scene)
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0)
                    continue;
                foreach (Component c in go.m_Components)
                {
                    if (c is Collider col && col.enabled && col.RayTest(ray, out float t) && t <= maxDistance && (!found || t < hitInfo.distance))
                    {
                        found = true;
                        hitInfo = new RaycastHit { collider = col, distance = t };
                    }
                }
            }
            return found;
        }

        /// <summary>The smallest t >= 0 where origin + t * dir meets the sphere, dir being a unit vector.</summary>
        internal static bool RaySphere(Ray ray, Vector3 center, float radius, out float t)
        {
            Vector3 oc = ray.origin - center;
            float b = Vector3.Dot(oc, ray.direction);
            float c = oc.sqrMagnitude - radius * radius;
            float disc = b * b - c;
            t = 0f;
            if (disc < 0f)
                return false;
            float root = Mathf.Sqrt(disc);
            t = -b - root;
            if (t < 0f)
                t = -b + root;
            if (t < 0f)
                return false;
            if (c <= 0f)
                t = 0f;
            return true;
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        /// <summary>The world-space box around the collider.</summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        public Vector3 ClosestPointOnBounds(Vector3 position) { return bounds.ClosestPoint(position); }

        /// <summary>The point of the collider nearest to position (position itself if inside).</summary>
        public virtual Vector3 ClosestPoint(Vector3 position) { return ClosestPointOnBounds(position); }

        internal virtual bool RayTest(Ray ray, out float t)
        {
            t = 0f;
            return false;
        }

        protected float MaxScale
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            }
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        private Vector3 WorldCenter { get { return transform.TransformPoint(center); } }
        private float WorldRadius { get { return radius * MaxScale; } }

        public override Bounds bounds { get { return new Bounds(WorldCenter, Vector3.one * (2f * WorldRadius)); } }

        public override Vector3 ClosestPoint(Vector3 position)
        {
            Vector3 d = position - WorldCenter;
            return d.magnitude <= WorldRadius ? position : WorldCenter + d.normalized * WorldRadius;
        }

        internal override bool RayTest(Ray ray, out float t)
        {
            return Physics.RaySphere(ray, WorldCenter, WorldRadius, out t);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                Vector3 e = size * 0.5f;
                var b = new Bounds(transform.TransformPoint(center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(transform.TransformPoint(center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
                return b;
            }
        }

        public override Vector3 ClosestPoint(Vector3 position)
        {
            Vector3 local = transform.InverseTransformPoint(position) - center;
            Vector3 e = size * 0.5f;
            local = Vector3.Max(-e, Vector3.Min(e, local));
            return transform.TransformPoint(local + center);
        }

        /// <summary>A slab test in the box's own space; t stays in world units because the local direction is not renormalised.</summary>
        internal override bool RayTest(Ray ray, out float t)
        {
            Vector3 o = transform.InverseTransformPoint(ray.origin) - center;
            Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - center - o;
            Vector3 e = size * 0.5f;
            float tMin = 0f, tMax = float.PositiveInfinity;
            t = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1E-9f)
                {
                    if (o[i] < -e[i] || o[i] > e[i])
                        return false;
                    continue;
                }
                float t1 = (-e[i] - o[i]) / d[i], t2 = (e[i] - o[i]) / d[i];
                tMin = Mathf.Max(tMin, Mathf.Min(t1, t2));
                tMax = Mathf.Min(tMax, Mathf.Max(t1, t2));
                if (tMin > tMax)
                    return false;
            }
            t = tMin;
            return true;
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;

        /// <summary>The axis the capsule lies along: 0 is x, 1 is y, 2 is z.</summary>
        public int direction { get; set; } = 1;

        /// <summary>The world-space ends of the inner segment and the world radius.</summary>
        private void Segment(out Vector3 a, out Vector3 b, out float r)
        {
            Vector3 s = transform.lossyScale;
            float along = Mathf.Abs(s[direction]);
            float across = Mathf.Max(Mathf.Abs(s[(direction + 1) % 3]), Mathf.Abs(s[(direction + 2) % 3]));
            r = radius * across;
            float half = Mathf.Max(0f, height * along * 0.5f - r);
            Vector3 axis = Vector3.zero;
            axis[direction] = 1f;
            Vector3 c = transform.TransformPoint(center);
            Vector3 dir = transform.TransformDirection(axis);
            a = c - dir * half;
            b = c + dir * half;
        }

        public override Bounds bounds
        {
            get
            {
                Segment(out Vector3 a, out Vector3 b, out float r);
                var box = new Bounds(a, Vector3.one * (2f * r));
                box.Encapsulate(new Bounds(b, Vector3.one * (2f * r)));
                return box;
            }
        }

        public override Vector3 ClosestPoint(Vector3 position)
        {
            Segment(out Vector3 a, out Vector3 b, out float r);
            Vector3 ab = b - a;
            float k = ab.sqrMagnitude < 1E-12f ? 0f : Mathf.Clamp01(Vector3.Dot(position - a, ab) / ab.sqrMagnitude);
            Vector3 onAxis = a + ab * k;
            Vector3 d = position - onAxis;
            return d.magnitude <= r ? position : onAxis + d.normalized * r;
        }

        /// <summary>The nearest of the hits on the two end spheres and on the cylinder between them.</summary>
        internal override bool RayTest(Ray ray, out float t)
        {
            Segment(out Vector3 a, out Vector3 b, out float r);
            bool hit = false;
            t = float.PositiveInfinity;
            if (Physics.RaySphere(ray, a, r, out float ta))
            {
                hit = true;
                t = ta;
            }
            if (Physics.RaySphere(ray, b, r, out float tb) && tb < t)
            {
                hit = true;
                t = tb;
            }
            Vector3 ab = b - a;
            float len = ab.magnitude;
            if (len > 1E-6f)
            {
                Vector3 axis = ab / len;
                Vector3 oc = ray.origin - a;
                Vector3 dPerp = ray.direction - axis * Vector3.Dot(ray.direction, axis);
                Vector3 oPerp = oc - axis * Vector3.Dot(oc, axis);
                float qa = dPerp.sqrMagnitude, qb = Vector3.Dot(oPerp, dPerp), qc = oPerp.sqrMagnitude - r * r;
                float disc = qb * qb - qa * qc;
                if (qa > 1E-12f && disc >= 0f)
                {
                    float root = Mathf.Sqrt(disc);
                    foreach (float tc in new[] { (-qb - root) / qa, (-qb + root) / qa })
                    {
                        float along = Vector3.Dot(oc + ray.direction * tc, axis);
                        if (tc >= 0f && along >= 0f && along <= len && tc < t)
                        {
                            hit = true;
                            t = qc <= 0f ? 0f : tc;
                            break;
                        }
                    }
                }
            }
            return hit;
        }
    }
}
