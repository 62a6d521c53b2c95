/*
 * A poolable shot visual whose lifecycle and IVisualObject methods all do nothing. It reports its
 * type as Shot and has no related entity. It asks for the shared pool, so the pool can hand out
 * and reclaim it without the component keeping any state of its own.
 */
using System;
using IxsaTia;
using LanriMex;
using UnityEngine;

/// <summary>
/// This class represents actual bullets being fired
/// </summary>
[Serializable]
public class ZenmevelShot : MonoBehaviour, IVisualObject, IZenmevelGameObjectResourcePoolable {
    
    #region Unity Editor-Assigned Variables
    public GameObject TrailObject;
    #endregion

    public void Activate( ZenmevelGameObjectResourcePool fromPool,
        GameEntity_Base RelatedTo,
        GameEntityTypeData RelatedTypeData,
        EntityTypeFactionVisualData FactionVisualData ) {
        //none
    }

    public void DeactivateAndReturnToPool() {
        //none
    }

    #region IVisualObject
    public void DetachVisObjectFromSim() {
        //none
    }

    public void FlagForRemoval( bool ForceRemoval ) {
        //none
    }

    public GameEntity_Base GetEntityRelatedTo() {
        // Callers always get null here, so they must not expect a shot to lead back to an entity.
        return null;
    }

    public VisualObjectType GetObjectType() {
        return VisualObjectType.Shot;
    }

    #endregion

    public GameObject GetGameObject() {
        return this.gameObject;
    }

    public bool GetIsToUseSharedPool() {
        // True places shots in the shared pool, unlike the generic objects and special effects,
        // which return false.
        return true;
    }

    public void DoPrototypeOnlyPreprocessing( GameEntityTypeData RelatedTypeData ) {
        //none
    }

    public void WriteDebugDataTo( ZenmevelCharacterBuffer Buffer ) {
        //none
    }
}
