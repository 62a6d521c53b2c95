/*
 * Groups squads so they move at one shared speed limit. The limit is either an override value or
 * the slowest live member's speed. AddEntity, RemoveEntity and Clear keep each member's
 * GroupMoveSpeed back-reference consistent with the group's list. Deserialization stores only
 * squad IDs and queues the group with the world, and ProcessPostALLDeserialization later swaps
 * those IDs for wrappers built from the squads once all squads exist.
 */
using System;
using System.Collections.Generic;
using IxsaTia;

namespace LanriMex
{
    // Container that stores ships that are part of a group. Used for group movement propagation.
    public class SpeedGroup
    {
        /// <summary>
        /// Taken from the world's speed group ID counter in Create, and restored as written by
        /// DeserializeFrom.
        /// </summary>
        public int SpeedGroupID;
		public int CurrentSpeedLimit;
        /// <summary>
        /// -1 means there is no override and the limit comes from the members' speeds.
        /// </summary>
        public int OverrideSpeedLimit;
        public readonly List<SquadWrapper> Entities = new List<SquadWrapper>();

        private SpeedGroup()
        {
        }

        public delegate DelReturn ProcessorDelegate( SpeedGroup Group );
        
        public static SpeedGroup Create()
        {
            SpeedGroup result = new SpeedGroup();
            result.OverrideSpeedLimit = -1;
            result.SpeedGroupID = World_AIW2.Instance.GetNextSpeedGroupPrimaryKeyID();
            return result;
        }

        /// <summary>
        /// The write order is ID, current limit, member count, member IDs, then the override. The
        /// override comes last, so data written before it was added still reads correctly.
        /// </summary>
        public void SerializeTo( ZenmevelSerializationBuffer Buffer )
        {
            Buffer.AddItem( this.SpeedGroupID );
            Buffer.AddItem( this.CurrentSpeedLimit );
            Buffer.AddItem( this.Entities.Count );
            for ( int i = 0; i < this.Entities.Count; i++ )
            {
                SquadWrapper wrapper = this.Entities[i];
                Buffer.AddItem( wrapper.PrimaryKeyID );
            }
            Buffer.AddItem(this.OverrideSpeedLimit);
        }

        public static SpeedGroup DeserializeFrom( int SpeedGroupVisualIndex, ZenmevelDeserializationBuffer Buffer )
        {
            SpeedGroup result = new SpeedGroup();
            result.SpeedGroupID = Buffer.ReadInt32();
            result.CurrentSpeedLimit = Buffer.ReadInt32();

            int entitiesCount = Buffer.ReadInt32();
            for ( int i = 0; i < entitiesCount; i++ )
            {
                result.Entities.Add(SquadWrapper.CreateDuringDeserialization(Buffer.ReadInt32()));
            }

            // Data older than the checked version has no override value stored, so it defaults to
            // -1, meaning none.
            if (Buffer.FromGameVersion.GetGreaterThanOrEqualTo(0, 810))
                result.OverrideSpeedLimit = Buffer.ReadInt32();
            else
                result.OverrideSpeedLimit = -1;

            // Only groups with members are queued, because an empty group has no IDs to resolve.
            result.CheckForNeedingProcessPostAllDeserialization();

            return result;
        }

        private void CheckForNeedingProcessPostAllDeserialization()
        {
            if ( this.Entities.Count > 0 )
                World_AIW2.Instance.SpeedGroupsNeedingPostProcessingWork.Add( this );
        }

        /// <summary>
        /// Replaces each stored ID with a wrapper around the squad found for that ID. If the lookup
        /// returns null, SquadWrapper.Create gives a wrapper with ID 0. IDs of zero or below are
        /// left as they are.
        /// </summary>
        public void ProcessPostALLDeserialization()
        {
            for ( int i = 0; i < this.Entities.Count; i++ )
            {
                if ( this.Entities[i].PrimaryKeyID > 0 )
                    this.Entities[i] = SquadWrapper.Create( World_AIW2.Instance.GetEntityByID_Squad( this.Entities[i].PrimaryKeyID ) );
            }
        }

        // Clears the Speed group and removes all references and links in units.
        public void Dismantle()
        {
            // Also clears members' back-references to this group, via Clear.
            OverrideSpeedLimit = -1;
            Clear();
        }

        /// <summary>
        /// Adds given entity to this Speed group.  If this entity was in another speed group, it will be removed from that group.
        /// </summary>
        public void AddEntity(GameEntity_Squad Entity, bool CalculateNewSpeedLimit)
        {
            for ( int i = 0; i < this.Entities.Count; i++ )
            {
                if ( this.Entities[i].PrimaryKeyID == Entity.PrimaryKeyID )
                    return; //already here
            }
            if ( Entity.GroupMoveSpeed != null )
                Entity.GroupMoveSpeed.RemoveEntity( Entity );
            this.Entities.Add( SquadWrapper.Create( Entity ) );
            Entity.GroupMoveSpeed = this;
            if ( CalculateNewSpeedLimit )
                CalculateCurrentSpeedLimit();
        }

        /// <summary>
        /// Removes given entity from this Speed group.  Removes the speed group from the given entity if it is in this group.
        /// </summary>
        public void RemoveEntity(GameEntity_Squad Entity)
        {
            for ( int i = 0; i < this.Entities.Count; i++ )
            {
                if ( this.Entities[i].PrimaryKeyID == Entity.PrimaryKeyID )
                {
                    if ( Entity.GroupMoveSpeed == this )
                        Entity.GroupMoveSpeed = null;

                    this.Entities.RemoveAt( i );
                    return;
                }
            }
		}

        /// <summary>
        /// Entries whose squad GetSquad reports as gone are skipped, so their back-references are
        /// not touched. The list is then emptied in every case.
        /// </summary>
        public void Clear()
        {
            for ( int i = 0; i < this.Entities.Count; i++ )
            {
                GameEntity_Squad Entity = this.Entities[i].GetSquad();
                if ( Entity == null )
                    continue;

                if( Entity.GroupMoveSpeed == this )
                    Entity.GroupMoveSpeed = null;
            }

            this.Entities.Clear();
        }

        //----------------------------------------------------------------------------
		public void CalculateCurrentSpeedLimit()
		{
            if ( this.OverrideSpeedLimit != -1 )
            {
                this.CurrentSpeedLimit = this.OverrideSpeedLimit;
                return;
            }

            int minSpeed = 999999;

            for(int i = 0; i < this.Entities.Count; i++)
			{
                GameEntity_Squad entity = this.Entities[i].GetSquad();
                if ( entity == null || entity.GroupMoveSpeed != this )
                {
                    this.Entities.RemoveAt( i-- );
                    continue;
                }

                if ( entity.DataForMark.Speed < minSpeed )
                    minSpeed = entity.DataForMark.Speed;
			}
            
            // A group with no live members ends with a limit of 0.
            if ( minSpeed == 999999 )
                minSpeed = 0;

            this.CurrentSpeedLimit = minSpeed;
		}
        //----------------------------------------------------------------------------
        public void SetOverrideSpeedLimit(int newSpeedLimit)
        {
            this.OverrideSpeedLimit = newSpeedLimit;
        }
    }
}
