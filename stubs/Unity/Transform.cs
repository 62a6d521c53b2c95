// Stand-in for the game engine's API (see README): keeps values, does the math, renders nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Position, rotation and scale relative to the parent; the world values are composed through
    /// the parents (scale, then rotate, then move, at each level).
    /// </summary>
    public class Transform : Component
    {
        internal List<Transform> Children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;
        public int hierarchyCapacity { get; set; }

        private Transform parentTransform;

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public int childCount { get { return Children.Count; } }
        public Transform GetChild(int index) { return Children[index]; }

        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.TransformPoint(localPosition); }
            set { localPosition = parent == null ? value : parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parent == null ? localRotation : parent.rotation * localRotation; }
            set { localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
        }

        /// <summary>The local rotation in degrees, as Quaternion.Euler takes it (z first, then x, then y).</summary>
        public Vector3 localEulerAngles
        {
            get
            {
                Quaternion q = localRotation;
                float x = Mathf.Asin(Mathf.Clamp(2f * (q.w * q.x - q.y * q.z), -1f, 1f));
                float y = Mathf.Atan2(2f * (q.x * q.z + q.w * q.y), 1f - 2f * (q.x * q.x + q.y * q.y));
                float z = Mathf.Atan2(2f * (q.x * q.y + q.w * q.z), 1f - 2f * (q.x * q.x + q.z * q.z));
                return new Vector3(x, y, z) / Mathf.Deg2Rad;
            }
            set { localRotation = Quaternion.Euler(value); }
        }

        private Vector3 LossyScale
        {
            get { return parent == null ? localScale : Vector3.Scale(parent.LossyScale, localScale); }
        }

        public Vector3 up { get { return rotation * Vector3.up; } }

        internal Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = localRotation * Vector3.Scale(localScale, point) + localPosition;
            return parent == null ? p : parent.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 p = parent == null ? point : parent.InverseTransformPoint(point);
            p = Quaternion.Inverse(localRotation) * (p - localPosition);
            return new Vector3(p.x / localScale.x, p.y / localScale.y, p.z / localScale.z);
        }

        public void SetParent(Transform parent) { SetParent(parent, true); }

        /// <summary>With worldPositionStays the world position, rotation and (roughly) scale are kept; otherwise the local ones.</summary>
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == this.parent)
                return;
            Vector3 pos = position, scale = LossyScale;
            Quaternion rot = rotation;
            Attach(parent);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = parent == null ? Vector3.one : parent.LossyScale;
                localScale = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
            }
            gameObject.RefreshActivation();
        }

        /// <summary>Moves this transform under parent, with no other change.</summary>
        internal void Attach(Transform parent)
        {
            parentTransform?.Children.Remove(this);
            parentTransform = parent;
            parent?.Children.Add(this);
        }

        /// <summary>A copy with no parent and no children yet.</summary>
        internal override Object CloneAsset()
        {
            Transform copy = (Transform)base.CloneAsset();
            copy.parentTransform = null;
            copy.Children = new List<Transform>();
            return copy;
        }

        /// <summary>The child of that name.</summary>
        public Transform Find(string n)
        {
            return Children.Find(child => child.name == n);
        }

        public void Rotate(Vector3 eulers) { localRotation = localRotation * Quaternion.Euler(eulers); }

        public void Rotate(Vector3 axis, float angle) { localRotation = localRotation * Quaternion.AngleAxis(angle, axis); }

        public void LookAt(Vector3 worldPosition)
        {
            Vector3 forward = worldPosition - position;
            if (forward.SqrMagnitude > 1E-10f)
                rotation = Quaternion.LookRotation(forward, Vector3.up);
        }
    }
}
