/*
 * Keeps every live shot, squad and other entity in three typed containers. Squads are also kept in
 * per-rollup lists that group them by category. The AddEntity and RemoveEntity overloads keep the
 * typed container, the rollup lists and the shared Count in step, so entities should enter and
 * leave only through them. The DoForEntities overloads walk a container or rollup list and hand
 * each entity still in the sim to a callback that can stop the walk early. GetFirstMatching and
 * GetNumberIn apply the same remains, construction and faction filters over a rollup list.
 * Dismantle removes each entity from the sim and then empties the containers and rollup lists.
 */
using IxsaTia;
using System;

namespace LanriMex
{
    public class EntityCollection
    {
        /// <summary>
        /// Total entities across all three typed containers. Each successful AddEntity raises it by
        /// one. RemoveEntity lowers it only when the entity was actually held, so removing an
        /// absent entity leaves it unchanged.
        /// </summary>
        public int Count;
        public readonly ZenmevelMob<GameEntity_Shot> Entities_Shot = new ZenmevelMob<GameEntity_Shot>();
        public readonly ZenmevelMob<GameEntity_Other> Entities_Other = new ZenmevelMob<GameEntity_Other>();
        public readonly ZenmevelMob<GameEntity_Squad> Entities_Squad = new ZenmevelMob<GameEntity_Squad>();
        /// <summary>
        /// One list per EntityRollupType. A squad appears in the list for each entry in its
        /// TypeData.RollupList, so a squad with three rollup types sits in three lists. The lists
        /// keep insertion order, which decides what GetFirstMatching returns.
        /// </summary>
        public readonly ZenmevelEnumIndexedArray_EntityRollupType<System.Collections.Generic.List<GameEntity_Squad>> EntitiesByRollup = new ZenmevelEnumIndexedArray_EntityRollupType<System.Collections.Generic.List<GameEntity_Squad>>();

        public EntityCollection()
        {
            // Creates a list for each rollup value from KingUnitsOnly up to, but not including,
            // Length. The rollup loop in Dismantle covers the same range.
            for (EntityRollupType type = EntityRollupType.KingUnitsOnly; type < EntityRollupType.Length; type++)
                this.EntitiesByRollup[type] = new System.Collections.Generic.List<GameEntity_Squad>();
        }

        public void AddEntity( GameEntity_Other Entity )
        {
            if (Entity == null) throw new Exception( "Tried to add null entity!" );
            // A duplicate add throws instead of being ignored, because a second add would raise
            // Count a second time for the same entity.
            if (this.Contains( Entity )) throw new Exception( "Tried to add entity " + Entity.TypeData.InternalName + " that was already in list!" );

            this.Entities_Other.Add( Entity );
            this.Count++;
        }
        public void AddEntity( GameEntity_Shot Entity )
        {
            if (Entity == null) throw new Exception( "Tried to add null entity!" );
            if (this.Contains( Entity )) throw new Exception( "Tried to add entity " + Entity.TypeData.InternalName + " that was already in list!" );

            this.Entities_Shot.Add( Entity );
            this.Count++;
        }
        public void AddEntity( GameEntity_Squad Entity )
        {
            if (Entity == null) throw new Exception( "Tried to add null entity!" );
            // Rejects duplicates before touching the rollup lists. Without this check a squad
            // would be listed twice per rollup, and RemoveEntity, which takes out one occurrence
            // per rollup entry, would leave a copy behind.
            if (this.Contains( Entity )) throw new Exception( "Tried to add entity " + Entity.TypeData.InternalName + " that was already in list!" );

            this.Entities_Squad.Add( Entity );
            // Registers the squad under each rollup type in its type data. RemoveEntity reads the
            // same RollupList to undo this.
            for (int i = 0; i < Entity.TypeData.RollupList.Count; i++)
                this.EntitiesByRollup[Entity.TypeData.RollupList[i]].Add( Entity );

            this.Count++;
        }

