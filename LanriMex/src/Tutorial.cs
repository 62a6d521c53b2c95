/*
 * Describes one tutorial loaded from XML: flags that switch off parts of normal galaxy setup, a
 * forced map type and seed, per-faction setup, hand-placed planets, per-planet ownership and
 * spawning, and an ordered list of steps. ParseXml reads only the scalar fields; the nested lists
 * are filled by the table's node processor, which creates the nested classes declared here and
 * calls their own parse methods. Step conditions and step text both go through the static
 * StepConditionGenerator, which must be assigned before any step is parsed or its text is
 * calculated. The lookup methods match setup entries to live factions and planets by name or index
 * and return null when nothing matches.
 */
using IxsaTia;
using System;
using System.Collections.Generic;

namespace LanriMex
{
    public class Tutorial : IxsaTia.ZenmevelDynamicTableRow
    {
        /// <summary>
        /// Shared by every tutorial. TutorialStep.ParseXml and CalculateTextToShow call through it
        /// directly, so it has to be set before tutorial XML is loaded or any step text is shown.
        /// </summary>
        public static Tutorial.ITutorialStepConditionGenerator StepConditionGenerator = null;

        public int SortPriority;
        public TutorialCategory Category;
        public ScenarioData Scenario;
        public bool DoNotSerializeSetupToOrFromSettings;
        public bool SkipDetermineAiOwnership;
        public bool SkipDetermineAiHomeworlds;
        public bool SkipAssignPlayerHomeworlds;
        public bool SkipSeedSpecialEntities;
        /// <summary>
        /// A null ForceMapType leaves the setup's map type unchanged in ApplyForcedSetupRules.
        /// </summary>
        public MapTypeData ForceMapType;
        /// <summary>
        /// Only a value above zero is applied, so the default of 0 means the seed is not forced.
        /// </summary>
        public int ForceMapSeed;


        /// <summary>
        /// /DEFAULTS
        /// </summary>

        public string Description = string.Empty;
        /// <summary>
        /// When true, ApplyForcedSetupRules logs every step's calculated text.
        /// </summary>
        public bool DebugAllStepTextOnLoad = false;

        public bool SkipAINormalPlanetNastyPicks = false;
        public bool SkipSpireArchives = false;
        public bool SkipCivilWarTriggers = false;

        public bool SkipMobileStrikeCombatFleetFlagships = false;
        public bool SkipTechVaults = false;
        public bool SkipAdvancedResearchStations = false;
        public bool SkipGlobalCommandAugmenters = false;

        public bool SkipBattlestationBasicFleets = false;
        public bool SkipMobileSupportFleetFlagships = false;
        public bool SkipMobileLoneWolfFleets = false;
        public bool SkipBattlestationCitadels = false;
        public bool SkipMobileOfficerCombatFleets = false;

        public bool SkipZenithGoodies = false;

        public bool SkipIntraGalacticCoordinators = false;
        public bool SkipCoprocessors = false;
        public bool SkipDistributionNodes = false;
        public bool SkipNormalDataCenters = false;
        public bool SkipMajorDataCenters = false;
        public bool SkipSuperTerminals = false;

        public bool SkipAllGalaxyWideCapturablesAndObstacles = false;

        public bool SkipWardenBases = false;
        public bool SkipAstroTrainStations = false;
        public bool SkipMercenaryBeacons = false;
        public bool SkipMacrophageTelium = false;
        public bool SkipNanocaustHivesAndBeacons = false;

        public bool SkipDarkSpireVengeanceGeneratorsAndWards = false;

        /// <summary>
        /// These two default to true, unlike the other flags, and ParseXml does not read them.
        /// </summary>
        public bool SuppressNotifications = true;
        public bool DisableAutobuild = true;
        
        /// <summary>
        /// These four lists are filled by TutorialTable.NodeProcessor rather than ParseXml, in XML
        /// child order.
        /// </summary>
        public List<FactionInitialSetup> FactionInitialSetups = new List<FactionInitialSetup>();
        public List<TutorialPlanet> PlanetSetups = new List<TutorialPlanet>();

