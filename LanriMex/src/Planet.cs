/*
 * Keeps the state of one planet in the galaxy: its position, its links to other planets, the
 * per-faction entity containers, intel level, science and hacking progress, ownership, and the AI
 * counterattack queue, along with transient per-frame combat and display data. A planet is built
 * either by Create during map generation or by DeserializeFrom, which must read every value in
 * exactly the order SerializeTo writes it, with game-version gates for older saves. Each sim step,
 * VeryFirstSimStepcalculations picks how much work the planet gets, then DoCombatStep runs its
 * entities; once per game second, DoCombatSecond feeds and fires the counterattack logic. Almost
 * all entity access goes through the Factions list, which is indexed by world faction index, and
 * the DoForEntities overloads. Several statics are shared by all planets: hover flags that time
 * out by UI update cycle, one seeded generator for spacebox picks, and the context holder used
 * during a combat step.
 */
using System;
using System.Collections.Generic;
using IxsaTia;
using UnityEngine;

namespace LanriMex
{
	/// <summary>
	/// One planet in a Galaxy. The constructor is private, so instances come only from Create or
	/// DeserializeFrom. Factions holds one PlanetFaction per world faction, in world faction order,
	/// so GetPlanetFactionForFaction can index it directly by FactionIndex.
	/// </summary>
	public class Planet
    {
		#region Fields
        // a note about #fields vs. #members: 
        // Fields are transient, and are not intrinsically bound to the simulation
        // if this object is replaced by a new one on the next game load, that should work fine
        // Members, on the other hand are the persistent simulation data, and will be 
        //  both saved and loaded on game load
        //
        // A practical application of this is Planet.TypeData is a # field, and works
        //  out the data for us automatically from Planet.Type, which *is* a member
        //

		#region Statics

		public static Planet CurrentlyHoveredOver
		{
			get
			{
				// Reading this property can clear the stored hover, so the UI must call
				// SetCurrentlyHoveredOver on every update cycle while the pointer stays over the
				// planet. Example: set on cycle 100, still returned on cycle 102, but on cycle 103
				// the gap is 3 > 2, so it becomes null.
				if ( ZenmevelUI.UpdateCycle - RealtimeLastSet_CurrentlyHoveredOver > 2 )
					_CurrentlyHoveredOver = null;
				return _CurrentlyHoveredOver;
			}
		}
		
        private static Planet _CurrentlyHoveredOver;
		public static int RealtimeLastSet_CurrentlyHoveredOver;
		public static void SetCurrentlyHoveredOver( Planet Plan )
		{
			// Tooltips are cleared only when a real planet becomes hovered. Passing null still
			// stamps the cycle and stores null, which ends the hover at once.
			if ( Plan != null )
				Engine_AIW2.InvokeOnClearTooltips();
			RealtimeLastSet_CurrentlyHoveredOver = ZenmevelUI.UpdateCycle;
			_CurrentlyHoveredOver = Plan;
		}


		public static Planet CurrentlySecondaryHoveredOver
		{
			get
			{
				// Uses the same two-cycle timeout as the primary hover, with its own timestamp, so
				// the two expire independently.
				if ( ZenmevelUI.UpdateCycle - RealtimeLastSet_CurrentlySecondaryHoveredOver > 2 )
					_CurrentlySecondaryHoveredOver = null;
				return _CurrentlySecondaryHoveredOver;
			}
		}
		
        private static Planet _CurrentlySecondaryHoveredOver;
		public static int RealtimeLastSet_CurrentlySecondaryHoveredOver;
		public static void SetCurrentlySecondaryHoveredOver( Planet Plan )
		{
			// Null is ignored here, so a secondary hover can only end by timing out in the getter
			// above.
			if ( Plan == null )
				return;
			RealtimeLastSet_CurrentlySecondaryHoveredOver = ZenmevelUI.UpdateCycle;
			_CurrentlySecondaryHoveredOver = Plan;
		}



        /// <summary>
        /// A single generator shared by every planet. SetSpacebox reseeds it from the planet's
        /// RandomSeed before each use, so the result depends only on that seed. Because it is
        /// static, two SetSpacebox calls running at the same time would mix their draws.
        /// </summary>
        private static MersenneTwister workingRand = new MersenneTwister( 0 );
		

		public static bool CurrentlyAllUnexploredPlanetsHoveredOver
		{
			get
			{
				// Same expiry rule as the hovered planet: the flag reads false once more than 2
				// update cycles pass without SetCurrentlyAllUnexploredPlanetsHoveredOver being
				// called again.
				if ( ZenmevelUI.UpdateCycle - RealtimeLastSet_CurrentlyAllUnexploredPlanetsHoveredOver > 2 )
					_CurrentlyAllUnexploredPlanetsHoveredOver = false;
				return _CurrentlyAllUnexploredPlanetsHoveredOver;
			}
		}
		
        private static bool _CurrentlyAllUnexploredPlanetsHoveredOver;
		public static int RealtimeLastSet_CurrentlyAllUnexploredPlanetsHoveredOver;
		public static void SetCurrentlyAllUnexploredPlanetsHoveredOver()
		{
			RealtimeLastSet_CurrentlyAllUnexploredPlanetsHoveredOver = ZenmevelUI.UpdateCycle;
			_CurrentlyAllUnexploredPlanetsHoveredOver = true;
		}

		public static bool CurrentlyExplicitlyNoPlanetsHoveredOver
		{
			get
			{
				// Expires like the other hover flags. It records an explicit "nothing hovered"
				// state, which is different from the planet hover simply having timed out.
				if ( ZenmevelUI.UpdateCycle - RealtimeLastSet_CurrentlyExplicitlyNoPlanetsHoveredOver > 2 )
					_CurrentlyExplicitlyNoPlanetsHoveredOver = false;
				return _CurrentlyExplicitlyNoPlanetsHoveredOver;
			}
		}
		
        private static bool _CurrentlyExplicitlyNoPlanetsHoveredOver;
		public static int RealtimeLastSet_CurrentlyExplicitlyNoPlanetsHoveredOver;
		public static void SetCurrentlyExplicitlyNoPlanetsHoveredOver()
		{
			RealtimeLastSet_CurrentlyExplicitlyNoPlanetsHoveredOver = ZenmevelUI.UpdateCycle;
			_CurrentlyExplicitlyNoPlanetsHoveredOver = true;
		}

        /// <summary>
        /// Holds the sim context for the length of one processed DoCombatStep: set at its start and
        /// nulled at its end. It is static and shared by all planets, so combat steps on different
        /// planets must not overlap.
        /// </summary>
        private static ZenmevelSimContext DelegateHelper_Context;

        #endregion Statics

        #region transientfields

        /// <summary>
        /// Resolved from the PlanetType in the constructor and never reassigned. Only TypeData.Type
        /// is written to saves, and the loader rebuilds this value from it.
        /// </summary>
        public readonly PlanetTypeData TypeData;    //fk! making this a member cost us crazy trouble

        /// <summary>
        /// Near-black colour used for links humans know nothing about, and for every link during
        /// the setup phase.
        /// </summary>
        private static Color grayColor = new Color( 0.03f, 0.03f, 0.03f, 1f );

        /// <summary>
        /// Cache filled lazily by GetLocalPlayerFaction and never serialized. It stays null until
        /// the world reports a local player faction.
        /// </summary>
        private PlanetFaction localPlayerFaction;

        [NonSerialized]
        public GalaxyMapPlanetBase GalaxyMapVisualObject;
		#endregion transientfields as positioned above

		#endregion Fields

		#region Initialization
		private Planet( PlanetType Type )
		{
            // Only type data and the external-data lookup are set here. Position, index, factions
            // and everything else are filled in by Create or DeserializeFrom right after.
            TypeData = Type.GetData();
			ExternalData = new ZenmevelExternalDataLookup( this );
		}

		public static Planet Create( PlanetType Type, Galaxy ForGalaxy, int X, int Y, ZenmevelSimContext Context )
		{
			// Steps run in a fixed order: index, random draws, name, registration with the galaxy,
			// faction slots, then spacebox. With the same context seed, changing the order of the
			// random draws changes the generated galaxy.
			Planet p = new Planet( Type );
			p.ParentGalaxy = ForGalaxy;
			p.GalaxyLocation = ZenmevelPoint.Create( X, Y );
			// Read before the planet is added to ForGalaxy.Planets, so PlanetIndex equals the
			// planet's position in that list. Link lists, hop tables and wormhole tables all index
			// by this value.
			p.PlanetIndex = ForGalaxy.Planets.Count;
            // Set explicitly to -1 for new planets, while the field initializer gives 0. A loaded
            // planet takes whatever value was saved.
            p.InitialOwningAIFactionIndex = -1;
			// The planet's own seed. SetSpacebox later reseeds the shared generator from it, which
			// makes spacebox choice and rotation repeatable after a load.
			p.RandomSeed = Context.RandomToUse.Next();
			// Picks one seedable definition row by an index drawn from the context random, within
			// the row count. Saves store only the row's internal name.
			p.PlanetDefinition = PlanetDefinitionTable.Instance.RandomlySeedableRows[Context.RandomToUse.Next( 0, PlanetDefinitionTable.Instance.RandomlySeedableRows.Count )]; //this SHOULD cause it to deserialize the right row

            // The name comes from the planet type's name batch, and it uses the context random as
            // well.
            p.Name = p.TypeData.GetNextNameInBatch( Context );

			ForGalaxy.Planets.Add( p );

            // Adds one PlanetFaction per world faction in world order. That keeps Factions[i]
            // matched to world faction i, which both GetPlanetFactionForFaction and
            // deserialization depend on.
            for ( int i = 0; i < World_AIW2.Instance.Factions.Count; i++ )
            {
                Faction faction = World_AIW2.Instance.Factions[i];
                p.Factions.Add( PlanetFaction.Create( faction, p ) );
            }

            // Must come after RandomSeed is set, because SetSpacebox reseeds from it.
            p.SetSpacebox();

			return p;
		}

        private void SetSpacebox()
        {
            //Note: since we're using the random seed modification below, and that's a shared static generator, we cannot do our random iterations in parallel, or it will screw up
            workingRand.ReinitializeWithSeed( RandomSeed );
            ZenmevelRandomDrawBag<SpaceboxDefinition> db = SpaceboxDefinitionTable.Instance.GrabBagMainGame;
            // Draws with replacement, so the main-game grab bag is not used up and many planets
            // can share one spacebox.
            Spacebox = db.PickRandomItemAndReplace( workingRand );

            // Each axis angle is drawn separately from the reseeded generator, always in the order
            // x, y, z. Changing that order would change every planet's rotation.
            SpaceboxRotation.x = workingRand.Next( 1, 359 );
            SpaceboxRotation.y = workingRand.Next( 1, 359 );
            SpaceboxRotation.z = workingRand.Next( 1, 359 );
        }

        #endregion Initialization