        public void RemoveEntity( GameEntity_Other Entity )
        {
            if (Entity == null) throw new Exception( "Tried to remove null entity!" );
            // Removing an entity that is not held is a silent no-op, unlike AddEntity's duplicate
            // check, so Count only falls for entities actually present.
            if (!this.Contains( Entity )) return;

            this.Entities_Other.Remove( Entity );
            this.Count--;
        }

        public void RemoveEntity( GameEntity_Shot Entity )
        {
            if (Entity == null) throw new Exception( "Tried to remove null entity!" );
            // Same silent no-op for shots that are not held.
            if (!this.Contains( Entity )) return;

            this.Entities_Shot.Remove( Entity );
            this.Count--;
        }

        public void RemoveEntity( GameEntity_Squad Entity )
        {
            if (Entity == null) throw new Exception( "Tried to remove null entity!" );
            // Same silent no-op for squads that are not held, so the rollup lists are untouched in
            // that case.
            if (!this.Contains( Entity )) return;

            this.Entities_Squad.Remove( Entity );
            // List.Remove drops one occurrence per rollup entry, mirroring the one add per entry
            // done in AddEntity.
            for (int i = 0; i < Entity.TypeData.RollupList.Count; i++)
            {
                EntityRollupType rollup = Entity.TypeData.RollupList[i];
                this.EntitiesByRollup[rollup].Remove( Entity );
            }
            this.Count--;
        }

        public bool Contains( GameEntity_Other Entity )
        {
            return this.Entities_Other.Contains( Entity );
        }

        public bool Contains( GameEntity_Shot Entity )
        {
            return this.Entities_Shot.Contains( Entity );
        }
        
        public bool Contains( GameEntity_Squad Entity )
        {
            return this.Entities_Squad.Contains( Entity );
        }

        /// <summary>
        /// Handles other entities, then shots, then squads. For each kind it calls the sim-removal
        /// hook on every non-null slot of the backing Items array, covering the whole array rather
        /// than only the first UsedCapacity slots.
        /// </summary>
        public void Dismantle( bool ForceImmediateVisualRemoval )
        {
            // Walks Items from the end and skips null slots, since the array can hold gaps.
            for (int i = this.Entities_Other.Items.Length - 1; i >= 0; i--)
            {
                GameEntity_Other entity = this.Entities_Other.Items[i];
                if (entity == null)
                    continue;
                entity.OnlyInMapgenOrInActuallyGettingRidOfEntities_ImmediatelyRemoveFromSim( InstancedRendererDeactivationReason.EntityBeingDismantled );
            }
            // After the removal calls, counts any slots still filled and logs the count at
            // DoNotShow verbosity. The Clear that follows empties the container whether or not
            // anything was left.
            if (this.Entities_Other.UsedCapacity > 0)
            {
                int count = 0;
                for (int i = 0; i < this.Entities_Other.Items.Length; i++)
                    if (this.Entities_Other.Items[i] != null)
                        count++;

                if (count > 0)
                    ZenmevelDebugging.ZenmevelDebugLog( "There were still " + count + " (usedcap " + this.Entities_Other.UsedCapacity + ") (nom " + this.Entities_Other.NominalCount + ") wormholes left after dismantling!", Verbosity.DoNotShow );
            }
            this.Entities_Other.Clear();



            // Same removal, leftover check and clear as above, applied to shots.
            for (int i = this.Entities_Shot.Items.Length - 1; i >= 0; i--)
            {
                GameEntity_Shot entity = this.Entities_Shot.Items[i];
                if (entity == null)
                    continue;
                entity.OnlyInMapgenOrInActuallyGettingRidOfEntities_ImmediatelyRemoveFromSim( InstancedRendererDeactivationReason.EntityBeingDismantled );
            }
            if (this.Entities_Shot.UsedCapacity > 0)
            {
                int count = 0;
                for (int i = 0; i < this.Entities_Shot.Items.Length; i++)
                    if (this.Entities_Shot.Items[i] != null)
                        count++;

                if (count > 0)
                    ZenmevelDebugging.ZenmevelDebugLog( "There were still " + count + " (usedcap " + this.Entities_Shot.UsedCapacity + ") (nom " + this.Entities_Shot.NominalCount + ") shots left after dismantling!", Verbosity.DoNotShow );
            }
            this.Entities_Shot.Clear();



            // Squads are walked front to back, unlike the two passes above.
            for (int i = 0; i < this.Entities_Squad.Items.Length; i++)
            {
                GameEntity_Squad entity = this.Entities_Squad.Items[i];
                if (entity == null)
                    continue;
                entity.OnlyInMapgenOrInActuallyGettingRidOfEntities_ImmediatelyRemoveFromSim( InstancedRendererDeactivationReason.EntityBeingDismantled );
            }
            if (this.Entities_Squad.UsedCapacity > 0)
            {
                int count = 0;
                for (int i = 0; i < this.Entities_Squad.Items.Length; i++)
                    if (this.Entities_Squad.Items[i] != null)
                        count++;

                if (count > 0)
                    ZenmevelDebugging.ZenmevelDebugLog( "There were still " + count + " (usedcap " + this.Entities_Squad.UsedCapacity + ") (nom " + this.Entities_Squad.NominalCount + ") squads left after dismantling!", Verbosity.DoNotShow );
            }
            this.Entities_Squad.Clear();


            // Rollup lists are emptied last, and any squad still in them is counted and logged.
            // For example, one leftover squad listed under both KingUnitsOnly and SpecialTypes
            // adds 2 to countInRollups.
            int countInRollups = 0;
            for (EntityRollupType type = EntityRollupType.KingUnitsOnly; type < EntityRollupType.Length; type++)
            {
                System.Collections.Generic.List<GameEntity_Squad> list = this.EntitiesByRollup[type];
                if (list.Count > 0)
                {
                    countInRollups += list.Count;
                    list.Clear();
                }
            }

            if (countInRollups > 0)
                ZenmevelDebugging.ZenmevelDebugLog( "There were still " + countInRollups + " squads in rollups after dismantling!", Verbosity.DoNotShow );
        }

