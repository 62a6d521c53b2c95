/*
 * Holds one shared set of game constants in public fields, read from XML in the folder named by
 * FolderName. ProcessSingleFileContents copies a file's root attributes into the fields, each
 * under its own attribute name. Every attribute is required unless
 * ZenmevelXML.ReadingPartialRecord is set. PostProcessAfterAllFiles adds nothing afterwards, so
 * each field holds what the files gave it. LoadDefaultPools runs separately and builds the shared
 * ship pool from the bundle path read here, so it needs the files loaded first.
 */
using IxsaTia;

namespace LanriMex
{
    /// <summary>
    /// The game core's balance and scale constants, read from the ExternalConstants folder. Each
    /// attribute is the field name in lower case with underscores between the words.
    /// </summary>
    public class ExternalConstants : ZenmevelAbstractExternalData
    {
        //|||||||||||||||||||||||||||||||||||||| BALANCE ||||||||||||||||||||||||||||||||||||||
        public FInt Balance_StartingMetal;
        /// <summary>
        /// The starting stockpiles use FInt while the per-planet, AIP and fleet-line counts below
        /// are int, so their XML attributes are read as whole numbers.
        /// </summary>
        public FInt Balance_StartingScience;
        public FInt Balance_StartingHacking;
        public int Balance_SciencePerPlanet;
        public int Balance_HackingPerPlanet;
        public int Balance_CommandStationAIP;
        public int Balance_WarpGateAIP;
        /// <summary>
        /// Each of these fields, up to Balance_StacksToHalveKnockback, is filled by the matching
        /// Fill call at the top of ProcessSingleFileContents.
        /// </summary>
        public int Balance_MaxShipLinesPerFleet;
        /// <summary>
        /// Guard posts deploy when hostile strength is more than this times own and friendly
        /// strength.
        /// </summary>
        public FInt Balance_OutnumberedFactorForGuardPostDeployment;
        /// <summary>
        /// Cap on the damage multiplier a stack gets from its extra squads.
        /// </summary>
        public int Balance_BonusDamageForExtraStacks;
        /// <summary>
        /// Knockback halves once per this many extra stacked squads; must be above 0.
        /// </summary>
        public int Balance_StacksToHalveKnockback;
        /// <summary>
        /// Read with the balance group; nothing in this class uses it, so its meaning comes from
        /// where it is read.
        /// </summary>
        public int Balance_RoundingPercentToleranceForEasyReading;

        /// <summary>
        /// Two parallel families of six FInt values, metal then energy. Each family runs from one
        /// mark lower to six-plus marks lower, so a gap of seven or more marks still has a value.
        /// </summary>
        public FInt MetalDiscount_Players_OneMarkLower;
        public FInt MetalDiscount_Players_TwoMarksLower;
        public FInt MetalDiscount_Players_ThreeMarksLower;
        public FInt MetalDiscount_Players_FourMarksLower;
        public FInt MetalDiscount_Players_FiveMarksLower;
        public FInt MetalDiscount_Players_SixPlusMarksLower;
        public FInt EnergyDiscount_Players_OneMarkLower;
        public FInt EnergyDiscount_Players_TwoMarksLower;
        public FInt EnergyDiscount_Players_ThreeMarksLower;
        public FInt EnergyDiscount_Players_FourMarksLower;
        public FInt EnergyDiscount_Players_FiveMarksLower;
        public FInt EnergyDiscount_Players_SixPlusMarksLower;

        /// <summary>
        /// Two families of six int costs with suffixes 1 to 6. Each field is filled from the
        /// attribute ending in the same number, such as fleet_level_up_exp_cost_3 into
        /// FleetLevelUpEXPCost_3.
        /// </summary>
        public int FleetLevelUpEXPCost_1;
        public int FleetLevelUpEXPCost_2;
        public int FleetLevelUpEXPCost_3;
        public int FleetLevelUpEXPCost_4;
        public int FleetLevelUpEXPCost_5;
        public int FleetLevelUpEXPCost_6;
        public int CommandStationFleetLevelUpScienceCost_1;
        public int CommandStationFleetLevelUpScienceCost_2;
        public int CommandStationFleetLevelUpScienceCost_3;
        public int CommandStationFleetLevelUpScienceCost_4;
        public int CommandStationFleetLevelUpScienceCost_5;
        public int CommandStationFleetLevelUpScienceCost_6;