        #region Serialization
        /// <summary>
        /// The write order here is the save format: DeserializeFrom reads the same fields in the
        /// same order. The header strings are checkpoints that are written only while the
        /// serialization tester is active.
        /// </summary>
        public void SerializeTo( ZenmevelSerializationBuffer Buffer )
		{
			// Primary identifiers
            ZenmevelSerializationTester.WriteHeaderStringIfActive( "Planet Early Stuff" );
            // The type is written first because the loader needs it to call the private
            // constructor before anything else.
            Buffer.AddItem( (int)TypeData.Type );
            Buffer.AddItem( this.GalaxyLocation.X );
            Buffer.AddItem( this.GalaxyLocation.Y );
			Buffer.AddItem( PlanetIndex );
			Buffer.AddItem( RandomSeed );

            ZenmevelSerializationTester.WriteHeaderStringIfActive("Planet Factions");
            // The count comes first, then each PlanetFaction's own data. The loader pairs the i-th
            // record with world faction i.
            Buffer.AddItem( Factions.Count );
            for ( int i = 0; i < Factions.Count; i++ )
                Factions[i].SerializeTo( Buffer );

            ////////////////////////////
            ZenmevelSerializationTester.WriteHeaderStringIfActive("Planet Next Stuff");

            Buffer.AddItem( (int)PopulationType );

            Buffer.AddItem( Name );
            
			// Table references (design, definition, mark level) are stored by internal name, not
			// by object.
			SolarSystemDesignTable.Instance.SerializeByInternalName( StarOnly_Design, Buffer );
            Buffer.AddItem( PlanetOnly_StarIndex );
            Buffer.AddItem( (int)StarOnly_Arrangement );
            
			PlanetDefinitionTable.Instance.SerializeByInternalName( PlanetDefinition, Buffer );

            // The rotation is written, but on load SetSpacebox overwrites it with values drawn
            // from the same seed.
            Buffer.AddItem( SpaceboxRotation.x );
            Buffer.AddItem( SpaceboxRotation.y );
            Buffer.AddItem( SpaceboxRotation.z );

            Balance_MarkLevelTable.Instance.SerializeByInternalName( MarkLevelForAIOnly, Buffer );

            Buffer.AddItem( GameSecondLastHadVisionBase );
			Buffer.AddItem( AreAITurretsWeakenedByHack );
            Buffer.AddItem( AreAIGuardPostsWeakenedByHack );
            Buffer.AddItem( (int)IntelLevel );
            Buffer.AddItem( OriginalHopsToHumanHomeworld );
            Buffer.AddItem( OriginalHopsToAIHomeworld );
            Buffer.AddItem( OriginalHopsToAnyHomeworld );
			
			Buffer.AddItem( UnderInfluenceOfFactionIndex );
			
			
            ZenmevelSerializationTester.WriteHeaderStringIfActive("LinkedPlanetIndices");
			// Each integer list is written as its count followed by its items.
			Buffer.AddItem( LinkedPlanetIndices.Count );
			for ( int i = 0; i < LinkedPlanetIndices.Count; i++ )
				Buffer.AddItem( LinkedPlanetIndices[i] );

            ZenmevelSerializationTester.WriteHeaderStringIfActive("ViewedByPlayerAccounts_DuringGame");
            Buffer.AddItem(ViewedByPlayerAccounts_DuringGame.Count);
            for (int i = 0; i < ViewedByPlayerAccounts_DuringGame.Count; i++)
                Buffer.AddItem(ViewedByPlayerAccounts_DuringGame[i]);

            ZenmevelSerializationTester.WriteHeaderStringIfActive("StarOnly_PlanetIndices");
            Buffer.AddItem(StarOnly_PlanetIndices.Count);
            for (int i = 0; i < StarOnly_PlanetIndices.Count; i++)
                Buffer.AddItem(StarOnly_PlanetIndices[i]);

            ZenmevelSerializationTester.WriteHeaderStringIfActive("ScienceGatheredByFactionIndex");
			// Sparse lookups are written as a pair count and then key, value for each pair. The
			// loader reads the key before the value to match.
			Buffer.AddItem( ScienceGatheredByFactionIndex.GetPairCount() );
			for ( int i = 0; i < ScienceGatheredByFactionIndex.GetPairCount(); i++ )
				Buffer.AddItem( ScienceGatheredByFactionIndex.GetPairByIndex( i ).Key ).AddItem( ScienceGatheredByFactionIndex.GetPairByIndex( i ).Value );

            ZenmevelSerializationTester.WriteHeaderStringIfActive("HackingGatheredByFactionIndex");
			Buffer.AddItem( HackingGatheredByFactionIndex.GetPairCount() );
			for ( int i = 0; i < HackingGatheredByFactionIndex.GetPairCount(); i++ )
				Buffer.AddItem( HackingGatheredByFactionIndex.GetPairByIndex( i ).Key ).AddItem( HackingGatheredByFactionIndex.GetPairByIndex( i ).Value );

            ZenmevelSerializationTester.WriteHeaderStringIfActive("AI Counterattack Stuff");
			Buffer.AddItem( AICounterattackUnspentBudget );
			Buffer.AddItem( AICountdownTimerForCounterattack );
			Buffer.AddItem( AICounterattackToBeStalledByPlayerStrengthOf );
			Buffer.AddItem( PlayerStrengthHereForBlockingAICounterAttacks );
			Buffer.AddItem( AICounterAttacksCurrentlyStalled );
			// Counterattack forces use the entity table's index form for keys, unlike the
			// name-based table references above, followed by the queued count for each type.
			Buffer.AddItem( AICounterattackForces.GetPairCount() );
			for ( int i = 0; i < AICounterattackForces.GetPairCount(); i++ )
			{
				GameEntityTypeDataTable.Instance.SerializeByIndex( AICounterattackForces.GetPairByIndex( i ).Key, Buffer );
				Buffer.AddItem( AICounterattackForces.GetPairByIndex( i ).Value );
			}


            // A missing ship group is written as an empty string, and the loader treats an empty
            // string as "no group".
            Buffer.AddItem(ShipGroup_WavesFromHere_Normal != null ? ShipGroup_WavesFromHere_Normal.InternalName : string.Empty );
            Buffer.AddItem(ShipGroup_WavesFromHere_Guardians != null ? ShipGroup_WavesFromHere_Guardians.InternalName : string.Empty);
            Buffer.AddItem(ShipGroup_WavesFromHere_DireGuardians != null ? ShipGroup_WavesFromHere_DireGuardians.InternalName : string.Empty);
            Buffer.AddItem( (int)ImportanceUIOnly );

            // Before saving, tries to default an unowned planet to its first natural-object
            // faction. If that still leaves no controller, -1 is written in place of a faction
            // index.
            if ( controllingFaction == null )
                RecalculateOwnershipsIfBlank();
			if ( controllingFaction == null )
				Buffer.AddItem( -1 );
			else
				Buffer.AddItem( controllingPlanetFaction.Faction.FactionIndex );
			
            Buffer.AddItem( InitialOwningAIFactionIndex );
			Buffer.AddItem( LastReconquestAttempt );
			
            // External data always goes last, matching the last read in DeserializeFrom.
            ExternalData.SerializeTo(Buffer);
		}

		public static Planet DeserializeFrom( Galaxy ForGalaxy, ZenmevelDeserializationBuffer Buffer )
		{
            ZenmevelSerializationTester.WriteHeaderStringIfActive("Planet Early Stuff");
            // The type must be read first to construct the planet, because TypeData is readonly
            // and set only in the constructor.
            Planet p = new Planet( (PlanetType)Buffer.ReadInt32() );
			p.ParentGalaxy = ForGalaxy;
			p.GalaxyLocation.X = Buffer.ReadInt32();
            p.GalaxyLocation.Y = Buffer.ReadInt32();
			p.PlanetIndex = Buffer.ReadInt32();
			p.RandomSeed = Buffer.ReadInt32();

            ZenmevelSerializationTester.WriteHeaderStringIfActive("Planet Factions");
            // The i-th faction record is handed world faction i, so the world's Factions list must
            // already be loaded and at least this long.
            int count = Buffer.ReadInt32();
            for ( int i = 0; i < count; i++ )
                PlanetFaction.DeserializeFrom( World_AIW2.Instance.Factions[i], p, Buffer );

            ZenmevelSerializationTester.WriteHeaderStringIfActive("Planet Next Stuff");
            // The fields from here through UnderInfluenceOfFactionIndex are read in exactly the
            // order SerializeTo wrote them, with some skipped for older versions.
            p.PopulationType = (PlanetPopulationType)Buffer.ReadInt32();

            p.Name = Buffer.ReadString();
            
			p.StarOnly_Design = SolarSystemDesignTable.Instance.DeserializeByInternalName( Buffer, "PlanetDeser" );
            p.PlanetOnly_StarIndex = Buffer.ReadInt32();
            p.StarOnly_Arrangement = (SolarSystemArrangementType)Buffer.ReadInt32();
            
			p.PlanetDefinition = PlanetDefinitionTable.Instance.DeserializeByInternalName( Buffer, "PlanetDeser" );

            p.SpaceboxRotation.x = Buffer.ReadFloat();
            p.SpaceboxRotation.y = Buffer.ReadFloat();
            p.SpaceboxRotation.z = Buffer.ReadFloat();

            p.MarkLevelForAIOnly = Balance_MarkLevelTable.Instance.DeserializeByInternalName( Buffer, "PlanetDeser" );
            
			p.GameSecondLastHadVisionBase = Buffer.ReadInt32();
			// Saves older than 0.872 have no hack flags, so both keep their false defaults.
			if ( Buffer.FromGameVersion.GetGreaterThanOrEqualTo( 0, 872 ) )
			{
				p.AreAITurretsWeakenedByHack = Buffer.ReadBool();
                p.AreAIGuardPostsWeakenedByHack = Buffer.ReadBool();
			}
			// Both branches read the same integer. For pre-0.901 saves, a stored
			// WatchedUntilReconquered is moved up to the next enum value.
			if ( Buffer.FromGameVersion.GetGreaterThanOrEqualTo( 0, 901 ) )
				p.IntelLevel = (PlanetIntelLevel)Buffer.ReadInt32();
			else //old saves
            {
                p.IntelLevel = (PlanetIntelLevel)Buffer.ReadInt32();

                if (p.IntelLevel == PlanetIntelLevel.WatchedUntilReconquered)
                    p.IntelLevel = p.IntelLevel + 1; //no longer used as a thing
            }
			p.OriginalHopsToHumanHomeworld = Buffer.ReadInt32();
            p.OriginalHopsToAIHomeworld = Buffer.ReadInt32();
            p.OriginalHopsToAnyHomeworld = Buffer.ReadInt32();
			
			p.UnderInfluenceOfFactionIndex = Buffer.ReadInt32();
			
            ZenmevelSerializationTester.WriteHeaderStringIfActive("LinkedPlanetIndices");
            count = Buffer.ReadInt32();
			for ( int i = 0; i < count; i++ )
				p.LinkedPlanetIndices.Add( Buffer.ReadInt32() );

            // The viewer list exists only in saves from 0.880 on. Older saves leave it empty.
            if (Buffer.FromGameVersion.GetGreaterThanOrEqualTo(0, 880))
            {
                ZenmevelSerializationTester.WriteHeaderStringIfActive("ViewedByPlayerAccounts_DuringGame");
                count = Buffer.ReadInt32();
                for (int i = 0; i < count; i++)
                    p.ViewedByPlayerAccounts_DuringGame.Add(Buffer.ReadInt32());
            }
            
			ZenmevelSerializationTester.WriteHeaderStringIfActive("StarOnly_PlanetIndices");
            count = Buffer.ReadInt32();
			for ( int i = 0; i < count; i++ )
				p.StarOnly_PlanetIndices.Add( Buffer.ReadInt32() );

            ZenmevelSerializationTester.WriteHeaderStringIfActive("ScienceGatheredByFactionIndex");
			count = Buffer.ReadInt32();
			for ( int i = 0; i < count; i++ )
				p.ScienceGatheredByFactionIndex[ Buffer.ReadInt32() ] = Buffer.ReadFInt();

            ZenmevelSerializationTester.WriteHeaderStringIfActive("HackingGatheredByFactionIndex");
			count = Buffer.ReadInt32();
			for ( int i = 0; i < count; i++ )
				p.HackingGatheredByFactionIndex[ Buffer.ReadInt32() ] = Buffer.ReadFInt();

            ZenmevelSerializationTester.WriteHeaderStringIfActive("AI Counterattack Stuff");
			// Counterattack state and the three wave ship groups exist only from 0.875 on.
			if ( Buffer.FromGameVersion.GetGreaterThanOrEqualTo( 0, 875 ) )
			{
				p.AICounterattackUnspentBudget = Buffer.ReadFInt();
				p.AICountdownTimerForCounterattack = Buffer.ReadInt32();
				p.AICounterattackToBeStalledByPlayerStrengthOf = Buffer.ReadInt32();
				p.PlayerStrengthHereForBlockingAICounterAttacks = Buffer.ReadInt32();
				p.AICounterAttacksCurrentlyStalled = Buffer.ReadBool();
				count = Buffer.ReadInt32();
				for ( int i = 0; i < count; i++ )
				{
					GameEntityTypeData entity = GameEntityTypeDataTable.Instance.DeserializeByIndex( Buffer, "AICounterattackForces" );
					p.AICounterattackForces[ entity ] = Buffer.ReadInt32();
				}
				// An empty name means no group was saved, so the field stays null.
				string sg = Buffer.ReadString();
				if ( sg != string.Empty )
					p.ShipGroup_WavesFromHere_Normal = AIShipGroupTable.Instance.GetRowByName( sg, false, null );
				sg = Buffer.ReadString();
				if ( sg != string.Empty )
					p.ShipGroup_WavesFromHere_Guardians = AIShipGroupTable.Instance.GetRowByName( sg, false, null );
				sg = Buffer.ReadString();
				if ( sg != string.Empty )
					p.ShipGroup_WavesFromHere_DireGuardians = AIShipGroupTable.Instance.GetRowByName( sg, false, null );
			}
			else
			{
				//old saves
				Buffer.ReadFInt();
				p.AICounterattackUnspentBudget = Buffer.ReadFInt();
				Buffer.ReadInt32();
			}

            // Saves before 1.3 have no importance value, so the field keeps its Normal default.
            if ( Buffer.FromGameVersion.GetGreaterThanOrEqualTo( 1, 3 ) )
            {
                p.ImportanceUIOnly = (ObjectiveImportance)Buffer.ReadInt32();
            }

            // count is reused here to hold the saved controlling faction index (-1 when none was
            // saved). The planet faction is then found from the resolved faction.
            count = Buffer.ReadInt32();
			p.controllingFaction = World_AIW2.Instance.GetFactionByIndex( count );
			p.controllingPlanetFaction = p.GetPlanetFactionForFaction( p.controllingFaction );

			p.InitialOwningAIFactionIndex = Buffer.ReadInt32();
            p.LastReconquestAttempt = Buffer.ReadInt32();
			
			// If no controller came from the save, this falls back to the first natural-object
			// faction, as SerializeTo does.
			p.RecalculateOwnershipsIfBlank();

			p.ExternalData.DeserializeFrom(p, Buffer);
			
			// Spacebox is not part of the save and is picked again from RandomSeed. This also
			// replaces the rotation read above with values drawn from the same seed.
			p.SetSpacebox();


            return p;
		}

        public void DoPostDeserializationLogic( bool IsFromNetworkInsteadOfDisk, ZenmevelSimContext Context )
        {
            // Every faction container runs its own post-load step first, network loads included.
            for ( int i = 0; i < Factions.Count; i++ )
                Factions[i].DoPostDeserializationLogic();

            // Network snapshots stop here. Only loads from disk let the defense placer adjust the
            // planet.
            if ( IsFromNetworkInsteadOfDisk )
                return;

            // The placer comes from the controlling faction, or from the first AI faction if there
            // is no controller (see GetCurrentDefensePlacer). It may be null, in which case
            // nothing more happens.
            AIDefensePlacer placer = GetCurrentDefensePlacer( Context );
            if ( placer != null && placer.Implementation != null )
                placer.Implementation.ProcessAfterGameLoad( Context, this, GetControllingFaction() );
        }
		
        #endregion Serialization

        #region Misc Members

		// Members will be serialized and deserialized appropriately
		#region simple members

        public IxsaTia.ZenmevelPoint GalaxyLocation;
		
		
		/// <summary>
		/// Position of this planet in ParentGalaxy.Planets. Link, star and wormhole tables all
		/// store these indices.
		/// </summary>
		public int PlanetIndex;
        public int RandomSeed;

		/// <summary>
		/// Set from the type's name batch in Create, and saved as a string.
		/// </summary>
		public string Name = string.Empty;

        public PlanetPopulationType PopulationType;

        public SolarSystemDesign StarOnly_Design;

        /// <summary>
        /// For a planet that belongs to a star, the star's PlanetIndex. StarOnly_AddPlanet sets it.
        /// </summary>
        public int PlanetOnly_StarIndex;
        public SolarSystemArrangementType StarOnly_Arrangement;
		
        public PlanetDefinition PlanetDefinition;

        /// <summary>
        /// Not saved. SetSpacebox picks it again from RandomSeed on creation and on load.
        /// </summary>
        public SpaceboxDefinition Spacebox;
        public UnityEngine.Vector3 SpaceboxRotation;