        public List<TutorialPlanetOwnershipAndSpawning> PlanetOwnershipsAndSpawning = new List<TutorialPlanetOwnershipAndSpawning>();
        public List<TutorialStep> Steps = new List<TutorialStep>();

        public Tutorial()
        {
        }
        /// <summary>
        /// The last Fill argument is !ReadingPartialRecord for description, category, scenario and
        /// sort_priority, and false for everything else, so only those four are handled differently
        /// between a full record and a partial one.
        /// </summary>
        public void ParseXml( IxsaTia.ZenmevelXMLElement node )
        {
            node.Fill( "description", ref Description, !ZenmevelXML.ReadingPartialRecord );
            // Category, scenario and force_map_type use the overload that takes a table instance,
            // so the value is resolved to a row of that table instead of being kept as text.
            node.Fill( "category", TutorialCategoryTable.Instance, ref Category, !ZenmevelXML.ReadingPartialRecord );
            node.Fill( "scenario", ScenarioDataTable.Instance, ref Scenario, !ZenmevelXML.ReadingPartialRecord );
            node.Fill( "sort_priority", ref SortPriority, !ZenmevelXML.ReadingPartialRecord );
            node.Fill( "debug_all_step_text_on_load", ref DebugAllStepTextOnLoad, false );
            node.Fill( "do_not_serialize_setup_to_or_from_settings", ref DoNotSerializeSetupToOrFromSettings, false );
            node.Fill( "skip_determine_ai_ownership", ref SkipDetermineAiOwnership, false );
            node.Fill( "skip_determine_ai_homeworlds", ref SkipDetermineAiHomeworlds, false );
            node.Fill( "skip_assign_player_homeworlds", ref SkipAssignPlayerHomeworlds, false );
            node.Fill( "skip_seed_special_entities", ref SkipSeedSpecialEntities, false );
            node.Fill( "force_map_type", MapTypeDataTable.Instance, ref ForceMapType, false );
            node.Fill( "force_map_seed", ref ForceMapSeed, false );
            node.Fill( "skip_ai_normal_planet_nasty_picks", ref SkipAINormalPlanetNastyPicks, false );
            node.Fill( "skip_spire_archives", ref SkipSpireArchives, false );
            node.Fill( "skip_civil_war_triggers", ref SkipCivilWarTriggers, false );
            node.Fill( "skip_mobile_strike_combat_fleet_flagships", ref SkipMobileStrikeCombatFleetFlagships, false );
            node.Fill( "skip_tech_vaults", ref SkipTechVaults, false );
            node.Fill( "skip_advanced_research_stations", ref SkipAdvancedResearchStations, false );
            node.Fill( "skip_global_command_augmenters", ref SkipGlobalCommandAugmenters, false );
            node.Fill( "skip_battlestation_basic_fleets", ref SkipBattlestationBasicFleets, false );
            node.Fill( "skip_mobile_support_fleet_flagships", ref SkipMobileSupportFleetFlagships, false );
            node.Fill( "skip_mobile_lone_wolf_fleets", ref SkipMobileLoneWolfFleets, false );
            node.Fill( "skip_battlestation_citadels", ref SkipBattlestationCitadels, false );
            node.Fill( "skip_mobile_officer_combat_fleets", ref SkipMobileOfficerCombatFleets, false );
            node.Fill( "skip_zenith_goodies", ref SkipZenithGoodies, false );
            node.Fill( "skip_intragalactic_coordinators", ref SkipIntraGalacticCoordinators, false );
            node.Fill( "skip_coprocessors", ref SkipCoprocessors, false );
            node.Fill( "skip_distribution_nodes", ref SkipDistributionNodes, false );
            node.Fill( "skip_normal_data_centers", ref SkipNormalDataCenters, false );
            node.Fill( "skip_major_data_centers", ref SkipMajorDataCenters, false );
            node.Fill( "skip_super_terminals", ref SkipSuperTerminals, false );
            node.Fill( "skip_all_galaxy_wide_capturables_and_obstacles", ref SkipAllGalaxyWideCapturablesAndObstacles, false );
            node.Fill( "skip_warden_bases", ref SkipWardenBases, false );
            node.Fill( "skip_astro_train_stations", ref SkipAstroTrainStations, false );
            node.Fill( "skip_mercenary_beacons", ref SkipMercenaryBeacons, false );
            node.Fill( "skip_macrophage_telium", ref SkipMacrophageTelium, false );
            node.Fill( "skip_nanocaust_hives_and_beacons", ref SkipNanocaustHivesAndBeacons, false );
            node.Fill( "skip_dark_spire_vengeance_generators_and_wards", ref SkipDarkSpireVengeanceGeneratorsAndWards, false );
        }
        /// <summary>
        /// Linear search using C# string equality, which is exact and case-sensitive. If several
        /// setups share a name, the first one in the list wins; null means no setup matched.
        /// </summary>
        public FactionInitialSetup FindFactionInitialSetupByName( string NameToMatchOn )
        {
            for ( int i = 0; i < this.FactionInitialSetups.Count; i++ )
            {
                FactionInitialSetup CheckAgainst = this.FactionInitialSetups[i];
                if ( CheckAgainst.NameToMatch == NameToMatchOn )
                    return CheckAgainst;
            }
            return null;
        }
        /// <summary>
        /// For each entry in list order, an index match is tried before a name match, so the first
        /// entry that matches either way wins. A MatchIndex of -1 (the default) turns off index
        /// matching for that entry. Example: with entries [{MatchIndex 2}, {MatchName "A"}] and a
        /// planet at index 2 named "A", the first entry is returned.
        /// </summary>
        public TutorialPlanetOwnershipAndSpawning FindTutorialPlanetOwnershipAndSpawningByNameOrIndex( Planet ActualPlanet )
        {
            for ( int i = 0; i < this.PlanetOwnershipsAndSpawning.Count; i++ )
            {
                TutorialPlanetOwnershipAndSpawning CheckAgainst = this.PlanetOwnershipsAndSpawning[i];
                if ( CheckAgainst.MatchIndex >= 0 &&
                     CheckAgainst.MatchIndex == ActualPlanet.PlanetIndex )
                    return CheckAgainst;
                if ( CheckAgainst.MatchName == ActualPlanet.Name )
                    return CheckAgainst;
            }
            return null;
        }
        /// <summary>
        /// Writes a forced map type and seed into both the lobby's working setup and the long-term
        /// stored setup, so the two hold the same values. A null type, or a seed of zero or less,
        /// leaves that setting as it was.
        /// </summary>
        public void ApplyForcedSetupRules()
        {
            if ( this.ForceMapType != null )
            {
                World_AIW2.Instance.SetupWorkingForLobbyOnly.MapType = this.ForceMapType;
                World_AIW2.Instance.SetupStoredLongTerm.MapType = this.ForceMapType;
            }
            if ( this.ForceMapSeed > 0 )
            {
                World_AIW2.Instance.SetupWorkingForLobbyOnly.Seed = this.ForceMapSeed;
                World_AIW2.Instance.SetupStoredLongTerm.Seed = this.ForceMapSeed;
            }

            // Calculating each step's text calls StepConditionGenerator, so this debug path also
            // needs the generator set.
            if ( DebugAllStepTextOnLoad )
            {
                for ( int i = 0; i < this.Steps.Count; i++ )
                {
                    IxsaTia.ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Step " + i + ": " + this.Steps[i].CalculateTextToShow(), Verbosity.Resolution_Essential );
                }
            }
        }

