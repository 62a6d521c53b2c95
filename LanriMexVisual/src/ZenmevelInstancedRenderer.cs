using System.Collections.Generic;
using LanriMex;
using UnityEngine;

/// <summary>
/// Renders the entities of one ship or shot prefab in the planet view: each entity shown gets one
/// of the prefab's pooled copies, which follows it every frame until the entity lets go of it. The
/// renderer of a squad display type has no pool of its own: it hands each squad to the renderer of
/// the squad's own prefab, or to the default solo-mesh ship's when the prefab has none.
/// </summary>
public class ZenmevelInstancedRenderer : InstancedRendererBase
{
    /// <summary>
    /// Every item now showing an entity, in the order they were shown.
    /// </summary>
    public static readonly List<ZenmevelInstancedRendererItem> ItemsShown = new List<ZenmevelInstancedRendererItem>();

    private static ZenmevelInstancedRenderer defaultShipRenderer;

    private readonly ZenmevelGameObjectResourcePool pool;
    private readonly Stack<ZenmevelInstancedRendererItem> personalPool = new Stack<ZenmevelInstancedRendererItem>();

    /// <summary>
    /// Pool is null for the renderer of a squad display type.
    /// </summary>
    public ZenmevelInstancedRenderer( ZenmevelGameObjectResourcePool Pool )
    {
        pool = Pool;
    }

    public override IInstancedRenderer GetInstancedRendererFromPersonalPool( GameEntity_Base Entity, EntityTypeFactionVisualData FactionVisualData )
    {
        if ( pool == null )
        {
            InstancedRendererBase typeRenderer = FactionVisualData.SubInstancedRenderer;
            if ( typeRenderer == null )
            {
                if ( defaultShipRenderer == null )
                    defaultShipRenderer = new ZenmevelInstancedRenderer( ExternalConstants.Instance.DefaultSolomeshShipObjectPool );
                typeRenderer = defaultShipRenderer;
            }
            return typeRenderer.GetInstancedRendererFromPersonalPool( Entity, FactionVisualData );
        }
        return personalPool.Count > 0 ? personalPool.Pop() : new ZenmevelInstancedRendererItem( this, pool );
    }

    public void PutBackInPersonalPool( ZenmevelInstancedRendererItem Item )
    {
        personalPool.Push( Item );
    }

    /// <summary>
    /// Moves each shown object to its entity, ships choosing their level of detail by their
    /// distance from the camera.
    /// </summary>
    public static void UpdateItemsShown( Vector3 CameraPos, float DeltaTime )
    {
        for ( int i = 0; i < ItemsShown.Count; i++ )
            ItemsShown[i].FollowEntity( CameraPos, DeltaTime );
    }

    /// <summary>
    /// The entity whose shown object is Obj, or null.
    /// </summary>
    public static GameEntity_Base GetEntityShownBy( GameObject Obj )
    {
        for ( int i = 0; i < ItemsShown.Count; i++ )
        {
            if ( ItemsShown[i].ShownObject == Obj )
                return ItemsShown[i].GetEntityRelatedTo();
        }
        return null;
    }
}
