/*
 * Describes ways to hack a unit or planet. Each row holds costs, a duration, escalating response
 * settings, targeting limits and an external implementation loaded by DLL and type name, and it
 * works out cost and duration through GetNonPerSecondCostToHackBasedOnPlanet and
 * GetEffectiveHackDuration. The table fills each row from XML and logs response or exo intervals
 * of zero or less. After loading it holds five color strings. UpdateDifficultyEstimates then asks
 * each implementation for a difficulty estimate and sorts the rows by it, and
 * TranslateHackingDifficultyToColor places a difficulty into one of those colors by its rank in
 * that order.
 */
using System;
using System.Collections.Generic;

using IxsaTia;

namespace LanriMex
{
	/// <summary>
	/// Just a way to hack a unit or planet, including possibly secondary and tertiary hack responses.
	/// </summary>
	public class HackingType : ZenmevelDynamicTableRow
	{
		/// <summary>
		/// Together with TypeName, names the external IHackingImplementation loaded for this row.
		/// </summary>
		public string DllName = string.Empty;
		public string TypeName = string.Empty;
		public string Name = string.Empty;
		public string Description = string.Empty;
		public string ChoiceText = string.Empty;

		/// <summary>
		/// Number of seconds the hack must last.
		/// </summary>
		public int BaseHackDuration;
		public FInt CostMultiplierPerAttempt = FInt.One;
		public FInt EffectPerSecond;
		public int PrimaryHackResponseInterval;
		public FInt PrimaryResponseStrengthPerInterval;
		public FInt PrimaryResponseStrengthIncreasePerEffect = FInt.Zero;
		public int SecondaryHackResponseInterval;
		public FInt SecondaryResponseStrengthPerInterval;
		public FInt SecondaryResponseStrengthIncreasePerEffect = FInt.Zero;
		public int TertiaryHackResponseInterval;
		public FInt TertiaryResponseStrengthPerInterval;
		public FInt TertiaryResponseStrengthIncreasePerEffect = FInt.Zero;
		public FInt ResponseStrengthMultiplierPerEffect;
		public FInt BaseCostInHackingPoints = FInt.Zero;
		public FInt BaseCostInHackingPointsOweAIP = FInt.Zero;
		public FInt AddedCostInHackingPointsPerMarkLevelOfPlanet = FInt.Zero;
		public FInt ResponseStrengthOnCompletion;
		public FInt HackingCostPerSecond = FInt.Zero;
		public int ScienceToGrantOnCompletion = 0;
		public int AIPOnFailedHack = 0;
		public FInt AIPFromPlanetOnCompletion = FInt.Zero;

		public IHackingImplementation Implementation;
		public bool ExoOnCompletion = false;
		public bool WaveOnCompletion = false;
		public bool DestroyHackTargetAtCompletion = false;
		public int PeriodicExoInterval;
		public FInt PeriodicExoStrength;
		public bool LocalHackerRequired;

		public bool OnlyForUnexploredPlanets = false;
		public bool OnlyForUnwatchedPlanets = false;
		public bool OnlyForNeutralPlanets = false;
		public bool OnlyForAIPlanets = false;
		public bool OnlyShowOncePerPlanetWithMultipleEntitiesGrantingThis = false;
		public int MaxMarkLevelOfAIPlanets = 99;

		public bool UseClosestHackerForCheck = false;

		public bool ChooseASpecificShipLineToGrant = false;
		public bool ChooseASpecificShipLineToIncreaseCount = false;

		public bool RelatedStringIsAShipType = false;

		public bool HackIsAgainstPlanet = false;

		public string UnitTagTarget = string.Empty;

		public int ChoiceTextHeight = 80;

		public bool OnlyForHostile = false;

		public bool CannotBeCanceled = false;

		/// <summary>
		/// Set by UpdateDifficultyEstimates from the implementation's estimate rather than from
		/// XML.
		/// </summary>
		public int DifficultyEstimate_ForUIOnly = 0;
		public int DifficultyRank_ForUIOnly = 0;

		public bool OnlyForUndefendedPlanets = false;