        /// <summary>
        /// Setup for one faction, found through FindFactionInitialSetupByName by NameToMatch.
        /// TutorialTable.NodeProcessor fills the scalar fields and then calls
        /// ParseCustomFieldValuesIfAny.
        /// </summary>
        public class FactionInitialSetup
        {
            public string NameToMatch;
            /// <summary>
            /// -1 means "leave as is": ApplyToConfigurationForFaction copies this only when it is
            /// zero or more.
            /// </summary>
            public int StartingPlanetIndex = -1;
            public bool DoNotAddFaction = false;
            public SpecialFactionData AddNewWithType = null;
            public TeamColorDefinition CenterColor = null;
            public TeamColorDefinition BorderColor = null;
            public List<RefPair<string, string>> CustomFieldValues = new List<RefPair<string, string>>();
            /// <summary>
            /// Saves the current error-log sub-row name and appends "_custom_field" to it while the
            /// children are read, so errors are tagged with it, then restores the saved name. Each
            /// custom_field child must have key and val (Fill is passed true for both). Each
            /// becomes one pair in XML order, and repeated keys are all kept in the list.
            /// </summary>
            public void ParseCustomFieldValuesIfAny(ZenmevelXMLElement Data)
            {
                string SubRowName = IxsaTia.ZenmevelXML.CurrentErrorLog_SubRowName;
                System.Collections.Generic.List<IxsaTia.ZenmevelXMLElement> Kids = Data.GetChildrenOfType("custom_field");
                IxsaTia.ZenmevelXML.CurrentErrorLog_SubRowName = SubRowName + "_custom_field";
                for ( int i = 0; i < Kids.Count; i++ )
                {
                    IxsaTia.ZenmevelXMLElement Kid = Kids[i];
                    string Key = string.Empty;
                    string Val = string.Empty;
                    Kid.Fill("key", ref Key, true);
                    Kid.Fill("val", ref Val, true);
                    CustomFieldValues.Add(RefPair<string, string>.Create(Key, Val) );
                }
                IxsaTia.ZenmevelXML.CurrentErrorLog_SubRowName = SubRowName;
            }
            /// <summary>
            /// Overrides only what the tutorial set: the starting planet when the index is zero or
            /// more, and each color when it is not null.
            /// </summary>
            public void ApplyToConfigurationForFaction(ConfigurationForFaction Config )
            {
                if ( this.StartingPlanetIndex >= 0 )
                    Config.StartingPlanetIndex = this.StartingPlanetIndex;
                if ( this.CenterColor != null )
                    Config.ChosenCenterColor = this.CenterColor;
                if ( this.BorderColor != null )
                    Config.ChosenBorderColor = this.BorderColor;
                // Pairs are written through the indexer in list order, so for a repeated key the
                // last pair in the list is the last one written.
                for ( int i = 0; i < this.CustomFieldValues.Count; i++ )
                {
                    RefPair<string,string> CustomFieldAndValue = this.CustomFieldValues[i];
                    Config.CustomFieldValues[CustomFieldAndValue.LeftItem] = CustomFieldAndValue.RightItem;
                }
            }
        }
        /// <summary>
        /// A planet placed at an integer offset from the galaxy center, linked to other planets by
        /// their names.
        /// </summary>
        public class TutorialPlanet
        {
            public int OffsetXFromGalaxyCenter = 0;
            public int OffsetYFromGalaxyCenter = 0;
            public string Name = string.Empty;
            public List<string> LinksByName = new List<string>();
            /// <summary>
            /// Uses the same save, suffix and restore pattern for the error-log sub-row name as the
            /// other child parsers, here with "_link". Each link child must have a name, and names
            /// are stored as given, in XML order.
            /// </summary>
            public void ParseLinksIfAny(ZenmevelXMLElement Data)
            {
                string SubRowName = IxsaTia.ZenmevelXML.CurrentErrorLog_SubRowName;
                System.Collections.Generic.List<IxsaTia.ZenmevelXMLElement> Kids = Data.GetChildrenOfType( "link" );
                IxsaTia.ZenmevelXML.CurrentErrorLog_SubRowName = SubRowName + "_link";
                for (int i = 0; i < Kids.Count; i++)
                {
                    IxsaTia.ZenmevelXMLElement Kid = Kids[i];
                    string NameOfLinkedPlanet = string.Empty;
                    Kid.Fill( "name", ref NameOfLinkedPlanet, true );
                    LinksByName.Add( NameOfLinkedPlanet );
                }
                IxsaTia.ZenmevelXML.CurrentErrorLog_SubRowName = SubRowName;
            }
        }
        /// <summary>
        /// Per-planet setup, matched to a live planet by MatchIndex or MatchName. MatchIndex
        /// defaults to -1, which both lookups treat as "no index".
        /// </summary>
        public class TutorialPlanetOwnershipAndSpawning
        {
            public string MatchName = string.Empty;
            public int MatchIndex = -1;
            public string LinkedFactionName = string.Empty;
            public bool IsHomeworld = false;
            public int MarkLevelIndex = -1;
            public ZenmevelPoint CommandStationPoint = ZenmevelPoint.ZeroZeroPoint;
            public List<TutorialShipPlacement> Ships = new List<TutorialShipPlacement>();
            public bool SkipPlayerHomeForcefield = false;
            public bool SkipPlayerHomeEngineers = false;
            public bool SkipPlayerHomeFactory = false;
            public bool SkipPlayerHomeHumanSettlement = false;
            public bool SkipPlayerHomeHumanCryogenicPods = false;
            public bool SkipPlayerHomeInitialCombatFleet = false;
            public bool SkipPlayerHomeInitialBattlestation = false;
            public bool SkipPlayerHomeInitialSupportFleet = false;
            /// <summary>
            /// These three fleet templates stay null unless ParseXml finds a non-empty name that
            /// resolves to a row.
            /// </summary>
            public FleetDesignTemplate InitialPlayerCombatFleet = null;
            public FleetDesignTemplate InitialPlayerBattlestationFleet = null;
            public FleetDesignTemplate InitialPlayerSupportFleet = null;
            public int NumberOfMetalSpots = -1;
            public bool SkipAIWormholeSentinels = false;
            public bool SkipAIGuardians = false;
            public bool SkipAIGuardPosts = false;
            public bool SkipAIInitialTurrets = false;
            public bool SkipAIInitialNonTurretDefenses = false;
            public bool SkipAIInitialStrikecraft = false;

