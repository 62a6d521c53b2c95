using IxsaTia;
using LanriMex;
using UnityEngine;

/// <summary>
/// This is a special, immobile effect in space, such as a bomb's initial explosion, or an ability's blast
/// </summary>
public class ZenmevelSpecialEffect : MonoBehaviour, ISpecialEffect, IZenmevelGameObjectResourcePoolable {
    
    #region Unity Editor-Assigned Variables
    /// <summary>
    /// Only repaired when a position is set; AOESize itself goes straight to the visualizer
    /// unchanged.
    /// </summary>
    public int BaseAOESize = 500;
    #endregion

    private IZenmevelSpecialEffectVisualizer visualizer = null;
    public IZenmevelSpecialEffectVisualizer Visualizer {
        get {
            if ( visualizer == null ) {
                visualizer = ExternalVisualConstants.Instance.SpecialEffectClass.CreateNewInstance();
                visualizer.Init( this );
            }
            return visualizer;
        }
    }

    public virtual void Activate( ZenmevelGameObjectResourcePool fromPool ) {
        Visualizer.Activate( fromPool );
    }

    public virtual void DeactivateAndReturnToPool() {
        Visualizer.DeactivateAndReturnToPool();
    }


	/// <summary>
	/// Positions the effect in global 3-D space.
	/// </summary>
	/// <param name="newLoc">The new global position of the effect, in Unity's 3D space</param>
	/// <param name="timeToLive">In seconds, how long the effect lasts before going away</param>
	/// <param name="AOESize">In global distance units, how big the AOE is for the effect - e.g. 300, 500, etc</param>
    public void SetSuperGlobal3DPosition( Vector3 newLoc, float timeToLive, int AOESize ) {
        // A zero or negative base size from the editor is reset to 500 here, before the visualizer
        // can read it.
        if ( BaseAOESize <= 0 )
            BaseAOESize = 500;
    
        Visualizer.SetSuperGlobal3DPosition( newLoc, timeToLive, AOESize );
    }

    public GameObject GetGameObject() {
        return this.gameObject;
    }

    public bool GetIsToUseSharedPool() {
        return false;
    }

    public void DoPrototypeOnlyPreprocessing( GameEntityTypeData RelatedTypeData ) {
        //none
    }

}
