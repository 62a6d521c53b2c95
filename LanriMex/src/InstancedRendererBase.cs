/*
 * Abstract base whose subclasses hand out an instanced renderer for an entity and its faction
 * visual data from their own pool.
 */
using UnityEngine;
using IxsaTia;

namespace LanriMex
{
    public abstract class InstancedRendererBase
    {
        public abstract IInstancedRenderer GetInstancedRendererFromPersonalPool( GameEntity_Base Entity, EntityTypeFactionVisualData FactionVisualData );

        protected InstancedRendererBase()
        {
        }
    }
}
