using UnityEngine;

namespace IxsaTia
{
    public static class TransformExtensions
    {
        /// <summary>
        /// Destroys all children of the given transform
        /// </summary>

        public static void DestroyAnyChildren(this Transform transform)
        {
            int childCount = transform.childCount;
            for (int i = 0; i < childCount; ++i)
            {
                // Object.Destroy takes effect at the end of the frame, so the children stay in
                // place and GetChild(i) keeps matching the count read above.
                Object.Destroy(transform.GetChild(i).gameObject);
            }
        }

        /// <summary>
        /// Sets position, scale and rotation of the given transform to default
        /// </summary>
        public static void SetDefaultTRS(this Transform transform)
        {
            // Resets local values only, relative to the current parent.
            transform.localScale = Mat.V3_One;
            transform.localPosition = Mat.V3_Zero;
            transform.localRotation = Mat.Quater_Ident;
        }

        /// <summary>
        /// Sets position and rotation of the given transform to default and sets the scale
        /// </summary>
        public static void SetDefaultTRS(this Transform transform, Vector3 CustomScale)
        {
            transform.localScale = CustomScale;
            transform.localPosition = Mat.V3_Zero;
            transform.localRotation = Mat.Quater_Ident;
        }
    }
}
