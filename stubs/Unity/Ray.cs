// Stand-in for the game engine's API (see README): keeps values, does the math, renders nothing.
namespace UnityEngine
{
    public struct Ray
    {
        internal readonly Vector3 Origin;
        internal readonly Vector3 Direction;

        internal Ray(Vector3 origin, Vector3 direction)
        {
            Origin = origin;
            Direction = direction.Normalized;
        }
    }

    public struct RaycastHit
    {
        internal float Distance;

        public Collider collider { get; internal set; }
    }
}
