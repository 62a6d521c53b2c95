/*
 * Keeps one sprite's scale, position and pixel box as plain data, with its own
 * MaterialPropertyBlock and no GameObject. SetDataFromZenmevelSprite marks the sprite visible and
 * recomputes the shape-corrected scale when the sprite or the factor changes. On a sprite change
 * it also sets IsDirty and refreshes SpritePixelBox. UpdateMaterialPropertyBlockProperties then
 * writes that box into props once and clears the flag. CreateNewVirtualInstancedSprite takes its
 * mesh and material from the shared instanced sprite prefab.
 */
using UnityEngine;

namespace IxsaTia.Sprites.Instanced {
    public class ZenmevelVirtualInstancedSprite {
        public static Color DefaultColor = Color.white;
        public Vector4 SpritePixelBox = Vector4.zero;
        public Vector3 localScale = Mat.V3_One;
        public ZenmevelSprite lastSprite = null;
        private float lastScaleToUse = 1.0f;
        private Vector3 localPosition = new Vector3( 10000, 10000, 1000 );
        /// <summary>
        /// One block per sprite, created with the object, so each sprite can carry its own pixel
        /// box.
        /// </summary>
        public MaterialPropertyBlock props = new MaterialPropertyBlock();
        public int LastIndexForReference = -1;
        /// <summary>
        /// A flag only; no renderer is touched in this class.
        /// </summary>
        public bool isVisibleRightNow = true;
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
        /// Sprite must be non-null whenever it or ScaleToUse differs from the cached values,
        /// because its width and height are read then.
        /// </summary>
        public void SetDataFromZenmevelSprite( ZenmevelSprite Sprite, Vector3 LocalPostionInWorldParent, float ScaleToUse, float ExtraScaleToUseForTrim, bool ApplyTrimOffsets ) {
            this.SetVisibilityOnRenderer( true );

            // The longer side keeps ScaleToUse and the shorter shrinks in proportion: a 200x100
            // sprite at 2 gives (2, 1, 1).
            if ( lastScaleToUse != ScaleToUse || lastSprite != Sprite ) {
                lastScaleToUse = ScaleToUse;
                Vector3 scale = new Vector3( ScaleToUse, ScaleToUse, 1 );
                if ( Sprite.Width > Sprite.Height ) {
                    scale.y *= (float)Sprite.Height / (float)Sprite.Width;
                } else if ( Sprite.Height > Sprite.Width ) {
                    scale.x *= (float)Sprite.Width / (float)Sprite.Height;
                }
                if ( scale != localScale ) {
                    localScale = scale;
                }
            }

            // Must follow the scale block, which needs the old lastSprite to notice the change.
            if ( lastSprite != Sprite ) {
                IsDirty = true;
                lastSprite = Sprite;
                SpritePixelBox = new Vector4( Sprite.X, Sprite.Y, Sprite.Width, Sprite.Height );
            }
            
            if ( localPosition != LocalPostionInWorldParent ) {
                localPosition = LocalPostionInWorldParent;
            }
        }

        /// <summary>
        /// Only the block is updated; nothing here applies props to a renderer.
        /// </summary>
        public void UpdateMaterialPropertyBlockProperties() {
            if ( !IsDirty ) return; //no need to track any changes here at all really
            IsDirty = false;
            
            props.SetVector( "_SpritePixelBox", SpritePixelBox );
        }

        /// <summary>
        /// No GameObject is created; the prefab supplies only the shared mesh and material.
        /// </summary>
        public static ZenmevelVirtualInstancedSprite CreateNewVirtualInstancedSprite( string Name, Transform Parent ) {
            GameObject prefab = ZenmevelSpriteManager.Instanced_SpritePrefab;
            MeshFilter filter = prefab.GetComponent<MeshFilter>();
            MeshRenderer mr = prefab.GetComponent<MeshRenderer>();

            ZenmevelVirtualInstancedSprite returnObject = new ZenmevelVirtualInstancedSprite();
            returnObject.Parent = Parent;
            returnObject.Name = Name;
            returnObject.SharedMesh = filter.sharedMesh;
            returnObject.SharedMaterial = mr.sharedMaterial;
            return returnObject;
        }
    } //ZenmevelVirtualInstancedSprite
}