        public Galaxy ParentGalaxy;

        /// <summary>
        /// Scratch values for map generation. They are not serialized.
        /// </summary>
        public bool Mapgen_WorkingBool1;
        public bool Mapgen_WorkingBool2;
        public int Mapgen_WorkingInt;
        public int Mapgen_WorkingDistance;
        public int Mapgen_WorkingGridX;
        public int Mapgen_WorkingGridY;

        /// <summary>
        /// Fleets currently at this planet and at the previous check. The fleet-count helpers below
        /// read only the current list.
        /// </summary>
        public List<Fleet> PlayerFleetsAtPlanet_Current = new List<Fleet>();
        public List<Fleet> PlayerFleetsAtPlanet_Prior = new List<Fleet>();

        /// <summary>
        /// Gets the max mark level present in the player's assembled fleets here
        /// </summary>
        public int GetMaxMarkLevelInPlayerMobileFleetsAtPlanet()
        {
            // Starts at 1, so the result is 1 when no player mobile fleet is present. A null entry
            // ends the scan, so fleets listed after it are not considered.
            int value = 1;
            Fleet fleet;
            for ( int i = 0; i < PlayerFleetsAtPlanet_Current.Count; i++ )
            {
                fleet = PlayerFleetsAtPlanet_Current[i];
                if ( fleet == null )
                    break;

                if ( fleet.Category != FleetCategory.PlayerMobile )
                    continue;
                if ( fleet.MaxMarkLevelOfAnyInFleet > value )
                    value = fleet.MaxMarkLevelOfAnyInFleet;
            }
            return value;
        }

        /// <summary>
        /// Gets the count of player fleets here that have centerpieces or faux centerpieces.
        /// </summary>
        public int GetCountOfPlayerMobileFleetsAtPlanetWithCenterpiece()
        {
            // Unlike the mark-level scan above, null entries are skipped and counting goes on.
            // Only PlayerMobile fleets whose centerpiece still has a squad are counted.
            int value = 0;
            Fleet fleet;
            for ( int i = 0; i < PlayerFleetsAtPlanet_Current.Count; i++ )
            {
                fleet = PlayerFleetsAtPlanet_Current[i];
                if ( fleet == null )
                    continue;

                if ( fleet.Category != FleetCategory.PlayerMobile )
                    continue;
                if ( fleet.Centerpiece.GetSquad() == null )
                    continue;//stray drones
                value++;
            }
            return value;
        }

		/// <summary>
		/// Base mark for AI counterattacks. The counterattack code raises it to the highest mark
		/// among AI factions that have enablers here. It is saved by internal name.
		/// </summary>
		public Balance_MarkLevel MarkLevelForAIOnly;
		
		/// <summary>
		/// The last GameSecond when this planet had vision somehow.  If the persist vision gift has been taken, this merely serves as a placehold.  If it's not been taken, this is the last time that randomhumanplayer would have been picked (although the drone could have been dead for up to a second at that point).  If for some reason the player went to this planet via the sim test chamber, but didn't have vision, then the value CAN go greater than 3 seconds from now, but it will always go back up to the time right now if so.
		/// </summary>
		public int GameSecondLastHadVisionBase;

		/// <summary>
		/// Are the turrets on this planet weakened from a successful hack?
		/// </summary>
		public bool AreAITurretsWeakenedByHack = false;
		/// <summary>
		/// Restored only from 0.872 saves onward, together with the turret flag.
		/// </summary>
		public bool AreAIGuardPostsWeakenedByHack = false;

        /// <summary>
        /// Compared by enum order throughout: GrantIntel only raises it, and values at or above
        /// HumansFarmedIt give permanent vision.
        /// </summary>
        public PlanetIntelLevel IntelLevel;
        /// <summary>
        /// Hop counts are saved and restored as plain integers. The AI and any-homeworld counts
        /// default to -1, the human count to 0.
        /// </summary>
        public int OriginalHopsToHumanHomeworld;
		public int OriginalHopsToAIHomeworld = -1;
		public int OriginalHopsToAnyHomeworld = -1;

        /// <summary>
        /// Created in the constructor and bound to this planet. It is saved and loaded last.
        /// </summary>
        public readonly ZenmevelExternalDataLookup ExternalData;

        /// <summary>
        /// The Normal group supplies the unit types bought with the counterattack budget. All three
        /// are saved by internal name, and an empty name means none.
        /// </summary>
        public AIShipGroup ShipGroup_WavesFromHere_Normal;
        public AIShipGroup ShipGroup_WavesFromHere_Guardians;
        public AIShipGroup ShipGroup_WavesFromHere_DireGuardians;
        #endregion simple members

        #region members with nontrivial serialization

        /// <summary>
        /// Index i holds the PlanetFaction for world faction i. Create and DeserializeFrom fill it,
        /// and Dismantle returns the entries to their pool and empties it.
        /// </summary>
        public readonly List<PlanetFaction> Factions = new List<PlanetFaction>();
        
		/// <summary>
		/// -1 unless the AI's watchtower is presently destroyed, in which case it is the faction index of it
		/// </summary>
		public int UnderInfluenceOfFactionIndex = -1;

		/// <summary>
		/// Always changed together with controllingFaction (declared further down) by
		/// RecalculateOwnershipsIfBlank, DeserializeFrom, CheckForOwnershipChange and
		/// OverrridingSetOwnership.
		/// </summary>
		private PlanetFaction controllingPlanetFaction = null;
		/// <summary>
		/// Saved and restored as is. New planets from Create start at -1, not this 0 default.
		/// </summary>
		public int InitialOwningAIFactionIndex = 0;
		
		/// <summary>
		/// Secondary AI relevant
		/// </summary>
		public Planet AIPlanning_CheapestRaidPathToHereComesFrom;
		/// <summary>
		/// Path-planning results kept on the planet. They are not serialized.
		/// </summary>
		public int AIPlanning_CheapestRaidPathToHereCost;


		public Planet FactionPlanning_CheapestRaidPathToHereComesFrom;
		public int FactionPlanning_CheapestRaidPathToHereCost;

		/// <summary>
		/// After this particular planet has been reconquered by the AI, we show a white overlay fading out on all parts of the visual planet.
		/// Handling this should not have gameplay effects.
		/// </summary>
		public float WhiteoutTotalDuration;
        /// <summary>
        /// Remaining duration that should have a whitish hue to it
        /// </summary>
		public float WhiteoutRemainingDuration;
		/// <summary>
		/// Saved and restored with the ownership data.
		/// </summary>
		public int LastReconquestAttempt = 0;
		/// <summary>
		/// For the AI's Counterattack ability
		/// </summary>
		public FInt AICounterattackUnspentBudget = FInt.Zero;
		/// <summary>
		/// Unit type mapped to the queued count for the next AI counterattack.
		/// DoAICounterattackForcesPerSecondLogic adds to it and spawns it, and it is cleared after
		/// a send or when no enabler is found.
		/// </summary>
		public readonly ZenmevelSparseLookup<GameEntityTypeData, int> AICounterattackForces = new ZenmevelSparseLookup<GameEntityTypeData, int>();
		/// <summary>
		/// Counts down once per game second while the counterattack is neither stalled nor too
		/// weak. It is reset to the full timer whenever player strength stalls the attack.
		/// </summary>
		public int AICountdownTimerForCounterattack = 0;
		/// <summary>
		/// High reset value, used when no enabler is present. Any recalculation with enablers
		/// replaces it with one fifth of the queued strength.
		/// </summary>
		public int AICounterattackToBeStalledByPlayerStrengthOf = 999999;
		/// <summary>
		/// Summed from player factions, plus any special factions flagged to count, each time
		/// RecalculateAICounterattackForcesStrength runs.
		/// </summary>
		public int PlayerStrengthHereForBlockingAICounterAttacks = 0;
		public bool AICounterAttacksCurrentlyStalled = false;
        /// <summary>
        /// Saved only in 1.3 and later. It is for display only.
        /// </summary>
        public ObjectiveImportance ImportanceUIOnly = ObjectiveImportance.Normal;
        /// <summary>
        /// Set to true if the counterattacks are pointless because they won't succeed
        /// </summary>
        public bool AICounterAttacksNotSufficientToTryToSend = true;
		/// <summary>
		/// Sum over queued types of strength per squad at the best present mark times the queued
		/// count. It is not saved and is rebuilt on recalculation.
		/// </summary>
		public int PrecalculatedAICounterattackForcesStrength = 0;
		/// <summary>
		/// Starts very high. Each recalculation resets it to 0 and raises it to the largest minimum
		/// strength set by any AI faction that has an enabler here.
		/// </summary>
		public int AIStrengthRequiredToSend = 9999999;
        #endregion members with nontrivial serialization

        #region members with nontrivial transient behavior

        /// <summary>
        /// These battle-status fields are overwritten at the start of each sim step by
        /// VeryFirstSimStepcalculations.
        /// </summary>
        public PlanetBattleStatus BattleStatus = PlanetBattleStatus.Tier1_PlayerLookingAtMe;
        public bool BattleStatus_ProcessThisSimStep = true;
        public bool BattleStatus_ShotsInstaHitUnlessPlayer = false;
        public bool BattleStatus_UseSquareRanges = false;
        /// <summary>
        /// Time step passed to ship and shot logic. It is zero on background off-frames and ten
        /// frames' worth on a background planet's on-frame.
        /// </summary>
        public FInt LocalDeltaTime = FInt.Zero;

        /// <summary>
        /// A note about the transient tooltip stuff below - because the Unity UI stuff and the Engine_AIW2 tick happen on the 
        ///  same fucking thread, we can't just run our tooltip handling on the Unity pass.  Instead we have to be able to 
        ///  set the desired state of the tooltip so it gets drawn from Unity OnGUI()
        /// </summary>
        #endregion members with nontrivial transient behavior

        #endregion Misc Members

        #region Gettable Members
		
        #region Generated Membership


		#region You really shouldn't be using these :(
		
		/// <summary>
		/// An immutable set of planet indices linked to this planet
		/// THE B*TG*DAMN SMART ARRAY :( :( :( :( :(
		/// </summary>
		private readonly List<int> LinkedPlanetIndices = new List<int>();

        /// <summary>
        /// Visibility - This list of players has seen this planet - need to know for the sake of updating turrets (and associated stats) and science
        /// </summary>
        public List<int> ViewedByPlayerAccounts_DuringGame = new List<int>();

        /// <summary>
        /// Gathered amount per faction index. The matching Get...LeftForFaction methods subtract
        /// these from the per-planet maximum from external constants.
        /// </summary>
        public readonly ZenmevelSparseLookup<int, FInt> ScienceGatheredByFactionIndex = new ZenmevelSparseLookup<int, FInt>();
        public readonly ZenmevelSparseLookup<int, FInt> HackingGatheredByFactionIndex = new ZenmevelSparseLookup<int, FInt>();

        /// <summary>
        /// For a star, the planet indices in its system. StarOnly_AddPlanet adds entries on both
        /// sides.
        /// </summary>
        public readonly List<int> StarOnly_PlanetIndices = new List<int>();
		#endregion You really shouldn't be using these :(

        /// <summary>
        /// Long-range planning data for this planet. This class does not save it.
        /// </summary>
        public readonly LongRangePlanningData_Planet LongRangePlanningData = new LongRangePlanningData_Planet();

        /// <summary>
        /// An immutable set of ints relevant to this data structure.  Hierarchical indices.  If the number is 0, then the first item we're
        /// considering/working with is the planet itself.  If it's 1, the second item has to do with a planet *directly* inked to it.  If the
        /// number is 2, then it's for a planet that is linked to a planet that is linked to the first planet.  If -1, it's not reachable.  
        /// Provided that each link in the planet chain is 1, and the first planet is planet 5, then let's go through to see some examples:
        ///  PlanetIndicesSorted[5]==0
        ///  PlanetIndicesSorted[0]==1
        ///  PlanetIndicesSorted[28]==2
        ///  PlanetIndicesSorted[-1]==unreachable (no error checking to do - problem in the simulation if you don't do the math correclty)
        /// New code interacts with this via planet.GetHopsTo(planetNumber)
        /// </summary>
        public readonly List<int> NumberOfHopsToOtherPlanets = new List<int>();

        /// <summary>
        /// Planet indices ordered by rising hop count from here. DoForPlanetsWithinXHops_NoFilters
        /// stops at the first entry beyond its limit, so it depends on this order.
        /// </summary>
        public readonly List<int> PlanetIndicesSortedByHopCount = new List<int>();

        /// <summary>
        /// As of 2020-1030, the pass that would compile these for access is missing smarts - so this is for now populated solely
        /// by post deserialize hook rather than serialized with the world.
        /// </summary>
        internal readonly List<int> WormholeIDByDestinationIndex = new List<int>();
        #endregion Generated Membership

		
		#region VolatileTransientDataThatShouldNotBeSerialized_IsDu.fromFormattedDebugStringCode

        /// <summary>
        /// Free text for debugging. It is not serialized.
        /// </summary>
        public string DebugText = string.Empty;
        
		/// <summary>
		/// Scratch list for a star's remaining planet designs. Dismantle clears it.
		/// </summary>
		public readonly List<PlanetDesign> StarOnly_RemainingPlanetDesigns = new List<PlanetDesign>();

        /// <summary>
        /// 0 = no stars or planets
        /// 1 = just sun (and eventually planet) globs
        /// 2 = star glows
        /// 3 = star glows and dust
        /// </summary>
        public int StarfieldStyle = 1;
		
        #endregion VolatileTransientDataThatShouldNotBeSerialized_IsDuringFromFormattedDebugStringCodeOnly

        #endregion Gettable Members

        #region Local Members

        //note - planet and pathing members go here

        #region Planet

        public List<GameEntity_Squad> ShipsReadyForWormholeTraversalAtEndOfThisFrame = new List<GameEntity_Squad>();

        #region Techie Methods
        
        #region Planet methods

