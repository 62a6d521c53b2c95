/*
 * Loads achievement definitions from XML into a table of rows and records which ones the player
 * has unlocked. Each row carries one flag per kind of condition, followed by that condition's
 * parameters. NodeProcessor fills these fields and logs errors when a flag is set but its
 * parameters are missing or conflict; it never rejects the row. When a condition is met,
 * ImmediatelyMarkComplete skips rows already in the all-time statistics. Otherwise MarkComplete
 * stores the unlock through StatisticSet and notifies the game-specific engine. Only a first
 * unlock is added to RecentlyUnlockedAchievements and shown as a message.
 */
using System;
using System.Collections.Generic;

namespace IxsaTia
{
	public class Achievement : ZenmevelDynamicTableRow
    {
		public String Name = String.Empty;
		public String Description = String.Empty;
		public AchievementLevel Level = AchievementLevel.Bronze;
		public Boolean IsToBeDisplayed = true;
		/// <summary>
		/// IsValid gates CheckUpon_GameWin: a row with it false is never completed there.
		/// </summary>
		public Boolean IsValid = true;
		public Expansion AssociatedExpansion;
		public Achievement()
        { }

		/// <summary>
		/// Each group below is a flag followed by its parameters, and NodeProcessor checks that a
		/// set flag has them; a single-faction victory, for example, needs exactly one of
		/// AITypeString and MinorFactionString.
		/// </summary>
		public Boolean IsSingleFactionBasedVictoryAchievement;
		public String AITypeString;
		public String MinorFactionString;
		public String MinorFactionAllegiance;
		public Int32 FactionIntensityForAchievement;

		public Boolean IsNumberOfPlanetsBasedVictoryAchievement;
		public Int32 NumberOfPlanetsInGalaxy;

		public Boolean IsControlPlanetsBasedAchievement;
		public Int32 NumberOfPlanetsToControl;

		public Boolean IsResourceAcquisitionAchievement;
		public String Resource;
		public Int32 AmountOfResource;

		public Boolean IsShipKillsAchievement;
		public Int32 ShipsLost;
		public Int32 ShipsKilled;

		public Boolean IsTimeElapsedAchievement;
		public Int32 TimeElapsed;

        /// <summary>
        /// Unlike the groups around it, this pair gets no check in NodeProcessor.
        /// </summary>
        public Boolean CivilWarVictory;
        public Int32 NumberOfAIs;

		public Boolean IsSuperterminalHackAchievement;
		public Int32 AIPToReduceViaSuperterminal;

		/// <summary>
		/// Exists is read before StatisticSet.AddAchievement, so only the first unlock adds to
		/// RecentlyUnlockedAchievements and shows a message, while the game-specific engine is told
		/// on every call that passes the trial-mode check; in trial mode nothing is recorded.
		/// </summary>
		private void MarkComplete()
		{
			if (Engine_Universal.IsTrialModeEffective)
				return;
			bool Exists = GameSettings.Current.AllTimeStatistics.Achievements.ContainsKey(this);

			StatisticSet.AddAchievement(this);
			Engine_Universal.GameSpecificEngine.Achievement_MarkComplete(this);

			if (Exists)
				return;
			AchievementTable.RecentlyUnlockedAchievements.Add(this);
			Engine_Universal.GameSpecificEngine.ShowInfoMessage( "Achievement Unlocked: " + Name );
		}

		/// <summary>
		/// Returning early on an existing entry keeps an achievement that is already unlocked from
		/// being reported to the game-specific engine again.
		/// </summary>
		public void ImmediatelyMarkComplete()
		{
			if ( GameSettings.Current.AllTimeStatistics.Achievements.ContainsKey(this) )
				return; //already did it!
			MarkComplete();
		}
		/// <summary>
		/// Looks only in the all-time statistics set, not the in-game one.
		/// </summary>
		public Boolean GetIsAlreadyComplete()
		{
            return GameSettings.Current.AllTimeStatistics.Achievements.ContainsKey(this) ? true : false;
        }
	}

