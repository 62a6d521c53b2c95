/*
 * Wraps a GameObject, created from the mesh render host prefab, that renders one mesh with one
 * material. SetRendererEnabled and SetMeshAndMaterialAndEnable run InitIfNeeded, which assigns an
 * ID and name, caches the MeshFilter and MeshRenderer, hides the renderer and moves the object to
 * the sprite layer. After that, mesh, material, enabled state, parent, position and rotation are
 * each written only when they differ from the cached values.
 */
using UnityEngine;

namespace IxsaTia.Sprites.MeshBased {
    public class ZenmevelSpriteMeshHost : MonoBehaviour {
        /// <summary>
        /// Taken from a shared counter on first init, starting at 1; it stays 0 until then.
        /// </summary>
        public int ID;

        //I believe this is assigned automatically anyhow, so not assigning this appropriately just creates confusing inspector values
        private MeshFilter filter;
        /// <summary>
        /// Overwritten by InitIfNeeded with this object's own MeshRenderer.
        /// </summary>
        public MeshRenderer rend;

        private Mesh priorMesh;
        private Material priorMat;

        /// <summary>
        /// Starts false, matching the hidden renderer after init, so SetRendererEnabled(false)
        /// before any init returns early without initializing.
        /// </summary>
        private bool wasEnabled = false;
        private bool hasInit = false;
        /// <summary>
        /// Runs once per host. The first host gets ID 1 and the name SpriteMeshHost1, and its
        /// renderer stays hidden until it is enabled.
        /// </summary>
        private void InitIfNeeded() {
            if ( hasInit ) return;
            hasInit = true;
            this.ID = ++LAST_ID_USED;
            this.name = "SpriteMeshHost" + ID;
            filter = this.GetComponent<MeshFilter>();
            rend = this.GetComponent<MeshRenderer>();
            rend.enabled = false;
            this.gameObject.layer = ZenmevelSpriteManager.LayerForSprites;
        }

        /// <summary>
        /// Shared by both positioning methods, with the parent cache starting null. A first call
        /// with a zero position and a null parent returns without touching the transform.
        /// </summary>
        private Vector3 lastPosition = Mat.V3_Zero;
        private Transform lastParent = null;
        public void SetRendererEnabled( bool Enabled ) {
            if ( wasEnabled == Enabled ) return;
            InitIfNeeded();
            wasEnabled = Enabled;
            rend.enabled = Enabled;
        }
        /// <summary>
        /// Mesh and material are assigned as shared assets only when they differ from the last ones
        /// set; the renderer is then enabled.
        /// </summary>
        public void SetMeshAndMaterialAndEnable( Mesh mesh, Material mat ) {
            InitIfNeeded();
            if ( mesh != priorMesh ) {
                filter.sharedMesh = mesh;
                priorMesh = mesh;
            }
            if ( mat != priorMat ) {
                rend.sharedMaterial = mat;
                priorMat = mat;
            }
            SetRendererEnabled( true );
        }
        /// <summary>
        /// The parent is set first, so the local position written next is relative to the new
        /// parent. Rotation is left untouched.
        /// </summary>
        public void SetLocalPostionAndParent( Transform Parent, Vector3 Pos ) {
            if ( lastPosition == Pos && lastParent == Parent ) return;
            lastPosition = Pos;
            lastParent = Parent;
            this.transform.parent = Parent;
            this.transform.localPosition = Pos;
        }
        private Vector3 lastRotationDegrees = Mat.V3_Zero;
        /// <summary>
        /// Euler angles (180, 0, 180), the same orientation as a half turn about Y.
        /// </summary>
        public static Vector3 ReversedRotation = new Vector3( 180, 0, 180 );
        /// <summary>
        /// Leaves the parent alone; passing the same position and rotation again does nothing.
        /// </summary>
        public void SetLocalPostionAndRotation( Vector3 Pos, Vector3 RotationDegrees ) {
            if ( lastPosition == Pos && lastRotationDegrees == RotationDegrees ) return;
            lastPosition = Pos;
            this.transform.localPosition = Pos;
            lastRotationDegrees = RotationDegrees;
            this.transform.localRotation = Quaternion.Euler( RotationDegrees );
        }

        /// <summary>
        /// Shared counter, so each host gets its own ID; pre-increment makes the first ID 1.
        /// </summary>
        private static int LAST_ID_USED = 0;
        /// <summary>
        /// Instantiates the prefab under Parent, resets its local transform, and adds this
        /// component rather than reading one from the prefab; init waits for the first enabling
        /// call.
        /// </summary>
        public static ZenmevelSpriteMeshHost CreateNewRenderHost( Transform Parent ) {
            GameObject newGO = UnityEngine.GameObject.Instantiate( ZenmevelSpriteManager.MeshBased_RenderHostPrefab, Parent );
            newGO.transform.SetDefaultTRS();
            ZenmevelSpriteMeshHost host = newGO.AddComponent<ZenmevelSpriteMeshHost>();
            return host;
        }
    } //ZenmevelSpriteMeshHost
}