        /// <summary>
        /// Will dismantle all contents
        /// </summary>
		public void Dismantle(bool ForceImmediateVisualRemoval)
		{
            for ( int i = 0; i < Factions.Count; i++ )
            {
                // Each PlanetFaction goes back to its pool before the list is cleared. After this,
                // DoForEntities visits nothing and GetPlanetFactionForFaction returns null.
                Factions[i].ReturnToPool();
            }
            Factions.Clear();
			
			Tooltip_Entity = null;
			
            ShipsReadyForWormholeTraversalAtEndOfThisFrame.Clear();

			// With ParentGalaxy null, DoForLinkedNeighbors and DoForLinkedNeighborsAndSelf return
			// at once without calling the processor.
			ParentGalaxy = null;
			GalaxyMapVisualObject = null;
			LinkedPlanetIndices.Clear();
			ViewedByPlayerAccounts_DuringGame.Clear();
            NumberOfHopsToOtherPlanets.Clear();
			PlanetIndicesSortedByHopCount.Clear();
            StarOnly_PlanetIndices.Clear();
			StarOnly_RemainingPlanetDesigns.Clear();
            
			AIPlanning_CheapestRaidPathToHereComesFrom = null;

			FactionPlanning_CheapestRaidPathToHereComesFrom = null;
			
			ShipGroup_WavesFromHere_Normal = null;
            ShipGroup_WavesFromHere_Guardians = null;
            ShipGroup_WavesFromHere_DireGuardians = null;

        }

		public GameEntity_Other GetWormholeTo( Planet Other )
		{
			// Looks up by destination index, so RecomputeDestinationPlanetIndexToWormholeMapping
			// must already have sized the table to the galaxy's planet count. Entries with no
			// wormhole hold -1.
			return World_AIW2.Instance.GetEntityByID_Other( WormholeIDByDestinationIndex[ Other.PlanetIndex ] );
		}
		public GameEntity_Other GetWormholeTo( int OtherPlanetIndex )
		{
			// A negative index returns null before the table is touched. Larger indices are not
			// checked.
			if ( OtherPlanetIndex < 0 )
				return null;
			return World_AIW2.Instance.GetEntityByID_Other( WormholeIDByDestinationIndex[ OtherPlanetIndex ] );
		}

		public int GetLinkedNeighborCount()
		{
			return LinkedPlanetIndices.Count;
        }

		public void RecalculateOwnershipsIfBlank()
        {
			// Does nothing once a controller exists. Otherwise it takes the first natural-object
			// planet faction in faction order. If there is none, both fields stay null.
			if ( controllingFaction != null )
				return;
			controllingPlanetFaction = GetFirstFactionOfType( FactionType.NaturalObject );
			if ( controllingPlanetFaction == null )
				return;
			controllingFaction = controllingPlanetFaction.Faction;
        }

		public PlanetFaction GetControllingPlanetFaction()
        {
			// Lazily fills in the natural-object default on first use. It can still return null
			// when there is no such faction.
			if ( controllingPlanetFaction == null )
				RecalculateOwnershipsIfBlank();

			return controllingPlanetFaction;
        }
		public Faction GetControllingFaction()
		{
			// Same lazy default as above, returning the Faction rather than its PlanetFaction.
			if ( controllingFaction == null )
				RecalculateOwnershipsIfBlank();

			return controllingFaction;
		}

		private Faction controllingFaction = null;

        /// <summary>
        /// There should never be a case where this returns null even in a working save
        /// </summary>
		public Faction GetFactionWithSpecialInfluenceHere()
        {
			// UnderInfluenceOfFactionIndex is -1 in the usual case. When the lookup gives null,
			// the neutral faction is returned.
			Faction f = World_AIW2.Instance.GetFactionByIndex( UnderInfluenceOfFactionIndex );
			if ( f != null )
				return f;
			return World_AIW2.Instance.GetNeutralFaction();
        }

		public GameEntity_Squad GetCommandStationOrNull()
		{
			// Factions are scanned in order, and within each, the command-station rollup list. The
			// first station with no time spent as remains is returned, so ruins are passed over.
			for ( int i = 0; i < Factions.Count; i++ )
			{
				List<GameEntity_Squad> list = Factions[i].Entities.EntitiesByRollup[ EntityRollupType.CommandStation ];
				if ( list == null )
					continue;
				for ( int j = 0; j < list.Count; j++ )
				{
					if ( list[ j ].SecondsSpentAsRemains > 0 )
						continue; //it is a ruin
                    return list[j];
				}
			}
			return null;
		}

		public FInt GetScienceLeftForFaction( int FactionIndex )
		{
            // Remaining = per-planet maximum minus what this faction has gathered. Example: with a
            // maximum of 100 and 30 gathered, 70 is left.
            return GetMaxGatheredScience() - ScienceGatheredByFactionIndex[FactionIndex];
        }
		public FInt GetMaxGatheredScience()
		{
			// The same maximum applies to every planet. It comes from external constants, not from
			// planet data.
			return (FInt)ExternalConstants.Instance.Balance_SciencePerPlanet;
		}

        public FInt GetHackingLeftForFaction(int FactionIndex)
        {
			// Same subtraction as for science, using the hacking maximum and hacking gathered so
			// far.
			return GetMaxGatheredHacking() - HackingGatheredByFactionIndex[ FactionIndex ];
        }
        public int GetMaxGatheredHacking()
        {
            return ExternalConstants.Instance.Balance_HackingPerPlanet;
        }

		public bool GetIsControlledByFactionType( FactionType FactionType )
		{
			// Returns false when there is no controller, even after the natural-object fallback.
			Faction f = GetControllingFaction();
			if ( f == null )
				return false;
			return f.Type == FactionType;
		}

        #region AI Counterattacks

        public void RecalculateAICounterattackForcesStrength()
        {
            // The test chamber skips this completely, so stored counterattack values stay as they
            // were there.
            if ( Engine_AIW2.Instance.IsTestChamber )
                return;

            int bestMarkLevelOfPresent = MarkLevelForAIOnly.Ordinal;
            bool foundAnyEnablers = false;
            // Reset to 0 so the scan below can raise it to the highest minimum among AI factions
            // with enablers here.
            AIStrengthRequiredToSend = 0;
            DoForEntities( EntityRollupType.AICounterattackEnablers, delegate ( GameEntity_Squad entity )
            {
                // Only enablers owned by an AI faction count. Each one can raise the mark used for
                // strength and the minimum strength needed to send.
                if ( entity.PlanetFaction == null || entity.PlanetFaction.Faction.Type != FactionType.AI )
                    return DelReturn.Continue;
                foundAnyEnablers = true;
                Faction aiFaction = entity.PlanetFaction.Faction;
                if ( aiFaction.CurrentGeneralMarkLevel > bestMarkLevelOfPresent )
                    bestMarkLevelOfPresent = aiFaction.CurrentGeneralMarkLevel;
                if ( AIStrengthRequiredToSend < aiFaction.CounterattackMinStrengthFromExternal )
                    AIStrengthRequiredToSend = aiFaction.CounterattackMinStrengthFromExternal;
                return DelReturn.Continue;
            } );

            // With no enabler, the queue, timer and thresholds are reset. The early return leaves
            // the stalled and not-sufficient flags as they were.
            if ( !foundAnyEnablers )
            {
                PrecalculatedAICounterattackForcesStrength = 0;
                AICounterattackForces.Clear();
                AICountdownTimerForCounterattack = 0;
                AICounterattackToBeStalledByPlayerStrengthOf = 999999;
                PlayerStrengthHereForBlockingAICounterAttacks = 0;
                return;
            }

            PrecalculatedAICounterattackForcesStrength = 0;
            for ( int i = 0; i < AICounterattackForces.GetPairCount(); i++ )
            {
                ZenmevelSparseLookupPair<GameEntityTypeData, int> pair = AICounterattackForces.GetPairByIndex( i );
                if ( pair.Value <= 0 )
                    continue;
                // Non-positive counts are skipped. Example: 3 of a type with strength 2000 at the
                // best mark adds 6000.
                PrecalculatedAICounterattackForcesStrength += pair.Key.GetForMark( bestMarkLevelOfPresent ).StrengthPerSquad * pair.Value;
            }
            // Integer division, so 6000 gives a stall threshold of 1200. With nothing queued the
            // threshold is 0, which any player strength meets, so the attack counts as stalled.
            AICounterattackToBeStalledByPlayerStrengthOf = PrecalculatedAICounterattackForcesStrength / 5;

            PlayerStrengthHereForBlockingAICounterAttacks = 0;
            for ( int i = 0; i < World_AIW2.Instance.Factions.Count; i++ )
            {
                Faction faction = World_AIW2.Instance.Factions[i];
                // Player factions always count. Other factions count only when their special data
                // has the counterattack-blocking flag.
                if ( faction.Type != FactionType.Player &&
                    ( faction.SpecialFactionData == null || !faction.SpecialFactionData.CountsAsPartOfPlayerStrengthAtPlanetForCounterattackBlocking ) )
                    continue;
                PlayerStrengthHereForBlockingAICounterAttacks += GetPlanetFactionForFaction( faction ).DataByStance[FactionStance.Self].TotalStrength;
            }

            // Meeting the threshold resets the countdown to the full timer on every recalculation.
            // Example: 1500 player strength against 1200 stalls the attack and restarts the timer.
            if ( PlayerStrengthHereForBlockingAICounterAttacks >= AICounterattackToBeStalledByPlayerStrengthOf )
            {
                AICountdownTimerForCounterattack = ExternalConstants.Instance.TimeForCounterattackTimer;
                AICounterAttacksCurrentlyStalled = true;
            }
            else
                AICounterAttacksCurrentlyStalled = false;

            // True when the queued strength is below the minimum some AI faction needs.
            // DoAICounterattackForcesPerSecondLogic then holds off sending.
            AICounterAttacksNotSufficientToTryToSend = AIStrengthRequiredToSend > PrecalculatedAICounterattackForcesStrength;
        }

        public void DoAICounterattackForcesPerSecondLogic( ZenmevelSimContext Context )
        {
            // Buying happens only while budget remains and a Normal wave group exists to supply
            // unit types.
            if ( AICounterattackUnspentBudget > FInt.Zero && ShipGroup_WavesFromHere_Normal != null )
            {
                // One type is drawn per second, and the loop below buys copies of only that type.
                GameEntityTypeData entityData = ShipGroup_WavesFromHere_Normal.DrawBag.PickRandomItemAndReplace( Context.RandomToUse );
                bool addedAny = false;
                int attemptsLeft = 100;
                // Buys while the cost is strictly less than the budget, at most 100 times.
                // Example: budget 10, cost 3 gives 10→7→4→1, so 3 bought. Budget 6, cost 3 gives
                // 6→3 and stops, leaving 3 unspent.
                while ( entityData.CostForAIToPurchase < AICounterattackUnspentBudget && attemptsLeft > 0 )
                {
                    if ( !AICounterattackForces.GetHasKey( entityData ) )
                        AICounterattackForces[entityData] = 1;
                    else
                        AICounterattackForces[entityData]++;
                    AICounterattackUnspentBudget -= entityData.CostForAIToPurchase;
                    attemptsLeft--;
                    addedAny = true;
                }
                // Recalculating right after a purchase makes the stall and sufficiency flags
                // checked below reflect the new units.
                if ( addedAny )
                    RecalculateAICounterattackForcesStrength();
            }

            // Sending is blocked when nothing is queued, when players have stalled it, or when the
            // queue is too weak.
            if ( PrecalculatedAICounterattackForcesStrength <= 0 )
                return;
            if ( AICounterAttacksCurrentlyStalled )
                return;
            if ( AICounterAttacksNotSufficientToTryToSend )
                return;

            // The timer drops by one per call. The send happens on the call that brings it to zero
            // or below.
            AICountdownTimerForCounterattack--;
            if ( AICountdownTimerForCounterattack > 0 )
                return;

            PlanetFaction pFaction = null;
            int bestMarkLevelOfPresent = MarkLevelForAIOnly.Ordinal;
            // Finds an AI planet faction with an enabler to own the spawned ships. If several
            // qualify, the last one visited is used. The mark is again the highest present.
            DoForEntities( EntityRollupType.AICounterattackEnablers, delegate ( GameEntity_Squad entity )
            {
                if ( entity.PlanetFaction == null || entity.PlanetFaction.Faction.Type != FactionType.AI )
                    return DelReturn.Continue;
                pFaction = entity.PlanetFaction;
                if ( entity.PlanetFaction.Faction.CurrentGeneralMarkLevel > bestMarkLevelOfPresent )
                    bestMarkLevelOfPresent = entity.PlanetFaction.Faction.CurrentGeneralMarkLevel;
                return DelReturn.Continue;
            } );

            // If the enablers are gone by send time, the queue and thresholds are reset and
            // nothing spawns.
            if ( pFaction == null )
            {
                PrecalculatedAICounterattackForcesStrength = 0;
                AICounterattackForces.Clear();
                AICountdownTimerForCounterattack = 0;
                AICounterattackToBeStalledByPlayerStrengthOf = 999999;
                PlayerStrengthHereForBlockingAICounterAttacks = 0;
                return;
            }

            AngleDegrees spawnAngle = AngleDegrees.Create( (float)Context.RandomToUse.Next( 1, 360 ) );
            ZenmevelPoint center = Engine_AIW2.Instance.CombatCenter;
            // Ships warp in at 70% of the gravity-well radius from the combat centre, at a random
            // angle.
            ZenmevelPoint spawnPoint = center.GetPointAtAngleAndDistance( spawnAngle, (int)( ExternalConstants.Instance.DistanceScale_GravwellRadius * 0.7f ) );

            int shipsSpawned = 0;
            int strengthSpawned = 0;
            for ( int i = 0; i < AICounterattackForces.GetPairCount(); i++ )
            {
                ZenmevelSparseLookupPair<GameEntityTypeData, int> pair = AICounterattackForces.GetPairByIndex( i );
                int remaining = pair.Value;
                while ( remaining > 0 )
                {
                    // Each squad created stands for itself plus up to 9 stacked extras. Example:
                    // 23 queued gives squads of 10, 10 and 3 ships.
                    GameEntity_Squad squad = GameEntity_Squad.CreateNew( pFaction, pair.Key, pair.Key.MarkFor( bestMarkLevelOfPresent ), pFaction.Faction.LooseFleet, 0, spawnPoint, Context );
                    squad.spawnVis = SpawnVisualization.WarpIn;
                    squad.Orders.SetBehavior( EntityBehaviorType.Attacker_Full, -1 );
                    remaining--;
                    if ( remaining >= 9 )
                    {
                        squad.ExtraStackedSquadsInThis += 9;
                        remaining -= 9;
                    }
                    else if ( remaining > 0 )
                    {
                        squad.ExtraStackedSquadsInThis += remaining;
                        remaining = 0;
                    }
                    // Totals count each squad plus its stacked extras, so the log shows real ship
                    // numbers.
                    shipsSpawned += 1 + squad.ExtraStackedSquadsInThis;
                    strengthSpawned += ( 1 + squad.ExtraStackedSquadsInThis ) * squad.DataForMark.StrengthPerSquad;
                }
            }

            // The sound plays and the queue is cleared even if no ship was created. The log entry
            // is written only when ships spawned, with strength shown in thousands to one decimal.
            Engine_AIW2.Instance.PresentationLayer.PlaySoundByType( SFXItemType_NonPositional.PlayerFailsAtSomething );
            PrecalculatedAICounterattackForcesStrength = 0;
            AICounterattackForces.Clear();
            if ( shipsSpawned > 0 )
                World_AIW2.Instance.QueueLogMessageCommand( "AI Counterattack at " + Name + ": " + shipsSpawned + " ships of total strength " + ( strengthSpawned / 1000f ).ToString( "0.#" ), "MaraudersAttacking", Context );
        }

