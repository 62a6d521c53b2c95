/*
 * Builds a per-frame snapshot of simulation state so that two copies of the game can be compared
 * field by field. Create reads the world singleton into nested records: one per faction,
 * optionally one per planet faction, and, in detailed mode, one per entity with squad systems and
 * orders beneath. SerializeTo and DeserializeFrom move every record through a buffer in one fixed
 * field order, so a snapshot can be rebuilt from bytes that another machine sent. GetMatches walks
 * two snapshots side by side, and every record feeds the shared static Helper_GetMatches
 * overloads, which clear a result flag on any difference and, when a debug buffer is given, append
 * a labelled line. DebugLogDesyncAgainst runs that comparison and writes the collected text to the
 * log and to an error file.
 */
using IxsaTia;
using System.Collections.Generic;

namespace LanriMex {

    /// <summary>
    /// A snapshot of one frame. The constructor is private, so instances come only from Create,
    /// which reads the live world, or from DeserializeFrom, which reads a buffer.
    /// </summary>
    public class SyncInformation {

        /// <summary>
        /// When true, and only while planet-faction data is being collected, Create also builds a
        /// per-entity record for every planet faction. While OmitAllPlanetFactionStuff is true this
        /// flag has no effect.
        /// </summary>
        private static bool UseDetailedMode = false;
        /// <summary>
        /// While true, Create skips the planet walk, so PlanetFactions and DetailedPlanetFactions
        /// stay empty and go out as counts of zero. Two sides built with this setting therefore
        /// both report 0 for those counts and pass those checks.
        /// </summary>
        private static bool OmitAllPlanetFactionStuff = true;

        /// <summary>
        /// Copied from the world at capture and serialized. GetMatches does not compare it;
        /// DebugLogDesyncAgainst prints it in the log header so the report can be tied to a frame.
        /// </summary>
        public int FrameNumber;
        
        /// <summary>
        /// The first value GetMatches compares. A difference is written as a bare line with no
        /// faction or entity prefix.
        /// </summary>
        public int GameSecond;

        /// <summary>
        /// These four hold the world's GlobalLast...PrimaryKeyID values at capture time. Each is
        /// compared on its own in GetMatches, so a side that has issued a different number of keys
        /// fails even when every other value agrees.
        /// </summary>
        private int GlobalLastEntitySquadPrimaryKeyID;
        private int GlobalLastEntityShotPrimaryKeyID;
        private int GlobalLastEntityOtherPrimaryKeyID;
        private int GlobalLastFleetPrimaryKeyID;

        /// <summary>
        /// One record per world faction, in the world's list order. GetMatches pairs records by
        /// position, so both sides must list factions in the same order.
        /// </summary>
        private readonly List<SyncInformation_Faction> Factions = new List<SyncInformation_Faction>();
        /// <summary>
        /// Filled, only when planet factions are collected, in planet order and then faction order
        /// within each planet. A record's position is its only link to the planet faction it came
        /// from.
        /// </summary>
        private readonly List<SyncInformation_PlanetFaction> PlanetFactions = new List<SyncInformation_PlanetFaction>();
        /// <summary>
        /// Appended in the same loop as PlanetFactions, so when detailed mode is on, position i in
        /// both lists refers to the same planet faction.
        /// </summary>
        private readonly List<SyncInformation_DetailedPlanetFaction> DetailedPlanetFactions = new List<SyncInformation_DetailedPlanetFaction>();

        public int FromConnectionIndex = 0;

        public readonly List<int> ServerOnly_RemainingComparisonsExpected = new List<int>();

        /// <summary>
        /// Private so that every snapshot is fully populated by one of the two factory methods
        /// before use.
        /// </summary>
        private SyncInformation() { }