        /// <summary>
        /// Visits slots 0 to UsedCapacity-1 in order, skipping null slots and entities flagged
        /// HasBeenRemovedFromSim. A Break from the callback returns Break at once; otherwise the
        /// walk ends with Continue. A null callback returns Continue without visiting anything.
        /// </summary>
        public DelReturn DoForEntities( GameEntity_Shot.ProcessorDelegate Processor )
        {
            if (Processor == null)
                return DelReturn.Continue;
            for (int i = 0; i < Entities_Shot.UsedCapacity; i++)
            {
                GameEntity_Shot entity;
                try
                {
                    // A failed read of a slot skips that index rather than ending the walk.
                    entity = Entities_Shot.Items[i];
                }
                catch
                {
                    continue;
                }
                if (entity == null)
                    continue;
                if (entity.HasBeenRemovedFromSim)
                    continue;

                if (Processor( entity ) == DelReturn.Break)
                    return DelReturn.Break;
            }
            return DelReturn.Continue;
        }

        /// <summary>
        /// Same walk as the unfiltered shot overload, but keeps only entities whose type data has
        /// the same RowIndex as EntityType, so types are matched by row index rather than by
        /// reference.
        /// </summary>
        public DelReturn DoForEntities( GameEntityTypeData EntityType, GameEntity_Shot.ProcessorDelegate Processor )
        {
            if (Processor == null)
                return DelReturn.Continue;
            for (int i = 0; i < Entities_Shot.UsedCapacity; i++)
            {
                GameEntity_Shot entity = Entities_Shot.Items[i];
                if (entity == null)
                    continue;
                if (entity.TypeData.RowIndex != EntityType.RowIndex)
                    continue;
                if (entity.HasBeenRemovedFromSim)
                    continue;

                if (Processor( entity ) == DelReturn.Break)
                    return DelReturn.Break;
            }
            return DelReturn.Continue;
        }

