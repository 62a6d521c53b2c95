/*
 * Defines a pooled command object that carries a player request and its loose payload of numbers,
 * strings, lists, entity IDs and points to the simulation. Create takes an instance from its
 * GameCommandType's pool, stamps the issuing player and a future execution frame, and bumps the
 * counters. The command can be written to a network buffer and read back field by field in one
 * fixed order, so the writer and reader must always change together. Execute hands the command to
 * the type's Implementation, and helpers resolve related faction and entity IDs against
 * World_AIW2.Instance. ClearDataForBeingAddedBackToPool resets the payload before reuse.
 */
using System;
using System.Collections.Generic; //used in this file!
using System.Text;
using IxsaTia;


namespace LanriMex
{

    /// <summary>
    /// The player cannot directly interact with the simulation without having created a GameCommand. Basically a command buffer
    /// GameCommands have their own datafiles, as they may be sent from more than one place in the code
    /// They also are poolable for performance reasons.
    /// 
    /// GameCommandTypeData is where all of the default values are kept, but this is the entity that gets created and sent around
    /// for each request for a command by the player
    /// </summary>
    public class GameCommand
    {
        /// <summary>
        /// Counts real allocations only; the constructor is the only place it grows, so pooled
        /// reuse leaves it unchanged.
        /// </summary>
        static public int TotalRealGameCommandsCreated = 0;
        /// <summary>
        /// Counts every hand-out from Create or DeserializeFrom_AlwaysForNetworkNeverDisk, whether
        /// the instance came from the pool or was newly built. Comparing it with
        /// TotalRealGameCommandsCreated shows how often the pool was reused.
        /// </summary>
        static public int TotalGameCommandsPooledOrCreated = 0;
        /// <summary>
        /// Readonly, so a pooled instance keeps its type for life and
        /// ClearDataForBeingAddedBackToPool never touches it.
        /// </summary>
        public readonly GameCommandType TypeData;
        public bool ToBeQueued;
        /// <summary>
        /// Simulation frame on which the command should run; Create sets it, and a pooled reset
        /// sets it to -1.
        /// </summary>
        public int ExecuteOnFrameNumber;
        public int RelatedMagnitude;
        public bool RelatedBool;
        public WorldSetup RelatedSetup;
        public int RelatedEnumValue;
        /// <summary>
        /// Cache for GetRelatedFaction; ClearDataForBeingAddedBackToPool sets it back to null.
        /// </summary>
        Faction relatedFaction = null;
        /// <summary>
        /// Resolves RelatedFactionIndex against the world's faction list on first call and caches
        /// the result. Once cached, it is returned without rechecking the index, so a later change
        /// to RelatedFactionIndex is not seen until the command is cleared for the pool.
        /// </summary>
        public Faction GetRelatedFaction()
        {
            if ( relatedFaction != null )
                return relatedFaction;
            // An index of -1 (the default) or one past the list's end yields null, and nothing is
            // cached, so the next call tries again.
            if (RelatedFactionIndex < 0 || RelatedFactionIndex >= World_AIW2.Instance.Factions.Count)
                return null;
            relatedFaction = World_AIW2.Instance.Factions[RelatedFactionIndex];
            return relatedFaction;
        }
        /// <summary>
        /// Lists are readonly and reused across pool cycles; they are cleared in place rather than
        /// replaced.
        /// </summary>
        public readonly List<int> RelatedEntityIDs = new List<int>();
        public readonly List<ZenmevelPoint> RelatedPoints = new List<ZenmevelPoint>();
        /// <summary>
        /// Player key of the local player when the command came from a direct click, else -1;
        /// ShouldGenerateLocalUIFeedback compares against it.
        /// </summary>
        public int FromActualInputEventOfPlayerID = -1;
        public int CameFromMultiplayerClientConnectionIndex = -1;
        public int PlanetOrderWasIssuedFrom = -1;
        /// <summary>
        /// -1 means no faction; GetRelatedFaction returns null for it.
        /// </summary>
        public int RelatedFactionIndex = -1;
        public string RelatedString = string.Empty;
        public string RelatedString2 = string.Empty;
        public string RelatedString3 = string.Empty;
        public string RelatedModdableCommandCode = string.Empty;
        public readonly List<int> RelatedIntegers = new List<int>();
        public readonly List<int> RelatedIntegers2 = new List<int>();
        public readonly List<int> RelatedIntegers3 = new List<int>();
        public readonly List<int> RelatedIntegers4 = new List<int>();
        public readonly List<bool> RelatedBools = new List<bool>();
        public readonly List<FInt> RelatedFInts = new List<FInt>();