		/// <summary>
		/// Returns the flat, non per-second hack cost: the base cost, with a per-mark surcharge
		/// added only when a planet is given, the surcharge is positive and the planet's
		/// controlling faction is an AI faction.
		/// </summary>
		public FInt GetNonPerSecondCostToHackBasedOnPlanet( Planet planet )
		{
			if ( planet == null || this.AddedCostInHackingPointsPerMarkLevelOfPlanet <= FInt.Zero )
				return this.BaseCostInHackingPoints;

			Faction faction = planet.GetControllingFaction();
			if ( faction == null || faction.Type != FactionType.AI )
				return this.BaseCostInHackingPoints;

			// Mark level 1 or below adds nothing; above it the levels past 1 are multiplied, e.g.
			// base 10, added 5, mark 3 gives 10 + 5 * 2 = 20, while mark 1 gives 10.
			if ( planet.MarkLevelForAIOnly.Ordinal <= 1 )
				return this.BaseCostInHackingPoints;

			return this.BaseCostInHackingPoints + this.AddedCostInHackingPointsPerMarkLevelOfPlanet * ( planet.MarkLevelForAIOnly.Ordinal - 1 );
		}

		/// <summary>
		/// Durations of five seconds or less are returned unchanged. Longer ones are scaled by the
		/// highest hacking time modifier among the AI difficulties, or by one when no world exists,
		/// and converted back with IntValue; for example, 60 seconds with a modifier of 1.5 gives
		/// 90.
		/// </summary>
		public int GetEffectiveHackDuration()
		{
			if ( this.BaseHackDuration <= 5 )
				return this.BaseHackDuration;

			FInt multiplier = FInt.One;
			if ( World_AIW2.Instance != null )
				multiplier = World_AIW2.Instance.GetHighestHackingTimeModifierFromAIDifficulties();

			return ( this.BaseHackDuration * multiplier ).IntValue;
		}
	}

	public class HackingTypeTable : ZenmevelDynamicTable<HackingType>
	{
		public static readonly HackingTypeTable Instance = new HackingTypeTable();

		/// <summary>
		/// Rows ordered from lowest to highest difficulty estimate; empty until
		/// UpdateDifficultyEstimates runs.
		/// </summary>
		public List<HackingType> TypeByDifficulty = new List<HackingType>();
		/// <summary>
		/// Filled with five entries by DoPostInitializationLogic, ordered from the lowest
		/// difficulty bucket to the highest.
		/// </summary>
		public List<string> DifficultyEstimateColors = new List<string>();
		public bool DifficultyEstimationDone = false;

		public HackingTypeTable() : base( "HackingType", ZenmevelDynamicTableType.Core_TakesFromOtherFilesOutsideBaseGame, true, false ) { }
		