        #endregion AI Counterattacks

		#region GALAXY HELPERS

		// Functions to provide useful representations of the planet grid.
		#region Planet Grid-related
		/// <summary>
		/// For checking planet connectedness as a requirement for galaxy validity.  IGNORES SOLAR SYSTEMS.
		/// </summary>

		public bool MapGenOnly_GetIsConnectedByAnyLinksTo( Planet Other )
		{
			// Breadth-first search over direct links only, through a list that grows as it is
			// scanned. It returns true as soon as Other is reached, and false once every reachable
			// planet has been checked.
			if ( this == Other )
				return true;

			List<Planet> PlanetsToCheck = new List<Planet>();
			DoForLinkedNeighbors( delegate ( Planet planet )
			{
				PlanetsToCheck.Add( planet );
				return DelReturn.Continue;
			} );

			List<Planet> PlanetsAlreadyChecked = new List<Planet>();
			PlanetsAlreadyChecked.Add( this );
			for ( int i = 0; i < PlanetsToCheck.Count; i++ )
			{
				Planet planet = PlanetsToCheck[i];
				if ( planet == Other )
					return true;
				PlanetsAlreadyChecked.Add( planet );
				planet.DoForLinkedNeighbors( delegate ( Planet PlanetB )
				{
					//ignore this class, we don't care about it
					if ( PlanetsToCheck.Contains( PlanetB ) || PlanetsAlreadyChecked.Contains( PlanetB ) )
						return DelReturn.Continue;
					PlanetsToCheck.Add( PlanetB );
					return DelReturn.Continue;

				} );
			}

			return false;
		}
	#endregion Misc Length Helpers


		/// <summary>
		/// Purely for the AI's use
		/// </summary>
		public Planet GetRandomNeighbor( ZenmevelSimContext Context )
		{
			if ( LinkedPlanetIndices == null )
				return null;

			// Picks a uniformly random linked index with the sim's random, then turns it into a
			// planet through ParentGalaxy.
			int randomIndex = LinkedPlanetIndices[ Context.RandomToUse.Next( 0, LinkedPlanetIndices.Count ) ];
			return ParentGalaxy.Planets[ randomIndex ];
		}

        #region Helpers with Looping Guards

        /// <summary>
		/// Start with a planet and its neighbors
		/// </summary>
		public void DoForLinkedNeighborsAndSelf( ProcessorDelegate Processor )
		{
            // The processor sees this planet first. A Break from that first call stops before any
            // neighbor is visited.
            if ( Processor == null || ParentGalaxy == null )
                return;
			if ( Processor( this ) == DelReturn.Break )
				return; //abort as requested
			for ( int i = 0; i < LinkedPlanetIndices.Count; i++ )
			{
				int planetIndex = LinkedPlanetIndices[ i ];
				Planet planet = ParentGalaxy.Planets[ planetIndex ];
				if ( Processor( planet ) == DelReturn.Break )
					return; //abort as requested
			}
		}

		/// <summary>
		/// Start with a planet and get its neighbors
		/// </summary>
		public void DoForLinkedNeighbors( ProcessorDelegate Processor )
		{
			// Linked planets are visited in the order their links were added. A Break stops the
			// walk.
			if ( Processor == null || ParentGalaxy == null )
				return;
			for ( int i = 0; i < LinkedPlanetIndices.Count; i++ )
			{
				int planetIndex = LinkedPlanetIndices[ i ];
				Planet planet = ParentGalaxy.Planets[ planetIndex ];
				if ( Processor( planet ) == DelReturn.Break )
					return; //abort as requested
			}
		}

		public bool GetIsDirectlyLinkedTo( Planet Other )
		{
			// Stops the walk at the first match, so this costs at most one pass over the links.
			bool foundIt = false;
			this.DoForLinkedNeighbors( delegate ( Planet planet )
				{
					if ( Other != planet )
						return DelReturn.Continue;
					foundIt = true;
					return DelReturn.Break; //break out
				} );
			return foundIt;
		}

		public void AddLinkTo( Planet Other )
		{
			// Links are kept on both sides, and each side adds the other's index only if it is
			// missing, so repeated calls create no duplicates.
			if ( !LinkedPlanetIndices.Contains( Other.PlanetIndex ) )
				LinkedPlanetIndices.Add( Other.PlanetIndex );
			if ( !Other.LinkedPlanetIndices.Contains( PlanetIndex ) )
				Other.LinkedPlanetIndices.Add( PlanetIndex );
		}

		public void RemoveLinkTo( Planet Other )
		{
			// Removes both sides of the link, and it is safe to call when the link does not exist.
			if ( LinkedPlanetIndices.Contains( Other.PlanetIndex ) )
				LinkedPlanetIndices.Remove( Other.PlanetIndex );
			if ( Other.LinkedPlanetIndices.Contains( PlanetIndex ) )
				Other.LinkedPlanetIndices.Remove( PlanetIndex );
		}

		public int GetHopsTo( Planet Other )
		{
			// Returns -1 when the hop table is shorter than the other planet's index. Otherwise
			// the table value is returned, which can itself be -1 for an unreachable planet.
			if ( NumberOfHopsToOtherPlanets.Count <= Other.PlanetIndex )
				return -1;//this happens sometimes, presumably when we're in a new installation of a game that has not regenerated planet paths to match the hop distance paths
			return NumberOfHopsToOtherPlanets[Other.PlanetIndex];
		}
        
		/// <summary>
		/// Processor delegates return Break to stop a walk or Continue to keep going. The evaluator
		/// tells DoForPlanetsWithinXHops whether to process a planet and whether to expand its
		/// neighbors.
		/// </summary>
		public delegate DelReturn ProcessorDelegate( Planet Item );
		public delegate DelReturn DistanceBasedProcessorDelegate( Planet Item, int Distance );
		public delegate PropogationEvaluation EvaluatorDelegate( Planet Item );

		public void DoForPlanetsWithinXHops( ZenmevelSimContext Context, int NumberOfHops, DistanceBasedProcessorDelegate Processor )
		{
			// Shorthand with no ignored link and no filter.
			DoForPlanetsWithinXHops( Context, NumberOfHops, null, null, Processor, null );
		}
		public void DoForPlanetsWithinXHops( ZenmevelSimContext Context, int NumberOfHops, DistanceBasedProcessorDelegate Processor, EvaluatorDelegate Filter )
		{
			// Shorthand with no ignored link.
			DoForPlanetsWithinXHops( Context, NumberOfHops, null, null, Processor, Filter );
		}
		public void DoForPlanetsWithinXHops( ZenmevelSimContext Context, int NumberOfHops, Planet IgnoreConnectionFrom, Planet IgnoreConnectionTo, DistanceBasedProcessorDelegate Processor, EvaluatorDelegate Filter )
		{
			// Uses the context's shared list, so a processor that starts another walk with the
			// same context would clear this walk's list partway through.
			List<Planet> workingList = Context.WorkingPlanetList_DoForPlanetsWithinXHops;
			workingList.Clear();
			workingList.Add( this );

			// Each outer pass is one hop level, starting at 0 for this planet. A negative
			// NumberOfHops means no limit. Example: with 1, levels 0 and 1 are processed, and
			// level-2 planets are queued but the loop exits before reaching them.
			for ( int i = 0, numberOfLevelsWorked = 0; (NumberOfHops < 0 || numberOfLevelsWorked <= NumberOfHops) && i < workingList.Count; numberOfLevelsWorked++ )
			{
				// Snapshots the list length so that planets added while working this level wait
				// for the next pass, which gives them the next hop number.
				int countThisPass = workingList.Count;
				while ( i < countThisPass )
				{
					Planet planet = workingList[ i ];

					PropogationEvaluation prop = PropogationEvaluation.Yes;
					if ( Filter != null )
						prop = Filter( planet );
					// A planet filtered to No is neither processed nor expanded. It stays in the
					// list, so it is never queued again, and planets reachable only through it are
					// never reached.
					if ( prop == PropogationEvaluation.No )
					{
						i++;
						continue;
					}

					if ( Processor( planet, numberOfLevelsWorked ) == DelReturn.Break )
						return; //abort as requested

                    // SelfButNotNeighbors processes the planet but does not expand from it.
                    if ( prop == PropogationEvaluation.SelfButNotNeighbors )
                    {
                        i++;
                        continue;
                    }

					planet.DoForLinkedNeighbors( delegate( Planet planetB )
					{
						if ( workingList.Contains( planetB ) )
							return DelReturn.Continue;
						// The ignored link is skipped in both directions, and only when both ends
						// are given.
						if ( IgnoreConnectionFrom != null && IgnoreConnectionTo != null )
						{
							if ( planet == IgnoreConnectionFrom && planetB == IgnoreConnectionTo )
								return DelReturn.Continue;
							if ( planet == IgnoreConnectionTo && planetB == IgnoreConnectionFrom )
								return DelReturn.Continue;
						}
						workingList.Add( planetB );
						return DelReturn.Continue;
					} );
					i++;
				}
			}
		}

        public void DoForPlanetsWithinXHops_NoFilters( int NumberOfHops, DistanceBasedProcessorDelegate Processor )
        {
            // Uses the precomputed hop tables rather than walking links, and passes each planet's
            // stored hop count to the processor.
            for (int i = 0; i < PlanetIndicesSortedByHopCount.Count; i++)
            {
                int planetIndex = PlanetIndicesSortedByHopCount[i];

                int hops = NumberOfHopsToOtherPlanets[planetIndex];
                // Because the list is sorted by hop count, the first planet beyond the limit ends
                // the whole walk. A negative limit visits every entry.
                if (NumberOfHops >= 0 && hops > NumberOfHops)
                    return; //we're done
                Planet planet = World_AIW2.Instance.GetPlanetByIndex(planetIndex);
                if ( planet == null )
                    continue;
				if ( Processor( planet, hops ) == DelReturn.Break )
					return; //abort as requested
            }
        }

		#endregion Helpers with Looping Guards

		#region Solar Systems and star helpers

		public void StarOnly_DoForPlanets( ProcessorDelegate Processor )
		{
			if ( Processor == null )
				return;
			// Turns each stored index into a planet through ParentGalaxy. A Break from the
			// processor stops the walk.
			for ( int i = 0; i < StarOnly_PlanetIndices.Count; i++ )
			{
				if ( Processor( ParentGalaxy.Planets[ StarOnly_PlanetIndices[ i ] ] ) == DelReturn.Break )
					return; //break out
			}
		}

		public bool StarOnly_HasPlanet( Planet Other )
		{
			bool foundIt = false;
			this.StarOnly_DoForPlanets( delegate ( Planet planet )
				{
					if ( Other != planet )
						return DelReturn.Continue;
					foundIt = true;
					return DelReturn.Break; //break out
				} );
			return foundIt;
		}

		public void StarOnly_AddPlanet( Planet Other )
		{
			// The star lists the planet, the planet lists the star, and the planet's StarOnly
			// index is pointed at this star.
			if ( !StarOnly_PlanetIndices.Contains( Other.PlanetIndex ) )
				StarOnly_PlanetIndices.Add( Other.PlanetIndex );
			if ( !Other.StarOnly_PlanetIndices.Contains( PlanetIndex ) )
				Other.StarOnly_PlanetIndices.Add( PlanetIndex );
			Other.PlanetOnly_StarIndex = PlanetIndex;
		}

		public void StarOnly_RemoveLinkTo( Planet Other )
		{
			// Removes both list entries but leaves the planet's PlanetOnly_StarIndex as it was.
			if ( StarOnly_PlanetIndices.Contains( Other.PlanetIndex ) )
				StarOnly_PlanetIndices.Remove( Other.PlanetIndex );
			if ( Other.StarOnly_PlanetIndices.Contains( PlanetIndex ) )
				Other.StarOnly_PlanetIndices.Remove( PlanetIndex );
		}
		#endregion Solar Systems and star helpers

		#endregion GALAXY HELPERS

		#region Galaxy Map Strictly Update Functions

		/// <summary>
		/// Reused on every UpdateVisualObj call. Each is reset before it is written and read out
		/// with GetStringAndResetForNextUpdate.
		/// </summary>
		private readonly ZenmevelDoubleCharacterBuffer NameTextBuffer = new ZenmevelDoubleCharacterBuffer();
		private readonly ZenmevelDoubleCharacterBuffer LeftTextBuffer = new ZenmevelDoubleCharacterBuffer();
		private readonly ZenmevelDoubleCharacterBuffer RightTextBuffer = new ZenmevelDoubleCharacterBuffer();

