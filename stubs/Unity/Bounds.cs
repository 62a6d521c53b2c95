// Stand-in for the game engine's API (see README): keeps values, does the math, renders nothing.
namespace UnityEngine
{
    /// <summary>An axis-aligned box kept as its lowest and highest corners.</summary>
    public struct Bounds
    {
        private Vector3 min;
        private Vector3 max;

        public Vector3 size { get { return max - min; } }

        public void SetMinMax(Vector3 min, Vector3 max)
        {
            this.min = min;
            this.max = max;
        }

        public bool Contains(Vector3 point)
        {
            return point.x >= min.x && point.x <= max.x && point.y >= min.y && point.y <= max.y && point.z >= min.z && point.z <= max.z;
        }

        public void Encapsulate(Bounds bounds) { SetMinMax(Vector3.Min(min, bounds.min), Vector3.Max(max, bounds.max)); }

        internal Vector3 ClosestPoint(Vector3 point) { return Vector3.Max(min, Vector3.Min(max, point)); }
    }
}