        /// <summary>
        /// Internal, so outside code obtains instances through Create or deserialization, which go
        /// via the type's pool.
        /// </summary>
        internal GameCommand( GameCommandType Type )
        {
            TypeData = Type;
            TotalRealGameCommandsCreated++;
        }
        /// <summary>
        /// Takes an instance from the type's pool and sets its source and timing fields; the
        /// payload fields are left for the caller to fill.
        /// </summary>
        public static GameCommand Create( GameCommandType Type, GameCommandSource Source )
        {
            // The pooled instance is used as is, so the caller relies on
            // ClearDataForBeingAddedBackToPool having reset it when it was returned.
            GameCommand commandForReturn = Type.GetOrCreateFromPool(  );
            // Only a direct click by the local player records a player ID; every other source
            // stores -1. With no local account the null-conditional falls back to -1 as well.
            if ( Source == GameCommandSource.IsLiterallyFromDirectClickOfLocalPlayer )
                commandForReturn.FromActualInputEventOfPlayerID = PlayerAccount.Local?.PlayerPrimaryKeyID ?? -1;
            else
                commandForReturn.FromActualInputEventOfPlayerID = -1;
            // Schedules the command ahead by the profile's frame delay; on frame 100 with a delay
            // of 3 it gets 103.
            commandForReturn.ExecuteOnFrameNumber = World_AIW2.Instance.CurrentFrameNumber + World_AIW2.Instance.SimulationProfile.CommandDelay_Frames;
            TotalGameCommandsPooledOrCreated++;
            // Counts how many commands of this type have been handed out.
            if ( Type != null )
                Type.NumberSinceGameStarted++;
            return commandForReturn;
        }


