// Stand-in for the game engine's API (see README): keeps values, does the math, renders nothing.
namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox,
        SolidColor
    }

    /// <summary>
    /// A perspective camera looking along its transform's forward (z) axis, 60 degrees high, over
    /// the screen's pixels; it sees from 1 to 10000 ahead, past either camera's farthest zoom.
    /// Viewport points run 0..1 from the lower left; their z is the distance along forward.
    /// </summary>
    public class Camera : Behaviour
    {
        private const float FieldOfView = 60f;

        public CameraClearFlags clearFlags { get; set; }
        public float nearClipPlane { get { return 1f; } }
        public float farClipPlane { get { return 10000f; } }
        public int pixelWidth { get { return Screen.Width; } }
        public int pixelHeight { get { return Screen.height; } }
        private float Aspect { get { return (float)pixelWidth / pixelHeight; } }

        /// <summary>The first enabled camera of an active object (no object is tagged "MainCamera" here).</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in GameObject.Scene)
                {
                    if (!go.ActiveInHierarchy)
                        continue;
                    Camera cam = go.GetComponent<Camera>();
                    if (cam != null && cam.enabled)
                        return cam;
                }
                return null;
            }
        }

        private float HalfHeight { get { return Mathf.Tan(FieldOfView * 0.5f * Mathf.Deg2Rad); } }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 local = Quaternion.Inverse(t.rotation) * (position - t.position);
            float h = HalfHeight * local.z, w = h * Aspect;
            return new Vector3(0.5f + 0.5f * local.x / w, 0.5f + 0.5f * local.y / h, local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }

        /// <summary>The ray from the near plane through the screen point (pixels, from the lower left).</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 local = ViewportDirection(new Vector3(position.x / pixelWidth, position.y / pixelHeight, 0f));
            Quaternion rot = transform.rotation;
            return new Ray(transform.position + rot * local * nearClipPlane, rot * local);
        }

        /// <summary>The local direction through a viewport point, scaled so its z is 1.</summary>
        private Vector3 ViewportDirection(Vector3 viewport)
        {
            float h = HalfHeight;
            return new Vector3((viewport.x - 0.5f) * 2f * h * Aspect, (viewport.y - 0.5f) * 2f * h, 1f);
        }
    }
}