        //|||||||||||||||||||||||||||||||||||||| TIMING ||||||||||||||||||||||||||||||||||||||
        public int TimeToRegenPersonalShields;
        public int TimeToRegenBubbleForcefields;
        public int TimeForCounterattackTimer;
        public int ResidualAlertSeconds;
        public int SecondsToWaitBeforeRecloaking;
        public int MaxEngineStun;
        /// <summary>
        /// This is the one FInt in the timing group.
        /// </summary>
        public FInt MinGravityMultiplier;

        //|||||||||||||||||||||||||||||||||||||| SCALING ||||||||||||||||||||||||||||||||||||||
        public int DistanceScale_GravwellRadius;
        /// <summary>
        /// The gravwell radius is an int, but the unit and shield radii are FInt.
        /// </summary>
        public FInt DistanceScale_UnitRadius;
        public FInt DistanceScale_ShieldRadius;
        /// <summary>
        /// Sim distances are divided by this to get visual-space distances.
        /// </summary>
        public float CombatVisualScaleDivisor;
        /// <summary>
        /// These two fields keep lower-case names matching their attribute names exactly.
        /// </summary>
        public float galaxyplanet_hide_side_text_starts_at_y;
        public float galaxyplanet_hide_special_entities_starts_at_y;

        //|||||||||||||||||||||||||||||||||||||| VISUALS ||||||||||||||||||||||||||||||||||||||
        /// <summary>
        /// The three paths are format strings; {0} is the icon name of the entity type.
        /// </summary>
        public string ship_icons_bundle = string.Empty;
        /// <summary>
        /// These start as empty strings, so they are never null before the files are read.
        /// </summary>
        public string ship_icons_path_white = string.Empty;
        public string ship_icons_path_border = string.Empty;
        /// <summary>
        /// For example, a path of "Icons/{0}" and an icon name of "Frigate" would give
        /// "Icons/Frigate".
        /// </summary>
        public string ship_icons_path_overlay = string.Empty;

        /// <summary>
        /// This object is created here so the two Fill calls in ProcessSingleFileContents can write
        /// its BundleName and PathInBundle directly.
        /// </summary>
        public ZenmevelAssetBundlePath DefaultSolomeshShipFilename = new ZenmevelAssetBundlePath();
        /// <summary>
        /// The pool shared by every entity type whose prefab asks for the shared pool; made by
        /// LoadDefaultPools on first need.
        /// </summary>
        public ZenmevelGameObjectResourcePool DefaultSolomeshShipObjectPool;

        /// <summary>
        /// The private constructor allows no other instance, so every reader sees the fields filled
        /// into this one.
        /// </summary>
        public static readonly ExternalConstants Instance = new ExternalConstants();
        private ExternalConstants() { }

        /// <summary>
        /// This tells the base class which folder to read; the name matches the class name.
        /// </summary>
        protected override string FolderName
        {
            get { return "ExternalConstants"; }
        }