        /// <summary>
        /// Writes every field in a fixed order that DeserializeFrom_AlwaysForNetworkNeverDisk reads
        /// back step for step. Adding, removing or reordering a field here without the same change
        /// there shifts every later read.
        /// </summary>
        public void SerializeTo_AlwaysForNetworkNeverDisk( ZenmevelSerializationBuffer Buffer )
        {
            Buffer.AddItem( true ); //for "hey there is a command to read" type operations
            // The type is written by its internal name rather than by a reference, and the reader
            // looks it up again by that name.
            GameCommandTypeTable.Instance.SerializeByInternalName( this.TypeData, Buffer );
            Buffer.AddItem( this.ToBeQueued );
            Buffer.AddItem( this.FromActualInputEventOfPlayerID );
            Buffer.AddItem( this.CameFromMultiplayerClientConnectionIndex );
            Buffer.AddItem( this.ExecuteOnFrameNumber );
            Buffer.AddItem( this.RelatedMagnitude );
            Buffer.AddItem( this.PlanetOrderWasIssuedFrom );
            Buffer.AddItem( this.RelatedFactionIndex );
            Buffer.AddItem( this.RelatedBool );
            // A presence flag comes first, so the reader knows whether WorldSetup data follows; a
            // null setup writes only false.
            Buffer.AddItem( this.RelatedSetup != null );
            if ( this.RelatedSetup != null )
                this.RelatedSetup.SerializeTo( Buffer );
            Buffer.AddItem( this.RelatedString );
            Buffer.AddItem( this.RelatedEnumValue );
            // Each list is written as its count followed by its items, so IDs 5 and 9 become 2, 5,
            // 9. A null list would write just 0.
            if ((object)RelatedEntityIDs == null) Buffer.AddItem(0);
            else
            {
                Buffer.AddItem(RelatedEntityIDs.Count);
                for (int i = 0; i < RelatedEntityIDs.Count; i++) Buffer.AddItem(RelatedEntityIDs[i]);
            }

            if ((object)RelatedPoints == null) Buffer.AddItem(0);
            else
            {
                // Each point takes two ints, X then Y, so two points add one count and four
                // coordinates.
                Buffer.AddItem(RelatedPoints.Count);
                for (int i = 0; i < RelatedPoints.Count; i++)
                {
                    ZenmevelPoint point = RelatedPoints[i];
                    Buffer.AddItem(point.X);
                    Buffer.AddItem(point.Y);
                }
            }

            // The moddable code sits between the points and the integer lists; the reader expects
            // it exactly there.
            Buffer.AddItem( this.RelatedModdableCommandCode );
            if ((object)RelatedIntegers == null) Buffer.AddItem(0);
            else
            {
                Buffer.AddItem(RelatedIntegers.Count);
                for (int i = 0; i < RelatedIntegers.Count; i++) Buffer.AddItem(RelatedIntegers[i]);
            }

            if ((object)RelatedIntegers2 == null) Buffer.AddItem(0);
            else
            {
                Buffer.AddItem(RelatedIntegers2.Count);
                for (int i = 0; i < RelatedIntegers2.Count; i++) Buffer.AddItem(RelatedIntegers2[i]);
            }

            if ((object)RelatedIntegers3 == null) Buffer.AddItem(0);
            else
            {
                Buffer.AddItem(RelatedIntegers3.Count);
                for (int i = 0; i < RelatedIntegers3.Count; i++) Buffer.AddItem(RelatedIntegers3[i]);
            }

            if ((object)RelatedIntegers4 == null) Buffer.AddItem(0);
            else
            {
                Buffer.AddItem(RelatedIntegers4.Count);
                for (int i = 0; i < RelatedIntegers4.Count; i++) Buffer.AddItem(RelatedIntegers4[i]);
            }

            if ((object)RelatedFInts == null) Buffer.AddItem(0);
            else
            {
                Buffer.AddItem(RelatedFInts.Count);
                for (int i = 0; i < RelatedFInts.Count; i++) Buffer.AddItem(RelatedFInts[i]);
            }

            if ((object)RelatedBools == null) Buffer.AddItem(0);
            else
            {
                Buffer.AddItem(RelatedBools.Count);
                for (int i = 0; i < RelatedBools.Count; i++) Buffer.AddItem(RelatedBools[i]);
            }

            // RelatedString2 and RelatedString3 come last, after all lists, unlike RelatedString,
            // which follows the setup.
            Buffer.AddItem( this.RelatedString2 );
            Buffer.AddItem( this.RelatedString3 );
        }