		public void UpdateVisualObj( bool IsCurrentPlanet, bool IsTextHidden, bool AreIconsHidden )
		{
			// Uses the object's bool conversion, so the update is skipped when no visual object is
			// attached.
			if ( !GalaxyMapVisualObject )
				return;

			// All link styling and label text come from the local player's current galaxy-map
			// display mode.
			IGalaxyMapDisplayModeImplementation mode = PlayerAccount_AIW2.Local.CurrentGalaxyMapDisplayMode.Implementation;

			//update planet links from here
            for ( int i = 0; i < GalaxyMapVisualObject.GalaxyMapLines.Count; i++ )
            {
                GalaxyMapPlanetLinkBase link = GalaxyMapVisualObject.GalaxyMapLines[ i ];
				if ( link.PlanetOne.PlanetIndex > link.PlanetTwo.PlanetIndex )
					continue; //both will try to do this, so whichever wins is fine
				// Links humans know nothing about are drawn gray, and every link is gray during
				// the setup phase, whatever the display mode says.
				Color color = link.HumansHaveAnyKnowledgeOf ? mode.GetColorForLinkBetweenPlanets( link.PlanetOne, link.PlanetTwo ) : grayColor;
				if ( World_AIW2.Instance.InSetupPhase )
					color = grayColor;
				link.SetColor( color );
				link.SetThicknessMultiplier( mode.GetThicknessMultiplierForLinkBetweenPlanets( link.PlanetOne, link.PlanetTwo ) );
				link.SetShouldPlanetLinkBeDottedStyle( mode.GetShouldPlanetLinkBeDottedStyle( link.PlanetOne, link.PlanetTwo ) );
                bool isPicked;
                GalaxyMapPlanetLinkBase.WarningLevel warningLevel = mode.GetWarningLevelForPlanetLink( link.PlanetOne, link.PlanetTwo, out isPicked );
				link.SetWarningMode( warningLevel, isPicked );
				link.SetWaveLaunchTime( mode.GetWaveLaunchTime( link.PlanetOne, link.PlanetTwo ) );
            }

            //update itself
            NameTextBuffer.EnsureResetForNextUpdate();
            mode.WriteNameText( this, NameTextBuffer );
            GalaxyMapVisualObject.SetPlanetNameText( NameTextBuffer.GetStringAndResetForNextUpdate() );

            LeftTextBuffer.EnsureResetForNextUpdate();
            RightTextBuffer.EnsureResetForNextUpdate();
            mode.WriteLeftRightText( this, LeftTextBuffer, RightTextBuffer );
            GalaxyMapVisualObject.SetLeftText( LeftTextBuffer.GetStringAndResetForNextUpdate() );
			GalaxyMapVisualObject.SetRightText( RightTextBuffer.GetStringAndResetForNextUpdate() );

			// The selection ring shows only for the current planet. The visual object then
			// refreshes itself according to the text and icon hiding flags.
			GalaxyMapVisualObject.SetSelectionRingShown( IsCurrentPlanet );
			GalaxyMapVisualObject.UpdateGalaxyMapVisualsIfNeeded( IsTextHidden, AreIconsHidden );
		}
		#endregion Galaxy Map Strictly Update Functions

		#region Mapgen Methods
		/// <summary>
		/// Per-planet counters and flags filled during map generation. They are not serialized.
		/// </summary>
		public bool MapGen_IsFullyUsedByAFaction = false;
		public int MapGen_NumberOfBigBadThingsHere = 0;
		public int MapGen_NumberOfBigGoodThingsHere = 0;
		public int MapGen_NumberOfSmallBadThingsHere = 0;
		public int MapGen_NumberOfSmallGoodThingsHere = 0;
		public string MapGen_MajorFactionsBlockedHereReason = string.Empty;

		private List<GameEntity_Base> entitiesToRemove = new List<GameEntity_Base>();
		public void Mapgen_ImmediatelyRemoveAllTheseFromSim( EntityRollupType entityRollup, GameEntityTypeData entityData, InstancedRendererDeactivationReason Reason )
		{
			// Matches are collected first and removed afterwards, so the entity collections are
			// not changed while DoForEntities is walking them.
			entitiesToRemove.Clear();
			DoForEntities( entityRollup, delegate (GameEntity_Squad entity)
			{
				if ( entity.TypeData != entityData )
					return DelReturn.Continue;
				entitiesToRemove.Add( entity );
				return DelReturn.Continue;
			} );
			for ( int i = 0; i < entitiesToRemove.Count; i++ )
			{
				GameEntity_Base entity = entitiesToRemove[ i ];
				// Each matching entity is removed from the sim at once, with the given reason
				// passed to its renderer deactivation.
				entity.OnlyInMapgenOrInActuallyGettingRidOfEntities_ImmediatelyRemoveFromSim( Reason );
			}
			entitiesToRemove.Clear();
		}
		#endregion Mapgen methods
		#region Test Support Methods

		/// <summary>
		/// Please see the guts of this function for the logic as to why we use this (it has to do with always having vision after reconquering a planet)
		/// </summary>
		public bool GetDoHumansHaveVision()
		{
			// The checks run in order: debug or test chamber, then campaign over, then intel
			// level, then recent vision. The first one that decides returns.
			if ( World_AIW2.Instance.Debug_JustShowEverything || Engine_AIW2.Instance.IsTestChamber )
				return true;

			if ( World.Instance.ConclusionType != CampaignConclusionType.None )
				return true; //if you win, we set this to true for all planets

			//if the human@ success, then we want to drop all the fog and such. Just make things simple. I am sure we got it right
			if ( IntelLevel >= PlanetIntelLevel.HumansFarmedIt )
				return true;

			//okay so once you've unexplored it, vision doesn't even matter since we now care about whether you've farmed it or not
			if ( IntelLevel == PlanetIntelLevel.Unexplored )
				return false;

			// Vision counts only if it was seen within the last 2 game seconds. Example: at second
			// 100, a last-vision second of 98 passes, but 97 fails.
			if ( GameSecondLastHadVisionBase < World_AIW2.Instance.GameSecond - 2 )
				return false;

			return true;
		}

		/// <summary>
		/// Don't use this for external representations - only for core logic!
		/// </summary>
		public bool GetDoHumansHaveVision_CoreOnlyForIntelLevelSetting()
		{
			// Same as GetDoHumansHaveVision but without the intel-level shortcuts, so raw vision
			// can be used to decide intel changes.
			if ( World_AIW2.Instance.Debug_JustShowEverything || Engine_AIW2.Instance.IsTestChamber )
				return true;

			if ( World.Instance.ConclusionType != CampaignConclusionType.None )
				return true; //if you win, we set this to true for all planets

			if ( GameSecondLastHadVisionBase < World_AIW2.Instance.GameSecond - 2 )
				return false;

			return true;
		}

		public int GetGameSecondLastHadVision()
		{
			// A farmed planet reports the current second, which makes it look seen right now.
			if ( IntelLevel >= PlanetIntelLevel.HumansFarmedIt )
				return World_AIW2.Instance.GameSecond;
			return GameSecondLastHadVisionBase;
		}
		#endregion Test Support Methods

		/// <summary>
		/// This can be up to 5.5 with the ultra gravity well and a steward
		/// </summary>
		public FInt GetCurrentTemporaryResourceMultiplier( ResourceType Resource )
		{
			// Multipliers are multiplied together, starting at 1. Example: active entities with
			// 1.5 and 2 give 3.
			FInt result = FInt.One;
			DoForEntities(
				EntityRollupType.ResourceProductionMultipliers,
				delegate( GameEntity_Squad entity )
				{
					// Multipliers of 1 or less are ignored, so the result never drops below 1.
					if ( entity.DataForMark.ResourceProductionMultipliers[ Resource ] <= FInt.One )
						return DelReturn.Continue;
                    // Only entities that are fully active in short-term planning contribute.
                    if (entity.ForShortTermPlanning_DisabledReason != UnitDisabledReason.Active)
                        return DelReturn.Continue;
                    result *= entity.DataForMark.ResourceProductionMultipliers[ Resource ];
					return DelReturn.Continue;
				} );
			return result;
		}

		#endregion Methods

		#region Combat

        public void DoCombatSecond( ZenmevelSimContext Context )
        {
			// Counterattack buying and sending run first each second, before faction and entity
			// logic.
			DoAICounterattackForcesPerSecondLogic( Context );

			for ( int i = 0; i < Factions.Count; i++ )
				Factions[i].DoCombatSecond( Context );
			
            // Drone deployment runs before each squad's own per-second logic.
            CheckForInternalShipDeployment_DroneProducers( Context );

            DoForEntities(
                delegate ( GameEntity_Squad entity )
                {
                    entity.DoEntitySecondLogic( Context );
                    return DelReturn.Continue;
                } );
        }

        private void CheckForInternalShipDeployment_DroneProducers( ZenmevelSimContext Context )
        {
            DoForEntities( EntityRollupType.DroneProducer,
                delegate ( GameEntity_Squad entity )
                {
                    // Producers with no drones left are skipped.
                    if (entity.FleetMembership.Fleet.GetDroneContentsCount() <= 0)
                        return DelReturn.Continue;
                    bool isDeploying = false;
                    if (entity.TypeData.AlwaysDeployDrones)
                        isDeploying = true;
                    else 
                    {
                        // Without the always-deploy flag, drones go out only when some faction
                        // hostile to the producer has a combatant here. The inner walks stop at
                        // the first one found.
                        entity.PlanetFaction.DoForRelatedFactions(FactionRelationship.FactionsIAmHostileTowards,
                        delegate(PlanetFaction otherFaction)
                        {
                            otherFaction.Entities.DoForEntities(EntityRollupType.Combatants
                                , delegate(GameEntity_Squad otherEntity)
                                {
                                    isDeploying = true;
                                    return DelReturn.Break;
                                }
                            );
                            if (isDeploying)
                                return DelReturn.Break;
                            return DelReturn.Continue;
                        });
                    }
                    if ( isDeploying )
                    {
                        entity.DeployDroneContents( Context );
                    }
                    return DelReturn.Continue;
                } );
        }
    public void VeryFirstSimStepcalculations( int BackgroundSimStepProcessingIndex, bool DoCoaseProcessing, ZenmevelSimContext Context )
		{
			// Full detail every step applies when coarse processing is off or any player has seen
			// this planet.
			if ( !DoCoaseProcessing || ViewedByPlayerAccounts_DuringGame.Count > 0 ) //long term planning can also make this true, see TicksSinceLongTermPlanningProcessingAtThisPlanet in LongRangePlanningData_Planet
			{
				BattleStatus = PlanetBattleStatus.Tier1_PlayerLookingAtMe;
				// Tier 1 planets get one normal frame of time each step.
				LocalDeltaTime = World_AIW2.Instance.SimulationProfile.SecondsPerFrameSim_GlobalOnly_NotForPlanetsOrCombat; //assume frame on this
				BattleStatus_ProcessThisSimStep = true; //assume frame on this
				BattleStatus_UseSquareRanges = false;
				BattleStatus_ShotsInstaHitUnlessPlayer = false;
			}
			else
			{
				bool forcePlayerLevelDetail = false;
				// Any player faction with entities here raises the planet to Tier 2, so player
				// ships keep normal ranges even in the background.
				for ( int i = 0; i < Factions.Count; i++ )
				{
					PlanetFaction pFaction = Factions[i];
					if ( pFaction != null && pFaction.Faction != null )
					{
						if ( pFaction.Faction.Type == FactionType.Player )
						{
							if ( pFaction.Entities.Count > 0 )
							{
								forcePlayerLevelDetail = true;
								break;
							}
						}
					}
				}

				// Background planets take turns. Example: planet 23 with processing index 3 runs
				// this step (23 % 10 = 3) with ten frames' worth of time, and gets zero time on
				// the other nine steps.
				BattleStatus_ProcessThisSimStep = ( PlanetIndex % 10 == BackgroundSimStepProcessingIndex );
				if ( BattleStatus_ProcessThisSimStep )
					LocalDeltaTime = World_AIW2.Instance.SimulationProfile.SecondsPerFrameSim_GlobalOnly_NotForPlanetsOrCombat * 10;
				else
					LocalDeltaTime = FInt.Zero;
				// Background planets use insta-hit shots for everyone except players.
				BattleStatus_ShotsInstaHitUnlessPlayer = true;
				if ( forcePlayerLevelDetail )
				{
					if ( BattleStatus_ProcessThisSimStep )
						BattleStatus = PlanetBattleStatus.Tier2_PlayerShipsHere_OnFrame;
					else
						BattleStatus = PlanetBattleStatus.Tier2_PlayerShipsHere_OffFrame;
					BattleStatus_UseSquareRanges = false;
					//if a mod does delayed spawning, the player fleet can 'arrive' this sim second - if that's the case, then the mod is responsible for turning off the "insta-hit unless player" flag.  See DevTestChamberImplementation.CheckForQueuedWaveCommand
				}
				else
				{
					if ( BattleStatus_ProcessThisSimStep )
						BattleStatus = PlanetBattleStatus.Tier3_PlayersAbsent_OnFrame;
					else
						BattleStatus = PlanetBattleStatus.Tier3_PlayersAbsent_OffFrame;
					// Planets with no players present use square ranges.
					BattleStatus_UseSquareRanges = true;
				}
			}
		}