		/// <summary>
		/// Fields whose last argument is !ZenmevelXML.ReadingPartialRecord get true on a full
		/// record and false on a partial one, while the rest always get false.
		/// </summary>
		public override DelReturn NodeProcessor( ZenmevelXMLElement Data, HackingType TypeDataObject )
		{
			Data.Fill( "dll_name", ref TypeDataObject.DllName, !ZenmevelXML.ReadingPartialRecord );
			Data.Fill( "type_name", ref TypeDataObject.TypeName, !ZenmevelXML.ReadingPartialRecord );
			Data.Fill( "name", ref TypeDataObject.Name, !ZenmevelXML.ReadingPartialRecord );
			Data.Fill( "description", ref TypeDataObject.Description, !ZenmevelXML.ReadingPartialRecord );
			Data.Fill( "choice_text", ref TypeDataObject.ChoiceText, false );
			Data.Fill( "choice_text_height", ref TypeDataObject.ChoiceTextHeight, false ); 

			Data.Fill( "hack_duration", ref TypeDataObject.BaseHackDuration, false );
			Data.Fill( "hacking_cost_per_second", ref TypeDataObject.HackingCostPerSecond, false );
			Data.Fill( "effect_per_second", ref TypeDataObject.EffectPerSecond, false );
			Data.Fill( "hacking_cost_multiplier_per_attempt", ref TypeDataObject.CostMultiplierPerAttempt, false ); 
			Data.Fill( "primary_hacking_response_interval", ref TypeDataObject.PrimaryHackResponseInterval, !ZenmevelXML.ReadingPartialRecord );
			Data.Fill( "primary_response_strength_per_interval", ref TypeDataObject.PrimaryResponseStrengthPerInterval, !ZenmevelXML.ReadingPartialRecord );
			Data.Fill( "primary_response_increase_per_effect", ref TypeDataObject.PrimaryResponseStrengthIncreasePerEffect, false );
			Data.Fill( "secondary_hacking_response_interval", ref TypeDataObject.SecondaryHackResponseInterval, false ); 
			Data.Fill( "secondary_response_strength_per_interval", ref TypeDataObject.SecondaryResponseStrengthPerInterval, false );
			Data.Fill( "secondary_response_increase_per_effect", ref TypeDataObject.SecondaryResponseStrengthIncreasePerEffect, false );
			Data.Fill( "tertiary_hacking_response_interval", ref TypeDataObject.TertiaryHackResponseInterval, false );
			Data.Fill( "tertiary_response_strength_per_interval", ref TypeDataObject.TertiaryResponseStrengthPerInterval, false ); 
			Data.Fill( "tertiary_response_increase_per_effect", ref TypeDataObject.TertiaryResponseStrengthIncreasePerEffect, false );
			Data.Fill( "periodic_exo_interval", ref TypeDataObject.PeriodicExoInterval, false ); 
			Data.Fill( "periodic_exo_strength", ref TypeDataObject.PeriodicExoStrength, false ); 
			Data.Fill( "use_closest_hacker_for_check", ref TypeDataObject.UseClosestHackerForCheck, false );
			Data.Fill( "choose_a_specific_ship_line_to_grant", ref TypeDataObject.ChooseASpecificShipLineToGrant, false ); 
			Data.Fill( "choose_a_specific_ship_line_to_increase_count", ref TypeDataObject.ChooseASpecificShipLineToIncreaseCount, false );
			Data.Fill( "relatedstring_is_a_ship_type", ref TypeDataObject.RelatedStringIsAShipType, false );
			Data.Fill( "response_strength_multiplier_per_effect", ref TypeDataObject.ResponseStrengthMultiplierPerEffect, false );
			Data.Fill( "cost_in_hacking_points", ref TypeDataObject.BaseCostInHackingPoints, !ZenmevelXML.ReadingPartialRecord );
			Data.Fill( "cost_in_hacking_points_owe_aip", ref TypeDataObject.BaseCostInHackingPointsOweAIP, false );
			Data.Fill( "added_cost_in_hacking_points_per_mark_level_of_planet", ref TypeDataObject.AddedCostInHackingPointsPerMarkLevelOfPlanet, false );
			Data.Fill( "response_strength_on_completion", ref TypeDataObject.ResponseStrengthOnCompletion, false );
			Data.Fill( "science_to_grant_on_completion", ref TypeDataObject.ScienceToGrantOnCompletion, false );
			Data.Fill( "aip_on_interrupted_hack", ref TypeDataObject.AIPOnFailedHack, false );
			Data.Fill( "aip_from_planet_on_completion", ref TypeDataObject.AIPFromPlanetOnCompletion, false );
			Data.Fill( "exo_on_completion", ref TypeDataObject.ExoOnCompletion, false );
			Data.Fill( "wave_on_completion", ref TypeDataObject.WaveOnCompletion, false );
			Data.Fill( "destroy_hack_target_on_completion", ref TypeDataObject.DestroyHackTargetAtCompletion, false );
			Data.Fill( "local_hacker_required", ref TypeDataObject.LocalHackerRequired, !ZenmevelXML.ReadingPartialRecord );
			Data.Fill( "hack_is_against_planet", ref TypeDataObject.HackIsAgainstPlanet, false );
			Data.Fill( "max_mark_level_of_ai_planets", ref TypeDataObject.MaxMarkLevelOfAIPlanets, false );
			Data.Fill( "only_for_unexplored_planets", ref TypeDataObject.OnlyForUnexploredPlanets, false );
			Data.Fill( "only_for_neutral_planets", ref TypeDataObject.OnlyForNeutralPlanets, false );
			Data.Fill( "only_for_ai_planets", ref TypeDataObject.OnlyForAIPlanets, false );
			Data.Fill( "only_for_unwatched_planets", ref TypeDataObject.OnlyForUnwatchedPlanets, false );
			Data.Fill( "only_show_once_per_planet_with_multiple_entities_granting_this", ref TypeDataObject.OnlyShowOncePerPlanetWithMultipleEntitiesGrantingThis, false );
			Data.Fill( "unit_tag_target", ref TypeDataObject.UnitTagTarget, false ); 
			Data.Fill( "only_for_hostile", ref TypeDataObject.OnlyForHostile, false );
			Data.Fill( "cannot_be_canceled", ref TypeDataObject.CannotBeCanceled, false );
			Data.Fill( "only_for_undefended_planets", ref TypeDataObject.OnlyForUndefendedPlanets, false );

			// The implementation is loaded on every pass, partial records included, from whatever
			// DllName and TypeName the row holds at that moment.
			TypeDataObject.Implementation = ZenmevelExternalTypeManager.LoadType<IHackingImplementation>( TypeDataObject.DllName, string.Empty, TypeDataObject.TypeName );

			// These checks only log at DoNotShow verbosity and never stop loading; the primary
			// interval is checked on every row, while the secondary, tertiary and exo intervals
			// are checked only when their strength is above zero.
			if ( TypeDataObject.PrimaryHackResponseInterval <= 0 )
				ZenmevelDebugging.ZenmevelDebugLog( "Hack " + TypeDataObject.Name + " had a primary response interval of 0", Verbosity.DoNotShow );

			if ( TypeDataObject.SecondaryResponseStrengthPerInterval > FInt.Zero && TypeDataObject.SecondaryHackResponseInterval <= 0 )
				ZenmevelDebugging.ZenmevelDebugLog( "Hack " + TypeDataObject.Name + " had a secondary response interval of 0", Verbosity.DoNotShow );

			if ( TypeDataObject.TertiaryResponseStrengthPerInterval > FInt.Zero && TypeDataObject.TertiaryHackResponseInterval <= 0 )
				ZenmevelDebugging.ZenmevelDebugLog( "Hack " + TypeDataObject.Name + " had a tertiary response interval of 0", Verbosity.DoNotShow );

			if ( TypeDataObject.PeriodicExoStrength > FInt.Zero && TypeDataObject.PeriodicExoInterval <= 0 )
				ZenmevelDebugging.ZenmevelDebugLog( "Hack " + TypeDataObject.Name + " had an exo interval of 0", Verbosity.DoNotShow );

			return DelReturn.Continue;
		}
		