        /// <summary>
        /// Rebuilds a command from a network buffer in the same order
        /// SerializeTo_AlwaysForNetworkNeverDisk writes it. A leading false returns null without
        /// reading further.
        /// </summary>
        public static GameCommand DeserializeFrom_AlwaysForNetworkNeverDisk( ZenmevelDeserializationBuffer Buffer )
        {
            bool anyCommands = Buffer.ReadBool(); //for "hey there is a command to read" type operations
            if ( !anyCommands )
                return null; //we indicate that there are no more commands to deserialize by returning null
            // The type is looked up by the internal name the writer stored.
            GameCommandType Type = GameCommandTypeTable.Instance.DeserializeByInternalName( Buffer, LookupSwapAllowed.Yes, "GameCommandDeser" );
            // Unlike Create, this does not stamp the local player or a new frame; both come from
            // the buffer.
            GameCommand commandForReturn = Type.GetOrCreateFromPool();
            TotalGameCommandsPooledOrCreated++;
            if ( Type != null )
                Type.NumberSinceGameStarted++;
            commandForReturn.ToBeQueued = Buffer.ReadBool();
            commandForReturn.FromActualInputEventOfPlayerID = Buffer.ReadInt32();
            commandForReturn.CameFromMultiplayerClientConnectionIndex = Buffer.ReadInt32();
            // The sender's execution frame is kept, not recomputed locally.
            commandForReturn.ExecuteOnFrameNumber = Buffer.ReadInt32();
            commandForReturn.RelatedMagnitude = Buffer.ReadInt32();
            commandForReturn.PlanetOrderWasIssuedFrom = Buffer.ReadInt32();
            commandForReturn.RelatedFactionIndex = Buffer.ReadInt32();
            commandForReturn.RelatedBool = Buffer.ReadBool();
            // Reads the presence flag written before the setup; when false, RelatedSetup stays as
            // the pooled instance left it.
            if ( Buffer.ReadBool() )
                commandForReturn.RelatedSetup = WorldSetup.DeserializeFrom( Buffer );
            commandForReturn.RelatedString = Buffer.ReadString();
            commandForReturn.RelatedEnumValue = Buffer.ReadInt32();
            {
                // Lists are appended to rather than replaced, so they depend on the pooled
                // instance having been cleared. A count of 0 or less reads no items.
                int amount = Buffer.ReadInt32();
                if ( amount > 0 )
                    for ( int i = 0; i < amount; i++ )
                        commandForReturn.RelatedEntityIDs.Add( Buffer.ReadInt32() );
            }

            {
                int amount = Buffer.ReadInt32();
                if ( amount > 0 )
                    for ( int i = 0; i < amount; i++ )
                    {
                        // Coordinates are read X first, then Y, matching the write order.
                        ZenmevelPoint point = new ZenmevelPoint();
                        point.X = Buffer.ReadInt32();
                        point.Y = Buffer.ReadInt32();
                        commandForReturn.RelatedPoints.Add( point );
                    }
            }

            // Read here to keep step with the write order between the points and the integer
            // lists.
            commandForReturn.RelatedModdableCommandCode = Buffer.ReadString();
            {
                int amount = Buffer.ReadInt32();
                if ( amount > 0 )
                    for ( int i = 0; i < amount; i++ )
                        commandForReturn.RelatedIntegers.Add( Buffer.ReadInt32() );
            }

            {
                int amount = Buffer.ReadInt32();
                if ( amount > 0 )
                    for ( int i = 0; i < amount; i++ )
                        commandForReturn.RelatedIntegers2.Add( Buffer.ReadInt32() );
            }

            {
                int amount = Buffer.ReadInt32();
                if ( amount > 0 )
                    for ( int i = 0; i < amount; i++ )
                        commandForReturn.RelatedIntegers3.Add( Buffer.ReadInt32() );
            }

            {
                int amount = Buffer.ReadInt32();
                if ( amount > 0 )
                    for ( int i = 0; i < amount; i++ )
                        commandForReturn.RelatedIntegers4.Add( Buffer.ReadInt32() );
            }

            {
                int amount = Buffer.ReadInt32();
                if ( amount > 0 )
                    for ( int i = 0; i < amount; i++ )
                        commandForReturn.RelatedFInts.Add( Buffer.ReadFInt() );
            }

            {
                int amount = Buffer.ReadInt32();
                if ( amount > 0 )
                    for ( int i = 0; i < amount; i++ )
                        commandForReturn.RelatedBools.Add( Buffer.ReadBool() );
            }

            // The last two strings close the record; the next read from the buffer begins the
            // following command's flag.
            commandForReturn.RelatedString2 = Buffer.ReadString();
            commandForReturn.RelatedString3 = Buffer.ReadString();
            return commandForReturn;
        }