    public class AchievementTable : ZenmevelDynamicTable<Achievement>
    {
		public static readonly AchievementTable Instance = new AchievementTable();
		public static List<Achievement> AchievementTypesInDisplayOrder = new List<Achievement>();
		public AchievementTable()
            : base( "Achievement", ZenmevelDynamicTableType.XMLDirectory, true, false )
        { }
		/// <summary>
		/// MarkComplete adds to this list only on a first unlock; nothing in this class clears it,
		/// so whoever reads it decides when to empty it.
		/// </summary>
		public static readonly List<Achievement> RecentlyUnlockedAchievements = new List<Achievement>();
        public override DelReturn NodeProcessor(ZenmevelXMLElement Data, Achievement TypeDataObject)
        {
			// Name and description pass !ZenmevelXML.ReadingPartialRecord as the third argument,
			// so they are filled differently when a partial record is being read; every other key
			// passes false.
			Data.Fill("name", ref TypeDataObject.Name, !ZenmevelXML.ReadingPartialRecord);
			Data.Fill("description", ref TypeDataObject.Description, !ZenmevelXML.ReadingPartialRecord);
			Data.FillEnum<AchievementLevel>("level", ref TypeDataObject.Level, false);
			Data.Fill("show", ref TypeDataObject.IsToBeDisplayed, false);
			Data.Fill<Expansion>("expansion", ExpansionTable.Instance, ref TypeDataObject.AssociatedExpansion, false, (Expansion)null);
			Data.Fill("is_valid", ref TypeDataObject.IsValid, false);

			Data.Fill("single_faction_based_victory_achievement", ref TypeDataObject.IsSingleFactionBasedVictoryAchievement, false);
			Data.Fill("ai_type_name", ref TypeDataObject.AITypeString, false);
			Data.Fill("minor_faction_name", ref TypeDataObject.MinorFactionString, false);
			Data.Fill("minor_faction_allegiance", ref TypeDataObject.MinorFactionAllegiance, false);
			Data.Fill("intensity_for_achievement", ref TypeDataObject.FactionIntensityForAchievement, false);

			Data.Fill("number_of_planets_based_victory_achievement", ref TypeDataObject.IsNumberOfPlanetsBasedVictoryAchievement, false);
			Data.Fill("number_of_planets_in_galaxy", ref TypeDataObject.NumberOfPlanetsInGalaxy, false);

			Data.Fill("control_planets_achievement", ref TypeDataObject.IsControlPlanetsBasedAchievement, false);
			Data.Fill("number_of_planets_to_control", ref TypeDataObject.NumberOfPlanetsToControl, false);

			Data.Fill("acquire_resource_achievement", ref TypeDataObject.IsResourceAcquisitionAchievement, false);
			Data.Fill("resource", ref TypeDataObject.Resource, false);
			Data.Fill("amount_of_resource", ref TypeDataObject.AmountOfResource, false);

			Data.Fill("kill_ships_achievement", ref TypeDataObject.IsShipKillsAchievement, false);
			Data.Fill("ships_lost", ref TypeDataObject.ShipsLost, false);
			Data.Fill("ships_killed", ref TypeDataObject.ShipsKilled, false);

			Data.Fill("time_elapsed_achievement", ref TypeDataObject.IsTimeElapsedAchievement, false);
			Data.Fill("time_elapsed", ref TypeDataObject.TimeElapsed, false);

			Data.Fill("civil_war_victory", ref TypeDataObject.CivilWarVictory, false);
			Data.Fill("number_of_ais", ref TypeDataObject.NumberOfAIs, false);

			Data.Fill("superterminal_hack", ref TypeDataObject.IsSuperterminalHackAchievement, false);
			Data.Fill("aip_to_reduce", ref TypeDataObject.AIPToReduceViaSuperterminal, false);

			// These checks only log errors; the row is still kept, and the method returns Continue
			// whatever they find.
			if (TypeDataObject.IsSuperterminalHackAchievement && TypeDataObject.AIPToReduceViaSuperterminal <= 0)
				ZenmevelDebugging.ZenmevelDebugLog("Achievement " + TypeDataObject.Name + " is superterminal hacking based, but you haven't set aip to reduce", Verbosity.ShowAsError);
			if (TypeDataObject.IsTimeElapsedAchievement && TypeDataObject.TimeElapsed == 0)
				ZenmevelDebugging.ZenmevelDebugLog("Achievement " + TypeDataObject.Name + " is time elapsed based, but you haven't set the time", Verbosity.ShowAsError);
			// A ship-kill achievement passes the check when either count is non-zero; only both at
			// zero is reported.
			if (TypeDataObject.IsShipKillsAchievement && TypeDataObject.ShipsLost == 0 && TypeDataObject.ShipsKilled == 0)
				ZenmevelDebugging.ZenmevelDebugLog("Achievement " + TypeDataObject.Name + " is ships killed based, but you haven't set the number of ships killed or lost", Verbosity.ShowAsError);
			if (TypeDataObject.IsResourceAcquisitionAchievement && TypeDataObject.AmountOfResource == 0)
				ZenmevelDebugging.ZenmevelDebugLog("Achievement " + TypeDataObject.Name + " is resource acquisition based, you haven't set the amount of resource", Verbosity.ShowAsError);
			// Resource must match Metal, Energy or Hacking through ZenmevelStrings.Equals; any
			// other name logs an error.
			if (TypeDataObject.IsResourceAcquisitionAchievement && !ZenmevelStrings.Equals(TypeDataObject.Resource, "Metal") && !ZenmevelStrings.Equals(TypeDataObject.Resource, "Energy") && !ZenmevelStrings.Equals(TypeDataObject.Resource, "Hacking"))
				ZenmevelDebugging.ZenmevelDebugLog("Achievement " + TypeDataObject.Name + " is resource acquisition based, you requested an unknown resource " + TypeDataObject.Resource, Verbosity.ShowAsError);
			if (TypeDataObject.IsControlPlanetsBasedAchievement && TypeDataObject.NumberOfPlanetsToControl <= 0)
				ZenmevelDebugging.ZenmevelDebugLog("Achievement " + TypeDataObject.Name + " is control number of planets based, but you haven't set the number of planets", Verbosity.ShowAsError);
			if (TypeDataObject.IsNumberOfPlanetsBasedVictoryAchievement && TypeDataObject.NumberOfPlanetsInGalaxy <= 0)
				ZenmevelDebugging.ZenmevelDebugLog("Achievement " + TypeDataObject.Name + " is victory number of planets based, but you haven't set the number of planets", Verbosity.ShowAsError);

			// Exactly one target is required: having neither and having both each log their own
			// error.
			if (TypeDataObject.IsSingleFactionBasedVictoryAchievement)
			{
				if (string.IsNullOrEmpty(TypeDataObject.AITypeString) && string.IsNullOrEmpty(TypeDataObject.MinorFactionString))
				{
					ZenmevelDebugging.ZenmevelDebugLog("Achievement " + TypeDataObject.Name + " needs either an ai type or minor faction", Verbosity.ShowAsError);
				}
				if (!string.IsNullOrEmpty(TypeDataObject.AITypeString) && !string.IsNullOrEmpty(TypeDataObject.MinorFactionString))
				{
					ZenmevelDebugging.ZenmevelDebugLog("Achievement " + TypeDataObject.Name + " has both an ai type and minor faction", Verbosity.ShowAsError);
				}
			}
			return DelReturn.Continue;
        }
        /// <summary>
        /// Marks each victory achievement whose condition the won game met (a galaxy of at most
        /// its number of planets), then saves the settings, which hold the achievements.
        /// </summary>
        public static void CheckUpon_GameWin(Int32 NumberOfPlanetsInGalaxy)
        {
            // With a 60-planet galaxy, a row whose NumberOfPlanetsInGalaxy is 80 is completed (60
            // <= 80) and a row with 40 is not; invalid rows and rows of other kinds are skipped.
            for (int i = 0; i < Instance.Rows.Count; i++)
            {
                Achievement row = Instance.Rows[i];
                if (row.IsValid && row.IsNumberOfPlanetsBasedVictoryAchievement && NumberOfPlanetsInGalaxy <= row.NumberOfPlanetsInGalaxy)
                    row.ImmediatelyMarkComplete();
            }
            // Saved once after the loop rather than once per unlock.
            GameSettings.SaveToDisk();
        }
    }
}
