using UnityEngine;

namespace IxsaTia
{
    public static class RotateAroundPivotExtensions
    {
        // ReSharper disable once CheckNamespace
        /// <summary>
        /// This Extension uses the Quaternion Rotation to match the result of rotating 'Point' around 'Pivot'. This Function is essentally the mathematical equivalent of Rotating an object in 3 dimensional space.
        /// This works well for rotating objects not at Vector3.Zero, because the .RotateAroundPivot Method will maintain the correct position after rotation.
        /// </summary>
        public static Vector3 RotateAroundPivot(this Vector3 Point, Vector3 Pivot, Quaternion Angle)
        {
            // Shifts to the pivot, rotates, then shifts back: (1,0,0) rotated 90 degrees about Y
            // around the origin gives (0,0,-1).
            return Angle * (Point - Pivot) + Pivot;
        }
        /// <summary>
        /// This Extension uses the Euler To Quaternion conversion to allow different types of mathematical Rotation inputs. This works similarly to the Quaternion method, except is a valid input for Euler Rotation. Nothing else but the math is different.
        /// </summary>
        public static Vector3 RotateAroundPivot(this Vector3 Point, Vector3 Pivot, Vector3 Euler)
        {
            return RotateAroundPivot(Point, Pivot, Quaternion.Euler(Euler));
        }

        // ReSharper disable once CheckNamespace
        /// <summary>
        /// This Extension uses the Quaternion Rotation to match the result of rotating 'Point' around 'Pivot'. This Function is essentally the mathematical equivalent of Rotating an object in 3 dimensional space.
        /// This works well for rotating objects not at Vector3.Zero, because the .RotateAroundPivot Method will maintain the correct position after rotation.
        /// </summary>
        public static void RotateAroundPivot(this Transform Me, Vector3 Pivot, Quaternion Angle)
        {
            // Only the position moves. The transform's own rotation is left unchanged, unlike
            // Transform.RotateAround.
            Me.position = RotateAroundPivot(Me.position, Pivot, Angle);
        }
        /// <summary>
        /// This Extension uses the Euler To Quaternion conversion to allow different types of mathematical Rotation inputs. This works similarly to the Quaternion method, except is a valid input for Euler Rotation. Nothing else but the math is different.
        /// </summary>
        public static void RotateAroundPivot(this Transform Me, Vector3 Pivot, Vector3 Euler)
        {
            // The Euler angles are in degrees, as Quaternion.Euler expects.
            Me.position = RotateAroundPivot(Me.position, Pivot, Quaternion.Euler(Euler));
        }
    }
}