        /// <summary>
        /// Builds a multi-line text dump for logs or debugging. WriteListEntries chooses between
        /// printing list values and printing only counts. SkipEmptyItems drops lists with no items,
        /// zero magnitude, negative indices, false bools, a null setup, empty strings and an enum
        /// value of 0 or less. SkipNetworkingAndPlayerStuff drops the queue flag, player ID,
        /// connection index and frame number.
        /// </summary>
        public string WriteToStringInefficient( bool WriteListEntries, bool SkipEmptyItems, bool SkipNetworkingAndPlayerStuff )
        {
            StringBuilder builder = new StringBuilder();
            // The type name is appended straight after this label with no space between them.
            builder.Append( "\nGameCommand Details:" );
            if ( this.TypeData == null )
                builder.Append( "NULL GameCommandTypeData" );
            else
                builder.Append( this.TypeData.InternalName );
            builder.AppendLine();
            if ( !SkipNetworkingAndPlayerStuff )
                builder.Append( "  ToBeQueued:" ).Append( this.ToBeQueued).AppendLine();
            if ( !SkipEmptyItems || this.RelatedEntityIDs.Count > 0 )
            {
                builder.Append( "  RelatedEntityIDs(" ).Append( this.RelatedEntityIDs.Count.ToString() ).Append( "): " );
                if ( WriteListEntries )
                    WriteListContents( builder, this.RelatedEntityIDs );
                builder.AppendLine();
            }
            if ( !SkipEmptyItems || this.RelatedPoints.Count > 0 )
            {
                builder.Append( "  RelatedPoints(" ).Append( this.RelatedPoints.Count.ToString() ).Append( "): " );
                if ( WriteListEntries )
                    WriteListContents( builder, this.RelatedPoints );
                builder.AppendLine();
            }
            if ( !SkipNetworkingAndPlayerStuff )
            {
                builder.Append( "  FromActualInputEventOfPlayerID:" ).Append( this.FromActualInputEventOfPlayerID ).AppendLine();
                builder.Append( "  CameFromMultiplayerClientConnectionIndex:" ).Append( this.CameFromMultiplayerClientConnectionIndex ).AppendLine();
                builder.Append( "  ExecuteOnFrameNumber:" ).Append( this.ExecuteOnFrameNumber ).AppendLine();
            }
            if ( !SkipEmptyItems || this.RelatedMagnitude != 0 )
                builder.Append( "  RelatedMagnitude:" ).Append( this.RelatedMagnitude ).AppendLine();
            // With SkipEmptyItems set, the -1 default for no planet is left out, while 0 is still
            // printed.
            if ( !SkipEmptyItems || this.PlanetOrderWasIssuedFrom >= 0 )
                builder.Append( "  PlanetOrderWasIssuedFrom:" ).Append( this.PlanetOrderWasIssuedFrom ).AppendLine();
            if ( !SkipEmptyItems || this.RelatedBool )
                builder.Append( "  RelatedBool:" ).Append( this.RelatedBool.ToString() ).AppendLine();
            if ( !SkipEmptyItems || this.RelatedFactionIndex >= 0 )
                builder.Append( "  RelatedFactionIndex:" ).Append( this.RelatedFactionIndex.ToString() ).AppendLine();
            if ( !SkipEmptyItems || this.RelatedSetup != null )
                builder.Append( "  RelatedSetup:" ).Append( this.RelatedSetup == null ? "null" : this.RelatedSetup.ToString() ).AppendLine();
            if ( !SkipEmptyItems || ( this.RelatedString != null  && this.RelatedString.Length > 0 ) )
                builder.Append( "  RelatedString:" ).Append( this.RelatedString == null ? "null" : this.RelatedString ).AppendLine();
            if ( !SkipEmptyItems || ( this.RelatedString2 != null && this.RelatedString2.Length > 0 ) )
                builder.Append( "  RelatedString2:" ).Append( this.RelatedString2 == null ? "null" : this.RelatedString2 ).AppendLine();
            if ( !SkipEmptyItems || ( this.RelatedString3 != null && this.RelatedString3.Length > 0 ) )
                builder.Append( "  RelatedString3:" ).Append( this.RelatedString3 == null ? "null" : this.RelatedString3 ).AppendLine();
            // Only values above zero count as set here, so a negative enum value is hidden when
            // SkipEmptyItems is set.
            if ( !SkipEmptyItems || this.RelatedEnumValue > 0 )
                builder.Append( "  RelatedEnumValue:" ).Append( this.RelatedEnumValue.ToString() ).AppendLine();
            if ( !SkipEmptyItems || ( this.RelatedModdableCommandCode != null && this.RelatedModdableCommandCode.Length > 0 ) )
                builder.Append( "  RelatedModdableCommandCode:" ).Append( this.RelatedModdableCommandCode == null ? "null" : this.RelatedModdableCommandCode ).AppendLine();
            if ( !SkipEmptyItems || this.RelatedIntegers.Count > 0 )
            {
                builder.Append( "  RelatedIntegers(" ).Append( this.RelatedIntegers.Count.ToString() ).Append( "): " );
                if ( WriteListEntries )
                    WriteListContents( builder, this.RelatedIntegers );
                builder.AppendLine();
            }
            if ( !SkipEmptyItems || this.RelatedIntegers2.Count > 0 )
            {
                builder.Append( "  RelatedIntegers2(" ).Append( this.RelatedIntegers2.Count.ToString() ).Append( "): " );
                if ( WriteListEntries )
                    WriteListContents( builder, this.RelatedIntegers2 );
                builder.AppendLine();
            }
            if ( !SkipEmptyItems || this.RelatedIntegers3.Count > 0 )
            {
                builder.Append( "  RelatedIntegers3(" ).Append( this.RelatedIntegers3.Count.ToString() ).Append( "): " );
                if ( WriteListEntries )
                    WriteListContents( builder, this.RelatedIntegers3 );
                builder.AppendLine();
            }
            if ( !SkipEmptyItems || this.RelatedIntegers4.Count > 0 )
            {
                builder.Append( "  RelatedIntegers4(" ).Append( this.RelatedIntegers4.Count.ToString() ).Append( "): " );
                if ( WriteListEntries )
                    WriteListContents( builder, this.RelatedIntegers4 );
                builder.AppendLine();
            }
            if ( !SkipEmptyItems || this.RelatedFInts.Count > 0 )
            {
                builder.Append( "  RelatedFInts(" ).Append( this.RelatedFInts.Count.ToString() ).Append( "): " );
                if ( WriteListEntries )
                    WriteListContents( builder, this.RelatedFInts );
                builder.AppendLine();
            }
            if ( !SkipEmptyItems || this.RelatedBools.Count > 0 )
            {
                builder.Append( "  RelatedBools(" ).Append( this.RelatedBools.Count.ToString() ).Append( "): " );
                if ( WriteListEntries )
                    WriteListContents( builder, this.RelatedBools );
                builder.AppendLine();
            }
            return builder.ToString();
        }
        /// <summary>
        /// Appends the items separated by commas, so a list of 1, 2, 3 gives "1, 2, 3"; an empty
        /// list appends nothing, leaving only the count label.
        /// </summary>
        private void WriteListContents<T>( StringBuilder builder, List<T> ListToWrite )
        {
            if ( ListToWrite.Count <= 0 )
                return;
            for ( int i = 0; i < ListToWrite.Count; i++ )
            {
                if ( i > 0 )
                    builder.Append( ", " );
                builder.Append( ListToWrite[i].ToString() );
            }
        }