            /// <summary>
            /// Unlike the Tutorial-level lookup, the index wins outright here: a MatchIndex inside
            /// the planet list returns that planet without checking the name. An index that is out
            /// of range, or -1, falls back to the first planet whose name equals MatchName, or null
            /// if none does. Example: MatchIndex 5 with 3 planets falls through to name matching.
            /// </summary>
            public LanriMex.Planet FindPlanetByNameOrIndex(Galaxy galaxy)
            {
                if ( this.MatchIndex >= 0 &&
                     this.MatchIndex < galaxy.Planets.Count )
                    return galaxy.Planets[this.MatchIndex];

                for ( int i = 0; i < galaxy.Planets.Count; i++ )
                {
                    LanriMex.Planet cp = galaxy.Planets[i];
                    if ( cp.Name == this.MatchName )
                        return cp;
                }
                return null;
            }
            /// <summary>
            /// Every scalar here is optional (Fill is passed false).
            /// </summary>
            public void ParseXml(IxsaTia.ZenmevelXMLElement node )
            {
                node.Fill("match_name", ref this.MatchName, false);
                node.Fill("match_index", ref this.MatchIndex, false);
                node.Fill("linked_faction_name", ref this.LinkedFactionName, false);
                node.Fill("is_homeworld", ref this.IsHomeworld, false);
                node.Fill("mark_level_index", ref this.MarkLevelIndex, false);
                node.Fill("command_station_point", ref this.CommandStationPoint, false);
                node.Fill("skip_player_home_forcefield", ref this.SkipPlayerHomeForcefield, false);
                node.Fill("skip_player_home_engineers", ref this.SkipPlayerHomeEngineers, false);
                node.Fill("skip_player_home_factory", ref this.SkipPlayerHomeFactory, false);
                node.Fill("skip_player_home_human_settlement", ref this.SkipPlayerHomeHumanSettlement, false);
                node.Fill("skip_player_home_human_cryogenic_pods", ref this.SkipPlayerHomeHumanCryogenicPods, false);
                node.Fill("skip_player_home_initial_combat_fleet", ref this.SkipPlayerHomeInitialCombatFleet, false);
                node.Fill("skip_player_home_initial_battlestation", ref this.SkipPlayerHomeInitialBattlestation, false);
                node.Fill("skip_player_home_initial_support_fleet", ref this.SkipPlayerHomeInitialSupportFleet, false);
                node.Fill("skip_ai_wormhole_sentinels", ref this.SkipAIWormholeSentinels, false);
                node.Fill("skip_ai_guardians", ref this.SkipAIGuardians, false);
                node.Fill("skip_ai_guard_posts", ref this.SkipAIGuardPosts, false);
                node.Fill("skip_ai_initial_turrets", ref this.SkipAIInitialTurrets, false);
                node.Fill("skip_ai_initial_non_turret_defenses", ref this.SkipAIInitialNonTurretDefenses, false);
                node.Fill("skip_ai_initial_strikecraft", ref this.SkipAIInitialStrikecraft, false);

                // Fleet templates are read as plain strings with an empty default, so a missing
                // attribute skips the lookup and leaves the field null without an error. A
                // non-empty name that is not found is logged as an error and also leaves the field
                // null.
                string SpecificFleetString = node.GetString("initial_combat_fleet", string.Empty);
                if ( SpecificFleetString.Length > 0 )
                {
                    this.InitialPlayerCombatFleet = FleetDesignTemplateTable.Instance.GetRowByName( SpecificFleetString, false );
                    if ( this.InitialPlayerCombatFleet == null )
                        ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Could not find the fleet design template of type '" + SpecificFleetString + "' referenced in a tutorial.", Verbosity.ShowAsError );
                }
                SpecificFleetString = node.GetString("initial_battlestation_fleet", string.Empty);
                if ( SpecificFleetString.Length > 0 )
                {
                    this.InitialPlayerBattlestationFleet = FleetDesignTemplateTable.Instance.GetRowByName( SpecificFleetString, false );
                    if ( this.InitialPlayerBattlestationFleet == null )
                        ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Could not find the fleet design template of type '" + SpecificFleetString + "' referenced in a tutorial.", Verbosity.ShowAsError );
                }
                SpecificFleetString = node.GetString("initial_support_fleet", string.Empty);
                if ( SpecificFleetString.Length > 0 )
                {
                    this.InitialPlayerSupportFleet = FleetDesignTemplateTable.Instance.GetRowByName( SpecificFleetString, false );
                    if ( this.InitialPlayerSupportFleet == null )
                        ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Could not find the fleet design template of type '" + SpecificFleetString + "' referenced in a tutorial.", Verbosity.ShowAsError );
                }
                node.Fill("number_of_metal_spots", ref this.NumberOfMetalSpots, false);

                // Ship placements are parsed with the error-log sub-row name suffixed with
                // "-ship_placement" and then restored. Each child adds one TutorialShipPlacement
                // to Ships, in XML order.
                string SubRowName = IxsaTia.ZenmevelXML.CurrentErrorLog_SubRowName;
                System.Collections.Generic.List<IxsaTia.ZenmevelXMLElement> Kids = node.GetChildrenOfType("ship_placement");
                IxsaTia.ZenmevelXML.CurrentErrorLog_SubRowName = SubRowName + "-ship_placement";
                for ( int i = 0; i < Kids.Count; i++ )
                {
                    IxsaTia.ZenmevelXMLElement Child = Kids[i];
                    TutorialShipPlacement ship = new TutorialShipPlacement();
                    ship.ParseXml( Child );
                    this.Ships.Add( ship );
                }
                IxsaTia.ZenmevelXML.CurrentErrorLog_SubRowName = SubRowName;
            }
        }
        /// <summary>
        /// One entity to seed: its type, the name of the faction that owns it, and a placement
        /// point that defaults to the zero point.
        /// </summary>
        public class TutorialShipPlacement
        {
            public ZenmevelPoint PlacementPointOrZeroForRandom = ZenmevelPoint.ZeroZeroPoint;
            public string FactionName = string.Empty;
            public GameEntityTypeData TypeDataToSeed;
            /// <summary>
            /// The type name is looked up in the entity type table. An unknown name is logged as an
            /// error and leaves TypeDataToSeed null; the placement point and faction are then read
            /// as optional.
            /// </summary>
            public void ParseXml(IxsaTia.ZenmevelXMLElement node )
            {
                this.TypeDataToSeed = GameEntityTypeDataTable.Instance.GetRowByName( node.GetStringAndComplainIfMissing("type"), false );
                if ( this.TypeDataToSeed == null )
                    ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Could not find the ship of type '" + node.GetStringAndComplainIfMissing("type") + "' referenced in a tutorial.", Verbosity.ShowAsError );
                node.Fill("placement_point", ref this.PlacementPointOrZeroForRandom, false);
                node.Fill("faction", ref this.FactionName, false);
            }
        }

