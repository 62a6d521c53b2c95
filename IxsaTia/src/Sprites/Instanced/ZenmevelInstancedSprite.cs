/*
 * Drives one sprite as its own GameObject, instantiated from the shared instanced sprite prefab.
 * SetDataFromZenmevelSprite compares sprite, scale and position with cached copies and writes to
 * the transform only on a change. A sprite change sets IsDirty, and UpdateMeshRendererProperties
 * then pushes the new pixel box to the renderer once and clears the flag. Visibility goes straight
 * to the MeshRenderer's enabled state.
 */
using UnityEngine;

namespace IxsaTia.Sprites.Instanced {
    public class ZenmevelInstancedSprite : MonoBehaviour {

        public static Color DefaultColor = Color.white;
        [Header( "Runtime Data For Debugging View" )]
        public Vector4 SpritePixelBox = Vector4.zero;
        /// <summary>
        /// Last scale written to the transform, kept so unchanged scales skip the transform write.
        /// </summary>
        public Vector3 lastScale = Mat.V3_One;
        public ZenmevelSprite lastSprite = null;
        private float lastScaleToUse = 1.0f;
        /// <summary>
        /// Starts far from typical positions, so a first call placed elsewhere is written to the
        /// transform.
        /// </summary>
        private Vector3 lastPosition = new Vector3( 10000, 10000, 1000 );
        public int LastIndexForReference = -1;
        /// <summary>
        /// Assumed to mirror renderer.enabled; the early exit in SetVisibilityOnRenderer trusts
        /// this copy instead of reading the renderer.
        /// </summary>
        private bool isVisibleRightNow = true;
        /// <summary>
        /// Set on a sprite change and cleared by UpdateMeshRendererProperties, so the shader value
        /// is pushed once per change.
        /// </summary>
        public bool IsDirty = true;

        //I believe this is assigned automatically anyhow, so not assigning this appropriately just creates confusing inspector values
        public MeshRenderer renderer;

        public void SetVisibilityOnRenderer( bool ShouldBeVisible ) {
            if ( isVisibleRightNow == ShouldBeVisible ) return;
            isVisibleRightNow = ShouldBeVisible;
            renderer.enabled = isVisibleRightNow;
        }
        /// <summary>
        /// Enables the renderer if it was hidden. Sprite must be non-null whenever it or ScaleToUse
        /// differs from the cached values.
        /// </summary>
        public void SetDataFromZenmevelSprite( ZenmevelSprite Sprite, Vector3 LocalPostionInWorldParent, float ScaleToUse, bool ApplyTrimOffsets ) {
            this.SetVisibilityOnRenderer( true );

            // The longer side keeps ScaleToUse and the shorter shrinks in proportion; for example,
            // a 100x300 sprite at 3 gives x = 3 * 100 / 300 = 1, so (1, 3, 1).
            if ( lastScaleToUse != ScaleToUse || lastSprite != Sprite ) {
                lastScaleToUse = ScaleToUse;
                Vector3 scale = new Vector3( ScaleToUse, ScaleToUse, 1 );
                if ( Sprite.Width > Sprite.Height ) {
                    scale.y *= (float)Sprite.Height / (float)Sprite.Width;
                } else if ( Sprite.Height > Sprite.Width ) {
                    scale.x *= (float)Sprite.Width / (float)Sprite.Height;
                }
                if ( scale != lastScale ) {
                    lastScale = scale;
                    this.transform.localScale = scale;
                }
                
            }
            // Must follow the scale block, which needs the old lastSprite to notice the change.
            if ( lastSprite != Sprite ) {
                IsDirty = true;
                lastSprite = Sprite;
                SpritePixelBox = new Vector4( Sprite.X, Sprite.Y, Sprite.Width, Sprite.Height );
            }
            
            // Compared with the cached copy, not the transform, so moves made to the transform
            // elsewhere go unnoticed.
            if ( lastPosition != LocalPostionInWorldParent ) {
                this.transform.localPosition = LocalPostionInWorldParent;
                lastPosition = LocalPostionInWorldParent;
            }
        }

        /// <summary>
        /// Call after SetDataFromZenmevelSprite; it writes only when IsDirty. The whole block is
        /// applied, so any other values already in the caller's block reach this renderer too.
        /// </summary>
        public void UpdateMeshRendererProperties( MaterialPropertyBlock Properties ) {
            if ( !IsDirty ) return; //no need to track any changes here at all really
            IsDirty = false;
            
            Properties.SetVector( "_SpritePixelBox", SpritePixelBox );
            renderer.SetPropertyBlock( Properties );
        }

        /// <summary>
        /// Instantiates the shared prefab under Parent, names it, resets its local transform, and
        /// returns the component the prefab carries; GetComponent gives null if the prefab lacks
        /// it.
        /// </summary>
        public static ZenmevelInstancedSprite CreateNewInstancedSprite( string Name, Transform Parent ) {
            GameObject newGO = UnityEngine.GameObject.Instantiate( ZenmevelSpriteManager.Instanced_SpritePrefab, Parent );
            newGO.name = Name;
            newGO.transform.SetDefaultTRS();

            ZenmevelInstancedSprite rend = newGO.GetComponent<ZenmevelInstancedSprite>();
            return rend;
        }
    } //ZenmevelInstancedSprite
}