		/// <summary>
		/// Rebuilds TypeByDifficulty from scratch, asking each row's implementation for an estimate
		/// with the two context arguments null. It then sorts the list ascending and sets
		/// DifficultyEstimationDone so callers know the ranking exists.
		/// </summary>
		public void UpdateDifficultyEstimates()
		{
			TypeByDifficulty.Clear();
			for ( int i = 0; i < this.Rows.Count; i++ )
			{
				HackingType type = this.Rows[i];
				type.DifficultyEstimate_ForUIOnly = type.Implementation.EstimateTotalDifficulty( type, null, null );

				TypeByDifficulty.Add( type );
			}

			TypeByDifficulty.Sort( delegate ( HackingType L, HackingType R )
			{
				return L.DifficultyEstimate_ForUIOnly.CompareTo( R.DifficultyEstimate_ForUIOnly );
			} );

			this.DifficultyEstimationDone = true;
		}

		/// <summary>
		/// Finds the rank of the given difficulty among the sorted estimates, then spreads ranks
		/// evenly over the color list. The loop keeps the last row whose estimate is below the
		/// difficulty and stops at the first row above it; a row equal to it, unless it is the
		/// last, neither sets the rank nor stops the loop. The last row sets the rank whenever the
		/// loop reaches it, and a difficulty below every estimate stays at rank 0.
		/// </summary>
		public string TranslateHackingDifficultyToColor( int difficulty )
		{
			int index = 0;
			for ( int i=0; i<TypeByDifficulty.Count; i++ )
			{
				if ( TypeByDifficulty[i].DifficultyEstimate_ForUIOnly < difficulty ||
					 i == TypeByDifficulty.Count - 1 ) //special case for the last one, making it easier to see in game examples
				{
					index = i;
				}

				if ( TypeByDifficulty[i].DifficultyEstimate_ForUIOnly > difficulty )
				{
					break;
				}
			}

			// Each color covers Count divided by the number of colors ranks, at least one, and
			// ranks past the end go to the last color. With ten rows estimated 10 to 100 by tens,
			// five colors and difficulty 35, the rank is 2 (the row at 30), there are two ranks
			// per color, and the bucket is 1, so the second color is returned. With three rows,
			// each rank gets its own color and the last two colors go unused.
			int bucket_count = DifficultyEstimateColors.Count;
			int group_per_type = TypeByDifficulty.Count / bucket_count;
			if ( group_per_type < 1 )
				group_per_type = 1;
			int bucket_index = index / group_per_type;
			if ( bucket_index >= bucket_count )
				bucket_index = bucket_count - 1;

			return DifficultyEstimateColors[bucket_index];
		}

		/// <summary>
		/// Supplies the palette used by TranslateHackingDifficultyToColor; the number of entries
		/// sets the bucket count there.
		/// </summary>
		public override void DoPostInitializationLogic()
		{
			this.DifficultyEstimateColors.Add( "76eaff" );
			this.DifficultyEstimateColors.Add( "7699ff" );
			this.DifficultyEstimateColors.Add( "ffaa42" );
			this.DifficultyEstimateColors.Add( "ff296a" );
			this.DifficultyEstimateColors.Add( "ff03af" );
		}
	}
}