        /// <summary>
        /// Resets the payload to the same defaults the field initializers give, so a reused
        /// instance looks new to Create and to deserialization. TypeData is left alone because the
        /// pool belongs to the type.
        /// </summary>
        public void ClearDataForBeingAddedBackToPool(  )
        {
            this.ToBeQueued = false;
            // Lists are cleared in place, keeping their capacity for the next use; the count check
            // skips the call when they are already empty.
            if ( this.RelatedEntityIDs.Count > 0 )
                this.RelatedEntityIDs.Clear(  );
            if ( this.RelatedPoints.Count > 0 )
                this.RelatedPoints.Clear(  );
            this.FromActualInputEventOfPlayerID = -1;
            this.CameFromMultiplayerClientConnectionIndex = -1;
            // Set to -1 here, while a new instance starts at 0; Create and deserialization both
            // overwrite it anyway.
            this.ExecuteOnFrameNumber = -1;
            this.RelatedMagnitude = 0;
            this.PlanetOrderWasIssuedFrom = -1;
            this.RelatedFactionIndex = -1;
            // Dropping the cached faction makes GetRelatedFaction resolve the next
            // RelatedFactionIndex afresh.
            this.relatedFaction = null;
            this.RelatedBool = false;
            this.RelatedSetup = null;
            this.RelatedString = string.Empty;
            this.RelatedString2 = string.Empty;
            this.RelatedString3 = string.Empty;
            this.RelatedEnumValue = 0;
            this.RelatedModdableCommandCode = string.Empty;
            if ( this.RelatedIntegers.Count > 0 )
                this.RelatedIntegers.Clear(  );
            if ( this.RelatedIntegers2.Count > 0 )
                this.RelatedIntegers2.Clear(  );
            if ( this.RelatedIntegers3.Count > 0 )
                this.RelatedIntegers3.Clear(  );
            if ( this.RelatedIntegers4.Count > 0 )
                this.RelatedIntegers4.Clear(  );
            if ( this.RelatedFInts.Count > 0 )
                this.RelatedFInts.Clear(  );
            if ( this.RelatedBools.Count > 0 )
                this.RelatedBools.Clear(  );
        }

