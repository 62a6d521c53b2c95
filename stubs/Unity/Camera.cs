// Stand-in for the game engine's API (see README): keeps values, does the math, renders nothing.
namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2
    }

    /// <summary>
    /// A perspective camera looking along its transform's forward (z) axis, with a vertical field
    /// of view in degrees and the screen's pixel size. Viewport points run 0..1 from the lower
    /// left; their z is the distance along forward.
    /// </summary>
    public class Camera : Behaviour
    {
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }
        public float aspect { get { return (float)pixelWidth / pixelHeight; } }

        /// <summary>The first enabled camera of an active object (no object is tagged "MainCamera" here).</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in GameObject.Scene)
                {
                    if (!go.activeInHierarchy)
                        continue;
                    Camera cam = go.GetComponent<Camera>();
                    if (cam != null && cam.enabled)
                        return cam;
                }
                return null;
            }
        }

        private float HalfHeight { get { return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 local = Quaternion.Inverse(t.rotation) * (position - t.position);
            float h = HalfHeight * local.z, w = h * aspect;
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
            return new Vector3((viewport.x - 0.5f) * 2f * h * aspect, (viewport.y - 0.5f) * 2f * h, 1f);
        }
    }
}
