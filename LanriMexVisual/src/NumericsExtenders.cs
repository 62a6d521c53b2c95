/*
 * Copies vectors and rotations field by field between System.Numerics and UnityEngine structs.
 * Vectors convert both ways, while quaternions convert only from System.Numerics to Unity.
 */
using System.Numerics;



public static class NumericsExtenders
{

    public static UnityEngine.Vector3 ToUnityVector3(this Vector3 Pt)
    {
        // The local struct is filled one field at a time, so every field must be assigned before
        // it can be returned.
        UnityEngine.Vector3 me;
        me.x = Pt.X;
        me.y = Pt.Y;
        me.z = Pt.Z;
        return me;
    }
    public static Vector3 ToNumericsVector3(this UnityEngine.Vector3 Pt)
    {
        Vector3 me;
        me.X = Pt.x;
        me.Y = Pt.y;
        me.Z = Pt.z;
        return me;
    }

    public static UnityEngine.Quaternion ToUnityQuaternion(this Quaternion Rot)
    {
        UnityEngine.Quaternion me;
        me.x = Rot.X;
        me.y = Rot.Y;
        me.z = Rot.Z;
        me.w = Rot.W;
        return me;
    }
}
