/*
 * A pooled component for many kinds of objects in space. It forwards every pool lifecycle call and
 * IVisualObject call to a visualizer. The visualizer is created lazily from
 * ExternalVisualConstants.Instance.GenericObjectClass and is given this component through Init, so
 * it can use the editor-assigned fields. Only the object type is answered locally. The object asks
 * for a non-shared pool.
 */
using System;
using IxsaTia;
using LanriMex;
using UnityEngine;
using TMPro;

/// <summary>
/// This represents all instances in space of a whole bunch of different things, such as planets or bombs or etc.
/// </summary>
public class ZenmevelVisualGenericObject : MonoBehaviour, IVisualObject, IZenmevelGameObjectResourcePoolable {
    
    #region Unity Editor-Assigned Variables
    /// <summary>
    /// Each prefab sets its own value in the editor, and GetObjectType returns it as is; Planet
    /// applies only when the prefab leaves it unchanged.
    /// </summary>
    public VisualObjectType ObjectType = VisualObjectType.Planet;
    public TextMeshPro TextMeshOrNull;
    public Transform TextMeshGimbalParentOrNull;
    public Material[] AlternateMaterials = null;
    public ParticleSystemRenderer[] RelatedRenderers = null;
    #endregion


    private IZenmevelGenericObjectVisualizer visualizer = null;
    /// <summary>
    /// Whichever forwarded method runs first creates the visualizer and calls Init once; later
    /// calls reuse that same instance.
    /// </summary>
    public IZenmevelGenericObjectVisualizer Visualizer {
        get {
            if ( visualizer == null ) {
                visualizer = ExternalVisualConstants.Instance.GenericObjectClass.CreateNewInstance();
                visualizer.Init( this );
            }
            return visualizer;
        }
    }

    public void Activate( ZenmevelGameObjectResourcePool fromPool,
        GameEntity_Base RelatedTo,
        GameEntityTypeData RelatedTypeData,        
        EntityTypeFactionVisualData FactionVisualData ) {
        Visualizer.Activate( fromPool, RelatedTo, RelatedTypeData, FactionVisualData );
    }

    public void DeactivateAndReturnToPool() {
        Visualizer.DeactivateAndReturnToPool();
    }

    #region IVisualObject
    public void FlagForRemoval( bool ForceRemoval ) {
        Visualizer.FlagForRemoval( ForceRemoval );
    }

    public void DetachVisObjectFromSim() {
        Visualizer.DetachVisObjectFromSim();
    }

    public GameEntity_Base GetEntityRelatedTo() {
        return Visualizer.GetEntityRelatedTo();
    }

    public VisualObjectType GetObjectType() {
        // This is read straight from the field without creating the visualizer, so it works even
        // before any other call.
        return ObjectType;
    }

    #endregion

    public GameObject GetGameObject() {
        return this.gameObject;
    }

    public bool GetIsToUseSharedPool() {
        // False keeps these objects out of the shared pool.
        return false;
    }

    public void DoPrototypeOnlyPreprocessing( GameEntityTypeData RelatedTypeData ) {
        //none
    }

    public void WriteDebugDataTo( ZenmevelCharacterBuffer Buffer ) {
        //none
    }
}
