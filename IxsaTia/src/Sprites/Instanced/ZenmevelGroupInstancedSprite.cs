/*
 * Holds one sprite's transform and pixel-box data as plain fields, with no GameObject or renderer
 * of its own. SetDataFromZenmevelSprite compares sprite, scale and position with cached copies,
 * and rebuilds localMatrix only when scale or position really changed. A sprite change also sets
 * IsDirty and refreshes SpritePixelBox. CreateNewVirtualInstancedSprite takes its mesh and
 * material from the instanced sprite prefab.
 */
using UnityEngine;

namespace IxsaTia.Sprites.Instanced {
    public class ZenmevelGroupInstancedSprite {

        public static Color DefaultColor = Color.white;
        /// <summary>
        /// Sprite X, Y, width and height, refreshed whenever the sprite changes.
        /// </summary>
        public Vector4 SpritePixelBox = Vector4.zero;
        public Vector3 localScale = Mat.V3_One;
        public ZenmevelSprite lastSprite = null;
        /// <summary>
        /// Translation and scale only, with identity rotation; stays all zeros until a call changes
        /// scale or position.
        /// </summary>
        public Matrix4x4 localMatrix;
        private float lastScaleToUse = 1.0f;
        /// <summary>
        /// Starts far from typical positions, so a first call placed elsewhere counts as a change
        /// and builds the matrix.
        /// </summary>
        private Vector3 localPosition = new Vector3( 10000, 10000, 1000 );
        public int LastIndexForReference = -1;
        /// <summary>
        /// Only a flag here; nothing in this class shows or hides a renderer.
        /// </summary>
        public bool isVisibleRightNow = true;
        /// <summary>
        /// Set when the sprite changes; nothing in this class clears it.
        /// </summary>
        public bool IsDirty = true;
        public string Name;
        public Transform Parent;
        public Mesh   SharedMesh;
        public Material SharedMaterial;

        public void SetVisibilityOnRenderer( bool ShouldBeVisible ) {
            if ( isVisibleRightNow == ShouldBeVisible ) return;
            isVisibleRightNow = ShouldBeVisible;
        }
        /// <summary>
        /// Every call marks the sprite visible. Sprite must be non-null whenever it or ScaleToUse
        /// differs from the cached value, because its size is read then.
        /// </summary>
        public void SetDataFromZenmevelSprite( ZenmevelSprite Sprite, Vector3 LocalPostionInWorldParent, float ScaleToUse, float ExtraScaleToUseForTrim, bool ApplyTrimOffsets ) {
            this.SetVisibilityOnRenderer( true );
            
            bool didAnyUpdates = false;

            // Scale depends on the sprite's shape as well as the factor. The longer side keeps
            // ScaleToUse and the shorter side shrinks in proportion: a 200x100 sprite at 2 gives
            // (2, 1, 1), and a square sprite gives (2, 2, 1).
            if ( lastScaleToUse != ScaleToUse || lastSprite != Sprite ) {
                lastScaleToUse = ScaleToUse;
                Vector3 scale = new Vector3( ScaleToUse, ScaleToUse, 1 );
                if ( Sprite.Width > Sprite.Height ) {
                    scale.y *= (float)Sprite.Height / (float)Sprite.Width;
                } else if ( Sprite.Height > Sprite.Width ) {
                    scale.x *= (float)Sprite.Width / (float)Sprite.Height;
                }
                // Only a real change in the result counts, so a new sprite with the same shape
                // does not rebuild the matrix.
                if ( scale != localScale ) {
                    localScale = scale;
                    didAnyUpdates = true;
                }
            }

            // Must follow the scale block, which compares against the old lastSprite; updating it
            // first would hide the sprite change from that test.
            if ( lastSprite != Sprite ) {
                IsDirty = true;
                lastSprite = Sprite;
                SpritePixelBox = new Vector4( Sprite.X, Sprite.Y, Sprite.Width, Sprite.Height );
            }

            if ( localPosition != LocalPostionInWorldParent ) {
                localPosition = LocalPostionInWorldParent;
                didAnyUpdates = true;
            }
            
            // Built at most once per call, from the cached position and scale.
            if ( didAnyUpdates ) {
                localMatrix = Matrix4x4.TRS( localPosition, Quaternion.identity, localScale );
            }
        }

        /// <summary>
        /// No GameObject is instantiated. The prefab is read only for its shared mesh and material,
        /// which each sprite made here takes directly.
        /// </summary>
        public static ZenmevelGroupInstancedSprite CreateNewVirtualInstancedSprite( string Name, Transform Parent ) {
            GameObject prefab = ZenmevelSpriteManager.Instanced_SpritePrefab;
            MeshFilter filter = prefab.GetComponent<MeshFilter>();
            MeshRenderer mr = prefab.GetComponent<MeshRenderer>();

            ZenmevelGroupInstancedSprite returnObject = new ZenmevelGroupInstancedSprite();
            returnObject.Parent = Parent;
            returnObject.Name = Name;
            returnObject.SharedMesh = filter.sharedMesh;
            returnObject.SharedMaterial = mr.sharedMaterial;
            return returnObject;
        }
    } //ZenmevelGroupInstancedSprite
}