        /// <summary>
        /// Send it back to to the master pool that the game command type keeps
        /// </summary>
        public void ReturnToPool(  )
        {
            // Hands the instance to the pool held by its own type, so it can only be reused as
            // that same type.
            this.TypeData.ReturnToPool( this );
        }



        /// <summary>
        /// Runs the command by passing itself and the context to its type's Implementation. A
        /// missing type or implementation is logged and the command is dropped without running.
        /// </summary>
        public void Execute( ZenmevelSimContext Context )
        {
            if ( this.TypeData == null )
            {
                ZenmevelDebugging.ZenmevelDebugLog( "Null TypeData for GameCommand -- did you (developer/modder) create the proper xml entry in the GameData\\Configuration\\GameCommand folder?", Verbosity.DoNotShow );
                return;
            }
            if ( this.TypeData.Implementation == null )
            {
                ZenmevelDebugging.ZenmevelDebugLog( "Null TypeData.Implementation for GameCommand '" + TypeData.InternalName + "' -- did you (developer/modder) create the proper xml entry in the GameData\\Configuration\\GameCommand folder?", Verbosity.DoNotShow );
                return;
            }
            this.TypeData.Implementation.Execute( this, Context );
        }



        /// <summary>
        /// Resolves each related ID as a squad and calls Processor on each one found. IDs with no
        /// squad are skipped, and a DelReturn.Break result stops the loop early.
        /// </summary>
        public void DoForRelatedEntities( GameEntity_Squad.ProcessorDelegate Processor )
        {
            if ( Processor == null || this.RelatedEntityIDs == null )
                return;
            for ( int i = 0; i < this.RelatedEntityIDs.Count; i++ )
            {
                int ID = this.RelatedEntityIDs[i];
                GameEntity_Squad entity = World_AIW2.Instance.GetEntityByID_Squad( ID );
                if ( entity == null )
                    continue;
                DelReturn result = Processor.Invoke( entity );
                if ( result == DelReturn.Break )
                    break;
            }
        }