        /// <summary>
        /// Reads one file's root element and fills one field per attribute, grouped in the same
        /// order as the declarations. Adding a constant needs both a field and a Fill line here.
        /// </summary>
        protected override void ProcessSingleFileContents( ZenmevelXMLElement root )
        {
            // This is worked out once per file. When a partial record is being read, no attribute
            // is required, so the file may name only some constants.
            bool isRequired = !ZenmevelXML.ReadingPartialRecord;
            root.Fill( "balance_starting_metal", ref Balance_StartingMetal, isRequired );
            root.Fill( "balance_starting_science", ref Balance_StartingScience, isRequired );
            root.Fill( "balance_starting_hacking", ref Balance_StartingHacking, isRequired );
            root.Fill( "balance_science_per_planet", ref Balance_SciencePerPlanet, isRequired );
            root.Fill( "balance_hacking_per_planet", ref Balance_HackingPerPlanet, isRequired );
            root.Fill( "balance_command_station_aip", ref Balance_CommandStationAIP, isRequired );
            root.Fill( "balance_warp_gate_aip", ref Balance_WarpGateAIP, isRequired );
            // Like the other int balance values, this is read straight into its field with no
            // range check.
            root.Fill( "balance_max_ship_lines_per_fleet", ref Balance_MaxShipLinesPerFleet, isRequired );
            root.Fill( "balance_outnumbered_factor_for_guard_post_deployment", ref Balance_OutnumberedFactorForGuardPostDeployment, isRequired );
            root.Fill( "balance_bonus_damage_for_extra_stacks", ref Balance_BonusDamageForExtraStacks, isRequired );
            // Nothing here enforces the above-zero rule stated on the field; the value is stored
            // as read.
            root.Fill( "balance_stacks_to_halve_knockback", ref Balance_StacksToHalveKnockback, isRequired );
            root.Fill( "balance_rounding_percent_tolerance_for_easy_reading", ref Balance_RoundingPercentToleranceForEasyReading, isRequired );

            // The metal discounts are read before the energy discounts, each from one mark lower
            // up to six-plus.
            root.Fill( "metal_discount_players_one_mark_lower", ref MetalDiscount_Players_OneMarkLower, isRequired );
            root.Fill( "metal_discount_players_two_marks_lower", ref MetalDiscount_Players_TwoMarksLower, isRequired );
            root.Fill( "metal_discount_players_three_marks_lower", ref MetalDiscount_Players_ThreeMarksLower, isRequired );
            root.Fill( "metal_discount_players_four_marks_lower", ref MetalDiscount_Players_FourMarksLower, isRequired );
            root.Fill( "metal_discount_players_five_marks_lower", ref MetalDiscount_Players_FiveMarksLower, isRequired );
            root.Fill( "metal_discount_players_six_plus_marks_lower", ref MetalDiscount_Players_SixPlusMarksLower, isRequired );
            root.Fill( "energy_discount_players_one_mark_lower", ref EnergyDiscount_Players_OneMarkLower, isRequired );
            root.Fill( "energy_discount_players_two_marks_lower", ref EnergyDiscount_Players_TwoMarksLower, isRequired );
            root.Fill( "energy_discount_players_three_marks_lower", ref EnergyDiscount_Players_ThreeMarksLower, isRequired );
            root.Fill( "energy_discount_players_four_marks_lower", ref EnergyDiscount_Players_FourMarksLower, isRequired );
            root.Fill( "energy_discount_players_five_marks_lower", ref EnergyDiscount_Players_FiveMarksLower, isRequired );
            root.Fill( "energy_discount_players_six_plus_marks_lower", ref EnergyDiscount_Players_SixPlusMarksLower, isRequired );

            // The fleet experience costs are read first, then the command station science costs,
            // each from 1 to 6.
            root.Fill( "fleet_level_up_exp_cost_1", ref FleetLevelUpEXPCost_1, isRequired );
            root.Fill( "fleet_level_up_exp_cost_2", ref FleetLevelUpEXPCost_2, isRequired );
            root.Fill( "fleet_level_up_exp_cost_3", ref FleetLevelUpEXPCost_3, isRequired );
            root.Fill( "fleet_level_up_exp_cost_4", ref FleetLevelUpEXPCost_4, isRequired );
            root.Fill( "fleet_level_up_exp_cost_5", ref FleetLevelUpEXPCost_5, isRequired );
            root.Fill( "fleet_level_up_exp_cost_6", ref FleetLevelUpEXPCost_6, isRequired );
            root.Fill( "command_station_fleet_level_up_science_cost_1", ref CommandStationFleetLevelUpScienceCost_1, isRequired );
            root.Fill( "command_station_fleet_level_up_science_cost_2", ref CommandStationFleetLevelUpScienceCost_2, isRequired );
            root.Fill( "command_station_fleet_level_up_science_cost_3", ref CommandStationFleetLevelUpScienceCost_3, isRequired );
            root.Fill( "command_station_fleet_level_up_science_cost_4", ref CommandStationFleetLevelUpScienceCost_4, isRequired );
            root.Fill( "command_station_fleet_level_up_science_cost_5", ref CommandStationFleetLevelUpScienceCost_5, isRequired );
            root.Fill( "command_station_fleet_level_up_science_cost_6", ref CommandStationFleetLevelUpScienceCost_6, isRequired );

            // This starts the timing group.
            root.Fill( "time_to_regen_personal_shields", ref TimeToRegenPersonalShields, isRequired );
            root.Fill( "time_to_regen_bubble_forcefields", ref TimeToRegenBubbleForcefields, isRequired );
            root.Fill( "time_for_counterattack_timer", ref TimeForCounterattackTimer, isRequired );
            root.Fill( "residual_alert_seconds", ref ResidualAlertSeconds, isRequired );
            root.Fill( "seconds_to_wait_before_recloaking", ref SecondsToWaitBeforeRecloaking, isRequired );
            root.Fill( "max_engine_stun", ref MaxEngineStun, isRequired );
            // The FInt overload of Fill reads this value, since the field is an FInt.
            root.Fill( "min_gravity_multiplier", ref MinGravityMultiplier, isRequired );

            // This starts the scaling group, which includes the visual divisor and the two y
            // thresholds.
            root.Fill( "distance_scale_gravwell_radius", ref DistanceScale_GravwellRadius, isRequired );
            root.Fill( "distance_scale_unit_radius", ref DistanceScale_UnitRadius, isRequired );
            root.Fill( "distance_scale_shield_radius", ref DistanceScale_ShieldRadius, isRequired );
            // This is read into a float. For example, with a divisor of 100, a sim distance of
            // 1000 becomes 10 in visual space.
            root.Fill( "combat_visual_scale_divisor", ref CombatVisualScaleDivisor, isRequired );
            root.Fill( "galaxyplanet_hide_side_text_starts_at_y", ref galaxyplanet_hide_side_text_starts_at_y, isRequired );
            root.Fill( "galaxyplanet_hide_special_entities_starts_at_y", ref galaxyplanet_hide_special_entities_starts_at_y, isRequired );

            // The bundle name and the three format paths are read as plain strings; the {0} in
            // them is not checked here.
            root.Fill( "ship_icons_bundle", ref ship_icons_bundle, isRequired );
            root.Fill( "ship_icons_path_white", ref ship_icons_path_white, isRequired );
            root.Fill( "ship_icons_path_border", ref ship_icons_path_border, isRequired );
            root.Fill( "ship_icons_path_overlay", ref ship_icons_path_overlay, isRequired );

            // The bundle and prefab attributes fill the two parts of one ZenmevelAssetBundlePath,
            // which LoadDefaultPools later passes whole to the pool.
            root.Fill( "default_solomesh_ship_bundle", ref DefaultSolomeshShipFilename.BundleName, isRequired );
            root.Fill( "default_solomesh_ship_prefab", ref DefaultSolomeshShipFilename.PathInBundle, isRequired );
        }

        /// <summary>
        /// This is left empty, so no values are derived or cross-checked after all the files are
        /// read.
        /// </summary>
        protected override void PostProcessAfterAllFiles()
        {
        }

        /// <summary>
        /// Builds the default pools from the paths read above; EntityTypeFactionVisualData calls this
        /// while DefaultSolomeshShipObjectPool is still null.
        /// </summary>
        public void LoadDefaultPools()
        {
            // Each call builds a new pool from the current DefaultSolomeshShipFilename and
            // replaces any earlier pool. Calling it before the files are read would use an empty
            // bundle path.
            DefaultSolomeshShipObjectPool = new ZenmevelGameObjectResourcePool( DefaultSolomeshShipFilename, ZenmevelGameObjectResourcePool.ParentType.Ship, null, 1, null );
        }
    }
}