        /// <summary>
        /// Same walk, skips and early exit as the shot overload, applied to the squad container.
        /// </summary>
        public DelReturn DoForEntities( GameEntity_Squad.ProcessorDelegate Processor )
        {
            if (Processor == null)
                return DelReturn.Continue;
            for ( int i = 0; i < this.Entities_Squad.UsedCapacity; i++ )
            {
                GameEntity_Squad entity;
                try
                {
                    entity = this.Entities_Squad.Items[i];
                }
                catch
                {
                    continue;
                }
                if (entity == null)
                    continue;
                if (entity.HasBeenRemovedFromSim)
                    continue;

                if ( Processor(entity) == DelReturn.Break )
                    return DelReturn.Break;
            }
            return DelReturn.Continue;
        }

        /// <summary>
        /// Same filtering and early exit as the unfiltered squad overload.
        /// </summary>
        public DelReturn DoForEntities_DebugOnly( GameEntity_Squad.ProcessorDelegate Processor )
        {
            if (Processor == null)
                return DelReturn.Continue;
            for (int i = 0; i < this.Entities_Squad.UsedCapacity; i++)
            {
                GameEntity_Squad entity;
                try
                {
                    entity = this.Entities_Squad.Items[i];
                }
                catch
                {
                    continue;
                }
                if (entity == null)
                    continue;
                if (entity.HasBeenRemovedFromSim)
                    continue;

                if (Processor( entity ) == DelReturn.Break)
                    return DelReturn.Break;
            }
            return DelReturn.Continue;
        }

        /// <summary>
        /// Walks the rollup list instead of the squad container. Its entries come from AddEntity,
        /// which rejects null, so no null check is made here. A squad is visited once for each time
        /// it appears in this list.
        /// </summary>
        public DelReturn DoForEntities( EntityRollupType Rollup, GameEntity_Squad.ProcessorDelegate Processor )
        {
            if (Processor == null)
                return DelReturn.Continue;
            System.Collections.Generic.List<GameEntity_Squad> list = EntitiesByRollup[Rollup];
            for (int i = 0; i < list.Count; i++)
            {
                GameEntity_Squad entity = list[i];
                if (entity.HasBeenRemovedFromSim)
                    continue;

                if (Processor( entity ) == DelReturn.Break)
                    return DelReturn.Break;
            }
            return DelReturn.Continue;
        }

        /// <summary>
        /// Only squads registered under the SpecialTypes rollup are seen. A squad whose SpecialType
        /// matches but whose RollupList lacks SpecialTypes is never passed to the callback.
        /// </summary>
        public DelReturn DoForEntities( SpecialEntityType SpecialType, GameEntity_Squad.ProcessorDelegate Processor )
        {
            if (Processor == null)
                return DelReturn.Continue;
            System.Collections.Generic.List<GameEntity_Squad> list = EntitiesByRollup[EntityRollupType.SpecialTypes];
            for (int i = 0; i < list.Count; i++)
            {
                GameEntity_Squad entity = list[i];
                if (entity.TypeData.SpecialType != SpecialType)
                    continue;
                if (entity.HasBeenRemovedFromSim)
                    continue;

                if (Processor( entity ) == DelReturn.Break)
                    return DelReturn.Break;
            }
            return DelReturn.Continue;
        }

        /// <summary>
        /// Scans the full squad container and matches types by RowIndex, like the shot type filter.
        /// </summary>
        public DelReturn DoForEntities( GameEntityTypeData EntityType, GameEntity_Squad.ProcessorDelegate Processor )
        {
            if (Processor == null)
                return DelReturn.Continue;
            for (int i = 0; i < Entities_Squad.UsedCapacity; i++)
            {
                GameEntity_Squad entity = Entities_Squad.Items[i];
                if (entity == null)
                    continue;
                if (entity.TypeData.RowIndex != EntityType.RowIndex)
                    continue;
                if (entity.HasBeenRemovedFromSim)
                    continue;
                
                if (Processor(entity) == DelReturn.Break)
                    return DelReturn.Break;
            }
            return DelReturn.Continue;
        }


