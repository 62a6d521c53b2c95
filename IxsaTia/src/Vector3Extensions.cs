using UnityEngine;

namespace IxsaTia
{
    public static class Vector3Extensions
    {
        // ReSharper disable once CheckNamespace
        /// <summary>
        /// returns a vec3 with x, y, and z
        /// </summary>
        public static Vector3 CreateVector3(float x, float y, float z)
        {
            Vector3 vec;
            vec.x = x;
            vec.y = y;
            vec.z = z;
            return vec;
        }

        public static Vector3 ShrinkBy(this Vector3 Me, float ShrinkAmount, float Min)
        {
            return new Vector3(ShrinkBy(Me.x, ShrinkAmount, Min), ShrinkBy(Me.y, ShrinkAmount, Min), ShrinkBy(Me.z, ShrinkAmount, Min));
        }

        /// <summary>
        /// A value already at or below Min is returned unchanged and never raised: (5, 3, 4) gives
        /// 4, and (3, 1, 4) gives 3.
        /// </summary>
        public static float ShrinkBy(float value, float ShrinkBy, float Min)
        {
            if (value <= Min) return value; //don't shrink below min
            float newValue = value - ShrinkBy;
            if (newValue < Min) return Min; //don't go below min
            return newValue;
        }

        public static Vector3 GetInverse(this Vector3 vector)
        {
            // A zero component gives infinity, since float division does not throw.
            return new Vector3(1.0f / vector.x, 1.0f / vector.y, 1.0f / vector.z);
        }

        public static bool IsAlignedWith(this Vector3 vector, Vector3 other)
        {
            float v = Vector3.Dot(vector, other);
            // True only when the dot product is within 0.0001 of 1. For unit vectors that means
            // the same direction, while (2,0,0) with (1,0,0) gives 2 and returns false.
            return Mathf.Abs(v - 1.0f) < 0.0001f;
        }

        // ReSharper disable once CheckNamespace
        /// <summary>
        /// Determines if a point in world space is inside a triangle.
        /// </summary>
        public static bool IsInsideTriangle(this Vector3 point, Vector3[] trianglePoints)
        {
            // Needs at least three points. The normal comes from the same points, so the test
            // works for either winding.
            Vector3 AB = trianglePoints[1] - trianglePoints[0];
            Vector3 AC = trianglePoints[2] - trianglePoints[0];
            Vector3 normal = Vector3.Cross(AB, AC);

            // For each edge of the triangle, check if the point is on the inside or outside
            // using the cross product and dot product to determine if it's on the correct side
            // of the edge.
            for (int i = 0; i < 3; i++)
            {
                Vector3 edge = trianglePoints[(i + 1) % 3] - trianglePoints[i];
                Vector3 edgeNormal = Vector3.Cross(edge, normal);
                Vector3 _normal = point - trianglePoints[i];
                // A point exactly on an edge gives 0 and counts as inside. Only the edge planes
                // are tested, so a point above or below the triangle's plane but within its
                // outline also passes.
                float d_product = Vector3.Dot(edgeNormal, _normal);
                if (d_product > 0)
                    return false; // If any edge test fails, the point is outside the triangle.
            }
            return true; // Triangle Passes All tests, therefore the point had to be inside.
        }

        /// <summary>
        /// Moves the vector3 on the XZ plane along the given direction by the offset, clamped to the bound.
        /// </summary>
        public static Vector3 Move(this Vector3 current, Vector3 dir, float offset, Rect bound)
        {
            //about almost anything we do in this line is ignore the Y axis
            dir.y = 0f;
            // A vertical or zero dir normalizes to zero, so the point does not move. The Y of
            // current is never changed.
            dir.Normalize();
            dir *= offset;
            current += dir;

            current.x = Mathf.Clamp(current.x, bound.xMin, bound.xMax);
            // The bound's y range limits world Z.
            current.z = Mathf.Clamp(current.z, bound.yMin, bound.yMax);

            return current;
        }

    }
} 
