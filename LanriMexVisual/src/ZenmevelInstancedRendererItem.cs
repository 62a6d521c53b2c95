using System.Collections.Generic;
using IxsaTia;
using LanriMex;
using UnityEngine;

/// <summary>
/// One entity's share of a ZenmevelInstancedRenderer: a copy of the entity's prefab, taken from
/// the renderer's pool and shown under the main object parent where the entity is, in its owner's
/// colour, until the entity lets go of it. A squad's outgoing lines of each sim step (tractor
/// beams, decloaking lines) are drawn from it until the next step's.
/// </summary>
public class ZenmevelInstancedRendererItem : IInstancedRenderer
{
    private readonly ZenmevelInstancedRenderer renderer;
    private readonly ZenmevelGameObjectResourcePool pool;
    private GameEntity_Base entity;
    private IZenmevelGameObjectResourcePoolable poolable;
    private Transform idleParent;
    private readonly List<IZenmevelShipToShipLine> linesShown = new List<IZenmevelShipToShipLine>();
    private int linesSimFrame = -1;

    public GameObject ShownObject;

    public ZenmevelInstancedRendererItem( ZenmevelInstancedRenderer Renderer, ZenmevelGameObjectResourcePool Pool )
    {
        renderer = Renderer;
        pool = Pool;
    }

    /// <summary>
    /// Ships go on the selectable ship layer, so a click can find them.
    /// </summary>
    public void Activate( GameEntity_Base RelatedTo, GameEntityTypeData RelatedTypeData, EntityTypeFactionVisualData FactionVisualData )
    {
        entity = RelatedTo;
        poolable = pool.GetFromPool();
        ShownObject = poolable.GetGameObject();
        idleParent = ShownObject.transform.parent;
        ShownObject.transform.SetParent( ZenmevelGameObjectResourcePool.ParentForObjects, false );
        ISingleShip ship = poolable as ISingleShip;
        if ( ship != null )
        {
            ship.Activate( ShownObject.transform.parent, pool, RelatedTypeData, false, FactionVisualData );
            ShownObject.layer = ZenmevelMainGameVisuals.SelectableShipID;
        }
        else
            ( (IVisualObject)poolable ).Activate( pool, RelatedTo, RelatedTypeData, FactionVisualData );
        ShownObject.SetActive( true );
        UpdateTeamColor();
        FollowEntity( ZenmevelMainGameVisuals.Instance.MainCameraPos, 0f );
        ZenmevelInstancedRenderer.ItemsShown.Add( this );
    }

    public GameEntity_Base GetEntityRelatedTo()
    {
        return entity;
    }

    public void UpdateTeamColor()
    {
        MeshRenderer meshRenderer = ShownObject.GetComponent<MeshRenderer>();
        if ( meshRenderer )
            meshRenderer.material.color = entity.PlanetFaction.Faction.TeamCenterColor.TeamColor;
    }

    /// <summary>
    /// The copy goes back, hidden, under the parent it was pooled under.
    /// </summary>
    public void DeactivateAndReturnToPool( InstancedRendererDeactivationReason Reason )
    {
        ZenmevelInstancedRenderer.ItemsShown.Remove( this );
        ReturnLines();
        linesSimFrame = -1;
        ShownObject.SetActive( false );
        ShownObject.transform.SetParent( idleParent, false );
        pool.PutBackInPoolRightAway( poolable );
        entity = null;
        poolable = null;
        ShownObject = null;
        renderer.PutBackInPersonalPool( this );
    }

    /// <summary>
    /// With no dying animation to play out, the visual side cleans up at once.
    /// </summary>
    public void DetachVisObjectFromSim( InstancedRendererDeactivationReason Reason )
    {
        DeactivateAndReturnToPool( Reason );
    }

    public void FollowEntity( Vector3 CameraPos, float DeltaTime )
    {
        ShownObject.transform.position = entity.WorldLocation.ToVisualMainGameCoordinates_Unity();
        ISingleShip ship = poolable as ISingleShip;
        if ( ship == null )
            return;
        ship.HandleLoneShipLODsAndShipPartAnimations( CameraPos, DeltaTime, false, false );
        ship.DoGeneralUpdate( DeltaTime );
        if ( linesSimFrame != Engine_AIW2.Instance.CurrentSimFrameVisualOnly )
            DrawOutgoingLines( (GameEntity_Squad)entity );
    }

    /// <summary>
    /// Takes the squad's lines of the latest sim step, each line object placed at the ship before
    /// it is activated, so that the line runs from the ship to its target.
    /// </summary>
    private void DrawOutgoingLines( GameEntity_Squad Squad )
    {
        linesSimFrame = Engine_AIW2.Instance.CurrentSimFrameVisualOnly;
        ReturnLines();
        for ( int i = 0; i < Squad.Visual_NextOutgoingLines.Count; i++ )
        {
            EntityLine line = Squad.Visual_NextOutgoingLines[i];
            IZenmevelShipToShipLine lineShown = (IZenmevelShipToShipLine)EntityLineType.CorePool.GetFromPool();
            lineShown.GetGameObject().transform.position = ShownObject.transform.position;
            lineShown.Activate( EntityLineType.CorePool, line.ToEntity, ZenmevelPoint.ZeroZeroPoint, line.TypeData );
            linesShown.Add( lineShown );
        }
        Squad.Visual_NextOutgoingLines.Clear();
    }

    private void ReturnLines()
    {
        for ( int i = 0; i < linesShown.Count; i++ )
            linesShown[i].DeactivateAndReturnToPool();
        linesShown.Clear();
    }
}