        /// <summary>
        /// Reads the current world singleton, so it must run where World_AIW2.Instance and its
        /// first galaxy exist. Scalar values are copied into the snapshot as they stand at this
        /// moment, and later changes to the world do not reach it.
        /// </summary>
        public static SyncInformation Create() {
            SyncInformation result = new SyncInformation();

            // Frame and second come first so the snapshot records when it was taken, before the
            // network layer or any list is touched.
            result.FrameNumber = World_AIW2.Instance.CurrentFrameNumber;
            result.GameSecond = World_AIW2.Instance.GameSecond;

            // Passes the half-built snapshot to the network layer before the key values and lists
            // are filled. When there is no network interface, a warning is logged and capture goes
            // on without that step.
            if (Engine_AIW2.Network != null) {
                Engine_AIW2.Network.SyncInformationCreateServerPart(result);
            } else {
                ZenmevelDebugging.ZenmevelDebugLog("Could not do SyncInformationCreateServerPart for network, the game network interface was null.", Verbosity.WarningBrief);
            }

            // The four key values are copied in the same order that SerializeTo writes them and
            // GetMatches checks them.
            result.GlobalLastEntitySquadPrimaryKeyID = World_AIW2.Instance.GlobalLastEntitySquadPrimaryKeyID;
            result.GlobalLastEntityShotPrimaryKeyID = World_AIW2.Instance.GlobalLastEntityShotPrimaryKeyID;
            result.GlobalLastEntityOtherPrimaryKeyID = World_AIW2.Instance.GlobalLastEntityOtherPrimaryKeyID;
            result.GlobalLastFleetPrimaryKeyID = World_AIW2.Instance.GlobalLastFleetPrimaryKeyID;

            // Builds exactly one faction record per world faction, keeping the world's order so
            // that index i on one machine pairs with index i on the other.
            for (int i = 0; i < World_AIW2.Instance.Factions.Count; i++) {
                Faction f = World_AIW2.Instance.Factions[i];
                result.Factions.Add( SyncInformation_Faction.Create(f) );
            }

            // The whole planet walk sits behind this flag; with it skipped, both planet lists stay
            // at zero length.
            if ( !OmitAllPlanetFactionStuff ) {
                // Only the first galaxy's planets are walked. The nested loop flattens each
                // planet's faction list into one sequence, so for two planets with 3 and 2
                // factions, records 0–2 come from the first planet and 3–4 from the second.
                for (int i = 0; i < World_AIW2.Instance.Galaxies[0].Planets.Count; i++) {
                    Planet p = World_AIW2.Instance.Galaxies[0].Planets[i];
                    for (int j = 0; j < p.Factions.Count; j++) {
                        result.PlanetFactions.Add( SyncInformation_PlanetFaction.Create(p.Factions[j]) );
                        // The detailed record is added beside the summary record for the same
                        // planet faction, which keeps the two lists aligned by index.
                        if ( UseDetailedMode )
                            result.DetailedPlanetFactions.Add( SyncInformation_DetailedPlanetFaction.Create(p.Factions[j]) );
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Writes the six scalars first, then the three lists in the order Factions,
        /// PlanetFactions, DetailedPlanetFactions, each preceded by its count. DeserializeFrom
        /// reads the same sequence; changing the order or the type of any item here without the
        /// same change there shifts every later read.
        /// </summary>
        public void SerializeTo(ZenmevelSerializationBuffer Buffer ) {
            Buffer.AddItem( FrameNumber );
            Buffer.AddItem( GameSecond );
            Buffer.AddItem( GlobalLastEntitySquadPrimaryKeyID );
            Buffer.AddItem( GlobalLastEntityShotPrimaryKeyID );
            Buffer.AddItem( GlobalLastEntityOtherPrimaryKeyID );
            Buffer.AddItem( GlobalLastFleetPrimaryKeyID );
            // The count prefix tells the reader how many records follow. An empty list writes only
            // a 0 and no records.
            Buffer.AddItem( Factions.Count );
            for (int i = 0; i < Factions.Count; i++) {
                Factions[i].SerializeTo( Buffer );
            }
            // Written even when planet data was skipped, so the stream layout stays the same
            // whatever the static flags are.
            Buffer.AddItem( PlanetFactions.Count );
            for (int i = 0; i < PlanetFactions.Count; i++) {
                PlanetFactions[i].SerializeTo( Buffer );
            }
            // The detailed list comes last on the wire, although GetMatches checks it before
            // PlanetFactions; comparison order and wire order are independent.
            Buffer.AddItem( DetailedPlanetFactions.Count );
            for (int i = 0; i < DetailedPlanetFactions.Count; i++) {
                DetailedPlanetFactions[i].SerializeTo( Buffer );
            }
        }

        /// <summary>
        /// Mirror of SerializeTo. Every value is read in the order it was written, and each list
        /// count is read just before that list's records, so the buffer must hold exactly what
        /// SerializeTo produced.
        /// </summary>
        public static SyncInformation DeserializeFrom( ZenmevelDeserializationBuffer Buffer ) {
            SyncInformation result = new SyncInformation();

            // Six Int32 reads in a row, in the same order as the six AddItem calls.
            result.FrameNumber = Buffer.ReadInt32();
            result.GameSecond = Buffer.ReadInt32();
            result.GlobalLastEntitySquadPrimaryKeyID = Buffer.ReadInt32();
            result.GlobalLastEntityShotPrimaryKeyID = Buffer.ReadInt32();
            result.GlobalLastEntityOtherPrimaryKeyID = Buffer.ReadInt32();
            result.GlobalLastFleetPrimaryKeyID = Buffer.ReadInt32();
            // A single count variable is reused for all three lists; each new read overwrites it
            // before its loop runs.
            int count = Buffer.ReadInt32();
            for (int i = 0; i < count; i++) {
                result.Factions.Add( SyncInformation_Faction.DeserializeFrom( Buffer ) );
            }
            count = Buffer.ReadInt32();
            for (int i = 0; i < count; i++) {
                result.PlanetFactions.Add( SyncInformation_PlanetFaction.DeserializeFrom( Buffer ) );
            }
            count = Buffer.ReadInt32();
            for (int i = 0; i < count; i++) {
                result.DetailedPlanetFactions.Add( SyncInformation_DetailedPlanetFaction.DeserializeFrom( Buffer ) );
            }
            return result;
        }

        /// <summary>
        /// Returns true only when every compared value matches. At this level it does not stop at
        /// the first difference, so a non-null DebugBuffer collects every mismatch; with a null
        /// buffer it just computes the flag. For example, GameSecond 120 against 121 appends a line
        /// showing this.GameSecond:120 and Other.GameSecond:121, then the remaining checks still
        /// run.
        /// </summary>
        public bool GetMatches( SyncInformation Other, ZenmevelCharacterBuffer DebugBuffer ) {
            bool result = true;

            // The top-level scalars are checked inline rather than through Helper_GetMatches, so
            // their lines carry no faction or entity prefix and trigger no entity listing.
            if ( this.GameSecond != Other.GameSecond ) {
                if ( DebugBuffer != null )
                    DebugBuffer.Add( "\n" ).Add( "this.GameSecond:" ).Add( this.GameSecond ).Add( "\t" ).Add( "Other.GameSecond:" ).Add( Other.GameSecond );
                result = false;
            }
            if ( this.GlobalLastEntitySquadPrimaryKeyID != Other.GlobalLastEntitySquadPrimaryKeyID ) {
                if ( DebugBuffer != null )
                    DebugBuffer.Add( "\n" ).Add( "this.GlobalLastEntitySquadPrimaryKeyID:" ).Add( this.GlobalLastEntitySquadPrimaryKeyID ).Add( "\t" ).Add( "Other.GlobalLastEntitySquadPrimaryKeyID:" ).Add( Other.GlobalLastEntitySquadPrimaryKeyID );
                result = false;
            }
            if ( this.GlobalLastEntityShotPrimaryKeyID != Other.GlobalLastEntityShotPrimaryKeyID ) {
                if ( DebugBuffer != null )
                    DebugBuffer.Add( "\n" ).Add( "this.GlobalLastEntityShotPrimaryKeyID:" ).Add( this.GlobalLastEntityShotPrimaryKeyID ).Add( "\t" ).Add( "Other.GlobalLastEntityShotPrimaryKeyID:" ).Add( Other.GlobalLastEntityShotPrimaryKeyID );
                result = false;
            }
            if ( this.GlobalLastEntityOtherPrimaryKeyID != Other.GlobalLastEntityOtherPrimaryKeyID ) {
                if ( DebugBuffer != null )
                    DebugBuffer.Add( "\n" ).Add( "this.GlobalLastEntityOtherPrimaryKeyID:" ).Add( this.GlobalLastEntityOtherPrimaryKeyID ).Add( "\t" ).Add( "Other.GlobalLastEntityOtherPrimaryKeyID:" ).Add( Other.GlobalLastEntityOtherPrimaryKeyID );
                result = false;
            }
            if ( this.GlobalLastFleetPrimaryKeyID != Other.GlobalLastFleetPrimaryKeyID ) {
                if ( DebugBuffer != null )
                    DebugBuffer.Add( "\n" ).Add( "this.GlobalLastFleetPrimaryKeyID:" ).Add( this.GlobalLastFleetPrimaryKeyID ).Add( "\t" ).Add( "Other.GlobalLastFleetPrimaryKeyID:" ).Add( Other.GlobalLastFleetPrimaryKeyID );
                result = false;
            }

            // Passing -1 for every index and an empty SubName makes the helper print no faction,
            // entity or sub-record prefix, only the field label and the two counts.
            Helper_GetMatches( -1, -1, -1, string.Empty, DebugBuffer, this.Factions.Count, Other.Factions.Count, "Factions.Count", ref result );
            // Records are compared pairwise only when the counts agree, because pairing by index
            // across lists of different length would read past the end of the shorter one.
            if ( this.Factions.Count == Other.Factions.Count ) {
                for ( int i = 0; i < this.Factions.Count; i++ ) {
                    if ( !this.Factions[i].GetMatches( Other.Factions[i], i, DebugBuffer ) ) result = false;
                }
            }

            // The detailed records are checked before the summary records, so their mismatch lines
            // appear earlier in the debug text.
            Helper_GetMatches( -1, -1, -1, string.Empty, DebugBuffer, this.DetailedPlanetFactions.Count, Other.DetailedPlanetFactions.Count, "DetailedPlanetFactions.Count", ref result );
            if ( this.DetailedPlanetFactions.Count == Other.DetailedPlanetFactions.Count ) {
                for ( int i = 0; i < this.DetailedPlanetFactions.Count; i++ ) {
                    if ( !this.DetailedPlanetFactions[i].GetMatches( Other.DetailedPlanetFactions[i], i, DebugBuffer ) ) result = false;
                }
            }

            // The summary comparison covers each planet faction's entity count and hash; with
            // planet data omitted on both sides, this compares 0 with 0.
            Helper_GetMatches( -1, -1, -1, string.Empty, DebugBuffer, this.PlanetFactions.Count, Other.PlanetFactions.Count, "PlanetFactions.Count", ref result );
            if ( this.PlanetFactions.Count == Other.PlanetFactions.Count ) {
                for ( int i = 0; i < this.PlanetFactions.Count; i++ ) {
                    if ( !this.PlanetFactions[i].GetMatches( Other.PlanetFactions[i], i, DebugBuffer ) ) result = false;
                }
            }

            // A false result here means at least one check above failed; the debug buffer, if
            // given, says which.
            return result;
        }

        /// <summary>
        /// Per-faction resource figures. Create reads them from a live Faction, and the three I/O
        /// and compare methods use the same ten fields in the same order.
        /// </summary>
        private class SyncInformation_Faction {
            
            public FInt Metal_Stored;
            public int Metal_Storage;
            public FInt Metal_Produced;
            public FInt Metal_Spent;

            public int Energy_Produced;
            public int Energy_Consumed;

            public FInt Science_Stored;
            public FInt Science_Produced;

            public FInt Hacking_Stored;
            public FInt Hacking_Produced;

            /// <summary>
            /// Copies stored amounts, storage capacity, production and spending figures from the
            /// faction. The LastFrame_ values are whatever the faction holds at capture time, so
            /// both sides must capture at the same point in their frame for these to agree.
            /// </summary>
            public static SyncInformation_Faction Create(Faction Faction) {
                SyncInformation_Faction result = new SyncInformation_Faction();
                result.Metal_Stored = Faction.StoredMetal;
                result.Metal_Storage = Faction.MetalStorage;
                result.Metal_Produced = Faction.LastFrame_MetalProduced;
                result.Metal_Spent = Faction.LastFrame_MetalSpent;

                result.Energy_Produced = Faction.EnergyProduction;
                result.Energy_Consumed = Faction.EnergyConsumption;

                result.Science_Stored = Faction.StoredScience;
                result.Science_Produced = Faction.LastFrame_ScienceProduced;

                result.Hacking_Stored = Faction.StoredHacking;
                result.Hacking_Produced = Faction.LastFrame_HackingProduced;

                return result;
            }
            /// <summary>
            /// FInt fields go through the buffer's FInt overload and int fields through its int
            /// overload. DeserializeFrom must call ReadFInt or ReadInt32 at exactly the matching
            /// positions, since a type mix-up at one field misreads every field after it.
            /// </summary>
            public void SerializeTo( ZenmevelSerializationBuffer Buffer ) {

                Buffer.AddItem(Metal_Stored);
                Buffer.AddItem( Metal_Storage );
                Buffer.AddItem(Metal_Produced);
                Buffer.AddItem( Metal_Spent );
                
                Buffer.AddItem( Energy_Produced );
                Buffer.AddItem( Energy_Consumed );

                Buffer.AddItem(Science_Stored);
                Buffer.AddItem(Science_Produced);

                Buffer.AddItem(Hacking_Stored);
                Buffer.AddItem(Hacking_Produced);
            }
            /// <summary>
            /// Reads the ten fields back in SerializeTo's order, using the read call that matches
            /// each field's type.
            /// </summary>
            public static SyncInformation_Faction DeserializeFrom( ZenmevelDeserializationBuffer Buffer ) {
                SyncInformation_Faction result = new SyncInformation_Faction();

                result.Metal_Stored = Buffer.ReadFInt();
                result.Metal_Storage = Buffer.ReadInt32();
                result.Metal_Produced = Buffer.ReadFInt();
                result.Metal_Spent = Buffer.ReadFInt();
                
                result.Energy_Produced = Buffer.ReadInt32();
                result.Energy_Consumed = Buffer.ReadInt32();

                result.Science_Stored = Buffer.ReadFInt();
                result.Science_Produced = Buffer.ReadFInt();

                result.Hacking_Stored = Buffer.ReadFInt();
                result.Hacking_Produced = Buffer.ReadFInt();

                return result;
            }

            /// <summary>
            /// All ten fields are checked even after a failure, so every differing resource is
            /// reported. Index becomes the Faction Index prefix in each line and lets the
            /// post-compare helper look up this faction in the world.
            /// </summary>
            public bool GetMatches( SyncInformation_Faction Other, int Index, ZenmevelCharacterBuffer DebugBuffer ) {
                bool result = true;

                Helper_GetMatches( Index, -1, -1, string.Empty, DebugBuffer, this.Metal_Stored, Other.Metal_Stored, "Metal_Stored", ref result );
                Helper_GetMatches( Index, -1, -1, string.Empty, DebugBuffer, this.Metal_Storage, Other.Metal_Storage, "Metal_Storage", ref result );
                Helper_GetMatches( Index, -1, -1, string.Empty, DebugBuffer, this.Metal_Produced, Other.Metal_Produced, "Metal_Produced", ref result );
                Helper_GetMatches( Index, -1, -1, string.Empty, DebugBuffer, this.Metal_Spent, Other.Metal_Spent, "Metal_Spent", ref result );

                Helper_GetMatches( Index, -1, -1, string.Empty, DebugBuffer, this.Energy_Produced, Other.Energy_Produced, "Energy_Produced", ref result );
                Helper_GetMatches( Index, -1, -1, string.Empty, DebugBuffer, this.Energy_Consumed, Other.Energy_Consumed, "Energy_Consumed", ref result );

                Helper_GetMatches( Index, -1, -1, string.Empty, DebugBuffer, this.Science_Stored, Other.Science_Stored, "Science_Stored", ref result );
                Helper_GetMatches( Index, -1, -1, string.Empty, DebugBuffer, this.Science_Produced, Other.Science_Produced, "Science_Produced", ref result );

                Helper_GetMatches( Index, -1, -1, string.Empty, DebugBuffer, this.Hacking_Stored, Other.Hacking_Stored, "Hacking_Stored", ref result );
                Helper_GetMatches( Index, -1, -1, string.Empty, DebugBuffer, this.Hacking_Produced, Other.Hacking_Produced, "Hacking_Produced", ref result );

                return result;
            }
        }
        /// <summary>
        /// A compact summary of one planet faction: how many live entity slots it has and a running
        /// sum over their positions and damage.
        /// </summary>
        private class SyncInformation_PlanetFaction {
            /// <summary>
            /// Counts only non-null slots across the other, shot and squad lists together.
            /// </summary>
            public int EntityCount;
            /// <summary>
            /// Starts at 0 and changes only through AddToHash.
            /// </summary>
            public int Hash;

            /// <summary>
            /// Adds the value and then pulls the total down whenever it reaches one billion. For
            /// example, a Hash of 999,999,990 plus 20 gives 1,000,000,010, which becomes
            /// -2,000,000,000 + 10 = -1,999,999,990, that is, 3,000,000,000 lower.
            /// </summary>
            public void AddToHash( int Value ) {
                Hash += Value;
                // The check runs after every single addition, so the value never stays at or above
                // one billion between calls.
                if ( Hash >= 1000000000 )
                    Hash = (-2 * 1000000000) + (Hash - 1000000000);
            }

            /// <summary>
            /// Walks each entity list by slot index up to UsedCapacity, skipping empty slots.
            /// Others and shots add their X and Y; squads also add hull and shield points lost.
            /// Because the hash wraps during the walk, the order of lists and slots is part of the
            /// result, and both sides must visit entities in the same slot order to agree.
            /// </summary>
            public static SyncInformation_PlanetFaction Create( PlanetFaction Faction ) {
                SyncInformation_PlanetFaction result = new SyncInformation_PlanetFaction();

                for ( int i = 0; i < Faction.Entities.Entities_Other.UsedCapacity; i++ ) {
                    GameEntity_Other entity = Faction.Entities.Entities_Other.Items[i];
                    // An empty slot adds nothing to the count or the hash, so two sides with the
                    // same entities in the same order agree even if their spare capacity differs.
                    if ( entity == null ) continue;
                    result.EntityCount++;
                    result.AddToHash( entity.WorldLocation.X );
                    result.AddToHash( entity.WorldLocation.Y );
                }
                for ( int i = 0; i < Faction.Entities.Entities_Shot.UsedCapacity; i++ ) {
                    GameEntity_Shot entity = Faction.Entities.Entities_Shot.Items[i];
                    if ( entity == null ) continue;
                    result.EntityCount++;
                    result.AddToHash( entity.WorldLocation.X );
                    result.AddToHash( entity.WorldLocation.Y );
                }
                // Squads are visited last, after others and shots, and each contributes four
                // values instead of two.
                for ( int i = 0; i < Faction.Entities.Entities_Squad.UsedCapacity; i++ ) {
                    GameEntity_Squad entity = Faction.Entities.Entities_Squad.Items[i];
                    if ( entity == null ) continue;
                    result.EntityCount++;
                    result.AddToHash( entity.WorldLocation.X );
                    result.AddToHash( entity.WorldLocation.Y );
                    // Damage taken is folded in, so squads at the same position with different
                    // hull or shield loss still produce different hashes.
                    result.AddToHash( entity.HullPointsLost );
                    result.AddToHash( entity.ShieldPointsLost );
                }
                
                return result;
            }
            /// <summary>
            /// Two ints; DeserializeFrom reads them in this order.
            /// </summary>
            public void SerializeTo( ZenmevelSerializationBuffer Buffer ) {
                Buffer.AddItem( EntityCount );
                Buffer.AddItem( Hash );
            }
            public static SyncInformation_PlanetFaction DeserializeFrom( ZenmevelDeserializationBuffer Buffer ) {
                SyncInformation_PlanetFaction result = new SyncInformation_PlanetFaction();
                result.EntityCount = Buffer.ReadInt32();
                result.Hash = Buffer.ReadInt32();
                return result;
            }

            /// <summary>
            /// Two checks: the entity count first, then the hash. Either one alone can fail.
            /// </summary>
            public bool GetMatches( SyncInformation_PlanetFaction Other, int Index, ZenmevelCharacterBuffer DebugBuffer ) {
                bool result = true;

                Helper_GetMatches( Index, -1, -1, string.Empty, DebugBuffer, this.EntityCount, Other.EntityCount, "EntityCount", ref result );
                Helper_GetMatches( Index, -1, -1, string.Empty, DebugBuffer, this.Hash, Other.Hash, "Hash", ref result );

                return result;
            }
        }

        /// <summary>
        /// The detailed form of a planet faction: one record per entity, kept in three lists by
        /// entity kind so that each list can be compared by position.
        /// </summary>
        private class SyncInformation_DetailedPlanetFaction {
            public readonly List<SyncInformation_Entity_Other> Entities_Other = new List<SyncInformation_Entity_Other>();
            public readonly List<SyncInformation_Entity_Shot> Entities_Shot = new List<SyncInformation_Entity_Shot>();
            public readonly List<SyncInformation_Entity_Squad> Entities_Squad = new List<SyncInformation_Entity_Squad>();

            /// <summary>
            /// Fills the three lists in the order other, shot, squad. Record positions follow the
            /// order in which the entity walk yields them, so both sides must walk in the same
            /// order for index pairing to line up.
            /// </summary>
            public static SyncInformation_DetailedPlanetFaction Create( PlanetFaction Faction ) {
                SyncInformation_DetailedPlanetFaction result = new SyncInformation_DetailedPlanetFaction();

                // Each call collects one entity kind. The delegate returns DelReturn.Continue for
                // every entity, so it never asks the walk to stop early.
                Faction.Entities.DoForEntities( delegate ( GameEntity_Other entity ) {
                    result.Entities_Other.Add( SyncInformation_Entity_Other.Create( entity ) );
                    return DelReturn.Continue;
                } );
                Faction.Entities.DoForEntities( delegate ( GameEntity_Shot entity ) {
                    result.Entities_Shot.Add( SyncInformation_Entity_Shot.Create( entity ) );
                    return DelReturn.Continue;
                } );
                Faction.Entities.DoForEntities( delegate ( GameEntity_Squad entity ) {
                    result.Entities_Squad.Add( SyncInformation_Entity_Squad.Create( entity ) );
                    return DelReturn.Continue;
                } );

                return result;
            }
            /// <summary>
            /// Each list is written as a count followed by its records, in the order other, shot,
            /// squad, which DeserializeFrom reads back.
            /// </summary>
            public void SerializeTo( ZenmevelSerializationBuffer Buffer ) {
                Buffer.AddItem( Entities_Other.Count );
                for (int i = 0; i < Entities_Other.Count; i++) {
                    Entities_Other[i].SerializeTo( Buffer );
                }
                Buffer.AddItem( Entities_Shot.Count );
                for (int i = 0; i < Entities_Shot.Count; i++) {
                    Entities_Shot[i].SerializeTo( Buffer );
                }
                Buffer.AddItem( Entities_Squad.Count );
                for (int i = 0; i < Entities_Squad.Count; i++) {
                    Entities_Squad[i].SerializeTo( Buffer );
                }
            }

            /// <summary>
            /// Reads the three counted lists in SerializeTo's order, reusing one count variable.
            /// </summary>
            public static SyncInformation_DetailedPlanetFaction DeserializeFrom( ZenmevelDeserializationBuffer Buffer ) {
                SyncInformation_DetailedPlanetFaction result = new SyncInformation_DetailedPlanetFaction();
                int count = Buffer.ReadInt32();
                for ( int i = 0; i < count; i++ ) {
                    result.Entities_Other.Add( SyncInformation_Entity_Other.DeserializeFrom( Buffer ) );
                }
                count = Buffer.ReadInt32();
                for ( int i = 0; i < count; i++ ) {
                    result.Entities_Shot.Add( SyncInformation_Entity_Shot.DeserializeFrom( Buffer ) );
                }
                count = Buffer.ReadInt32();
                for ( int i = 0; i < count; i++ ) {
                    result.Entities_Squad.Add( SyncInformation_Entity_Squad.DeserializeFrom( Buffer ) );
                }
                return result;
            }

            /// <summary>
            /// Unlike the top level, these loops run to the shorter list's length even when counts
            /// differ, so matching leading entries are still compared and a later extra entity does
            /// not stop the earlier ones from being reported.
            /// </summary>
            public bool GetMatches( SyncInformation_DetailedPlanetFaction Other, int Index, ZenmevelCharacterBuffer DebugBuffer ) {
                bool result = true;

                Helper_GetMatches( Index, -1, -1, string.Empty, DebugBuffer, this.Entities_Other.Count, Other.Entities_Other.Count, "Entities_Other.Count", ref result );
                // This record's Index is passed as FactionIndex and the list position i as
                // EntityIndex, so each mismatch line names both positions.
                for (int i = 0; i < this.Entities_Other.Count && i < Other.Entities_Other.Count; i++) {
                    if ( !this.Entities_Other[i].GetMatches( Other.Entities_Other[i], Index, i, DebugBuffer ) ) result = false;
                }

                Helper_GetMatches( Index, -1, -1, string.Empty, DebugBuffer, this.Entities_Shot.Count, Other.Entities_Shot.Count, "Entities_Shot.Count", ref result );
                for ( int i = 0; i < this.Entities_Shot.Count && i < Other.Entities_Shot.Count; i++ ) {
                    if ( !this.Entities_Shot[i].GetMatches( Other.Entities_Shot[i], Index, i, DebugBuffer ) ) result = false;
                }

                Helper_GetMatches( Index, -1, -1, string.Empty, DebugBuffer, this.Entities_Squad.Count, Other.Entities_Squad.Count, "Entities_Squad.Count", ref result );
                for ( int i = 0; i < this.Entities_Squad.Count && i < Other.Entities_Squad.Count; i++ ) {
                    if ( !this.Entities_Squad[i].GetMatches( Other.Entities_Squad[i], Index, i, DebugBuffer ) ) result = false;
                }

                return result;
            }
        }
        /// <summary>
        /// Movement state for one non-squad, non-shot entity: key, location, the current frame's
        /// move plan and the delay before it enters the simulation.
        /// </summary>
        private class SyncInformation_Entity_Other {
            public int PrimaryKeyID;

            public int X;
            public int Y;

            public bool FramePlan_DoMove;
            public ZenmevelPoint WorkingDestination;
            public ZenmevelPoint FramePlan_Move_NextMovePoint;
            public bool FramePlan_Move_TouchedTarget;

            public FInt RemainingDelayUntilEntersSim;

            /// <summary>
            /// Copies values directly from the entity. WorkingDestination is taken from the
            /// entity's WorkingDestination_OnlyWriteFromMovementPlanning value, which this code
            /// only reads.
            /// </summary>
            public static SyncInformation_Entity_Other Create(GameEntity_Other Entity) {
                SyncInformation_Entity_Other result = new SyncInformation_Entity_Other();
                result.PrimaryKeyID = Entity.PrimaryKeyID;
                result.X = Entity.WorldLocation.X;
                result.Y = Entity.WorldLocation.Y;
                result.FramePlan_DoMove = Entity.FramePlan_DoMove;
                result.WorkingDestination = Entity.WorkingDestination_OnlyWriteFromMovementPlanning;
                result.FramePlan_Move_NextMovePoint = Entity.FramePlan_Move_NextMovePoint;
                result.FramePlan_Move_TouchedTarget = Entity.FramePlan_Move_TouchedTarget;

                result.RemainingDelayUntilEntersSim = Entity.RemainingDelayUntilEntersSim;
                
                return result;
            }
            /// <summary>
            /// ZenmevelPoint values are written as separate X and Y ints, and the bools use the
            /// buffer's bool encoding. DeserializeFrom reads them back the same way.
            /// </summary>
            public void SerializeTo( ZenmevelSerializationBuffer Buffer ) {
                Buffer.AddItem( PrimaryKeyID );
                Buffer.AddItem( X );
                Buffer.AddItem( Y );
                Buffer.AddItem( FramePlan_DoMove );
                Buffer.AddItem( WorkingDestination.X );
                Buffer.AddItem( WorkingDestination.Y );
                Buffer.AddItem( FramePlan_Move_NextMovePoint.X );
                Buffer.AddItem( FramePlan_Move_NextMovePoint.Y );
                Buffer.AddItem( FramePlan_Move_TouchedTarget );
                
                Buffer.AddItem( RemainingDelayUntilEntersSim );
            }
            /// <summary>
            /// Rebuilds the record field by field. Each point arrives as two separate ints, and the
            /// bools come from ReadBool, matching SerializeTo.
            /// </summary>
            public static SyncInformation_Entity_Other DeserializeFrom( ZenmevelDeserializationBuffer Buffer ) {
                SyncInformation_Entity_Other result = new SyncInformation_Entity_Other();

                result.PrimaryKeyID = Buffer.ReadInt32();
                result.X = Buffer.ReadInt32();
                result.Y = Buffer.ReadInt32();
                result.FramePlan_DoMove = Buffer.ReadBool();
                result.WorkingDestination.X = Buffer.ReadInt32();
                result.WorkingDestination.Y = Buffer.ReadInt32();
                result.FramePlan_Move_NextMovePoint.X = Buffer.ReadInt32();
                result.FramePlan_Move_NextMovePoint.Y = Buffer.ReadInt32();
                result.FramePlan_Move_TouchedTarget = Buffer.ReadBool();
                
                result.RemainingDelayUntilEntersSim = Buffer.ReadFInt();

                return result;
            }

            /// <summary>
            /// Compares every field, each through the overload for its type, without stopping
            /// early. The WorkingDestination checks are labelled FramePlan_Move_Destination in the
            /// debug text, so search for that label when reading a desync log.
            /// </summary>
            public bool GetMatches( SyncInformation_Entity_Other Other, int FactionIndex, int EntityIndex, ZenmevelCharacterBuffer DebugBuffer ) {
                bool result = true;

                Helper_GetMatches( FactionIndex, EntityIndex, -1, string.Empty, DebugBuffer, this.PrimaryKeyID, Other.PrimaryKeyID, "PrimaryKeyID", ref result );
                Helper_GetMatches( FactionIndex, EntityIndex, -1, string.Empty, DebugBuffer, this.X, Other.X, "X", ref result );
                Helper_GetMatches( FactionIndex, EntityIndex, -1, string.Empty, DebugBuffer, this.Y, Other.Y, "Y", ref result );

                Helper_GetMatches( FactionIndex, EntityIndex, -1, string.Empty, DebugBuffer, this.FramePlan_DoMove, Other.FramePlan_DoMove, "FramePlan_DoMove", ref result );
                Helper_GetMatches( FactionIndex, EntityIndex, -1, string.Empty, DebugBuffer, this.WorkingDestination.X, Other.WorkingDestination.X, "FramePlan_Move_Destination.X", ref result );
                Helper_GetMatches( FactionIndex, EntityIndex, -1, string.Empty, DebugBuffer, this.WorkingDestination.Y, Other.WorkingDestination.Y, "FramePlan_Move_Destination.Y", ref result );
                Helper_GetMatches( FactionIndex, EntityIndex, -1, string.Empty, DebugBuffer, this.FramePlan_Move_NextMovePoint.X, Other.FramePlan_Move_NextMovePoint.X, "FramePlan_Move_NextMovePoint.X", ref result );
                Helper_GetMatches( FactionIndex, EntityIndex, -1, string.Empty, DebugBuffer, this.FramePlan_Move_NextMovePoint.Y, Other.FramePlan_Move_NextMovePoint.Y, "FramePlan_Move_NextMovePoint.Y", ref result );
                Helper_GetMatches( FactionIndex, EntityIndex, -1, string.Empty, DebugBuffer, this.FramePlan_Move_TouchedTarget, Other.FramePlan_Move_TouchedTarget, "FramePlan_Move_TouchedTarget", ref result );

                Helper_GetMatches( FactionIndex, EntityIndex, -1, string.Empty, DebugBuffer, this.RemainingDelayUntilEntersSim, Other.RemainingDelayUntilEntersSim, "RemainingDelayUntilEntersSim", ref result );
                
                return result;
            }
        }
        /// <summary>
        /// Same layout and handling as the other-entity record, kept separate because it is built
        /// from GameEntity_Shot.
        /// </summary>
        private class SyncInformation_Entity_Shot {
            public int PrimaryKeyID;

            public int X;
            public int Y;

            public bool FramePlan_DoMove;
            public ZenmevelPoint WorkingDestination;
            public ZenmevelPoint FramePlan_Move_NextMovePoint;
            public bool FramePlan_Move_TouchedTarget;
            
            public FInt RemainingDelayUntilEntersSim;

            /// <summary>
            /// Copies the same nine values as the other-entity record, including WorkingDestination
            /// from the movement-planning value.
            /// </summary>
            public static SyncInformation_Entity_Shot Create(GameEntity_Shot Entity) {
                SyncInformation_Entity_Shot result = new SyncInformation_Entity_Shot();
                result.PrimaryKeyID = Entity.PrimaryKeyID;
                result.X = Entity.WorldLocation.X;
                result.Y = Entity.WorldLocation.Y;
                result.FramePlan_DoMove = Entity.FramePlan_DoMove;
                result.WorkingDestination = Entity.WorkingDestination_OnlyWriteFromMovementPlanning;
                result.FramePlan_Move_NextMovePoint = Entity.FramePlan_Move_NextMovePoint;
                result.FramePlan_Move_TouchedTarget = Entity.FramePlan_Move_TouchedTarget;
                
                result.RemainingDelayUntilEntersSim = Entity.RemainingDelayUntilEntersSim;

                return result;
            }
            /// <summary>
            /// Field order here must stay in step with DeserializeFrom below.
            /// </summary>
            public void SerializeTo( ZenmevelSerializationBuffer Buffer ) {
                Buffer.AddItem( PrimaryKeyID );
                Buffer.AddItem( X );
                Buffer.AddItem( Y );
                Buffer.AddItem( FramePlan_DoMove );
                Buffer.AddItem( WorkingDestination.X );
                Buffer.AddItem( WorkingDestination.Y );
                Buffer.AddItem( FramePlan_Move_NextMovePoint.X );
                Buffer.AddItem( FramePlan_Move_NextMovePoint.Y );
                Buffer.AddItem( FramePlan_Move_TouchedTarget );
                
                Buffer.AddItem( RemainingDelayUntilEntersSim );
            }
            public static SyncInformation_Entity_Shot DeserializeFrom( ZenmevelDeserializationBuffer Buffer ) {
                SyncInformation_Entity_Shot result = new SyncInformation_Entity_Shot();

                result.PrimaryKeyID = Buffer.ReadInt32();
                result.X = Buffer.ReadInt32();
                result.Y = Buffer.ReadInt32();
                result.FramePlan_DoMove = Buffer.ReadBool();
                result.WorkingDestination.X = Buffer.ReadInt32();
                result.WorkingDestination.Y = Buffer.ReadInt32();
                result.FramePlan_Move_NextMovePoint.X = Buffer.ReadInt32();
                result.FramePlan_Move_NextMovePoint.Y = Buffer.ReadInt32();
                result.FramePlan_Move_TouchedTarget = Buffer.ReadBool();
                
                result.RemainingDelayUntilEntersSim = Buffer.ReadFInt();
                
                return result;
            }

            /// <summary>
            /// Same checks and labels as the other-entity record. FactionIndex and EntityIndex
            /// position the mismatch line.
            /// </summary>
            public bool GetMatches( SyncInformation_Entity_Shot Other, int FactionIndex, int EntityIndex, ZenmevelCharacterBuffer DebugBuffer ) {
                bool result = true;

                Helper_GetMatches( FactionIndex, EntityIndex, -1, string.Empty, DebugBuffer, this.PrimaryKeyID, Other.PrimaryKeyID, "PrimaryKeyID", ref result );
                Helper_GetMatches( FactionIndex, EntityIndex, -1, string.Empty, DebugBuffer, this.X, Other.X, "X", ref result );
                Helper_GetMatches( FactionIndex, EntityIndex, -1, string.Empty, DebugBuffer, this.Y, Other.Y, "Y", ref result );

                Helper_GetMatches( FactionIndex, EntityIndex, -1, string.Empty, DebugBuffer, this.FramePlan_DoMove, Other.FramePlan_DoMove, "FramePlan_DoMove", ref result );
                Helper_GetMatches( FactionIndex, EntityIndex, -1, string.Empty, DebugBuffer, this.WorkingDestination.X, Other.WorkingDestination.X, "FramePlan_Move_Destination.X", ref result );
                Helper_GetMatches( FactionIndex, EntityIndex, -1, string.Empty, DebugBuffer, this.WorkingDestination.Y, Other.WorkingDestination.Y, "FramePlan_Move_Destination.Y", ref result );
                Helper_GetMatches( FactionIndex, EntityIndex, -1, string.Empty, DebugBuffer, this.FramePlan_Move_NextMovePoint.X, Other.FramePlan_Move_NextMovePoint.X, "FramePlan_Move_NextMovePoint.X", ref result );
                Helper_GetMatches( FactionIndex, EntityIndex, -1, string.Empty, DebugBuffer, this.FramePlan_Move_NextMovePoint.Y, Other.FramePlan_Move_NextMovePoint.Y, "FramePlan_Move_NextMovePoint.Y", ref result );
                Helper_GetMatches( FactionIndex, EntityIndex, -1, string.Empty, DebugBuffer, this.FramePlan_Move_TouchedTarget, Other.FramePlan_Move_TouchedTarget, "FramePlan_Move_TouchedTarget", ref result );

                Helper_GetMatches( FactionIndex, EntityIndex, -1, string.Empty, DebugBuffer, this.RemainingDelayUntilEntersSim, Other.RemainingDelayUntilEntersSim, "RemainingDelayUntilEntersSim", ref result );
                
                return result;
            }
        }
        /// <summary>
        /// A squad's full record: damage, location, metal figures, move plan, and its systems and
        /// queued orders as nested lists.
        /// </summary>
        private class SyncInformation_Entity_Squad {
            public readonly List<SyncInformation_System> Systems = new List<SyncInformation_System>();
            public readonly List<SyncInformation_Order> Orders = new List<SyncInformation_Order>();

            public int PrimaryKeyID;
            public int HullPointsLost;
            public int ShieldPointsLost;

            public int X;
            public int Y;

            public FInt SelfBuildingMetalRemaining;
            public FInt MetalSavedInSquadReplacementStream;

            public bool FramePlan_DoMove;
            public ZenmevelPoint WorkingDestination;
            public ZenmevelPoint FramePlan_Move_NextMovePoint;
            public bool FramePlan_Move_TouchedTarget;
            
            public FInt RemainingDelayUntilEntersSim;

            /// <summary>
            /// Copies the scalar fields first and then builds the nested lists. Systems keep the
            /// entity's order and orders keep the queue order, because both are compared by
            /// position.
            /// </summary>
            public static SyncInformation_Entity_Squad Create(GameEntity_Squad Entity) {
                SyncInformation_Entity_Squad result = new SyncInformation_Entity_Squad();
                result.PrimaryKeyID = Entity.PrimaryKeyID;
                result.HullPointsLost = Entity.HullPointsLost;
                result.ShieldPointsLost = Entity.ShieldPointsLost;
                result.X = Entity.WorldLocation.X;
                result.Y = Entity.WorldLocation.Y;
                result.SelfBuildingMetalRemaining = Entity.SelfBuildingMetalRemaining;
                result.MetalSavedInSquadReplacementStream = Entity.MetalSavedInSquadReplacementStream;
                result.FramePlan_DoMove = Entity.FramePlan_DoMove;
                result.WorkingDestination = Entity.WorkingDestination_OnlyWriteFromMovementPlanning;
                result.FramePlan_Move_NextMovePoint = Entity.FramePlan_Move_NextMovePoint;
                result.FramePlan_Move_TouchedTarget = Entity.FramePlan_Move_TouchedTarget;

                result.RemainingDelayUntilEntersSim = Entity.RemainingDelayUntilEntersSim;

                // One system record per entry in Entity.Systems, in list order.
                for (int i = 0; i < Entity.Systems.Count; i++) {
                    EntitySystem system = Entity.Systems[i];
                    result.Systems.Add( SyncInformation_System.Create( system ) );
                }
                // Orders come from GetEffectiveOrders().QueuedOrders, whatever that returns at
                // capture time. The count is read once before the loop.
                var orders = Entity.GetEffectiveOrders().QueuedOrders;
                int len = orders.Count;
                for (int i = 0; i < len; i++) {
                    result.Orders.Add( SyncInformation_Order.Create( orders[i] ) );
                }

                return result;
            }
            /// <summary>
            /// Scalars first, then Systems and Orders, each with a count prefix. DeserializeFrom
            /// depends on this exact sequence.
            /// </summary>
            public void SerializeTo( ZenmevelSerializationBuffer Buffer ) {
                Buffer.AddItem( PrimaryKeyID );
                Buffer.AddItem( HullPointsLost );
                Buffer.AddItem( ShieldPointsLost );
                Buffer.AddItem( X );
                Buffer.AddItem( Y );
                Buffer.AddItem( SelfBuildingMetalRemaining );
                Buffer.AddItem( MetalSavedInSquadReplacementStream );
                Buffer.AddItem( FramePlan_DoMove );
                Buffer.AddItem( WorkingDestination.X );
                Buffer.AddItem( WorkingDestination.Y );
                Buffer.AddItem( FramePlan_Move_NextMovePoint.X );
                Buffer.AddItem( FramePlan_Move_NextMovePoint.Y );
                Buffer.AddItem( FramePlan_Move_TouchedTarget );
                
                Buffer.AddItem( RemainingDelayUntilEntersSim );

                Buffer.AddItem( Systems.Count );
                for (int i = 0; i < Systems.Count; i++) {
                    Systems[i].SerializeTo( Buffer );
                }
                Buffer.AddItem( Orders.Count );
                for (int i = 0; i < Orders.Count; i++) {
                    Orders[i].SerializeTo( Buffer );
                }
            }

            /// <summary>
            /// Reads the scalars, then the two counted lists, in SerializeTo's order.
            /// </summary>
            public static SyncInformation_Entity_Squad DeserializeFrom(ZenmevelDeserializationBuffer Buffer) {
                SyncInformation_Entity_Squad result = new SyncInformation_Entity_Squad();

                result.PrimaryKeyID = Buffer.ReadInt32();
                result.HullPointsLost = Buffer.ReadInt32();
                result.ShieldPointsLost = Buffer.ReadInt32();
                result.X = Buffer.ReadInt32();
                result.Y = Buffer.ReadInt32();
                result.SelfBuildingMetalRemaining = Buffer.ReadFInt();
                result.MetalSavedInSquadReplacementStream = Buffer.ReadFInt();
                result.FramePlan_DoMove = Buffer.ReadBool();
                result.WorkingDestination.X = Buffer.ReadInt32();
                result.WorkingDestination.Y = Buffer.ReadInt32();
                result.FramePlan_Move_NextMovePoint.X = Buffer.ReadInt32();
                result.FramePlan_Move_NextMovePoint.Y = Buffer.ReadInt32();
                result.FramePlan_Move_TouchedTarget = Buffer.ReadBool();
                
                result.RemainingDelayUntilEntersSim = Buffer.ReadFInt();
                
                // The system count comes straight after RemainingDelayUntilEntersSim, and the
                // order count follows the last system record.
                int count = Buffer.ReadInt32();
                for ( int i = 0; i < count; i++ ) {
                    result.Systems.Add( SyncInformation_System.DeserializeFrom( Buffer ) );
                }
                count = Buffer.ReadInt32();
                for (int i = 0; i < count; i++) {
                    result.Orders.Add( SyncInformation_Order.DeserializeFrom( Buffer ) );
                }

                return result;
            }

            /// <summary>
            /// All scalar fields are checked and reported, but the nested lists behave differently:
            /// the first system or order that fails returns false at once.
            /// </summary>
            public bool GetMatches(SyncInformation_Entity_Squad Other, int FactionIndex, int EntityIndex, ZenmevelCharacterBuffer DebugBuffer) {
                bool result = true;

                Helper_GetMatches( FactionIndex, EntityIndex, -1, string.Empty, DebugBuffer, this.PrimaryKeyID, Other.PrimaryKeyID, "PrimaryKeyID", ref result );
                Helper_GetMatches( FactionIndex, EntityIndex, -1, string.Empty, DebugBuffer, this.HullPointsLost, Other.HullPointsLost, "HullPointsLost", ref result );
                Helper_GetMatches( FactionIndex, EntityIndex, -1, string.Empty, DebugBuffer, this.ShieldPointsLost, Other.ShieldPointsLost, "ShieldPointsLost", ref result );

                Helper_GetMatches( FactionIndex, EntityIndex, -1, string.Empty, DebugBuffer, this.X, Other.X, "X", ref result );
                Helper_GetMatches( FactionIndex, EntityIndex, -1, string.Empty, DebugBuffer, this.Y, Other.Y, "Y", ref result );
                Helper_GetMatches( FactionIndex, EntityIndex, -1, string.Empty, DebugBuffer, this.SelfBuildingMetalRemaining, Other.SelfBuildingMetalRemaining, "SelfBuildingMetalRemaining", ref result );
                Helper_GetMatches( FactionIndex, EntityIndex, -1, string.Empty, DebugBuffer, this.MetalSavedInSquadReplacementStream, Other.MetalSavedInSquadReplacementStream, "MetalSavedInSquadReplacementStream", ref result );
                
                Helper_GetMatches( FactionIndex, EntityIndex, -1, string.Empty, DebugBuffer, this.FramePlan_DoMove, Other.FramePlan_DoMove, "FramePlan_DoMove", ref result );
                Helper_GetMatches( FactionIndex, EntityIndex, -1, string.Empty, DebugBuffer, this.WorkingDestination.X, Other.WorkingDestination.X, "FramePlan_Move_Destination.X", ref result );
                Helper_GetMatches( FactionIndex, EntityIndex, -1, string.Empty, DebugBuffer, this.WorkingDestination.Y, Other.WorkingDestination.Y, "FramePlan_Move_Destination.Y", ref result );
                Helper_GetMatches( FactionIndex, EntityIndex, -1, string.Empty, DebugBuffer, this.FramePlan_Move_NextMovePoint.X, Other.FramePlan_Move_NextMovePoint.X, "FramePlan_Move_NextMovePoint.X", ref result );
                Helper_GetMatches( FactionIndex, EntityIndex, -1, string.Empty, DebugBuffer, this.FramePlan_Move_NextMovePoint.Y, Other.FramePlan_Move_NextMovePoint.Y, "FramePlan_Move_NextMovePoint.Y", ref result );
                Helper_GetMatches( FactionIndex, EntityIndex, -1, string.Empty, DebugBuffer, this.FramePlan_Move_TouchedTarget, Other.FramePlan_Move_TouchedTarget, "FramePlan_Move_TouchedTarget", ref result );

                Helper_GetMatches( FactionIndex, EntityIndex, -1, string.Empty, DebugBuffer, this.RemainingDelayUntilEntersSim, Other.RemainingDelayUntilEntersSim, "RemainingDelayUntilEntersSim", ref result );
                
                // A count mismatch is reported and leaves the records unpaired; the system records
                // are compared only when both counts agree.
                Helper_GetMatches( FactionIndex, EntityIndex, -1, string.Empty, DebugBuffer, this.Systems.Count, Other.Systems.Count, "Systems.Count", ref result );
                if ( this.Systems.Count == Other.Systems.Count ) {
                    for (int i = 0; i < this.Systems.Count; i++) {
                        // Returning here skips the remaining systems, the order-count check and
                        // every order, so only the first failing system's lines appear in the
                        // debug text for this squad.
                        if ( !this.Systems[i].GetMatches( Other.Systems[i], FactionIndex, EntityIndex, i, DebugBuffer ) )
                            return false;
                    }
                }
                // Reached only if every system matched or the system counts differed; same
                // early-return rule for orders below.
                Helper_GetMatches( FactionIndex, EntityIndex, -1, string.Empty, DebugBuffer, this.Orders.Count, Other.Orders.Count, "Orders.Count", ref result );
                if ( this.Orders.Count == Other.Orders.Count ) {
                    for (int i = 0; i < this.Orders.Count; i++) {
                        if ( !this.Orders[i].GetMatches( Other.Orders[i], FactionIndex, EntityIndex, i, DebugBuffer ) )
                            return false;
                    }
                }
                
                return result;
            }
        }
        /// <summary>
        /// A small per-system record compared inside a squad by position.
        /// </summary>
        private class SyncInformation_System {
            public bool FramePlan_FoundTarget;
            public FInt TimeUntilNextShot;
            public int FramePlan_TargetIDCount;

            /// <summary>
            /// FramePlan_TargetIDCount is taken from targetPriorityList's size, and a null list is
            /// recorded as 0, so null and empty look the same to the comparison.
            /// </summary>
            public static SyncInformation_System Create(EntitySystem System) {
                SyncInformation_System result = new SyncInformation_System();
                if ( System.targetPriorityList == null )
                    result.FramePlan_TargetIDCount = 0;
                else
                    result.FramePlan_TargetIDCount = System.targetPriorityList.Count;

                return result;
            }
            /// <summary>
            /// Three items in the order bool, FInt, int, which DeserializeFrom reads back with the
            /// matching calls.
            /// </summary>
            public void SerializeTo( ZenmevelSerializationBuffer Buffer ) {
                Buffer.AddItem( FramePlan_FoundTarget );
                Buffer.AddItem( TimeUntilNextShot );
                Buffer.AddItem( FramePlan_TargetIDCount );
            }
            public static SyncInformation_System DeserializeFrom( ZenmevelDeserializationBuffer Buffer ) {
                SyncInformation_System result = new SyncInformation_System();
                result.FramePlan_FoundTarget = Buffer.ReadBool();
                result.TimeUntilNextShot = Buffer.ReadFInt();
                result.FramePlan_TargetIDCount = Buffer.ReadInt32();
                return result;
            }
                
            /// <summary>
            /// SubName "System" makes each mismatch line read "System Index n" after the faction
            /// and entity prefixes.
            /// </summary>
            public bool GetMatches( SyncInformation_System Other, int FactionIndex, int EntityIndex, int SystemIndex, ZenmevelCharacterBuffer DebugBuffer ) {
                bool result = true;

                Helper_GetMatches( FactionIndex, EntityIndex, SystemIndex, "System", DebugBuffer, this.FramePlan_FoundTarget, Other.FramePlan_FoundTarget, "FramePlan_FoundTarget", ref result );
                Helper_GetMatches( FactionIndex, EntityIndex, SystemIndex, "System", DebugBuffer, this.TimeUntilNextShot, Other.TimeUntilNextShot, "TimeUntilNextShot", ref result );
                Helper_GetMatches( FactionIndex, EntityIndex, SystemIndex, "System", DebugBuffer, this.FramePlan_TargetIDCount, Other.FramePlan_TargetIDCount, "FramePlan_TargetIDCount", ref result );
                
                return result;
            }
        }
        /// <summary>
        /// One queued order: its type, the related squad's key, a planet index and a point.
        /// </summary>
        private class SyncInformation_Order {
            public EntityOrderType Type;

            public int RelatedEntityID;
            public int RelatedPlanetIndex;
            public ZenmevelPoint RelatedPoint;
            
            /// <summary>
            /// The type is taken from Order.TypeData, and the related entity key is read through
            /// Order.RelatedSquad.
            /// </summary>
            public static SyncInformation_Order Create( EntityOrder Order ) {
                SyncInformation_Order result = new SyncInformation_Order();
                result.Type = Order.TypeData.Type;

                result.RelatedEntityID = Order.RelatedSquad.PrimaryKeyID;
                result.RelatedPlanetIndex = Order.RelatedPlanetIndex;
                result.RelatedPoint = Order.RelatedPoint;

                return result;
            }
            public void SerializeTo( ZenmevelSerializationBuffer Buffer ) {
                // The enum goes out as its int value, and DeserializeFrom casts the int back, so
                // the enum's numeric values must match on both sides.
                Buffer.AddItem( (int)Type );

                Buffer.AddItem( RelatedEntityID );
                Buffer.AddItem( RelatedPlanetIndex );
                Buffer.AddItem( RelatedPoint.X );
                Buffer.AddItem( RelatedPoint.Y );
            }
            public static SyncInformation_Order DeserializeFrom( ZenmevelDeserializationBuffer Buffer ) {
                SyncInformation_Order result = new SyncInformation_Order();

                result.Type = (EntityOrderType)Buffer.ReadInt32();

                result.RelatedEntityID = Buffer.ReadInt32();
                result.RelatedPlanetIndex = Buffer.ReadInt32();
                result.RelatedPoint.X = Buffer.ReadInt32();
                result.RelatedPoint.Y = Buffer.ReadInt32();

                return result;
            }

            /// <summary>
            /// Type is cast to int so it goes through the int overload; the debug line therefore
            /// shows the number, not the enum name. SubName "Order" gives the prefix "Order Index
            /// n".
            /// </summary>
            public bool GetMatches( SyncInformation_Order Other, int FactionIndex, int EntityIndex, int OrderIndex, ZenmevelCharacterBuffer DebugBuffer ) {
                bool result = true;
                Helper_GetMatches( FactionIndex, EntityIndex, OrderIndex, "Order", DebugBuffer, (int)this.Type, (int)Other.Type, "Type", ref result );
                Helper_GetMatches( FactionIndex, EntityIndex, OrderIndex, "Order", DebugBuffer, this.RelatedEntityID, Other.RelatedEntityID, "RelatedEntityID", ref result );
                Helper_GetMatches( FactionIndex, EntityIndex, OrderIndex, "Order", DebugBuffer, this.RelatedPlanetIndex, Other.RelatedPlanetIndex, "RelatedPlanetIndex", ref result );
                Helper_GetMatches( FactionIndex, EntityIndex, OrderIndex, "Order", DebugBuffer, this.RelatedPoint.X, Other.RelatedPoint.X, "RelatedPoint.X", ref result );
                Helper_GetMatches( FactionIndex, EntityIndex, OrderIndex, "Order", DebugBuffer, this.RelatedPoint.Y, Other.RelatedPoint.Y, "RelatedPoint.Y", ref result );
                return result;
            }
        }
        
        #region GetMatches Helpers
        /// <summary>
        /// Shared pattern for all overloads: compare, and on a difference clear result and, only
        /// when a buffer was given, format both values as text. result is never set back to true,
        /// so callers can pass one flag through many checks.
        /// </summary>
        private static void Helper_GetMatches( int FactionIndex, int EntityIndex, int SubIndex, string SubName, ZenmevelCharacterBuffer DebugBuffer, long mySide, long otherSide, string fieldName, ref bool result) {
            // Values that arrive as int pick the int overload rather than this one, since C#
            // prefers the exact type match.
            if ( mySide != otherSide ) {
                if (DebugBuffer != null ) {
                    Helper_GetMatchesPostCompare( FactionIndex, EntityIndex, SubIndex, SubName, DebugBuffer, mySide.ToString(), otherSide.ToString(), fieldName );
                }
                result = false;
            }
        }
        /// <summary>
        /// Writes one mismatch line to DebugBuffer. It starts on a new line, adds prefixes only for
        /// indexes that are 0 or more and a SubName that is not empty, then prints this and Other
        /// values tab-separated. For example, faction 2, entity 5, System 1, field
        /// TimeUntilNextShot gives "Faction Index 2 Entity Index 5 System Index 1
        /// this.TimeUntilNextShot:...\tOther.TimeUntilNextShot:...".
        /// </summary>
        private static void Helper_GetMatchesPostCompare( int FactionIndex, int EntityIndex, int SubIndex, string SubName, ZenmevelCharacterBuffer DebugBuffer, string mySide, string otherSide, string fieldName ) {
            DebugBuffer.Add( "\n" );
            if ( FactionIndex >= 0 )
                DebugBuffer.Add( "Faction Index " ).Add( FactionIndex ).Add( " " );
            if ( EntityIndex >= 0 )
                DebugBuffer.Add( "Entity Index " ).Add( EntityIndex ).Add( " " );
            // SubIndex is printed only together with a non-empty SubName, so callers pass -1 with
            // an empty name when there is no sub-record.
            if ( SubName.Length > 0 )
                DebugBuffer.Add( SubName ).Add( " Index " ).Add( SubIndex ).Add( " " );
            DebugBuffer.Add( "this." ).Add( fieldName ).Add( ":" ).Add( mySide ).Add( "\t" ).Add( "Other." ).Add( fieldName ).Add( ":" ).Add( otherSide );
            // The entity listing needs both a faction and an entity index, and the faction index
            // must fall within the current world's faction list.
            if ( FactionIndex >= 0 && FactionIndex < World_AIW2.Instance.Factions.Count && EntityIndex >= 0 ) {
                Faction f = World_AIW2.Instance.Factions[FactionIndex];
                if ( f != null ) {
                    // When EntityIndex is below the faction's entity count, every entity of that
                    // faction not yet removed from the simulation is appended with its type name
                    // and location, not just the entity at EntityIndex. This can make one mismatch
                    // line very long.
                    if ( EntityIndex < f.Entities.Count ) {
                        // Same slot walk as the planet hash: up to UsedCapacity, skipping null
                        // slots; here entities already removed from the simulation are skipped as
                        // well.
                        for ( int i = 0; i < f.Entities.Entities_Other.UsedCapacity; i++ ) {
                            GameEntity_Other e = f.Entities.Entities_Other.Items[i];
                            if ( e == null ) continue;
                            if ( e.HasBeenRemovedFromSim ) continue;
                            DebugBuffer.Add( "\t" ).Add( " (entity = " ).Add( e.TypeData.InternalName ).Add( "," ).Add( e.WorldLocation.ToString() ).Add( ")" );
                        }
                        for ( int i = 0; i < f.Entities.Entities_Shot.UsedCapacity; i++ ) {
                            GameEntity_Shot e = f.Entities.Entities_Shot.Items[i];
                            if ( e == null ) continue;
                            if ( e.HasBeenRemovedFromSim ) continue;
                            DebugBuffer.Add( "\t" ).Add( " (entity = " ).Add( e.TypeData.InternalName ).Add( "," ).Add( e.WorldLocation.ToString() ).Add( ")" );
                        }
                        for ( int i = 0; i < f.Entities.Entities_Squad.UsedCapacity; i++ ) {
                            GameEntity_Squad e = f.Entities.Entities_Squad.Items[i];
                            if ( e == null ) continue;
                            if ( e.HasBeenRemovedFromSim ) continue;
                            DebugBuffer.Add( "\t" ).Add( " (entity = " ).Add( e.TypeData.InternalName ).Add( "," ).Add( e.WorldLocation.ToString() ).Add( ")" );
                        }
                    }
                }
            }
        }

        /// <summary>
        /// int overload, used for counts, keys, coordinates and enum values cast to int. Text
        /// conversion happens only when a buffer is present.
        /// </summary>
        private static void Helper_GetMatches(int FactionIndex, int EntityIndex, int SubIndex, string SubName, ZenmevelCharacterBuffer DebugBuffer, int mySide, int otherSide, string fieldName, ref bool result) {
            if ( mySide != otherSide ) {
                if (DebugBuffer != null ) {
                    Helper_GetMatchesPostCompare( FactionIndex, EntityIndex, SubIndex, SubName, DebugBuffer, mySide.ToString(), otherSide.ToString(), fieldName );
                }
                result = false;
            }
        }
        /// <summary>
        /// bool overload for move-plan flags and FramePlan_FoundTarget; the values print as their
        /// ToString text.
        /// </summary>
        private static void Helper_GetMatches( int FactionIndex, int EntityIndex, int SubIndex, string SubName, ZenmevelCharacterBuffer DebugBuffer, bool mySide, bool otherSide, string fieldName, ref bool result ) {
            if ( mySide != otherSide ) {
                if ( DebugBuffer != null ) {
                    Helper_GetMatchesPostCompare( FactionIndex, EntityIndex, SubIndex, SubName, DebugBuffer, mySide.ToString(), otherSide.ToString(), fieldName );
                }
                result = false;
            }
        }
        /// <summary>
        /// FInt overload; equality and the printed text come from FInt's own != and ToString.
        /// </summary>
        private static void Helper_GetMatches( int FactionIndex, int EntityIndex, int SubIndex, string SubName, ZenmevelCharacterBuffer DebugBuffer, FInt mySide, FInt otherSide, string fieldName, ref bool result ) {
            if ( mySide != otherSide ) {
                if ( DebugBuffer != null ) {
                    Helper_GetMatchesPostCompare( FactionIndex, EntityIndex, SubIndex, SubName, DebugBuffer, mySide.ToString(), otherSide.ToString(), fieldName );
                }
                result = false;
            }
        }
        /// <summary>
        /// AngleRadians overload, relying on that type's != and ToString.
        /// </summary>
        private static void Helper_GetMatches( int FactionIndex, int EntityIndex, int SubIndex, string SubName, ZenmevelCharacterBuffer DebugBuffer, AngleRadians mySide, AngleRadians otherSide, string fieldName, ref bool result ) {
            if ( mySide != otherSide ) {
                if ( DebugBuffer != null ) {
                    Helper_GetMatchesPostCompare( FactionIndex, EntityIndex, SubIndex, SubName, DebugBuffer, mySide.ToString(), otherSide.ToString(), fieldName );
                }
                result = false;
            }
        }
        /// <summary>
        /// string overload. In C#, != on two strings compares their contents, not their references.
        /// </summary>
        private static void Helper_GetMatches( int FactionIndex, int EntityIndex, int SubIndex, string SubName, ZenmevelCharacterBuffer DebugBuffer, string mySide, string otherSide, string fieldName, ref bool result ) {
            if ( mySide != otherSide ) {
                if ( DebugBuffer != null ) {
                    Helper_GetMatchesPostCompare( FactionIndex, EntityIndex, SubIndex, SubName, DebugBuffer, mySide.ToString(), otherSide.ToString(), fieldName );
                }
                result = false;
            }
        }
        #endregion

        /// <summary>
        /// Fills a fresh character buffer through GetMatches and writes the result out. The
        /// returned flag is not used here; only the collected text matters, so with no differences
        /// the log holds just the header.
        /// </summary>
        public void DebugLogDesyncAgainst( SyncInformation Other ) {
            ZenmevelCharacterBuffer Buffer = new ZenmevelCharacterBuffer();
            // Runs the full comparison with a non-null buffer, so every reportable mismatch line
            // is collected.
            this.GetMatches( Other, Buffer );
            // The header carries FrameNumber because GetMatches never prints it; the buffer is
            // added through its string conversion.
            string inString = "Logging Desync Info:\nFrame:" + FrameNumber + "\n" + Buffer;
            ZenmevelDebugging.ZenmevelDebugLog( inString, Verbosity.WarningBrief );
            // The same text that went to the debug log is also written to DesyncErrors.txt under
            // the heading "Desync".
            Engine_Universal.WriteToErrorFile( "DesyncErrors.txt", "Desync", inString, true );
        }
    }

}