		/// <summary>
		/// Every branch queues an entity for removal only once, by setting HasBeenRemovedFromSim
		/// when adding it to the world's removal list.
		/// </summary>
		public void DoCombatStep( ZenmevelSimContext Context )
		{
			//if not processing this step, we want to go ahead and remove only the dead stuff, then move on
			if ( !BattleStatus_ProcessThisSimStep )
			{
				// On an off-frame no entity logic runs. Only entities already flagged for removal
				// are queued.
				DoForEntities( delegate ( GameEntity_Other entity )
				{
					if ( entity.ToBeRemovedAtEndOfThisFrame )
					{
						if ( !entity.HasBeenRemovedFromSim )
						{
							entity.HasBeenRemovedFromSim = true;
							World_AIW2.Instance.EntitiesToRemoveFromSim.Add( entity );
						}
					}

					return DelReturn.Continue;
				} );
				DoForEntities( delegate ( GameEntity_Shot entity )
				{
					if ( entity.ToBeRemovedAtEndOfThisFrame )
					{
						if ( !entity.HasBeenRemovedFromSim )
						{
							entity.HasBeenRemovedFromSim = true;
							World_AIW2.Instance.EntitiesToRemoveFromSim.Add( entity );
						}
					}

					return DelReturn.Continue;
				} );
				DoForEntities( delegate ( GameEntity_Squad entity )
				{
					if ( entity.ToBeRemovedAtEndOfThisFrame )
					{
						if ( !entity.HasBeenRemovedFromSim )
						{
							entity.HasBeenRemovedFromSim = true;
							World_AIW2.Instance.EntitiesToRemoveFromSim.Add( entity );
						}
					}

					return DelReturn.Continue;
				} );
				return;
			}


			// Stored for the delegates below and cleared at the end of this method.
			DelegateHelper_Context = Context;

			// Recomputed on every processed step, so the stall and send flags track current
			// strengths.
			RecalculateAICounterattackForcesStrength();

            //this has to be separate, because only the squads visualize taking damage as a planet-level thing, so we need to be able to calculate the total incoming damage to a squad prior to doing its actual damage calcs
            DoForEntities(
                delegate (GameEntity_Squad entity)
                {
                    // Keeps last step's incoming-damage total and starts a fresh sum for this
                    // step.
                    entity.CalculatedAttackerDamageTotal_LastFrame = entity.CalculatedAttackerDamageTotal_InProgress;
                    entity.CalculatedAttackerDamageTotal_InProgress = 0;
					if ( entity.PlanetFaction.Faction.Type == FactionType.Player )
					{
						// Player squads in a fleet are raised to the fleet's effective mark, never
						// lowered.
						if ( entity.FleetMembership != null )
							entity.SetCurrentMarkLevelIfHigherThanCurrent( entity.FleetMembership.EffectiveMark, Context );
					}

                    return DelReturn.Continue;
                } );
			

			if ( WhiteoutRemainingDuration > 0f )
			{
				// Counts down with the engine's game delta, not LocalDeltaTime, and can fall below
				// zero.
				WhiteoutRemainingDuration -= Engine_Universal.GameDeltaTime;
			}

			DoForEntities(
				delegate( GameEntity_Other entity )
				{
					// Other entities (natural objects) step first, then squads, then shots.
					entity.DoEntityStepLogic_NaturalObject();

					if ( entity.ToBeRemovedAtEndOfThisFrame )
					{
						if ( !entity.HasBeenRemovedFromSim )
						{
							entity.HasBeenRemovedFromSim = true;
							World_AIW2.Instance.EntitiesToRemoveFromSim.Add( entity );
						}
					}

					return DelReturn.Continue;
				} );
			
			DoForEntities(
				delegate( GameEntity_Squad entity )
				{
                    // Read before the step logic, which may destroy the squad, and then passed to
                    // the stack ejection.
                    bool wasSelected = entity.GetIsSelected();

					entity.DoEntityStepLogic_Ship( LocalDeltaTime, DelegateHelper_Context );
					
					// Squads that destroyed themselves during the step are also queued, even
					// without the removal flag.
					if ( entity.ToBeRemovedAtEndOfThisFrame || entity.GetHasBeenDestroyed() ) //ship deployers can have squads that despawn themselves
					{
						if ( !entity.HasBeenRemovedFromSim )
						{
							// Stacked extras are ejected before the squad is queued. The log line
							// after it fires only if extras still remain.
							if ( entity.ExtraStackedSquadsInThis > 0 )
								entity.EjectEntireStackFromMyselfIfPresent( Context, 0, wasSelected );
							entity.HasBeenRemovedFromSim = true;
						if ( entity.ExtraStackedSquadsInThis > 0 )
							ZenmevelDebugging.ZenmevelDebugLog( "Destroying " + entity.TypeData.DisplayName + " with " + entity.ExtraStackedSquadsInThis + " extra squads in it! HasDoneOnDeathSinceLastClaimed: " + entity.HasDoneOnDeathSinceLastClaimed, Verbosity.DoNotShow );
							World_AIW2.Instance.EntitiesToRemoveFromSim.Add( entity );
						}
					}

					return DelReturn.Continue;
				} );
			DoForEntities(
				delegate( GameEntity_Shot entity )
				{
					// A shot with no type data is removed without running its logic.
					if ( entity.TypeData == null )
						entity.ToBeRemovedAtEndOfThisFrame = true;
					
					if ( entity.ToBeRemovedAtEndOfThisFrame )
					{
						if ( !entity.HasBeenRemovedFromSim )
						{
							entity.HasBeenRemovedFromSim = true;
							World_AIW2.Instance.EntitiesToRemoveFromSim.Add( entity );
						}
						return DelReturn.Continue;
					}
					
					// A true result ends the shot: death logic runs, its target is cleared, and it
					// is queued for removal in this same pass.
					if ( entity.DoEntityStepLogic_Shot( DelegateHelper_Context, LocalDeltaTime ) )
					{
                        if ( entity.VisualLinkObject_GenericOnly != null || entity.InstancedRenderer != null )
                            entity.IHaveDiedSoPleaseDisregardAnyRequestForANewVisualObject = true;

						entity.DoOnDeathInCombatLogic( DelegateHelper_Context );
						entity.SetTarget( null );
						entity.ToBeRemovedAtEndOfThisFrame = true;
					}
					
					if ( entity.ToBeRemovedAtEndOfThisFrame )
					{
						if ( !entity.HasBeenRemovedFromSim )
						{
							entity.HasBeenRemovedFromSim = true;
							World_AIW2.Instance.EntitiesToRemoveFromSim.Add( entity );
						}
					}

					return DelReturn.Continue;
				} );
			

			DelegateHelper_Context = null;
		}
		#endregion Combat

		#region Visual Updates
		/// <summary>
		/// Walks each faction's raw storage up to its used capacity and skips empty slots.
		/// </summary>
		public void UpdateAllVisualObjects( bool IsCurrentPlanetNonSim, int PlanetIndexForDisplayPurposes, bool IsGalaxyMapView )
		{
			for ( int i = 0; i < Factions.Count; i++ )
			{
				PlanetFaction pFaction = Factions[i];
				for ( int id = 0; id < pFaction.Entities.Entities_Other.UsedCapacity; id++ )
				{
					GameEntity_Other entity = pFaction.Entities.Entities_Other.Items[id];
					if ( entity == null )
						continue;
					
					// Only active entities on the current planet get updated visuals. All others
					// have their visuals cleared.
					if ( IsCurrentPlanetNonSim && entity.IsConsideredActive )
						entity.UpdateVisualObj( PlanetIndexForDisplayPurposes, IsGalaxyMapView );
					else
						entity.ClearVisualObjIfExists( true, true, InstancedRendererDeactivationReason.ViewingADifferentPlanetNow );
				}
				for ( int id = 0; id < pFaction.Entities.Entities_Shot.UsedCapacity; id++ )
				{
					GameEntity_Shot entity = pFaction.Entities.Entities_Shot.Items[id];
					if ( entity == null )
						continue;
					
					if ( IsCurrentPlanetNonSim && entity.IsConsideredActive )
						entity.UpdateVisualObj( PlanetIndexForDisplayPurposes, IsGalaxyMapView );
					else
						entity.ClearVisualObjIfExists( true, true, InstancedRendererDeactivationReason.ViewingADifferentPlanetNow );
				}
				for ( int id = 0; id < pFaction.Entities.Entities_Squad.UsedCapacity; id++ )
				{
					GameEntity_Squad entity = pFaction.Entities.Entities_Squad.Items[id];
					if ( entity == null )
						continue;
					
					if ( IsCurrentPlanetNonSim && entity.IsConsideredActive )
                    {
						entity.UpdateVisualObj( PlanetIndexForDisplayPurposes, IsGalaxyMapView );
                        // A pending team-colour change is applied only when the renderer exists.
                        if ( entity.PostExecution_UpdateTeamColor && entity.InstancedRenderer != null )
                            entity.InstancedRenderer.UpdateTeamColor();
                    }
					else
						entity.ClearVisualObjIfExists( true, true, InstancedRendererDeactivationReason.ViewingADifferentPlanetNow );

                    // Cleared every pass for every squad, so a pending team-colour change is
                    // dropped if the squad was not being shown.
                    entity.PostExecution_UpdateTeamColor = false;
				}
			}
		}
        #endregion Visual Updates

        #region Tooltip Handling
		
        /// <summary>
        /// Mode shown by the planet's tooltip. SetTooltipMode also restarts the hide timer.
        /// </summary>
        public TooltipMode Tooltip_CurrentMode;

        /// <summary>
        /// This allows us a bit of leeway in terms of needing to set a new tooltip display mode on Tick every tick,
        /// and instead handle that on UnityUpdate on a polling basis. OR, if we freeze to the simulation's 20-tick-
        /// per-second, the tooltip would be forced on for like 5 years. This avoids that.
        /// </summary>
        public float Tooltip_RealTimeRemainingBeforeHide;

        /// <summary>
		/// Tooltip_Entits is used OUTSIDE this class for galaxyMapPlanetVisualObjectScript to display the tooltip and see what to display on it.
		/// </summary>
		public GameEntity_Base Tooltip_Entity;

		public void SetTooltipMode( TooltipMode Mode )
		{
			// Each call gives the tooltip another real-time second before it hides, so the caller
			// must keep setting it to keep it visible.
			Tooltip_CurrentMode = Mode;
			Tooltip_RealTimeRemainingBeforeHide = 1f;
		}
        #endregion Tooltip Handling

        #region DoForEntities
        //DoForEntities is the way that most code interacts with entities - it abstracts away the messy detail
        //of how we actually keep track of entities for the sake of performance and memory efficiency
        //Note that we really don't have to loop per faction; we could just do everything from the PlanetFaction version
        //The reason we have per-planet versions is just so that it's easy to do simple logic at the planet level, at the moment
        #region ALLFACTION
        public DelReturn DoForEntities( GameEntityTypeData EntityType, GameEntity_Squad.ProcessorDelegate Processor )
        {
			// Every overload follows this pattern: a null processor does nothing, factions are
			// visited in order, and a Break from any faction stops the rest and is returned to the
			// caller.
			if ( Processor == null )
				return DelReturn.Continue;

			for ( int i = 0; i < Factions.Count; i++ )
			{
				PlanetFaction pFaction = Factions[i];
				if ( pFaction.Entities.DoForEntities( EntityType, Processor ) == DelReturn.Break )
					return DelReturn.Break;
            }
			return DelReturn.Continue;
		}
		/// <summary>
		/// Visits every squad of every faction here.
		/// </summary>
		public DelReturn DoForEntities( GameEntity_Squad.ProcessorDelegate Processor )
		{
			if ( Processor == null )
				return DelReturn.Continue;

			for ( int i = 0; i < Factions.Count; i++ )
			{
				PlanetFaction pFaction = Factions[i];
				if ( pFaction.Entities.DoForEntities( Processor ) == DelReturn.Break )
					return DelReturn.Break;
            }
			return DelReturn.Continue;
		}
		/// <summary>
		/// Visits only squads in the given rollup, faction by faction.
		/// </summary>
		public DelReturn DoForEntities( EntityRollupType Rollup, GameEntity_Squad.ProcessorDelegate Processor )
		{
			if ( Processor == null )
				return DelReturn.Continue;

			for ( int i = 0; i < Factions.Count; i++ )
			{
				PlanetFaction pFaction = Factions[i];
				if ( pFaction.Entities.DoForEntities( Rollup, Processor ) == DelReturn.Break )
					return DelReturn.Break;
            }
			return DelReturn.Continue;
		}
		public DelReturn DoForEntities( SpecialEntityType SpecialType, GameEntity_Squad.ProcessorDelegate Processor )
		{
			if ( Processor == null )
				return DelReturn.Continue;

			for ( int i = 0; i < Factions.Count; i++ )
			{
				PlanetFaction pFaction = Factions[i];
				if ( pFaction.Entities.DoForEntities( SpecialType, Processor ) == DelReturn.Break )
					return DelReturn.Break;
            }
			return DelReturn.Continue;
		}

		/// <summary>
		/// The same walks exist for non-squad entities.
		/// </summary>
		public DelReturn DoForEntities( GameEntityTypeData EntityType, GameEntity_Other.ProcessorDelegate Processor )
		{
			if ( Processor == null )
				return DelReturn.Continue;

			for ( int i = 0; i < Factions.Count; i++ )
			{
				PlanetFaction pFaction = Factions[i];
				if ( pFaction.Entities.DoForEntities( EntityType, Processor ) == DelReturn.Break )
					return DelReturn.Break;
            }
			return DelReturn.Continue;
		}
		public DelReturn DoForEntities( GameEntity_Other.ProcessorDelegate Processor )
		{
			if ( Processor == null )
				return DelReturn.Continue;

			for ( int i = 0; i < Factions.Count; i++ )
			{
				PlanetFaction pFaction = Factions[i];
				if ( pFaction.Entities.DoForEntities( Processor ) == DelReturn.Break )
					return DelReturn.Break;
            }
			return DelReturn.Continue;
		}
		public DelReturn DoForEntities( OtherSpecialEntityType OtherSpecialType, GameEntity_Other.ProcessorDelegate Processor )
		{
			if ( Processor == null )
				return DelReturn.Continue;

			for ( int i = 0; i < Factions.Count; i++ )
			{
				PlanetFaction pFaction = Factions[i];
				if ( pFaction.Entities.DoForEntities( OtherSpecialType, Processor ) == DelReturn.Break )
					return DelReturn.Break;
            }
			return DelReturn.Continue;
		}
		