        /// <summary>
        /// One tutorial step: its raw text and the conditions built for it by
        /// StepConditionGenerator.
        /// </summary>
        public class TutorialStep
        {
            public string TextToShow = string.Empty;
            /// <summary>
            /// The capacity of 9 only presizes the list; it is not a limit on the number of
            /// conditions.
            /// </summary>
            public List<ITutorialStepCondition> Conditions = new List<ITutorialStepCondition>(9); //does not serialize
            public void ParseXml(IxsaTia.ZenmevelXMLElement node )
            {
                // text_to_show is required (Fill is passed true).
                node.Fill("text_to_show", ref this.TextToShow, true);

                string SubRowName = IxsaTia.ZenmevelXML.CurrentErrorLog_SubRowName;
                System.Collections.Generic.List<IxsaTia.ZenmevelXMLElement> Kids = node.GetChildrenOfType("condition");
                IxsaTia.ZenmevelXML.CurrentErrorLog_SubRowName = SubRowName + "-condition";
                for (int i = 0; i < Kids.Count; i++)
                {
                    IxsaTia.ZenmevelXMLElement Child = Kids[i];
                    // The generator receives this step along with the node, and whatever it
                    // returns is appended, including null, in XML order. The error-log sub-row
                    // name carries "-condition" while this runs and is restored afterwards.
                    ITutorialStepCondition NewCondition = Tutorial.StepConditionGenerator.ParseStepConditionFromXml( Child, this );
                    this.Conditions.Add( NewCondition );
                }
                IxsaTia.ZenmevelXML.CurrentErrorLog_SubRowName = SubRowName;
            }
            /// <summary>
            /// The text shown comes from the generator, not straight from TextToShow, so it can
            /// differ from the raw XML text.
            /// </summary>
            public string CalculateTextToShow()
            {
                return Tutorial.StepConditionGenerator.ParseFinalTextToShowFromTutorialStep( this );
            }
            /// <summary>
            /// Asks each condition, in list order, to reset its own state for a fresh start of this
            /// step.
            /// </summary>
            public void ResetAnythingForThisNewStep()
            {
                for ( int i = 0; i < this.Conditions.Count; i++ )
                    this.Conditions[i].ResetAnythingForThisStepStarting();
            }

            
        }

        /// <summary>
        /// Installed through Tutorial.StepConditionGenerator. It turns condition XML into condition
        /// objects and produces a step's final display text.
        /// </summary>
        public interface ITutorialStepConditionGenerator
        {
            ITutorialStepCondition ParseStepConditionFromXml(IxsaTia.ZenmevelXMLElement node, TutorialStep step );
            string ParseFinalTextToShowFromTutorialStep( TutorialStep step );
        }
        /// <summary>
        /// HasConditionBeenMet reports whether the condition is satisfied.
        /// ResetAnythingForThisStepStarting is what TutorialStep.ResetAnythingForThisNewStep calls
        /// on each condition.
        /// </summary>
        public interface ITutorialStepCondition
        {
            bool HasConditionBeenMet();
            void ResetAnythingForThisStepStarting();
        }
    }
}