        /// <summary>
        /// Same walk as the squad overload, but the IDs are looked up as GameEntity_Other, so which
        /// overload is called decides how the shared ID list is read.
        /// </summary>
        public void DoForRelatedEntities( GameEntity_Other.ProcessorDelegate Processor )
        {
            if ( Processor == null || this.RelatedEntityIDs == null )
                return;
            for ( int i = 0; i < this.RelatedEntityIDs.Count; i++ )
            {
                int ID = this.RelatedEntityIDs[i];
                GameEntity_Other entity = World_AIW2.Instance.GetEntityByID_Other( ID );
                if ( entity == null )
                    continue;
                DelReturn result = Processor.Invoke( entity );
                if ( result == DelReturn.Break )
                    break;
            }
        }

        /// <summary>
        /// Same walk again, looking each ID up as a shot.
        /// </summary>
        public void DoForRelatedEntities( GameEntity_Shot.ProcessorDelegate Processor )
        {
            if ( Processor == null || this.RelatedEntityIDs == null )
                return;
            for ( int i = 0; i < this.RelatedEntityIDs.Count; i++ )
            {
                int ID = this.RelatedEntityIDs[i];
                GameEntity_Shot entity = World_AIW2.Instance.GetEntityByID_Shot( ID );
                if ( entity == null )
                    continue;
                DelReturn result = Processor.Invoke( entity );
                if ( result == DelReturn.Break )
                    break;
            }
        }


        /// <summary>
        /// Note that this does not mean that our playerprimarykey is the same as the command -- just whether our
        /// local player of this client is triggering this command. Thus, this ignores commands from other players
        /// and is just for local ones.
        /// </summary>
        public bool ShouldGenerateLocalUIFeedback => this.FromActualInputEventOfPlayerID == PlayerAccount.Local.PlayerPrimaryKeyID;

        /// <summary>
        /// Picks the voice group that best represents the selected squads, by summing each group's
        /// WeightAddedPerSquad over the related squads. It scans every voice group and every
        /// related ID, so it costs more as either grows.
        /// </summary>
        public ShipVoiceGroup CalculateVoiceGroupToUse_Expensive()
        {
            if ( RelatedEntityIDs == null )
                return null;

            // Commands from other players, or not from a direct local click, produce no voice.
            if ( !ShouldGenerateLocalUIFeedback ) //if someone else issued the command, then don't produce anything
                return null;

            List<ShipVoiceGroup> groups = ShipVoiceGroupTable.Instance.VoiceGroups;
            // WorkingInt is shared scratch space on the table's groups, so it must be zeroed
            // before each tally or totals from an earlier call would leak in.
            for ( int i = 0; i < groups.Count; i++ )
                groups[i].WorkingInt = 0;

            ShipVoiceGroup current = null;
            ShipVoiceGroup best = null;
            // Squads that are missing or have no type or voice group add nothing; if none has one,
            // the method returns null.
            for ( int i = 0; i < RelatedEntityIDs.Count; i++ )
            {
                GameEntity_Squad entity = World_AIW2.Instance.GetEntityByID_Squad( RelatedEntityIDs[i] );
                if ( entity == null || entity.TypeData == null || entity.TypeData.VoiceGroup == null )
                    continue;

                current = entity.TypeData.VoiceGroup;
                current.WorkingInt += current.WeightAddedPerSquad;
                // Only the group just incremented changes, so best always holds the highest total
                // so far. For weights A=2 and B=3 over squads A, B, A, the totals run 2, then 3 (B
                // takes the lead), then 4 (A wins). A tie keeps the group that reached the total
                // first.
                if ( best == null || best.WorkingInt < current.WorkingInt )
                    best = current;
            }

            return best;
        }
    }
}