		/// <summary>
		/// The same walks exist for shots.
		/// </summary>
		public DelReturn DoForEntities( GameEntityTypeData EntityType, GameEntity_Shot.ProcessorDelegate Processor )
		{
			if ( Processor == null )
				return DelReturn.Continue;

			for ( int i = 0; i < Factions.Count; i++ )
			{
				PlanetFaction pFaction = Factions[i];
				if ( pFaction.Entities.DoForEntities( EntityType, Processor ) == DelReturn.Break )
					return DelReturn.Break;
            }
			return DelReturn.Continue;
		}
		public DelReturn DoForEntities( GameEntity_Shot.ProcessorDelegate Processor )
		{
			if ( Processor == null )
				return DelReturn.Continue;

			for ( int i = 0; i < Factions.Count; i++ )
			{
				PlanetFaction pFaction = Factions[i];
				if ( pFaction.Entities.DoForEntities( Processor ) == DelReturn.Break )
					return DelReturn.Break;
            }
			return DelReturn.Continue;
		}
		#endregion ALLFACTION
        #endregion DoForEntities

        #region GetPlanetFactionForFaction

        /// <summary>
		/// May return null, but that is a sign that you have been an idiot
		/// </summary>
        public PlanetFaction GetPlanetFactionForFaction( Faction Faction )
        {
            // Indexes directly by faction index. It returns null for a null faction or an index
            // past the list, such as after Dismantle.
            if ( Faction == null || Factions.Count <= Faction.FactionIndex )
                return null;
			return Factions[Faction.FactionIndex];
		}

        public PlanetFaction GetFirstFactionOfType( FactionType FactionType )
        {
            // Returns the first match in world faction order, or null if no faction of that type
            // exists here.
            for ( int i = 0; i < Factions.Count; i++ )
            {
                PlanetFaction pFaction = Factions[i];
                if ( pFaction.Faction.Type == FactionType )
                    return pFaction;
            }
            return null;
        }
        #endregion GetPlanetFactionForFaction

        #region Getting simple data
        
        public bool GetHasAtLeast( EntityRollupType Rollup, int AmountNeeded, Faction MustBeThisFactionOrNull, bool IncludeRemains, bool IncludeUnderConstruction )
        {
			// Counts are subtracted until the need is met. Example: need 3, faction A has 2 (1
			// left), faction B has 1 (0 left), so true. A need of 0 or less is true at the first
			// faction checked.
			for ( int i = 0; i < Factions.Count; i++ )
			{
				PlanetFaction pFaction = Factions[i];
				if ( MustBeThisFactionOrNull != null && pFaction.Faction != MustBeThisFactionOrNull )
					continue;

				AmountNeeded -= pFaction.Entities.GetNumberIn( Rollup, null, IncludeRemains, IncludeUnderConstruction );
				if ( AmountNeeded > 0 )
					continue;
				return true; //early if found
			}
			return false;
		}
		public int GetNumberIn( EntityRollupType Rollup, Faction MustBeThisFactionOrNull, bool IncludeRemains, bool IncludeUnderConstruction )
        {
			// Adds the rollup count from every faction, or from one faction when a filter is
			// given.
			int result = 0;
			for ( int i = 0; i < Factions.Count; i++ )
			{
				PlanetFaction pFaction = Factions[i];
				if ( MustBeThisFactionOrNull != null && pFaction.Faction != MustBeThisFactionOrNull )
					continue;

				result += pFaction.Entities.GetNumberIn( Rollup, null, IncludeRemains, IncludeUnderConstruction );
			}
			return result;
		}
		public int GetNumberIn( FactionType FactionType, EntityRollupType Rollup, bool IncludeRemains, bool IncludeUnderConstruction )
        {
			int result = 0;
			for ( int i = 0; i < Factions.Count; i++ )
			{
				PlanetFaction pFaction = Factions[i];
				if ( pFaction.Faction.Type != FactionType )
					continue;

				result += pFaction.Entities.GetNumberIn( Rollup, null, IncludeRemains, IncludeUnderConstruction );
			}
			return result;
		}
		public GameEntity_Squad GetFirstMatching( FactionType FactionType, SpecialEntityType Type, bool IncludeRemains, bool IncludeUnderConstruction )
		{
			// Only the first faction of the type is asked, and its answer is returned even when it
			// is null. The Faction-filtered overloads instead move on to the next faction.
			for ( int i = 0; i < Factions.Count; i++ )
			{
				PlanetFaction pFaction = Factions[i];
				if ( pFaction.Faction.Type != FactionType )
					continue;

				return pFaction.Entities.GetFirstMatching( Type, null, IncludeRemains, IncludeUnderConstruction );
			}
			return null;
		}

		public GameEntity_Squad GetFirstMatching( SpecialEntityType Type, Faction MustBeThisFactionOrNull, bool IncludeRemains, bool IncludeUnderConstruction )
		{
			// Skips factions with no match and returns the first non-null result.
			for ( int i = 0; i < Factions.Count; i++ )
			{
				PlanetFaction pFaction = Factions[i];
				if ( MustBeThisFactionOrNull != null && pFaction.Faction != MustBeThisFactionOrNull )
					continue;
				GameEntity_Squad result = pFaction.Entities.GetFirstMatching( Type, null, IncludeRemains, IncludeUnderConstruction );
				if ( result == null )
					continue;
				return result;
			}
			return null;
		}
		

		public GameEntity_Squad GetFirstMatching( FactionType FactionType, EntityRollupType Rollup, bool IncludeRemains, bool IncludeUnderConstruction )
		{
			// Like the type-based overload above, this asks only the first faction of that type.
			for ( int i = 0; i < Factions.Count; i++ )
			{
				PlanetFaction pFaction = Factions[i];
				if ( pFaction.Faction.Type != FactionType )
					continue;

				return pFaction.Entities.GetFirstMatching( Rollup, null, IncludeRemains, IncludeUnderConstruction );
			}
			return null;
		}
		public GameEntity_Squad GetFirstMatching( EntityRollupType Rollup, Faction MustBeThisFactionOrNull, bool IncludeRemains, bool IncludeUnderConstruction )
		{
			for ( int i = 0; i < Factions.Count; i++ )
			{
				PlanetFaction pFaction = Factions[i];
				if ( MustBeThisFactionOrNull != null && pFaction.Faction != MustBeThisFactionOrNull )
					continue;
				GameEntity_Squad result = pFaction.Entities.GetFirstMatching( Rollup, null, IncludeRemains, IncludeUnderConstruction );
				if ( result == null )
					continue;
				return result;
			}
			return null;
		}

		public GameEntity_Squad GetFirstMatching( FactionType FactionType, string Tag, bool IncludeRemains, bool IncludeUnderConstruction )
		{
			// Tag lookups follow the same rule: only the first faction of the type is asked.
			for ( int i = 0; i < Factions.Count; i++ )
			{
				PlanetFaction pFaction = Factions[i];
				if ( pFaction.Faction.Type != FactionType )
					continue;

				return pFaction.Entities.GetFirstMatching( Tag, null, IncludeRemains, IncludeUnderConstruction );
			}
			return null;
		}
		public GameEntity_Squad GetFirstMatching( string Tag, Faction MustBeThisFactionOrNull, bool IncludeRemains, bool IncludeUnderConstruction )
		{
			// Goes on past factions with no tagged match.
			for ( int i = 0; i < Factions.Count; i++ )
			{
				PlanetFaction pFaction = Factions[i];
				if ( MustBeThisFactionOrNull != null && pFaction.Faction != MustBeThisFactionOrNull )
					continue;
				GameEntity_Squad result = pFaction.Entities.GetFirstMatching( Tag, null, IncludeRemains, IncludeUnderConstruction );
				if ( result == null )
					continue;
				return result;
			}
			return null;
		}
		#endregion Getting simple data

		/// <summary>
		/// Per frame lookup - has to check some ugly stuff
		/// </summary>
		public PlanetFaction GetLocalPlayerFaction()
		{
			// Keeps trying on each call until the world reports a local player faction, then keeps
			// the result.
			if ( localPlayerFaction == null )
			{
				Faction f = World_AIW2.Instance.GetLocalPlayerFaction();
				if ( f != null )
					localPlayerFaction = GetPlanetFactionForFaction( f );
			}
			return localPlayerFaction;
		}

		/// <summary>
		/// This may have to do a bit of work to figure out exactly what should be the current defense placer, when called via the UI 
		/// instead of per-frame.  If no faction controls the planet, the first AI faction is used.
		/// </summary>
		public AIDefensePlacer GetCurrentDefensePlacer( ZenmevelSimContext Context )
		{
			// If the planet has no controller, the first AI faction in world order supplies the
			// placer.
			Faction f = GetControllingFaction();
			if ( f == null )
			{
				for ( int i = 0; i < World_AIW2.Instance.Factions.Count; i++ )
				{
					Faction subF = World_AIW2.Instance.Factions[i];
					if ( subF.Type != FactionType.AI )
						continue;
					f = subF;
					break;
				}
				// With no controller and no AI faction, the error is logged and null is returned.
				if ( f == null )
				{
					string errorString = "GetCurrentDefensePlacer failed because controllingFaction is null at planet " + Name;
					if ( MapgenLogger.IsActive )
						MapgenLogger.Log( errorString );
					Engine_AIW2.Instance.LogErrorDuringCurrentMapGen( errorString );
					return null;
				}
			}
			AIDefensePlacer result = f.Implementation.GetAIDefensePlacerForPlanet( f, this, Context );
			return result;
		}
        #region setintel
        public void GrantIntel( PlanetIntelLevel InputIntelLevel, ZenmevelSimContext Context )
        {
			// Only raises the level, or keeps it equal. A lower input is ignored.
			if ( IntelLevel <= InputIntelLevel )
			{
				// The scenario's first-intel hook fires only when an unexplored planet reaches
				// ExploredByNaturalMeans or higher.
				bool wasUnexplored = IntelLevel == PlanetIntelLevel.Unexplored;
				IntelLevel = InputIntelLevel;
				//these will be set directly from the start for the players on the current planet
				if ( InputIntelLevel >= PlanetIntelLevel.ExploredByNaturalMeans && wasUnexplored )
					World_AIW2.Instance.SetupStoredLongTerm.Scenario.Implementation.DoHumansGetFirstIntelOf( this, Context );
			}
        }
		public void SetIntel( PlanetIntelLevel InputIntelLevel, ZenmevelSimContext Context )
		{
			// Sets the level unconditionally, lowering included, and does not fire the first-intel
			// hook.
			IntelLevel = InputIntelLevel;
		}
        #endregion setintel
        #region wormhole handling
		public bool GetIsEitherControllerOrInfluencerHostileTo( Faction faction )
		{
            // Hostility from either the controller or the faction with special influence counts.
            if ( GetControllingFaction().GetIsHostileTowards( faction ) )
                return true;
            if ( GetFactionWithSpecialInfluenceHere().GetIsHostileTowards(faction))
                return true;
            return false;
        }

		public void RecomputeDestinationPlanetIndexToWormholeMapping( ZenmevelSimContext context )
		{
			// Resized to the current planet count and filled with -1, so it must be rebuilt after
			// planets are added.
			WormholeIDByDestinationIndex.Clear();
			for ( int i = 0; i < ParentGalaxy.Planets.Count; i++ )
				WormholeIDByDestinationIndex.Add( -1 );
			DoForEntities(
				delegate ( GameEntity_Other entity )
				{
					if ( entity.TypeData.OtherSpecialType != OtherSpecialEntityType.Wormhole )
						return DelReturn.Continue;
					// Each wormhole writes its own ID at its destination's index. If two lead to
					// the same planet, the last one visited wins.
					WormholeIDByDestinationIndex[ entity.LinkedPlanetIndex ] = entity.PrimaryKeyID;
					return DelReturn.Continue;
				} );
		}
        #endregion wormhole handling

		#region planet ownership

		public void CheckForOwnershipChange( ZenmevelSimContext context )
		{
			// Applies the natural-object default first, so an unowned planet has something to
			// compare against.
			RecalculateOwnershipsIfBlank();

            GameEntity_Squad station = GetCommandStationOrNull();
			PlanetFaction newControlling;

			// Only a finished, non-ruined command station decides ownership.
			if ( station != null && station.SelfBuildingMetalRemaining <= 0 && station.SecondsSpentAsRemains <= 0 )
			{
				//doing it as existing == true, because we want to avoid this annoying scenario:
				//1. In edit mode, play the current planet.
				//2. In AI mode, pop over to a new planet and let it be changed over
				//3. Switch back to the planet in 1!  You'll see that it is locked back to the original setting at that point from the overriding call in the master update
				if ( controllingPlanetFaction == null || controllingPlanetFaction == station.PlanetFaction )
					return;

				newControlling = station.PlanetFaction;
			}
			else
			{
				//no command station?!  This is apparently possible in the context of the test chamber.  Presumably you cannot destroy command stations or it would be for other factions too.  
				//Just treat it as we used to in this scenario and keep on going.

				if ( controllingFaction == null || controllingFaction.Type == FactionType.NaturalObject )
					return;

				newControlling = GetFirstFactionOfType( FactionType.NaturalObject );
			}




			// Both ownership fields change together, and the presentation layer is told about the
			// claim only when the owner really changed.
			if ( newControlling != controllingPlanetFaction )
			{
				controllingPlanetFaction = newControlling;
                controllingFaction = newControlling.Faction;
				
				// A player taking the planet raises each linked neighbor to at least
				// ExploredByNaturalMeans through GrantIntel.
				if ( controllingFaction.Type == FactionType.Player )
				{
					//once a player controls a planet, its neighbors count as scouted
					DoForLinkedNeighbors( delegate ( Planet neighbor )
					{
						neighbor.GrantIntel( PlanetIntelLevel.ExploredByNaturalMeans, context );
						return DelReturn.Continue;
					} );
				}

				Engine_AIW2.Instance.PresentationLayer.ClaimPlanet( this, context );
			}
		}

        /// <summary>
        /// Only for test chamber use!
        /// </summary>
        public void OverrridingSetOwnership( Faction faction )
        {
			// Null is ignored. Otherwise both fields are set directly, with no station check, no
			// intel grant and no presentation claim.
			if ( faction == null )
				return;
			controllingPlanetFaction = GetPlanetFactionForFaction( faction);
			controllingFaction = faction;
		}
		#endregion planet ownership
        #endregion Techie Methods
#endregion Planet
	#endregion Local Members
}
}