        /// <summary>
        /// Same walk, skips and early exit as the shot overload, applied to other entities.
        /// </summary>
        public DelReturn DoForEntities( GameEntity_Other.ProcessorDelegate Processor )
        {
            if (Processor == null)
                return DelReturn.Continue;
            for (int i = 0; i < Entities_Other.UsedCapacity; i++)
            {
                GameEntity_Other entity;
                try
                {
                    entity = Entities_Other.Items[i];
                }
                catch
                {
                    continue;
                }
                if (entity == null)
                    continue;
                if (entity.HasBeenRemovedFromSim)
                    continue;

                if (Processor(entity) == DelReturn.Break)
                    return DelReturn.Break;
            }
            return DelReturn.Continue;
        }

        /// <summary>
        /// Filters Entities_Other by TypeData.OtherSpecialType. Unlike the squad SpecialType
        /// overload, it scans the whole container, because other entities have no rollup lists.
        /// </summary>
        public DelReturn DoForEntities( OtherSpecialEntityType OtherSpecialType, GameEntity_Other.ProcessorDelegate Processor )
        {
            if (Processor == null)
                return DelReturn.Continue;
            for (int i = 0; i < Entities_Other.UsedCapacity; i++)
            {
                GameEntity_Other entity = Entities_Other.Items[i];
                if (entity == null)
                    continue;
                if (entity.TypeData.OtherSpecialType != OtherSpecialType)
                    continue;
                if (entity.HasBeenRemovedFromSim)
                    continue;

                if (Processor(entity) == DelReturn.Break)
                    return DelReturn.Break;
            }
            return DelReturn.Continue;
        }

        /// <summary>
        /// Matches other entities by RowIndex over the full container.
        /// </summary>
        public DelReturn DoForEntities( GameEntityTypeData EntityType, GameEntity_Other.ProcessorDelegate Processor )
        {
            if (Processor == null)
                return DelReturn.Continue;
            for (int i = 0; i < Entities_Other.UsedCapacity; i++)
            {
                GameEntity_Other entity = Entities_Other.Items[i];
                if (entity == null)
                    continue;
                if (entity.TypeData.RowIndex != EntityType.RowIndex)
                    continue;
                if (entity.HasBeenRemovedFromSim)
                    continue;

                if (Processor( entity ) == DelReturn.Break)
                    return DelReturn.Break;
            }
            return DelReturn.Continue;
        }

        /// <summary>
        /// Returns the first squad in the rollup list, in insertion order, that passes every
        /// filter, or null if none does. Remains are squads with SecondsSpentAsRemains above zero,
        /// and under-construction squads have SelfBuildingMetalRemaining above zero. For example,
        /// with IncludeRemains false, a squad at 3 seconds as remains is skipped.
        /// </summary>
        public GameEntity_Squad GetFirstMatching( EntityRollupType Rollup, Faction MustBeThisFactionOrNull, bool IncludeRemains, bool IncludeUnderConstruction )
        {
            System.Collections.Generic.List<GameEntity_Squad> list = EntitiesByRollup[Rollup];
            if (list.Count <= 0)
                return null;
            for ( int i = 0; i < list.Count; i++)
            {
                GameEntity_Squad entity = list[i];
                if (entity.HasBeenRemovedFromSim)
                    continue;
                if (!IncludeRemains && entity.SecondsSpentAsRemains > 0)
                    continue;
                if (!IncludeUnderConstruction && entity.SelfBuildingMetalRemaining > FInt.Zero )
                    continue;
                // A faction filter also drops squads with no PlanetFaction, since their faction
                // can't be compared.
                if ( MustBeThisFactionOrNull != null )
                {
                    if (entity.PlanetFaction == null)
                        continue;
                    if (entity.PlanetFaction.Faction != MustBeThisFactionOrNull)
                        continue;
                }

                return entity;
            }
            return null;
        }

        /// <summary>
        /// Searches only the Tagged rollup, so a squad carrying Tag but not listed under Tagged is
        /// never found. The tag test runs after the other filters.
        /// </summary>
        public GameEntity_Squad GetFirstMatching( string Tag, Faction MustBeThisFactionOrNull, bool IncludeRemains, bool IncludeUnderConstruction )
        {
            System.Collections.Generic.List<GameEntity_Squad> list = EntitiesByRollup[EntityRollupType.Tagged];
            if (list.Count <= 0)
                return null;
            for (int i = 0; i < list.Count; i++)
            {
                GameEntity_Squad entity = list[i];
                if (entity.HasBeenRemovedFromSim)
                    continue;
                if (!IncludeRemains && entity.SecondsSpentAsRemains > 0)
                    continue;
                if (!IncludeUnderConstruction && entity.SelfBuildingMetalRemaining > FInt.Zero)
                    continue;
                if (MustBeThisFactionOrNull != null)
                {
                    if (entity.PlanetFaction == null)
                        continue;
                    if (entity.PlanetFaction.Faction != MustBeThisFactionOrNull)
                        continue;
                }
                if (!entity.TypeData.Tags.Contains(Tag))
                    continue;

                return entity;
            }
            return null;
        }

        /// <summary>
        /// Searches only the SpecialTypes rollup and checks SpecialType before the remains,
        /// construction and faction filters.
        /// </summary>
        public GameEntity_Squad GetFirstMatching( SpecialEntityType SpecialType, Faction MustBeThisFactionOrNull, bool IncludeRemains, bool IncludeUnderConstruction )
        {
            System.Collections.Generic.List<GameEntity_Squad> list = this.EntitiesByRollup[EntityRollupType.SpecialTypes];
            if (list.Count <= 0)
                return null;
            for (int i = 0; i < list.Count; i++)
            {
                GameEntity_Squad entity = list[i];
                if (entity.HasBeenRemovedFromSim)
                    continue;
                if (entity.TypeData.SpecialType != SpecialType)
                    continue;
                if (!IncludeRemains && entity.SecondsSpentAsRemains > 0)
                    continue;
                if (!IncludeUnderConstruction && entity.SelfBuildingMetalRemaining > FInt.Zero)
                    continue;
                if (MustBeThisFactionOrNull != null)
                {
                    if (entity.PlanetFaction == null)
                        continue;
                    if (entity.PlanetFaction.Faction != MustBeThisFactionOrNull)
                        continue;
                }

                return entity;
            }
            return null;
        }

        /// <summary>
        /// Counts squads passing the same filters as GetFirstMatching. For example, a list of four
        /// where one is removed from the sim and one is under construction gives 2 when
        /// IncludeUnderConstruction is false and 3 when it is true.
        /// </summary>
        public int GetNumberIn( EntityRollupType Rollup, Faction MustBeThisFactionOrNull, bool IncludeRemains, bool IncludeUnderConstruction )
        {
            int toReturn = 0;
            System.Collections.Generic.List<GameEntity_Squad> list = this.EntitiesByRollup[Rollup];
            if (list.Count <= 0)
                return toReturn;
            for (int i = 0; i < list.Count; i++)
            {
                GameEntity_Squad entity = list[i];
                if (entity.HasBeenRemovedFromSim)
                    continue;
                if (!IncludeRemains && entity.SecondsSpentAsRemains > 0)
                    continue;
                if (!IncludeUnderConstruction && entity.SelfBuildingMetalRemaining > FInt.Zero)
                    continue;
                if (MustBeThisFactionOrNull != null)
                {
                    if (entity.PlanetFaction == null)
                        continue;
                    if (entity.PlanetFaction.Faction != MustBeThisFactionOrNull)
                        continue;
                }
                toReturn++;
            }
            return toReturn;
        }
    }
}
