/*
 * Models a fleet as a faction's group of ships, held as a list of membership groups, normally one
 * per ship type; player mobile fleets may hold several groups of one type, told apart by a
 * differentiator. Each group tracks its live squads, ships carried in transports, units paid for
 * but not yet spawned, and its caps and mark stats. Create makes a fleet, while DeserializeFrom
 * rebuilds one that still holds faction and planet indices until
 * FinishPostFactionAndPlanetDeserializationLinkages resolves them. Each frame
 * PerFrame_CalculateEffectiveFleetData repairs or disbands a fleet that lost its centerpiece,
 * seeds groups from design templates, applies level-ups, then runs P1 on every group before P2,
 * and handles transport loading last. The fleet-wide OverridingMinSpeed and
 * MaxMarkLevelOfAnyInFleet are reset before the P1 loop and raised inside it, so P2 reads the
 * finished fleet maximum.
 */
using System;
using System.Collections.Generic;
using System.Text;
using IxsaTia;

namespace LanriMex
{
    /// <summary>
    /// A fleet's Category decides which fields are saved, how its name and caps are derived and
    /// which per-frame branches run, so most methods switch on Category instead of relying on
    /// subclasses.
    /// </summary>
    public class Fleet
    {
        /// <summary>
        /// Callback shape for code that walks fleets one at a time, returning a DelReturn value to
        /// steer the walk.
        /// </summary>
        public delegate DelReturn ProcessorDelegate( Fleet Fleet );

        /// <summary>
        /// While true, SetAllMembershipsUpFromDesignTemplates returns at once, so templates apply
        /// only once. FixUpShipCapsThatAreNotExplicitlySaved, ResetAllExplictShipCapsForMemberships
        /// and ClearAllMembershipsExceptForCenterpiece set it back to false so the next template
        /// pass fills the groups again. The flag is saved with the fleet.
        /// </summary>
        public bool HasBeenSetUp = false;
        /// <summary> Note that this list has to NEVER be empty. There should never be a valid situation where there are no relevant MembershipContains. </summary>
        public readonly List<Membership> MemberGroups = new List<Membership>();

        /// <summary>
        /// Cached display name. GetName returns it while it is non-empty and fills it on first use
        /// for most categories. It is saved only for PlayerMobile and PlayerPlanetaryDefense
        /// fleets, so other fleets rebuild it after loading.
        /// </summary>
        public string NameRaw = string.Empty;

        /// <summary>
        /// Faction and planet indices read during loading. They are held here until
        /// FinishPostFactionAndPlanetDeserializationLinkages can turn them into references, because
        /// factions and planets may not exist yet when a fleet is read.
        /// </summary>
        private int loadingFactionIndex;
        private int loadingPlanetIndex;
        /// <summary>
        /// Owning faction. SerializeTo writes it as its FactionIndex, so it must be set before
        /// saving.
        /// </summary>
        public Faction Faction;
        public FleetCategory Category;
        /// <summary>
        /// Primary key taken from the world counter in Create. It is written first in saves and
        /// used in fallback names, e.g. fleet 12 with no centerpiece squad is named "Combat Fleet
        /// 12".
        /// </summary>
        public int FleetID;
        /// <summary>
        /// Saved for the three player categories. A save without the field loads as false.
        /// </summary>
        public bool IsFleetFlagshipAllowedToUseMovementModes = false;
        /// <summary>
        /// Extra mark levels for the whole fleet. The EXP count rises by one per level-up in the
        /// per-frame check and is added in P1 only to types with IsUpgradedViaFleetEXP. The science
        /// count is added in P1 to every group's mark.
        /// </summary>
        public int AddedMarkLevelsForFleet_FromEXP;
        public int AddedMarkLevelsForFleet_FromScience;

        /// <summary>
        /// Both flags are saved for PlayerMobile fleets only. While load mode is on and the
        /// centerpiece is not crippled, groups send their ships into the centerpiece each frame,
        /// and DeployDroneContents spawns nothing.
        /// </summary>
        public bool IsFleetConstructionPaused = false;
        public bool IsFleetInTransportLoadMode = false;

        /// <summary>
        /// Wrapper for the fleet's central squad. GetSquad can return null once that squad is gone,
        /// which the per-frame pass treats as a loss to repair, or else disbands the fleet. It is
        /// saved by its PrimaryKeyID.
        /// </summary>
        public SquadWrapper Centerpiece;
        public int TiedToKeybindIndexOneIndexed; //0 is not tied to any index
        /// <summary>
        /// UI-side flag. MarkAsSelected sets it so that the fleet's squads are selected once and
        /// repeat calls do nothing.
        /// </summary>
        public bool IsConsideredSelected_NonSim = false;
        /// <summary>
        /// Rebuilt each frame for PlayerMobile fleets from qualifying factories on the
        /// centerpiece's planet and its linked neighbours.
        /// </summary>
        public readonly List<SquadWrapper> SupportingFactoriesInRange = new List<SquadWrapper>();
        /// <summary>
        /// Scratch list shared by every fleet. It is cleared before and after each fill, so no
        /// entries carry over from one fleet to the next.
        /// </summary>
        private static List<SquadWrapper> workingFactoriesList = new List<SquadWrapper>();
        /// <summary>
        /// EXP that you have but have not yet spent.
        /// </summary>
        public int UnspentFleetEXP_MobileOnly;
        /// <summary>
        /// Rises by one with each level-up in the per-frame check. It is saved for the three player
        /// categories.
        /// </summary>
        public int UnspentFleetLevelUpPerkCount;

        public int WorkingUIOnly_PurposeInt = 0;

        /// <summary>
        /// Both are reset to 0 each frame for player fleets before the P1 loop. P1 raises
        /// OverridingMinSpeed to the highest Speed among types that supercharge fleet speed, and
        /// MaxMarkLevelOfAnyInFleet to the highest effective mark, which P2 then uses for cost
        /// discounts.
        /// </summary>
        public int OverridingMinSpeed = 0;
        public int MaxMarkLevelOfAnyInFleet = 0;

        /// <summary>
        /// Planet and PFaction are set only for PlayerPlanetaryCommand fleets, in Create or at load
        /// linkage; GetName and SerializeTo read Planet for that category. Formation is set for
        /// PlayerMobile fleets, which save it by internal name.
        /// </summary>
        public Planet Planet;
        public FleetFormationTypeData Formation;
        public PlanetFaction PFaction;

        /// <summary>
        /// Indexed by PlanetIndex. CalculatePresenceOnPlanets clears the entries below the first
        /// galaxy's planet count and sets one entry for each planet where the fleet has a squad.
        /// </summary>
        public bool[] IsPresentByPlanetIndex = new bool[1000];

        
        /// <summary>
        /// Selects every member squad that is not already selected and may be selected, walking all
        /// groups through DoForEntities. Once the flag is set, later calls return at once.
        /// </summary>
        public void MarkAsSelected()
        {
            if ( IsConsideredSelected_NonSim)
                return;
            IsConsideredSelected_NonSim = true;
            this.DoForEntities( delegate( GameEntity_Squad squad )
            {
                if (!squad.GetIsSelected())
                {
                    if ( squad.GetMayBeSelected() )
                        squad.Select( true );
                }
                return DelReturn.Continue;
            } );
        }
        
        /// <summary>
        /// Builds a fleet and registers it with the world. PlayerMobile, Drone and
        /// PlayerPlanetaryDefense fleets need a centerpiece: without one the method logs and
        /// returns null before any ID is taken. PlayerPlanetaryCommand fleets need a non-null
        /// PlanetFactionOrNull, because its Planet is read below.
        /// </summary>
        public static Fleet Create(FleetCategory Category, Faction Faction, PlanetFaction PlanetFactionOrNull, GameEntity_Squad CenterpieceOrNull)
        {
            switch ( Category )
            {
                case FleetCategory.PlayerMobile:
                case FleetCategory.Drone:
                case FleetCategory.PlayerPlanetaryDefense:
                    if ( CenterpieceOrNull == null )
                    {
                        ZenmevelDebugging.ZenmevelDebugLog( "Error!  could not create fleet of category " + Category + " because null centerpiece", Verbosity.DoNotShow );
                        return null;
                    }
                    break;
            }
            Fleet fleet = new Fleet();

            fleet.Category = Category;
            fleet.Faction = Faction;
            // The ID is taken and the fleet is added to the world list before category setup, so
            // the new fleet is already listed during the duplicate scan below.
            fleet.FleetID = World_AIW2.Instance.GetNextFleetPrimaryKeyID();
            World_AIW2.Instance.Fleets.Add(fleet);
            switch (Category)
            {
                case FleetCategory.PlayerPlanetaryCommand:
                    // The duplicate check only logs: a second command fleet for the same planet
                    // and faction is still created. The new fleet is in the list, but its Planet
                    // is still unset during the scan, so it does not match itself.
                    World_AIW2.Instance.DoForFleets( FleetStatus.AnyStatus, delegate( Fleet otherFleet )
                    {
                        if ( otherFleet.Category == FleetCategory.PlayerPlanetaryCommand )
                        {
                            if ( otherFleet.Planet == PlanetFactionOrNull.Planet && otherFleet.Faction == Faction )
                            {
                                ZenmevelDebugging.ZenmevelDebugLog( "Error!  Duplicate planet fleet " + otherFleet.FleetID + " and new fleet " + fleet.FleetID, Verbosity.DoNotShow );
                            }
                        }
                        return DelReturn.Continue;
                    } );
                    fleet.PFaction = PlanetFactionOrNull;
                    fleet.Planet = PlanetFactionOrNull.Planet;                    
                    break;
                case FleetCategory.PlayerMobile:
                    // Mobile fleets start with the table's default formation. SerializeTo writes
                    // Formation for this category, so the field is filled from the start.
                    fleet.Formation = FleetFormationTypeDataTable.Instance.DefaultRow;
                    break;
            }
            // The centerpiece also becomes an ordinary member of the group for its type, so it is
            // counted and iterated together with the other squads.
            if ( CenterpieceOrNull != null )
            {
                fleet.Centerpiece = SquadWrapper.Create( CenterpieceOrNull );
                fleet.AddSquadToMembership_AssumeNoDuplicates( CenterpieceOrNull );
            }
            return fleet;
        }

        /// <summary>
        /// Maps the stored one-based index for display. A value of 0 or less gives -1, 10 is shown
        /// as 0, and other values pass through unchanged, e.g. 3 stays 3.
        /// </summary>
        public int GetTiedToKeybindIndexForDisplay()
        {
            if (TiedToKeybindIndexOneIndexed <= 0)
                return -1; //panel is disabled

            if (TiedToKeybindIndexOneIndexed == 10)
                return 0;

            return TiedToKeybindIndexOneIndexed;
        }

        /// <summary>
        /// Refreshes per-planet presence for player-faction mobile and planetary fleets. The fleet
        /// records itself once in each such planet's PlayerFleetsAtPlanet_Prior list. Other
        /// categories and non-player factions return without touching the array.
        /// </summary>
        public void CalculatePresenceOnPlanets()
        {
            switch ( this.Category )
            {
                case FleetCategory.PlayerMobile:
                case FleetCategory.PlayerPlanetaryCommand:
                case FleetCategory.PlayerPlanetaryDefense:
                    break;
                default:
                    return; //actually not relevant outside these fleets
            }
            if ( this.Faction == null ||
                 this.Faction.Type != FactionType.Player )
                     return;

            // Only entries below the first galaxy's planet count are cleared; entries above it
            // keep their values.
            int planetCount = World_AIW2.Instance.Galaxies[0].Planets.Count;
            for ( int i = 0; i < planetCount; i++ )
                IsPresentByPlanetIndex[i] = false;
            DoForEntities(delegate (GameEntity_Squad ship)
             {
                 // The flag makes a fleet with many squads on one planet add itself to that
                 // planet's list only once per call.
                 if (!IsPresentByPlanetIndex[ship.Planet.PlanetIndex])
                 {
                     IsPresentByPlanetIndex[ship.Planet.PlanetIndex] = true;
                     ship.Planet.PlayerFleetsAtPlanet_Prior.Add(this);
                 }
                 return DelReturn.Continue;
             } );
        }

        /// <summary>
        /// Returns NameRaw when it is set. Otherwise it builds a name from the category and the
        /// centerpiece type and caches it in NameRaw. Drone fleets without a centerpiece squad,
        /// PlayerLoose fleets and other categories without one are not cached, so their names are
        /// rebuilt on every call.
        /// </summary>
        public string GetName()
        {
            if (NameRaw != null && NameRaw.Length > 0)
                return NameRaw;
            else
            {
                // The wrapper is read before the category switch, so every fleet reaching this
                // point needs a Centerpiece wrapper, even for categories such as PlayerLoose that
                // do not use the squad.
                GameEntity_Squad squad =Centerpiece.GetSquad();
                switch (Category)
                {
                    case FleetCategory.Drone:
                        if (squad == null)
                            return "Drones";
                        NameRaw = squad.TypeData.DisplayName + " Drones";
                        return NameRaw;
                    case FleetCategory.PlayerMobile:
                        if (squad == null)
                            NameRaw = "Combat Fleet " + FleetID;
                        else
                            NameRaw = squad.TypeData.DisplayName + " Fleet";
                        return NameRaw;
                    case FleetCategory.PlayerPlanetaryDefense:
                        if (squad == null)
                            NameRaw = "Defensive Fleet " + FleetID;
                        else
                            NameRaw = squad.TypeData.DisplayName + " Defenses";
                        return NameRaw;
                    case FleetCategory.PlayerPlanetaryCommand:
                        // Command fleets take their planet's name, e.g. a planet named X gives "X
                        // Cmd".
                        NameRaw = Planet.Name + " Cmd";
                        return NameRaw;
                    case FleetCategory.PlayerLoose:
                        return Faction == null ? "Loose" : Faction.GetDisplayName();
                    default:
                        if (squad == null)
                            return "Unnamed";
                        NameRaw = squad.TypeData.DisplayName;
                        return NameRaw;
                }
            }
        }

        /// <summary>
        /// Name fragment pools shared by all fleets and loaded from data on first use. A generated
        /// name is one entry from each pool joined with no space between them.
        /// </summary>
        public static List<string> FleetNames_Mobile_P1 = new List<string>();
        public static List<string> FleetNames_Mobile_P2 = new List<string>();
        /// <summary>
        /// Sets NameRaw from two random fragments plus a prefix or suffix that depends on the
        /// flagship type. The picks come from the context's random source, so naming follows the
        /// simulation's random stream.
        /// </summary>
        public void SetNameFromMobileNames(ZenmevelSimContext Context, SpecialEntityType SpecialType)
        {
            // A pool is loaded only while it is empty, so a directory that yields nothing is read
            // again on each call.
            if ( FleetNames_Mobile_P1.Count == 0 )
                ZenmevelXML.ImportIntoStringList_Directory( FleetNames_Mobile_P1, "FleetNames_Mobile_P1" ); 
            if ( FleetNames_Mobile_P2.Count == 0 )
                ZenmevelXML.ImportIntoStringList_Directory( FleetNames_Mobile_P2, "FleetNames_Mobile_P2" ); 

            // If either pool is still empty, the fallback uses the FleetID, e.g. a strike flagship
            // in fleet 7 becomes "Strike Fleet 7" and an unlisted type becomes "Fleet 7".
            if ( FleetNames_Mobile_P1.Count <= 0 || FleetNames_Mobile_P2.Count <= 0 )
            {
                //do a fallback, with fewer names
                switch ( SpecialType )
                {
                    case SpecialEntityType.BattlestationBasic: NameRaw = "Guard " + FleetID; break;
                    case SpecialEntityType.BattlestationCitadel: NameRaw = "Citadel " + FleetID; break;
                    case SpecialEntityType.MobileOfficerCombatFleetFlagship: NameRaw = "Officer Fleet " + FleetID; break;
                    case SpecialEntityType.MobileStrikeCombatFleetFlagship: NameRaw = "Strike Fleet " + FleetID; break;
                    case SpecialEntityType.MobileCustomStrikeCombatFleetFlagship: NameRaw = "Custom Strike Fleet " + FleetID; break;
                    case SpecialEntityType.MobileSupportFleetFlagship: NameRaw = "Support " + FleetID; break;
                    case SpecialEntityType.MobileLoneWolfFleetFlagship: NameRaw = "Lone Wolf " + FleetID; break;
                    default: NameRaw = "Fleet " + FleetID; break;
                }
            }
            else
            {
                // With fragments A and B the base name is AB. Battlestations add a suffix such as
                // " Guard", flagships add a prefix such as "Support ", and other types keep AB as
                // it is.
                NameRaw = FleetNames_Mobile_P1[Context.RandomToUse.Next(0,FleetNames_Mobile_P1.Count)] + FleetNames_Mobile_P2[Context.RandomToUse.Next(0,FleetNames_Mobile_P2.Count)];
                switch ( SpecialType )
                {
                    case SpecialEntityType.BattlestationBasic: NameRaw += " Guard"; break;
                    case SpecialEntityType.BattlestationCitadel: NameRaw += " Elite"; break;
                    case SpecialEntityType.MobileOfficerCombatFleetFlagship: NameRaw = "Officer " + NameRaw; break;
                    case SpecialEntityType.MobileStrikeCombatFleetFlagship: NameRaw = "Strike " + NameRaw; break;
                    case SpecialEntityType.MobileCustomStrikeCombatFleetFlagship: NameRaw = "Custom Strike " + NameRaw; break;
                    case SpecialEntityType.MobileSupportFleetFlagship: NameRaw = "Support " + NameRaw; break;
                    case SpecialEntityType.MobileLoneWolfFleetFlagship: NameRaw = "Lone " + NameRaw; break;
                }
            }
        }

        /// <summary>
        /// Writes the fleet in a fixed order that DeserializeFrom reads back field by field. Any
        /// field added, moved or made conditional on a category here must change there the same
        /// way, or every later read is misaligned. Faction and Centerpiece are written as keys, so
        /// both must be set.
        /// </summary>
        public void SerializeTo(ZenmevelSerializationBuffer Buffer)
        {
            Buffer.AddItem(FleetID);
            Buffer.AddItem(Faction.FactionIndex);
            Buffer.AddItem((int)Category);
            Buffer.AddItem(AddedMarkLevelsForFleet_FromEXP);
            Buffer.AddItem(AddedMarkLevelsForFleet_FromScience);
            Buffer.AddItem(HasBeenSetUp);
            Buffer.AddItem(Centerpiece.PrimaryKeyID);
            // The keybind index is written only for the three player categories, and NameRaw only
            // for mobile and defense fleets; the reader uses the same category rules to decide
            // what to read.
            switch (Category)
            {
                case FleetCategory.PlayerPlanetaryCommand: Buffer.AddItem(TiedToKeybindIndexOneIndexed); break;
                case FleetCategory.PlayerMobile: Buffer.AddItem(TiedToKeybindIndexOneIndexed); break;
                case FleetCategory.PlayerPlanetaryDefense: Buffer.AddItem(TiedToKeybindIndexOneIndexed); break;
            }
            switch (Category)
            {
                case FleetCategory.PlayerMobile: Buffer.AddItem(NameRaw); break;
                case FleetCategory.PlayerPlanetaryDefense: Buffer.AddItem(NameRaw); break;
            }
            // These three values are written for all three player categories. DeserializeFrom
            // reads each one only if the save is new enough to contain it.
            switch (Category)
            {
                case FleetCategory.PlayerMobile:
                    Buffer.AddItem(UnspentFleetEXP_MobileOnly);
                    Buffer.AddItem(UnspentFleetLevelUpPerkCount);
                    Buffer.AddItem(IsFleetFlagshipAllowedToUseMovementModes);
                    break;
                case FleetCategory.PlayerPlanetaryDefense:
                    Buffer.AddItem(UnspentFleetEXP_MobileOnly);
                    Buffer.AddItem(UnspentFleetLevelUpPerkCount);
                    Buffer.AddItem(IsFleetFlagshipAllowedToUseMovementModes);
                    break;
                case FleetCategory.PlayerPlanetaryCommand:
                    Buffer.AddItem(UnspentFleetEXP_MobileOnly);
                    Buffer.AddItem(UnspentFleetLevelUpPerkCount);
                    Buffer.AddItem(IsFleetFlagshipAllowedToUseMovementModes);
                    break;
            }

            // Formation and the two mode flags are written only for mobile fleets, and in this
            // order.
            switch (Category)
            {
                case FleetCategory.PlayerMobile:
                    FleetFormationTypeDataTable.Instance.SerializeByInternalName(Formation, Buffer);
                    Buffer.AddItem(IsFleetConstructionPaused);
                    Buffer.AddItem(IsFleetInTransportLoadMode);
                    break;
            }
            
            switch (Category)
            {
                case FleetCategory.PlayerPlanetaryCommand:
                    // Command fleets store their planet as an index, which is resolved after
                    // loading, once planets exist.
                    Buffer.AddItem(Planet.PlanetIndex);
                    break;
            }

            
            // The group count is written first, so the reader knows how many groups follow.
            Buffer.AddItem(MemberGroups.Count);
            for (int i = 0; i < MemberGroups.Count; i++)
                MemberGroups[i].SerializeTo(Buffer);
        }

        /// <summary>
        /// Reads fields in the order SerializeTo writes them. Faction and planet come back only as
        /// indices, and Centerpiece as a wrapper made from the saved key, so the fleet is
        /// incomplete until FinishPostFactionAndPlanetDeserializationLinkages runs. Fields a save
        /// may lack are read only when the save's version check passes, and are set to defaults
        /// otherwise.
        /// </summary>
        public static Fleet DeserializeFrom(ZenmevelDeserializationBuffer Buffer)
        {
            Fleet fleet = new Fleet();
            fleet.FleetID = Buffer.ReadInt32();
            fleet.loadingFactionIndex = Buffer.ReadInt32();
            fleet.Category = (FleetCategory)Buffer.ReadInt32();
            fleet.AddedMarkLevelsForFleet_FromEXP = Buffer.ReadInt32();
            // A save without the science field gives 0 extra science levels.
            if ( Buffer.FromGameVersion.GetGreaterThanOrEqualTo( 1, 5 ) )
                fleet.AddedMarkLevelsForFleet_FromScience = Buffer.ReadInt32();
            else
                fleet.AddedMarkLevelsForFleet_FromScience = 0;
            fleet.HasBeenSetUp = Buffer.ReadBool();
            fleet.Centerpiece = SquadWrapper.CreateDuringDeserialization( Buffer.ReadInt32() );
            switch (fleet.Category)
            {
                case FleetCategory.PlayerPlanetaryCommand: fleet.TiedToKeybindIndexOneIndexed = Buffer.ReadInt32(); break;
                    case FleetCategory.PlayerMobile: fleet.TiedToKeybindIndexOneIndexed = Buffer.ReadInt32(); break;
                case FleetCategory.PlayerPlanetaryDefense: fleet.TiedToKeybindIndexOneIndexed = Buffer.ReadInt32(); break;
            }
            // For command fleets the unspent EXP is read only from saves new enough to contain it.
            // Mobile and defense fleets always read NameRaw and the EXP together here.
            switch (fleet.Category)
            {
                case FleetCategory.PlayerMobile:
                    fleet.NameRaw = Buffer.ReadString();
                    fleet.UnspentFleetEXP_MobileOnly = Buffer.ReadInt32();
                    break;
                case FleetCategory.PlayerPlanetaryDefense:
                    fleet.NameRaw = Buffer.ReadString();
                    fleet.UnspentFleetEXP_MobileOnly = Buffer.ReadInt32();
                    break;
                case FleetCategory.PlayerPlanetaryCommand:
                    if ( Buffer.FromGameVersion.GetGreaterThanOrEqualTo( 0, 868 ) )
                        fleet.UnspentFleetEXP_MobileOnly = Buffer.ReadInt32();
                    break;
            }
            // The perk count is read only from saves that contain it; a missing movement-mode flag
            // loads as false.
            switch ( fleet.Category )
            {
                case FleetCategory.PlayerMobile:
                    if ( Buffer.FromGameVersion.GetGreaterThanOrEqualTo( 0, 868 ) )
                        fleet.UnspentFleetLevelUpPerkCount = Buffer.ReadInt32();

                    if ( Buffer.FromGameVersion.GetGreaterThanOrEqualTo( 0, 900 ) )
                        fleet.IsFleetFlagshipAllowedToUseMovementModes = Buffer.ReadBool();
                    else
                        fleet.IsFleetFlagshipAllowedToUseMovementModes = false;
                    break;
                case FleetCategory.PlayerPlanetaryDefense:
                    if ( Buffer.FromGameVersion.GetGreaterThanOrEqualTo( 0, 868 ) )
                        fleet.UnspentFleetLevelUpPerkCount = Buffer.ReadInt32();

                    if ( Buffer.FromGameVersion.GetGreaterThanOrEqualTo( 0, 900 ) )
                        fleet.IsFleetFlagshipAllowedToUseMovementModes = Buffer.ReadBool();
                    else
                        fleet.IsFleetFlagshipAllowedToUseMovementModes = false;
                    break;
                case FleetCategory.PlayerPlanetaryCommand:
                    if ( Buffer.FromGameVersion.GetGreaterThanOrEqualTo( 0, 868 ) )
                        fleet.UnspentFleetLevelUpPerkCount = Buffer.ReadInt32();

                    if ( Buffer.FromGameVersion.GetGreaterThanOrEqualTo( 0, 900 ) )
                        fleet.IsFleetFlagshipAllowedToUseMovementModes = Buffer.ReadBool();
                    else
                        fleet.IsFleetFlagshipAllowedToUseMovementModes = false;
                    break;
            }

            // Missing pause and load-mode flags default to false, so a loaded mobile fleet starts
            // out building and not in load mode.
            switch (fleet.Category)
            {
                case FleetCategory.PlayerMobile:
                    fleet.Formation = FleetFormationTypeDataTable.Instance.DeserializeByInternalName( Buffer, "FleetDeser" );
                    if ( Buffer.FromGameVersion.GetGreaterThanOrEqualTo( 0, 874 ) )
                        fleet.IsFleetConstructionPaused = Buffer.ReadBool();
                    else
                        fleet.IsFleetConstructionPaused = false;
                    if ( Buffer.FromGameVersion.GetGreaterThanOrEqualTo( 0, 878 ) )
                        fleet.IsFleetInTransportLoadMode = Buffer.ReadBool();
                    else
                        fleet.IsFleetInTransportLoadMode = false;
                    break;
            }

            switch (fleet.Category)
            {
                case FleetCategory.PlayerPlanetaryCommand: fleet.loadingPlanetIndex = Buffer.ReadInt32(); break;
            }
            
            // Each group is built with this fleet as its parent, because how the group reads its
            // own fields depends on the fleet's Category, which has already been read above.
            int numMembershipGroups = Buffer.ReadInt32();
            for (int i = 0; i < numMembershipGroups; i++)
                fleet.MemberGroups.Add(Membership.DeserializeFrom(fleet, Buffer));
                        return fleet;
        }

        /// <summary>
        /// Second load step, run once factions and planets exist. It resolves the saved faction
        /// index and, for command fleets, the planet and this faction's planet faction. If the
        /// command centerpiece no longer resolves, the planet's command station is adopted when it
        /// belongs to this fleet's planet faction; otherwise Centerpiece stays unresolved.
        /// </summary>
        public void FinishPostFactionAndPlanetDeserializationLinkages()
        {
            this.Faction = World_AIW2.Instance.Factions[this.loadingFactionIndex];
            switch (Category)
            {
                case FleetCategory.PlayerPlanetaryCommand:
                    this.Planet = World_AIW2.Instance.GetPlanetByIndex( this.loadingPlanetIndex );
                    this.PFaction = this.Planet.GetPlanetFactionForFaction( this.Faction );
                    if ( Centerpiece.GetSquad() == null ) //just in case it needs fixing up
                    {
                        GameEntity_Squad baseForCommand = this.Planet.GetCommandStationOrNull();
                        if ( baseForCommand != null && baseForCommand.PlanetFaction == this.PFaction )
                        {
                            Centerpiece = SquadWrapper.Create( baseForCommand );
                            if ( GameSettings.Current.GetBoolBySetting( "Debug_WriteFleetCenterpieceRepairsInLog" ) )
                                ZenmevelDebugging.ZenmevelDebugLog( "Recreated centerpiece link on PlayerPlanetaryCommand planet " + ( this.Planet == null ? "null" : this.Planet.Name ) + "  " + this.FleetID + " " + this.Faction.Type + " " + this.Faction.FactionIndex, Verbosity.ShowAsInfo );
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Rebuilds caps that are not saved, after loading. Groups of unbuildable types are dropped
        /// first. Command fleets and third-party seller fleets then reapply the centerpiece's
        /// always-granted templates, and drone fleets reapply its drone template. HasBeenSetUp is
        /// cleared just before each call, because the template method does nothing while it is
        /// true.
        /// </summary>
        public void FixUpShipCapsThatAreNotExplicitlySaved()
        {
            RemoveAnyEmptySlotsPresent();

            GameEntity_Squad centerpieceSquad = Centerpiece.GetSquad();
            switch ( this.Category )
            {
                case FleetCategory.PlayerPlanetaryCommand:
                    if ( centerpieceSquad != null )
                    {
                        this.HasBeenSetUp = false;
                        this.SetAllMembershipsUpFromDesignTemplates( null, FleetDesignLogic.Unused, centerpieceSquad.TypeData.FleetDesignTemplatesIAlwaysGrant, null );
                    }
                    break;
                // Drone fleets and the default case first try to recover a missing centerpiece
                // from their own members, because without a centerpiece squad there is no template
                // to reapply.
                case FleetCategory.Drone:
                    if ( centerpieceSquad == null )
                    {
                        this.RepairMissingCenterpieceFromMembershipContents();
                        centerpieceSquad = this.Centerpiece.GetSquad();
                    }
                    if ( centerpieceSquad != null )
                    {
                        this.HasBeenSetUp = false;
                        this.SetAllMembershipsUpFromDesignTemplates( centerpieceSquad.TypeData.FleetDesignTemplateIUseForDrones, FleetDesignLogic.Unused, null, null );
                    }
                    break;
                default:
                    if ( centerpieceSquad == null )
                    {
                        this.RepairMissingCenterpieceFromMembershipContents();
                        centerpieceSquad = this.Centerpiece.GetSquad();
                    }
                    if ( centerpieceSquad != null && centerpieceSquad.TypeData.SpecialType == SpecialEntityType.ThirdPartySellerToPlayers )
                    {
                        this.HasBeenSetUp = false;
                        this.SetAllMembershipsUpFromDesignTemplates( null, FleetDesignLogic.Unused, centerpieceSquad.TypeData.FleetDesignTemplatesIAlwaysGrant, null );
                    }
                    break;
            }
        }

        /// <summary>
        /// Empties each group's squad list and then the group list itself. The squads' own
        /// back-links and the world fleet list are left unchanged.
        /// </summary>
        public void Dismantle()
        {
            for (int i = 0; i < MemberGroups.Count; i++)
                MemberGroups[i].Dismantle();
            MemberGroups.Clear();
        }

        /// <summary>
        /// Calls the processor for each live squad in every group, skipping wrappers that no longer
        /// resolve. Break stops the whole walk, RemoveAndContinue drops that wrapper from its
        /// group, and any other value moves on.
        /// </summary>
        public void DoForEntities( GameEntity_Squad.ProcessorDelegate Processor )
        {
            if (Processor == null)
                return;
            Membership Mem;
            for (int i = 0; i < MemberGroups.Count; i++)
            {
                Mem = MemberGroups[i];
                for (int j = 0; j < Mem.Entities.Count; j++)
                {
                    GameEntity_Squad squad = Mem.Entities[j].GetSquad();
                    if (squad == null)
                        continue;
                    switch (Processor(squad))
                    {
                        case DelReturn.Break:
                            return;
                        case DelReturn.RemoveAndContinue:
                            // Stepping j back after a removal makes the loop revisit that index,
                            // which now holds the next wrapper, so no wrapper is skipped.
                            Mem.Entities.RemoveAt( j-- );
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// This uses the merged count (so if you have Fighter, Frigate, and Frigate then it only counts the 2 frigates as one line)
        /// </summary>
        /// <returns></returns>
        public int CalculateNumRealShipLines()
        {
            // Adds one for each group that uses a line slot. Groups of unbuildable types, fleet
            // leaders, drones and groups whose effective cap is 0 or less are not counted.
            int numUsed = 0;

            for ( int i = 0; i < MemberGroups.Count; i++ )
            {
                GameEntityTypeData typeData = MemberGroups[i].TypeData;
                if ( typeData.CannotActuallyBeBuilt )
                    continue;

                //if the numUsed doesn't count, because, say, the commander takes up a slot and then you have an officer for it, and once a squad is built they merge then you need to either remove these lines or make them count for 0
                if ( typeData.SpecialType.GetIsFleetLeader() )
                    continue;
                if ( typeData.SpecialType.GetIsDrone() )
                    continue;

                //if everything is set to a 0 cap like the Unit Manufacturer, then the whole line doesn't count
                if (MemberGroups[i].EffectiveSquadCap <= 0)
                    continue;
                numUsed++;
            }

            return numUsed;
        }

        /// <summary>
        /// Non-mobile categories get a fixed 999 slots. Other fleets get the balance limit minus
        /// the counted lines, floored at 0, e.g. with a limit of 12, 5 counted lines leave 7 and 13
        /// lines leave 0.
        /// </summary>
        public int CalculateRemainingShipLineSlotCount()
        {
            switch (Category)
            {
                case FleetCategory.PlayerPlanetaryDefense:
                case FleetCategory.PlayerPlanetaryCommand:
                case FleetCategory.PlayerLoose:
                case FleetCategory.Drone:
                case FleetCategory.NPC:
                    //player drone fleets and player planetary "fleets" are not limited to 100 lines
                    return 999;
                default:
                    //for player mobile fleets, the remaining unused count is what is relevant to them
                    int numRealLines = CalculateNumRealShipLines();
                    if (numRealLines >= ExternalConstants.Instance.Balance_MaxShipLinesPerFleet)
                        return 0;
                    else
                        return ExternalConstants.Instance.Balance_MaxShipLinesPerFleet - numRealLines;
            }
        }

        /// <summary>
        /// Matches on type alone and ignores the differentiator, so any group of that type counts.
        /// </summary>
        public bool DoesFleetContainShipLine_DoNotCareAboutDuplicates( GameEntityTypeData TypeDataToCheck )
        {
            for ( int i = 0; i < MemberGroups.Count; i++ )
            {
                if ( MemberGroups[i].TypeData == TypeDataToCheck )
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Only PlayerMobile fleets also compare the differentiator; other fleets fall back to a
        /// type-only match.
        /// </summary>
        public bool DoesFleetContainShipLine_WithUniqueIDForDuplicates( GameEntityTypeData TypeDataToCheck, int UniqueTypeDataDifferentiatorForDuplicates )
        {
            if ( Category != FleetCategory.PlayerMobile )
                return DoesFleetContainShipLine_DoNotCareAboutDuplicates( TypeDataToCheck );
            //player fleets are the only fleets that can have duplicate type datas, to allow for totally custom ships to get in there
            else
            {
                Fleet.Membership Mem;
                for ( int i = 0; i < MemberGroups.Count; i++ )
                {
                    Mem = MemberGroups[i];
                    if ( Mem.TypeData == TypeDataToCheck && Mem.UniqueTypeDataDifferentiatorForDuplicates == UniqueTypeDataDifferentiatorForDuplicates )
                        return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Puts a squad into the first group of its type, creating one with differentiator 0 if
        /// none exists. A null squad or type is logged and gives null. The group's add ignores
        /// squads it already holds and sets the squad's FleetMembership back-link.
        /// </summary>
        public Membership AddSquadToMembership_AssumeNoDuplicates( GameEntity_Squad SquadToAdd )
        {
            if ( SquadToAdd == null )
            {
                ZenmevelDebugging.ZenmevelDebugLogSingleLine("null SquadToAdd passed to AddSquadToMembership() for fleet: " + FleetID + " " + Category, Verbosity.ShowAsError);
                return null;
            }
            if ( SquadToAdd.TypeData == null )
            {
                ZenmevelDebugging.ZenmevelDebugLogSingleLine("null SquadToAdd.TypeData passed to AddSquadToMembership() for fleet: " + FleetID + " " + Category, Verbosity.ShowAsError);
                return null;
            }
            Membership membership = GetOrAddMembershipGroupBasedOnSquadType_AssumeNoDuplicates(SquadToAdd.TypeData);
            membership.AddEntityToFleetMembership( SquadToAdd );
            return membership;
        }
        /// <summary>
        /// Like the type-only add, but in PlayerMobile fleets it targets the group with this exact
        /// differentiator and creates that group if it is missing. Other categories ignore the
        /// differentiator.
        /// </summary>
        public Membership AddSquadToMembership_WithUniqueIDForDuplicates( GameEntity_Squad SquadToAdd, int UniqueTypeDataDifferentiatorForDuplicates )
        {
            if ( Category != FleetCategory.PlayerMobile )
                return AddSquadToMembership_AssumeNoDuplicates(SquadToAdd);
            if ( SquadToAdd == null )
            {
                ZenmevelDebugging.ZenmevelDebugLogSingleLine("null SquadToAdd passed to AddSquadToMembership() for fleet: " + FleetID + " " + Category, Verbosity.ShowAsError);
                return null;
            }
            if ( SquadToAdd.TypeData == null )
            {
                ZenmevelDebugging.ZenmevelDebugLogSingleLine("null SquadToAdd.TypeData passed to AddSquadToMembership() for fleet: " + FleetID + " " + Category, Verbosity.ShowAsError);
                return null;
            }
            Membership membership = GetOrAddMembershipGroupBasedOnSquadType_WithUniqueIDForDuplicates(SquadToAdd.TypeData, UniqueTypeDataDifferentiatorForDuplicates);
            membership.AddEntityToFleetMembership( SquadToAdd );
            return membership;
        }
        
        /// <summary>
        /// This function is a bit more oriented towards loading fleets.
        /// </summary>
        public Membership GetOrAddMembershipGroupBasedOnSquadType_AssumeNoDuplicates( GameEntityTypeData TypeData )
        {
            // Returns the first group whose type matches, whatever its differentiator. Only when
            // none exists is a new group appended, with differentiator 0 and an unset cap of -1.
            if ( TypeData == null )
            {
                ZenmevelDebugging.ZenmevelDebugLogSingleLine("null TypeData passed to GetOrAddMembershipGroupBasedOnSquadType() for fleet: " + FleetID + " " + Category, Verbosity.ShowAsError);
                return null;
            }

            for ( int i = 0; i < MemberGroups.Count; i++ )
            {
                Membership Mem = MemberGroups[i];
                if ( Mem.TypeData == TypeData )
                    return Mem;
            }
            Membership membership = new Membership(this, TypeData);
            membership.UniqueTypeDataDifferentiatorForDuplicates = 0;
            MemberGroups.Add( membership );
            return membership;
        }

        /// <summary>
        /// This function is a bit more oriented towards loading fleets.
        /// </summary>
        public Membership GetOrAddMembershipGroupBasedOnSquadType_AssumeNoDuplicates( GameEntityTypeData TypeData, int SquadCap)
        {
            if ( TypeData == null )
            {
                ZenmevelDebugging.ZenmevelDebugLogSingleLine("null TypeData passed to GetOrAddMembershipGroupBasedOnSquadType() for fleet: " + FleetID + " " + Category, Verbosity.ShowAsError);
                return null;
            }

            // An existing group is returned as it is, so SquadCap is applied only to a group
            // created here.
            for ( int i = 0; i < MemberGroups.Count; i++ )
            {
                Membership Mem = MemberGroups[i];
                if ( Mem.TypeData == TypeData )
                    return Mem;
            }
            Membership membership = new Membership(this, TypeData);
            membership.UniqueTypeDataDifferentiatorForDuplicates = 0;
            membership.ExplicitBaseSquadCap = SquadCap;
            MemberGroups.Add( membership );
            return membership;
        }

        /// <summary>
        /// This function is a bit more oriented towards loading fleets.
        /// </summary>
        public Membership GetOrAddMembershipGroupBasedOnSquadType_WithUniqueIDForDuplicates( GameEntityTypeData TypeData, int UniqueTypeDataDifferentiatorForDuplicates )
        {
            // Non-mobile fleets fall back to the type-only overload: the differentiator is dropped
            // and the first group of the type is returned or created.
            if (Category != FleetCategory.PlayerMobile)
                return GetOrAddMembershipGroupBasedOnSquadType_AssumeNoDuplicates(TypeData);
            //player fleets are the only fleets that can have duplicate type datas, to allow for totally custom ships to get in there

            if ( TypeData == null )
            {
                ZenmevelDebugging.ZenmevelDebugLogSingleLine("null TypeData passed to GetOrAddMembershipGroupBasedOnSquadType() for fleet: " + FleetID + " " + Category, Verbosity.ShowAsError);
                return null;
            }

            Fleet.Membership Mem;
            for ( int i = 0; i < MemberGroups.Count; i++ )
            {
                Mem = MemberGroups[i];
                if ( Mem.TypeData == TypeData && Mem.UniqueTypeDataDifferentiatorForDuplicates == UniqueTypeDataDifferentiatorForDuplicates )
                    return Mem;
            }
            Fleet.Membership membership = new Fleet.Membership(this, TypeData);
            membership.UniqueTypeDataDifferentiatorForDuplicates = UniqueTypeDataDifferentiatorForDuplicates;
            MemberGroups.Add( membership );
            return membership;
        }
        /// <summary>
        /// Unlike the overload without a cap, this one matches and assigns the differentiator for
        /// every category, not only PlayerMobile. As with the other variants, SquadCap is set only
        /// on a group this call creates.
        /// </summary>
        public Membership GetOrAddMembershipGroupBasedOnSquadType_WithUniqueIDForDuplicates( GameEntityTypeData TypeData,int UniqueTypeDataDifferentiatorForDuplicates, int SquadCap )
        {
            if ( TypeData == null )
            {
                ZenmevelDebugging.ZenmevelDebugLogSingleLine("null TypeData passed to GetOrAddMembershipGroupBasedOnSquadType() for fleet: " + FleetID + " " + Category, Verbosity.ShowAsError);
                return null;
            }

            Fleet.Membership Mem;
            for ( int i = 0; i < MemberGroups.Count; i++ )
            {
                Mem = MemberGroups[i];
                if ( Mem.TypeData == TypeData  && Mem.UniqueTypeDataDifferentiatorForDuplicates == UniqueTypeDataDifferentiatorForDuplicates)
                    return Mem;
            }
            Fleet.Membership membership = new Fleet.Membership(this, TypeData);
            membership.UniqueTypeDataDifferentiatorForDuplicates = UniqueTypeDataDifferentiatorForDuplicates;
            membership.ExplicitBaseSquadCap = SquadCap;
            MemberGroups.Add( membership );
            return membership;
        }

        /// <summary>
        /// Lookup without side effects. It returns null when no group of the type exists.
        /// </summary>
        public Membership GetButDoNotAddMembershipGroupBasedOnSquadType_AssumeNoDuplicates( GameEntityTypeData TypeData )
        {
            Fleet.Membership Mem;
            for ( int i = 0; i < MemberGroups.Count; i++ )
            {
                Mem = MemberGroups[i];
                if ( Mem.TypeData == TypeData )
                    return Mem;
            }
            return null;
        }

        /// <summary>
        /// PlayerMobile fleets match on type and differentiator; other fleets match on type alone.
        /// </summary>
        public Membership GetButDoNotAddMembershipGroupBasedOnSquadType_WithUniqueIDForDuplicates( GameEntityTypeData TypeData, int UniqueTypeDataDifferentiatorForDuplicates )
        {
            if (Category != FleetCategory.PlayerMobile)
                return GetButDoNotAddMembershipGroupBasedOnSquadType_AssumeNoDuplicates(TypeData);
            //player fleets are the only fleets that can have duplicate type datas, to allow for totally custom ships to get in there

            Fleet.Membership Mem;
            for ( int i = 0; i < MemberGroups.Count; i++ )
            {
                Mem = MemberGroups[i];
                if ( Mem.TypeData == TypeData && Mem.UniqueTypeDataDifferentiatorForDuplicates == UniqueTypeDataDifferentiatorForDuplicates )
                    return Mem;
            }
            return null;
        }
        /// <summary>
        /// Counts the groups of one type. The count is above 1 only in fleets that hold duplicate
        /// groups.
        /// </summary>
        public int GetCountOfMatchingMembershipGroupsBasedOnSquadType(GameEntityTypeData TypeData)
        {
            int count = 0;
            Fleet.Membership Mem;
            for ( int i = 0; i < MemberGroups.Count; i++ )
            {
                Mem = MemberGroups[i];
                if ( Mem.TypeData == TypeData )
                    count++;
            }
            return count;
        }
        /// <summary>
        /// Returns one more than the highest differentiator among groups of this type, or 0 when
        /// there are none. With groups at 0 and 2 it returns 3, so gaps are not reused.
        /// </summary>
        public int GetNextUniqueIntToUseOfMatchingMembershipGroupsBasedOnSquadType(GameEntityTypeData TypeData)
        {
            int currentHighest = -1;
            Fleet.Membership Mem;
            for ( int i = 0; i < MemberGroups.Count; i++ )
            {
                Mem = MemberGroups[i];
                if ( Mem.TypeData == TypeData )
                {
                    if ( Mem.UniqueTypeDataDifferentiatorForDuplicates > currentHighest )
                        currentHighest = Mem.UniqueTypeDataDifferentiatorForDuplicates;
                }
            }
            return currentHighest + 1;
        }

        /// <summary>
        /// Only PlayerMobile fleets are counted; other categories report 0. Each carried ship
        /// counts as itself plus its stacked extras.
        /// </summary>
        public int GetMobileFleetTransportContentsCount()
        {
            int count = 0;
            switch ( Category )
            {
                case FleetCategory.PlayerMobile:
                    for ( int i = 0; i < MemberGroups.Count; i++ )
                        count += MemberGroups[i].CalculateTransportedContentsCount();
                    break;
            }
            return count;
        }
        /// <summary>
        /// Cheaper than the count: it stops at the first group that carries anything.
        /// </summary>
        public bool GetHasAnyMobileFleetTransportContents()
        {
            switch ( Category )
            {
                case FleetCategory.PlayerMobile:
                    for ( int i = 0; i < MemberGroups.Count; i++ )
                    {
                        if ( MemberGroups[i].TransportContents.Count > 0 )
                            return true;
                    }
                    break;
            }
            return false;
        }
        
        /// <summary>
        /// Per group, strength per squad at the current mark times the number carried, e.g. 4
        /// carried ships at 25 give 100. Groups without mark stats are skipped.
        /// </summary>
        public int GetMobileFleetTransportContentsTotalStrength()
        {
            int count = 0;
            switch ( Category )
            {
                case FleetCategory.PlayerMobile:
                    Fleet.Membership Mem;
                    for ( int i = 0; i < MemberGroups.Count; i++ )
                    {
                        Mem = MemberGroups[i];
                        if ( Mem.TransportContents.Count > 0 && Mem.ForMark != null )
                            count += Mem.ForMark.StrengthPerSquad * Mem.CalculateTransportedContentsCount();
                    }
                    break;
            }
            return count;
        }

        /// <summary>
        /// Same walk as the strength total, but it uses each group's energy usage, which honours
        /// the OverridingEnergyUsage set in P2.
        /// </summary>
        public int GetMobileFleetTransportContentsEnergyCost()
        {
            int count = 0;
            switch ( Category )
            {
                case FleetCategory.PlayerMobile:
                    Fleet.Membership Mem;
                    for ( int i = 0; i < MemberGroups.Count; i++ )
                    {
                        Mem = MemberGroups[i];
                        if ( Mem.TransportContents.Count > 0 && Mem.ForMark != null )
                            count += Mem.GetEnergyUsage() * Mem.CalculateTransportedContentsCount();
                    }
                    break;
            }
            return count;
        }
        
        /// <summary>
        /// Drone fleets sum their groups' undeployed counts. Other fleets sum them too, but only
        /// while the centerpiece squad exists and has a drone template, and report 0 otherwise.
        /// </summary>
        public int GetDroneContentsCount()
        {
            int count = 0;
            switch ( Category )
            {
                case FleetCategory.Drone:
                    for ( int i = 0; i < MemberGroups.Count; i++ )
                        count += MemberGroups[i].NumberCreatedButNotDeployed;
                    break;
                default:
                    GameEntity_Squad squad = Centerpiece.GetSquad();
                    if ( squad == null || squad.TypeData.FleetDesignTemplateIUseForDrones == null )
                        return count;
                    for ( int i = 0; i < MemberGroups.Count; i++ )
                        count += MemberGroups[i].NumberCreatedButNotDeployed;
                    break;
            }
            return count;
        }
        /// <summary>
        /// Same rules as the count above, stopping at the first group with any undeployed unit.
        /// </summary>
        public bool GetHasAnyDroneContents()
        {
            switch ( Category )
            {
                case FleetCategory.Drone:
                    for ( int i = 0; i < MemberGroups.Count; i++ )
                    {
                        if ( MemberGroups[i].NumberCreatedButNotDeployed > 0 )
                            return true;
                    }
                    break;
                default:
                    GameEntity_Squad squad = Centerpiece.GetSquad();
                    if ( squad == null || squad.TypeData.FleetDesignTemplateIUseForDrones == null )
                        return false;
                    for ( int i = 0; i < MemberGroups.Count; i++ )
                    {
                        if ( MemberGroups[i].NumberCreatedButNotDeployed > 0 )
                            return true;
                    }
                    break;
            }
            return false;
        }

        /// <summary>
        /// Unlike the count methods, this checks neither Category nor the centerpiece. It sums the
        /// strength of undeployed units in every group that has mark stats.
        /// </summary>
        public int GetDroneContentsTotalStrength()
        {
            int count = 0;
            Fleet.Membership Mem;
            for ( int i = 0; i < MemberGroups.Count; i++ )
            {
                Mem = MemberGroups[i];
                if ( Mem.NumberCreatedButNotDeployed > 0 && Mem.ForMark != null )
                    count += Mem.ForMark.StrengthPerSquad * Mem.NumberCreatedButNotDeployed;
            }
            return count;
        }

        /// <summary>
        /// Turns each group's undeployed count into real units at the centerpiece's position, one
        /// spawn per loop pass, and sets each new unit to full attack. Nothing happens without a
        /// centerpiece squad or while the fleet is in transport load mode.
        /// </summary>
        public void DeployDroneContents( ZenmevelSimContext Context )
        {
            GameEntity_Squad centerpiece = Centerpiece.GetSquad();
            if ( centerpiece == null )
                return;
            if ( IsFleetInTransportLoadMode )
                return;
            for ( int i = 0; i < MemberGroups.Count; i++ )
            {
                Membership membership = MemberGroups[i];
                // A null spawn ends this group's loop and keeps the rest of its count for a later
                // call, so undeployed units are not lost.
                while ( membership.NumberCreatedButNotDeployed > 0 && membership.ForMark != null )
                {
                    // New units join the centerpiece's own fleet with this group's differentiator
                    // and start with the centerpiece's drone behaviour, before the line below
                    // switches them to full attack.
                    GameEntity_Squad newUnit = centerpiece.PlanetFaction.Faction.SpawnNewUnit( Context, centerpiece.Planet,
                                                                                    centerpiece.WorldLocation,
                                                                                    membership.TypeData, membership.EffectiveMark, centerpiece.FleetMembership.Fleet, membership.UniqueTypeDataDifferentiatorForDuplicates, centerpiece.TypeData.DroneStartingBehaviorType, centerpiece.Orders.BehaviorRelatedFactionIndex, centerpiece );
                    if ( newUnit == null )
                    {
                        //probably a ship limit kicked in
                        break;    
                    }
                    newUnit.GetEffectiveOrders().SetBehavior( EntityBehaviorType.Attacker_Full, -1 );
                    membership.NumberCreatedButNotDeployed--;
                }
            }
        }

        public void ResetAllExplictShipCapsForMemberships()
        {
            // Every group's cap goes back to unset (-1), and HasBeenSetUp is cleared so that the
            // next template pass fills the caps again.
            DoForMemberGroups( delegate( Fleet.Membership mem )
            {
                mem.ExplicitBaseSquadCap = -1;
                return DelReturn.Continue;
            } );
            HasBeenSetUp = false;
        }

        public void ClearAllMembershipsExceptForCenterpiece()
        {
            // Drops every group whose type is not a fleet leader, using the group walk's
            // RemoveAndContinue. The squads in those groups are not visited or changed.
            DoForMemberGroups( delegate( Fleet.Membership mem )
            {
                if ( !mem.TypeData.SpecialType.GetIsFleetLeader() )
                    return DelReturn.RemoveAndContinue;
                return DelReturn.Continue;
            } );
            HasBeenSetUp = false;
        }

        /// <summary>
        /// One-time template fill in three steps, in this order: the given single template, then
        /// one template drawn from the bag that TemplateLogicToChooseOneFrom selects, then every
        /// template in the list. HasBeenSetUp is set before any work, so an early return below
        /// still counts as done.
        /// </summary>
        public void SetAllMembershipsUpFromDesignTemplates( FleetDesignTemplate SingleTemplateToUse, FleetDesignLogic TemplateLogicToChooseOneFrom, List<FleetDesignTemplate> TemplatesToUseAllOf, ZenmevelSimContext ContextOrNull )
        {
            if ( HasBeenSetUp )
                return;
            HasBeenSetUp = true;

            if ( SingleTemplateToUse != null )
                InnerHelper_FillFromOneTemplate( SingleTemplateToUse, ContextOrNull );

            // Unused skips the draw, and a logic value with no matching bag draws nothing either.
            if ( TemplateLogicToChooseOneFrom != FleetDesignLogic.Unused )
            {
                ZenmevelRandomDrawBag<FleetDesignTemplate> templateBag = null;
                switch ( TemplateLogicToChooseOneFrom )
                {
                    case FleetDesignLogic.MobileCombatFleet: templateBag = FleetDesignTemplateTable.MobileCombatFleetTemplates; break;
                    case FleetDesignLogic.MobileSupportFleet: templateBag = FleetDesignTemplateTable.MobileSupportFleetTemplates; break;
                    case FleetDesignLogic.Planetary: templateBag = FleetDesignTemplateTable.PlanetaryTemplates; break;
                }
                if ( templateBag != null )
                {
                    // A draw needs the random source, so a null context logs and returns before
                    // the always-granted list is applied.
                    if ( ContextOrNull == null )
                    {
                        ZenmevelDebugging.ZenmevelDebugLogSingleLine( "null ContextOrNull passed with TemplateLogicToChooseOneFrom != FleetDesignLogic.Unused to SetAllMembershipsUpFromDesignTemplates for fleet: " + FleetID + " " + Category, Verbosity.ShowAsError );
                        return;
                    }
                    FleetDesignTemplate chosenTemplate = templateBag.PickRandomItemAndReplace( ContextOrNull.RandomToUse );
                    if ( chosenTemplate != null )
                        InnerHelper_FillFromOneTemplate( chosenTemplate, ContextOrNull );
                }
            }

            if ( TemplatesToUseAllOf != null )
            {
                for ( int i = 0; i < TemplatesToUseAllOf.Count; i++ )
                {
                    FleetDesignTemplate template = TemplatesToUseAllOf[i];
                    InnerHelper_FillFromOneTemplate( template, ContextOrNull );
                }
            }
        }

        /// <summary>
        /// Raises each listed type's cap to at least its MaxCap, and to at least 1, without
        /// creating duplicate groups; caps that are already higher are kept. It runs only for
        /// templates flagged IncludeFullCapOfEachType and has no one-time flag, so it can be called
        /// every frame.
        /// </summary>
        public void SetAllMembershipsUpFromDesignTemplate_FullCapOverwritingNotAdding_AssumeNoDuplicates( FleetDesignTemplate TemplateToUse, ZenmevelSimContext ContextOrNull )
        {
            if ( TemplateToUse == null || !TemplateToUse.IncludeFullCapOfEachType )
                return;
            // Exceptions are logged and caught, so a bad template ends this call's fill without
            // escaping into the caller. Thread aborts are caught without a log entry.
            try
            {
                InnerHelper_FillFromDrawBagType_FullCapOverwritingNotAdding_AssumeNoDuplicates( ContextOrNull, TemplateToUse.Strikecraft );
                InnerHelper_FillFromDrawBagType_FullCapOverwritingNotAdding_AssumeNoDuplicates( ContextOrNull, TemplateToUse.Frigates );
                InnerHelper_FillFromDrawBagType_FullCapOverwritingNotAdding_AssumeNoDuplicates( ContextOrNull, TemplateToUse.Turrets );
                InnerHelper_FillFromDrawBagType_FullCapOverwritingNotAdding_AssumeNoDuplicates( ContextOrNull, TemplateToUse.OtherDefenses );
                InnerHelper_FillFromDrawBagType_FullCapOverwritingNotAdding_AssumeNoDuplicates( ContextOrNull, TemplateToUse.Civilians );
            }
            catch ( System.Threading.ThreadAbortException )
            {
            }
            catch ( Exception e )
            {
                ZenmevelDebugging.ZenmevelDebugLog( "Ouch, an exception in InnerHelper_FillFromOneTemplate for fleet design! " + e, Verbosity.DoNotShow );
            }
        }

        /// <summary>
        /// Applies a template's five item categories in a fixed order, each through the draw-bag
        /// helper with the template's full-cap flag. An exception in one category skips the
        /// categories after it.
        /// </summary>
        private void InnerHelper_FillFromOneTemplate( FleetDesignTemplate TemplateToUse, ZenmevelSimContext ContextOrNull )
        {
            if ( TemplateToUse == null )
                return;
            try
            {
                InnerHelper_FillFromDrawBagType( ContextOrNull, TemplateToUse.Strikecraft, TemplateToUse.IncludeFullCapOfEachType );
                InnerHelper_FillFromDrawBagType( ContextOrNull, TemplateToUse.Frigates, TemplateToUse.IncludeFullCapOfEachType );
                InnerHelper_FillFromDrawBagType( ContextOrNull, TemplateToUse.Turrets, TemplateToUse.IncludeFullCapOfEachType );
                InnerHelper_FillFromDrawBagType( ContextOrNull, TemplateToUse.OtherDefenses, TemplateToUse.IncludeFullCapOfEachType );
                InnerHelper_FillFromDrawBagType( ContextOrNull, TemplateToUse.Civilians, TemplateToUse.IncludeFullCapOfEachType );
            }
            catch ( System.Threading.ThreadAbortException )
            {
            }
            catch ( Exception e )
            {
                ZenmevelDebugging.ZenmevelDebugLog( "Ouch, an exception in InnerHelper_FillFromOneTemplate for fleet design! " + e, Verbosity.DoNotShow );
            }
        }

        /// <summary>
        /// Adds caps for one item category. In full-cap mode every item type in the bag gets a
        /// group whose cap is raised to the item's MaxCap. Otherwise a random number of types is
        /// drawn, and each one adds a random cap on top of what its group already had.
        /// </summary>
        private void InnerHelper_FillFromDrawBagType( ZenmevelSimContext ContextOrNull, FleetItemCategory ItemCategory, bool IncludeFullCapOfEachType )
        {
            if ( ItemCategory == null )
                return;
            if ( !ItemCategory.DrawBag.GetHasItems() )
                return;

            if ( IncludeFullCapOfEachType )
            {
                for ( int i = 0; i < ItemCategory.DrawBag.InternalListSize; i++ )
                {
                    FleetItem item = ItemCategory.DrawBag.GetInternalListItemAtIndex( i );
                    if ( item.TypeData == null )
                    {
                        ZenmevelDebugging.ZenmevelDebugLogSingleLine( "null item.TypeData int InnerHelper_FillFromDrawBagType for fleet: " + FleetID + " " + Category + " ItemCategory.Category " + ItemCategory.Category, Verbosity.ShowAsError );
                        continue;
                    }
                    // When a group of the type already exists, the next differentiator is
                    // requested. In PlayerMobile fleets that creates a new duplicate group; other
                    // categories get the existing group back.
                    int existingCount = GetCountOfMatchingMembershipGroupsBasedOnSquadType( item.TypeData );
                    Membership mem = null;
                    if ( existingCount <= 0 )
                        mem = GetOrAddMembershipGroupBasedOnSquadType_AssumeNoDuplicates( item.TypeData );
                    else
                        mem = GetOrAddMembershipGroupBasedOnSquadType_WithUniqueIDForDuplicates( item.TypeData, GetNextUniqueIntToUseOfMatchingMembershipGroupsBasedOnSquadType( item.TypeData ) );
                    // Caps only rise: a group at 5 with MaxCap 3 stays at 5, and a MaxCap of 0
                    // still gives at least 1.
                    if ( mem.ExplicitBaseSquadCap < item.MaxCap )
                        mem.ExplicitBaseSquadCap = item.MaxCap;
                    if ( mem.ExplicitBaseSquadCap < 1 )
                        mem.ExplicitBaseSquadCap = 1;
                }
            }
            else
            {
                // Random mode needs the context's random source; without one the category is
                // skipped.
                if ( ContextOrNull == null )
                {
                    ZenmevelDebugging.ZenmevelDebugLogSingleLine( "null ContextOrNull passed without IncludeFullCapOfEachType to InnerHelper_FillFromDrawBagType for fleet: " + FleetID + " " + Category + " ItemCategory.Category " + ItemCategory.Category, Verbosity.ShowAsError );
                    return;
                }
                if ( ItemCategory.MaxTypes <= 0 )
                    return;

                // The type count is MaxTypes when MaxTypes is at or below MinTypes, e.g. Min 3 and
                // Max 2 give 2; otherwise it is a random value between MinTypes and MaxTypes.
                int typesRemaining = ItemCategory.MaxTypes <= ItemCategory.MinTypes ? ItemCategory.MaxTypes : ContextOrNull.RandomToUse.NextInclus( ItemCategory.MinTypes, ItemCategory.MaxTypes );
                ZenmevelRandomDrawBag<FleetItem> workingBag = new ZenmevelRandomDrawBag<FleetItem>();
                int squadCapAdded = 0;
                int attemptsRemaining = 1000;
                // Each outer pass refills the working copy, and each pick removes every matching
                // item, so a type is drawn at most once per pass. When the copy runs dry before
                // enough types are drawn, the next pass can draw the same types again. The counter
                // limits the loop to 1000 passes.
                while ( typesRemaining > 0 && attemptsRemaining-- > 0 )
                {
                    workingBag.Clear();
                    workingBag.CopyFrom( ItemCategory.DrawBag );
                    while ( typesRemaining > 0 && workingBag.GetHasItems() )
                    {
                        FleetItem item = workingBag.PickRandomItemAndReplace( ContextOrNull.RandomToUse );
                        workingBag.RemoveAnyItemsMatching( item );
                        // The cap is drawn like the type count: MinCap 2 with MaxCap 5 draws a
                        // value between them, while MinCap 3 with MaxCap 3 gives 3.
                        int capToAdd = item.MaxCap <= item.MinCap ? item.MaxCap : ContextOrNull.RandomToUse.NextInclus( item.MinCap, item.MaxCap );
                        if ( item.TypeData == null )
                        {
                            ZenmevelDebugging.ZenmevelDebugLogSingleLine( "null item.TypeData int InnerHelper_FillFromDrawBagType for fleet: " + FleetID + " " + Category + " ItemCategory.Category " + ItemCategory.Category, Verbosity.ShowAsError );
                            // A null type ends this pass; the outer loop then refills the copy and
                            // tries again until its attempts run out.
                            break;
                        }
                        int existingCount = GetCountOfMatchingMembershipGroupsBasedOnSquadType( item.TypeData );
                        Membership mem = null;
                        if ( existingCount <= 0 )
                            mem = GetOrAddMembershipGroupBasedOnSquadType_AssumeNoDuplicates( item.TypeData );
                        else
                            mem = GetOrAddMembershipGroupBasedOnSquadType_WithUniqueIDForDuplicates( item.TypeData, GetNextUniqueIntToUseOfMatchingMembershipGroupsBasedOnSquadType( item.TypeData ) );
                        // An unset cap of -1 is lifted to 0 before adding, so a fresh group given
                        // 3 ends at 3, not 2.
                        if ( mem.ExplicitBaseSquadCap < 0 )
                            mem.ExplicitBaseSquadCap = 0;
                        mem.ExplicitBaseSquadCap += capToAdd;
                        squadCapAdded += capToAdd;
                        typesRemaining--;
                    }
                }
                // A counter at 0 or below is logged as exhaustion, together with the bag size and
                // the total cap added.
                if ( attemptsRemaining <= 0 )
                    ZenmevelDebugging.ZenmevelDebugLog( "Exhausted all 1000 attempts for seeding a fleet, may want to look into this. ItemCategory.DrawBag.InternalListSize=" + ItemCategory.DrawBag.InternalListSize + "    squadCapAdded=" + squadCapAdded, Verbosity.ShowAsError );
            }
        }

        /// <summary>
        /// Full-cap fill that always uses the type-only lookup, so it never creates duplicate
        /// groups. Each item's group cap is raised to its MaxCap and to at least 1, and is never
        /// lowered.
        /// </summary>
        private void InnerHelper_FillFromDrawBagType_FullCapOverwritingNotAdding_AssumeNoDuplicates( ZenmevelSimContext ContextOrNull, FleetItemCategory ItemCategory )
        {
            if ( ItemCategory == null )
                return;
            for ( int i = 0; i < ItemCategory.DrawBag.InternalListSize; i++ )
            {
                FleetItem item = ItemCategory.DrawBag.GetInternalListItemAtIndex( i );
                if ( item.TypeData == null )
                {
                    ZenmevelDebugging.ZenmevelDebugLogSingleLine( "null item.TypeData int InnerHelper_FillFromDrawBagType for fleet: " + FleetID + " " + Category + " ItemCategory.Category " + ItemCategory.Category, Verbosity.ShowAsError );
                    continue;
                }
                Membership mem = GetOrAddMembershipGroupBasedOnSquadType_AssumeNoDuplicates( item.TypeData );
                if ( mem.ExplicitBaseSquadCap < item.MaxCap )
                    mem.ExplicitBaseSquadCap = item.MaxCap;
                if ( mem.ExplicitBaseSquadCap < 1 )
                    mem.ExplicitBaseSquadCap = 1;
            }
        }

        /// <summary>
        /// This is called on load, to repair stale links on non-removable centerpieces.
        /// </summary>
        public void RepairMissingCenterpieceFromMembershipContents()
        {
            // Adopts the first live member whose type suits the category as the new centerpiece,
            // then stops the walk. Drone fleets take any type with a drone template, mobile fleets
            // a flagship type, defense fleets a battlestation, and NPC fleets a seller or NPC
            // centerpiece. Squads flagged for removal this frame are skipped, and other categories
            // are left unchanged.
            DoForEntities( delegate( GameEntity_Squad ship )
            {
                if ( ship != null && ship.TypeData != null && !ship.ToBeRemovedAtEndOfThisFrame )
                {
                    switch ( this.Category )
                    {
                        case FleetCategory.Drone:
                            if ( ship.TypeData.FleetDesignTemplateIUseForDrones != null )
                            {
                                this.Centerpiece = SquadWrapper.Create( ship );
                                if ( GameSettings.Current.GetBoolBySetting( "Debug_WriteFleetCenterpieceRepairsInLog" ) )
                                    ZenmevelDebugging.ZenmevelDebugLog( "Had to repair the centerpiece for drone fleet with type " + ship.TypeData.InternalName + " (fleet " + FleetID + ")", Verbosity.ShowAsInfo );
                                return DelReturn.Break;
                            }
                            break;
                        case FleetCategory.PlayerMobile:
                            switch (ship.TypeData.SpecialType)
                            {
                                case SpecialEntityType.MobileOfficerCombatFleetFlagship:
                                case SpecialEntityType.MobileSupportFleetFlagship:
                                case SpecialEntityType.MobileLoneWolfFleetFlagship:
                                case SpecialEntityType.MobileStrikeCombatFleetFlagship:
                                case SpecialEntityType.MobileCustomStrikeCombatFleetFlagship:
                                    this.Centerpiece = SquadWrapper.Create( ship );
                                    if ( GameSettings.Current.GetBoolBySetting( "Debug_WriteFleetCenterpieceRepairsInLog" ) )
                                        ZenmevelDebugging.ZenmevelDebugLog( "Had to repair the centerpiece for PlayerMobile fleet with type " + ship.TypeData.InternalName + " (fleet " + FleetID + ")", Verbosity.ShowAsInfo );
                                    return DelReturn.Break;
                            }
                            break;
                        case FleetCategory.PlayerPlanetaryDefense:
                            switch ( ship.TypeData.SpecialType )
                            {
                                case SpecialEntityType.BattlestationBasic:
                                case SpecialEntityType.BattlestationCitadel:
                                    this.Centerpiece = SquadWrapper.Create( ship );
                                    if ( GameSettings.Current.GetBoolBySetting( "Debug_WriteFleetCenterpieceRepairsInLog" ) )
                                        ZenmevelDebugging.ZenmevelDebugLog( "Had to repair the centerpiece for PlayerPlanetaryDefense fleet with type " + ship.TypeData.InternalName + " (fleet " + FleetID + ")", Verbosity.ShowAsInfo );
                                    return DelReturn.Break;
                            }
                            break;
                        case FleetCategory.NPC:
                            switch ( ship.TypeData.SpecialType )
                            {
                                case SpecialEntityType.ThirdPartySellerToPlayers:
                                    this.Centerpiece = SquadWrapper.Create( ship );
                                    if ( GameSettings.Current.GetBoolBySetting( "Debug_WriteFleetCenterpieceRepairsInLog" ) )
                                        ZenmevelDebugging.ZenmevelDebugLog( "Had to repair the centerpiece for NPC trader fleet with type " + ship.TypeData.InternalName + " (fleet " + FleetID + ")", Verbosity.ShowAsInfo );
                                    return DelReturn.Break;
                                case SpecialEntityType.NPCFactionCenterpiece:
                                    this.Centerpiece = SquadWrapper.Create( ship );
                                    if ( GameSettings.Current.GetBoolBySetting( "Debug_WriteFleetCenterpieceRepairsInLog" ) )
                                        ZenmevelDebugging.ZenmevelDebugLog( "Had to repair the centerpiece for NPC general fleet with type " + ship.TypeData.InternalName + " (fleet " + FleetID + ")", Verbosity.ShowAsInfo );
                                    return DelReturn.Break;
                            }
                            break;
                    }
                }
                return DelReturn.Continue;
            } );
        }

        /// <summary>
        /// This will not delete it.  The ships will go into the Loose fleet.
        /// This is called when, say, switching planets because no command has spare ship cap.
        /// </summary>
        public void DumpFleetContentsIntoFactionLoose()
        {
            // Without a faction there is no loose fleet to receive the ships, so they are
            // destroyed instead.
            if ( Faction == null )
            {
                DestroyFleetContentsAndWriteLog();
                return;
            }
            // Each live squad moves to the loose fleet's group for its type, which also repoints
            // the squad's FleetMembership. Undeployed units are only logged and are lost with this
            // fleet.
            Fleet looseFleet = Faction.LooseFleet;
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("DumpFleetContentsIntoFactionLoose for category " + Category + " and fleet " + FleetID);
            DoForMemberGroups( delegate( Membership mem )
            {
                if ( mem.Entities.Count > 0 )
                {
                    builder.AppendLine( mem.Entities.Count + " entities moved to loose of type " + mem.TypeData.InternalName );
                    // Walking backward and then clearing leaves this fleet's groups empty; the
                    // group objects themselves stay in MemberGroups.
                    for ( int i = mem.Entities.Count-1; i >= 0; i-- )
                    {
                        GameEntity_Squad squad = mem.Entities[i].GetSquad();
                        if ( squad != null )
                            looseFleet.AddSquadToMembership_AssumeNoDuplicates( squad );
                    }
                    mem.Entities.Clear();
                }
                if ( mem.NumberCreatedButNotDeployed > 0 )
                    builder.AppendLine( mem.NumberCreatedButNotDeployed + " NumberCreatedButNotDeployed discarded of type " + mem.TypeData.InternalName );
                return DelReturn.Continue;
            } );
            // The fleet leaves the world list in every category, but drone fleets return before
            // the log entry is written.
            World_AIW2.Instance.Fleets.Remove( this );
            if ( this.Category == FleetCategory.Drone )
            {
                return;
            }
            ZenmevelDebugging.ZenmevelDebugLog(builder.ToString(), Verbosity.ShowAsInfo);
        }
        
        /// <summary>
        /// Kills all the entities, and writes a message to the log.
        /// This is called when, say, you leave a mobile combat fleet and it has no team leaders left.
        /// </summary>
        public void DestroyFleetContentsAndWriteLog()
        {
            // Squads are only flagged for removal at the end of the frame, not removed now. The
            // report is written at the DoNotShow level.
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("DestroyFleetContentsAndWriteLog for category " + Category + " and fleet " + FleetID);
            DoForMemberGroups( delegate( Membership mem )
            {
                if ( mem.Entities.Count > 0 )
                {
                    builder.AppendLine( mem.Entities.Count + " entities destroyed of type " + mem.TypeData.InternalName );
                    for ( int i = mem.Entities.Count-1; i >= 0; i-- )
                    {
                        GameEntity_Squad squad = mem.Entities[i].GetSquad();
                        if ( squad != null )
                            squad.ToBeRemovedAtEndOfThisFrame = true;
                    }
                    mem.Entities.Clear();
                }
                if ( mem.NumberCreatedButNotDeployed > 0 )
                    builder.AppendLine( mem.NumberCreatedButNotDeployed + " NumberCreatedButNotDeployed discarded of type " + mem.TypeData.InternalName );
                return DelReturn.Continue;
            } );
            World_AIW2.Instance.Fleets.Remove(this);
            ZenmevelDebugging.ZenmevelDebugLog( builder.ToString(), Verbosity.DoNotShow );
        }

        /// <summary>
        /// Kills all the entities, and writes nothing to the log.
        /// This is called when, say, you have a drone fleet where the centerpiece was destroyed. Since drones cannot directly be orderd, and can only be destroyed as a result, this happens sometimes and stress on the log seemed undesirable.
        /// </summary>
        public void DestroyFleetContentsSilent()
        {
            // Same flagging and removal from the world list as the logged variant, but with no
            // report.
            DoForMemberGroups( delegate( Membership mem )
            {
                if ( mem.Entities.Count > 0 )
                {
                    for ( int i = mem.Entities.Count-1; i >= 0; i-- )
                    {
                        GameEntity_Squad squad = mem.Entities[i].GetSquad();
                        if ( squad != null )
                            squad.ToBeRemovedAtEndOfThisFrame = true;
                    }
                    mem.Entities.Clear();
                }
                return DelReturn.Continue;
            } );
            World_AIW2.Instance.Fleets.Remove( this );
        }

        /// <summary>
        /// Exchanges two groups between their fleets. The parent links swap, each group leaves its
        /// list and is appended to the other fleet's list, and both get new differentiators so they
        /// do not clash with groups of the same type already there. Two groups from the same fleet
        /// both end up back in that fleet, moved to the end.
        /// </summary>
        public static void SwapMembershipWithAnotherfleet( Membership Mem1, Membership Mem2, int NewUniqueID1, int NewUniqueID2 )
        {
            Fleet fleet1 = Mem1.Fleet;
            Fleet fleet2 = Mem2.Fleet;
            Mem1.Fleet = fleet2;
            Mem2.Fleet = fleet1;
            fleet1.MemberGroups.Remove( Mem1 );
            fleet2.MemberGroups.Remove( Mem2 );
            fleet2.MemberGroups.Add( Mem1 );
            fleet1.MemberGroups.Add( Mem2 );
            Mem1.UniqueTypeDataDifferentiatorForDuplicates = NewUniqueID1;
            Mem2.UniqueTypeDataDifferentiatorForDuplicates = NewUniqueID2;

        }
        /// <summary>
        /// Moves one group to fleetWithEmptySlot, appending it there and giving it a new
        /// differentiator. The squads inside still point at the same group object, which now
        /// belongs to the new fleet.
        /// </summary>
        public static void TakeMembershipFromAnotherfleet( Fleet fleetWithEmptySlot, Membership MemToTake, int NewUniqueID )
        {
            Fleet fleet1 = MemToTake.Fleet;
            MemToTake.Fleet = fleetWithEmptySlot;
            fleet1.MemberGroups.Remove( MemToTake );
            fleetWithEmptySlot.MemberGroups.Add( MemToTake );
            MemToTake.UniqueTypeDataDifferentiatorForDuplicates = NewUniqueID;
        }

        /// <summary>
        /// Walks the groups in list order, skipping null entries. Break stops the walk;
        /// RemoveAndContinue removes the group and steps i back so the next group is not skipped.
        /// </summary>
        public void DoForMemberGroups( Membership.ProcessorDelegate Processor )
        {
            if (Processor == null)
                return;
            Membership Mem;
            for (int i = 0; i < MemberGroups.Count; i++)
            {
                Mem = MemberGroups[i];
                if ( Mem == null )
                    continue;
                switch (Processor(Mem))
                {
                    case DelReturn.Break:
                        return;
                    case DelReturn.RemoveAndContinue:
                        MemberGroups.RemoveAt( i-- );
                        break;
                }
            }
        }

        /// <summary>
        /// You should avoid calling this function, if you can avoid it. It's a big resource hit of finding a match when you already know the typedata.
        /// </summary>
        public ZenmevelRejectionReason GetCanBuildAnother( GameEntityTypeData TypeData, bool IncludeCrippledConsiderations, int OverridingCapToUse, ExtraFromStacks StackStyle )
        {
            // Asks the first group whose type matches, ignoring differentiators, and returns
            // FleetDoesNotContainThisType when no group matches.
            Fleet.Membership Mem;
            for (int i = 0; i < MemberGroups.Count; i++)
            {
                Mem = MemberGroups[i];
                if ( Mem.TypeData == TypeData )
                    return Mem.GetCanBuildAnother( IncludeCrippledConsiderations, OverridingCapToUse, StackStyle );
            }
            return ZenmevelRejectionReason.FleetDoesNotContainThisType;
        }

        #region EffectiveMoveSpeed / CalculateEffectiveFleetStrength
        /// <summary>
        /// Strength of what exists now: per group, live wrappers plus stacked extras, carried ships
        /// and undeployed units, times strength per squad. E.g. 3 wrappers, 2 extras and 1 carried
        /// at 10 give 60. An exception anywhere, such as a group without mark stats, ends the sum
        /// and returns what was added so far.
        /// </summary>
        public int CalculateEffectiveCurrentFleetStrength()
        {
            int count = 0;

            try
            {
                Fleet.Membership Mem;
                for ( int i = 0; i < MemberGroups.Count; i++ )
                {
                    Mem = MemberGroups[i];
                    if ( Mem == null )
                        continue;
                    if ( Mem.ForMark.StrengthPerSquad > 0 )
                        count += ( Mem.Entities.Count + Mem.ExtraShipsFromStacksInRawNotTransports + Mem.CalculateTransportedContentsCount() + Mem.NumberCreatedButNotDeployed ) * Mem.ForMark.StrengthPerSquad;
                }
            }
            catch
            {
            }
            return count;
        }
        /// <summary>
        /// Mobile and drone fleets measure strength against their full cap; other categories count
        /// only what has been built.
        /// </summary>
        public int CalculateEffectiveFullFleetStrength()
        {
            switch (Category)
            {
                case FleetCategory.PlayerMobile:
                case FleetCategory.Drone: return CalculateEffectiveFullFleetStrength_OutOfAbsoluteTotal();
                default: return CalculateEffectiveFullFleetStrength_OutOfConstructionApplied();
            }
        }
        /// <summary>
        /// Adds each group's full strength precomputed in P1 (cap times strength per squad).
        /// NaturalObject factions read the local-player UI figure instead. Groups at 0 or below,
        /// including an unset -1, add nothing.
        /// </summary>
        public int CalculateEffectiveFullFleetStrength_OutOfAbsoluteTotal()
        {
            bool forAIUBuildIcon = Faction.Type == FactionType.NaturalObject;
            int count = 0;
            Fleet.Membership Mem;
            for ( int i = 0; i < MemberGroups.Count; i++ )
            {
                Mem = MemberGroups[i];
                if ( Mem.EffectiveFullMembershipStrength > 0 )
                {
                    if ( forAIUBuildIcon ) //there isn't a per-frame recalc with this type of UI, so this ensures that the strength listed will account for AIU ship cap increases in a semi-reasonable way
                    {
                        count += Mem.LocalPlayerUIFullMembershipStrength;
                    }
                    else
                    {
                        count += Mem.EffectiveFullMembershipStrength;
                    }
                }
            }
            return count;
        }
        /// <summary>
        /// Counts built units only: wrappers with stacked extras, undeployed units and carried
        /// ships, each times strength per squad at the real mark, or at the UI mark for
        /// NaturalObject factions. E.g. 2 wrappers with 1 extra and 2 undeployed at 15 give 75.
        /// </summary>
        public int CalculateEffectiveFullFleetStrength_OutOfConstructionApplied()
        {
            bool forAIUBuildIcon = Faction.Type == FactionType.NaturalObject;
            int count = 0;
            Fleet.Membership Mem;
            for ( int i = 0; i < MemberGroups.Count; i++ )
            {
                Mem = MemberGroups[i];
                if ( forAIUBuildIcon ) //there isn't a per-frame recalc with this type of UI, so this ensures that the duration listed will account for AIU ship cap increases in a semi-reasonable way
                {
                    if ( Mem.Entities.Count > 0 )
                        count += ( Mem.Entities.Count + Mem.ExtraShipsFromStacksInRawNotTransports ) * Mem.LocalPlayerUIForMark.StrengthPerSquad;
                    if ( Mem.NumberCreatedButNotDeployed > 0 )
                        count += Mem.NumberCreatedButNotDeployed * Mem.LocalPlayerUIForMark.StrengthPerSquad;
                    if ( Mem.TransportContents != null && Mem.TransportContents.Count > 0 )
                        count += Mem.CalculateTransportedContentsCount() * Mem.LocalPlayerUIForMark.StrengthPerSquad;
                }
                else
                {
                    if ( Mem.Entities.Count > 0 )
                        count += (Mem.Entities.Count + Mem.ExtraShipsFromStacksInRawNotTransports) * Mem.ForMark.StrengthPerSquad;
                    if ( Mem.NumberCreatedButNotDeployed > 0 )
                        count += Mem.NumberCreatedButNotDeployed * Mem.ForMark.StrengthPerSquad;
                    if ( Mem.TransportContents != null && Mem.TransportContents.Count > 0 )
                        count += Mem.CalculateTransportedContentsCount() * Mem.ForMark.StrengthPerSquad;
                }
            }
            return count;
        }

        /// <summary>
        /// Mobile and drone fleets total their caps; other categories total what they actually
        /// hold.
        /// </summary>
        public int CalculateEffectiveTotalSquadCap()
        {
            switch (Category)
            {
                case FleetCategory.PlayerMobile:
                case FleetCategory.Drone: return CalculateEffectiveTotalSquadCap_OutOfAbsoluteTotal();
                default: return CalculateEffectiveTotalSquadCap_OutOfConstructionApplied();
            }
        }
        /// <summary>
        /// Uses each group's cap when it is positive. A group without one counts what it holds
        /// instead, so a group with no cap, 4 wrappers and 1 stacked extra adds 5.
        /// </summary>
        public int CalculateEffectiveTotalSquadCap_OutOfAbsoluteTotal()
        {
            int count = 0;
            Fleet.Membership Mem;
            for ( int i = 0; i < MemberGroups.Count; i++ )
            {
                Mem = MemberGroups[i];
                if ( Mem.EffectiveSquadCap > 0 )
                    count += Mem.EffectiveSquadCap;
                else if ( Mem.Entities.Count > 0 )
                    count += Mem.Entities.Count + Mem.ExtraShipsFromStacksInRawNotTransports;
            }
            return count;
        }
        /// <summary>
        /// Counts contents, not caps: wrappers, stacked extras, undeployed units and carried ships.
        /// </summary>
        public int CalculateEffectiveTotalSquadCap_OutOfConstructionApplied()
        {
            int count = 0;
            Fleet.Membership Mem;
            for ( int i = 0; i < MemberGroups.Count; i++ )
            {
                Mem = MemberGroups[i];

                count += Mem.Entities.Count + Mem.ExtraShipsFromStacksInRawNotTransports;
                count += Mem.NumberCreatedButNotDeployed;
                if ( Mem.TransportContents != null && Mem.TransportContents.Count > 0 )
                    count += Mem.CalculateTransportedContentsCount();
            }
            return count;
        }

        /// <summary>
        /// Counts live squads one by one, skipping wrappers that no longer resolve and squads lying
        /// as remains, and adds each squad's stacked extras plus the group's undeployed and carried
        /// counts. It reads the squads themselves rather than the cached extra count.
        /// </summary>
        public int CalculateEffectiveTotalSquadsPresent()
        {
            int count = 0;
            Fleet.Membership Mem;
            for ( int i = 0; i < MemberGroups.Count; i++ )
            {
                Mem = MemberGroups[i];

                GameEntity_Squad squad;
                for ( int j = 0; j < Mem.Entities.Count; j++ )
                {
                    squad = Mem.Entities[j].GetSquad();
                    if ( squad == null )
                        continue;
                    if ( squad.SecondsSpentAsRemains > 0 )
                        continue;
                    count++;
                    count += squad.ExtraStackedSquadsInThis;
                }
                count += Mem.NumberCreatedButNotDeployed;
                if ( Mem.TransportContents != null && Mem.TransportContents.Count > 0 )
                    count += Mem.CalculateTransportedContentsCount();
            }
            return count;
        }

        /// <summary>
        /// Mobile and drone fleets measure hull against their full cap; other categories measure
        /// what exists.
        /// </summary>
        public int CalculateEffectiveTotalSquadMaxHullPoints()
        {
            switch (Category)
            {
                case FleetCategory.PlayerMobile:
                case FleetCategory.Drone: return CalculateEffectiveTotalSquadMaxHullPoints_OutOfAbsoluteTotal();
                default: return CalculateEffectiveTotalSquadMaxHullPoints_OutOfConstructionApplied();
            }
        }
        /// <summary>
        /// Full hull pool by cap: cap times hull points at the current mark, or the held count when
        /// there is no cap. Groups without mark stats are skipped, and an exception in a group adds
        /// nothing for it.
        /// </summary>
        public int CalculateEffectiveTotalSquadMaxHullPoints_OutOfAbsoluteTotal()
        {
            int count = 0;
            Fleet.Membership Mem;
            for (int i = 0; i < MemberGroups.Count; i++)
            {
                Mem = MemberGroups[i];
                if ( Mem == null || Mem.ForMark == null )
                    continue;
                try
                {
                    if ( Mem.EffectiveSquadCap > 0 )
                        count += Mem.EffectiveSquadCap * Mem.ForMark.HullPoints;
                    else if ( Mem.Entities.Count > 0 )
                        count += (Mem.Entities.Count + Mem.ExtraShipsFromStacksInRawNotTransports) * Mem.ForMark.HullPoints;
                }
                catch
                {
                }
            }
            return count;
        }
        /// <summary>
        /// Hull pool of what exists: each live squad's hull points at its own mark times one plus
        /// its stacked extras, then undeployed units and each carried ship with its stack at the
        /// group's current mark.
        /// </summary>
        public int CalculateEffectiveTotalSquadMaxHullPoints_OutOfConstructionApplied()
        {
            int count = 0;
            Fleet.Membership Mem;
            for ( int i = 0; i < MemberGroups.Count; i++ )
            {
                Mem = MemberGroups[i];
                if ( Mem == null || Mem.ForMark == null )
                    continue;

                GameEntity_Squad squad;
                for ( int j = 0; j < Mem.Entities.Count; j++ )
                {
                    squad = Mem.Entities[j].GetSquad();
                    if ( squad == null || squad.DataForMark == null )
                        continue;
                    try
                    {
                        count += squad.DataForMark.HullPoints;
                        if ( squad.ExtraStackedSquadsInThis > 0 )
                            count += squad.DataForMark.HullPoints * squad.ExtraStackedSquadsInThis;
                    }
                    catch
                    {
                    }
                }
                if ( Mem.NumberCreatedButNotDeployed > 0 )
                {
                    try
                    {
                        count += Mem.NumberCreatedButNotDeployed * Mem.ForMark.HullPoints;
                    }
                    catch
                    {
                    }
                }
                if ( Mem.TransportContents != null && Mem.TransportContents.Count > 0 )
                {
                    TransportedShip transportedShip;
                    for (int j = 0; j < Mem.TransportContents.Count; j++)
                    {
                        transportedShip = Mem.TransportContents[j];
                        if ( transportedShip == null )
                            continue;
                        try
                        {
                            count += Mem.ForMark.HullPoints;
                            if ( transportedShip.ExtraShipsInStack > 0 )
                                count += Mem.ForMark.HullPoints * transportedShip.ExtraShipsInStack;
                        }
                        catch
                        {
                        }
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Current hull: live squads give their present hull points plus full points for each
        /// stacked extra, and undeployed units count in full. A carried ship counts full minus its
        /// loss, floored at 0, plus full for each stacked extra, e.g. full 100, 30 lost and 2
        /// extras give 70 + 200 = 270.
        /// </summary>
        public int CalculateEffectiveTotalSquadCurrentHullPoints()
        {
            int count = 0;
            Fleet.Membership Mem;
            for ( int i = 0; i < MemberGroups.Count; i++ )
            {
                Mem = MemberGroups[i];
                GameEntity_Squad squad;
                for ( int j = 0; j < Mem.Entities.Count; j++ )
                {
                    squad = Mem.Entities[j].GetSquad();
                    if ( squad == null )
                        continue;
                    count += squad.GetCurrentHullPoints();
                    if ( squad.ExtraStackedSquadsInThis > 0 )
                        count += squad.ExtraStackedSquadsInThis * squad.DataForMark.HullPoints;
                }
                if ( Mem.NumberCreatedButNotDeployed > 0 )
                    count += Mem.NumberCreatedButNotDeployed * Mem.ForMark.HullPoints;
                if ( Mem.TransportContents != null && Mem.TransportContents.Count > 0 )
                {
                    TransportedShip ship;
                    for (int right = 0; right < Mem.TransportContents.Count; right++)
                    {
                        ship = Mem.TransportContents[right];
                        if ( ship == null )
                            continue;
                        count += System.Math.Max( 0, Mem.ForMark.HullPoints - ship.HullPointsLost );
                        if ( ship.ExtraShipsInStack > 0 )
                            count += Mem.ForMark.HullPoints * ship.ExtraShipsInStack;
                    }
                }
            }
            return count;
        }
        #endregion

        /// <summary>
        /// Drops groups whose type cannot be built, walking backward so that removals do not shift
        /// entries not yet visited.
        /// </summary>
        public void RemoveAnyEmptySlotsPresent()
        {
            Membership Mem;
            for ( int i = MemberGroups.Count - 1; i >= 0; i-- )
            {
                Mem = MemberGroups[i];
                if ( Mem != null && Mem.TypeData != null && Mem.TypeData.CannotActuallyBeBuilt )
                    MemberGroups.RemoveAt( i );
            }
        }

        /// <summary> Personal data for this fleet member group </summary>
        public class Membership
        {
            /// <summary>
            /// Callback shape used by DoForMemberGroups.
            /// </summary>
            public delegate DelReturn ProcessorDelegate(Membership MemberGroup);

            /// <summary>
            /// Parent fleet. The swap and take methods reassign it when groups move between fleets,
            /// and its Category is read when saving, loading and applying cap rules.
            /// </summary>
            public Fleet Fleet;
            /// <summary>
            /// Tells apart several groups of one type in a PlayerMobile fleet. The first group uses
            /// 0, and the value is saved with the group.
            /// </summary>
            public int UniqueTypeDataDifferentiatorForDuplicates = 0;
            public readonly GameEntityTypeData TypeData;
            /// <summary>
            /// Mark stats at EffectiveMark, set by SetEffectiveMarkTo. It stays null until that
            /// runs, so callers check it before use.
            /// </summary>
            public GameEntityTypeData.MarkLevelStats ForMark;
            /// <summary>
            /// Parallel stats computed from the local player's mark levels, used for UI figures
            /// such as the strengths shown for NaturalObject factions.
            /// </summary>
            public GameEntityTypeData.MarkLevelStats LocalPlayerUIForMark;
            /// <summary>
            /// Base cap from templates or callers; -1 means unset. For most types P1 starts
            /// EffectiveSquadCap from it.
            /// </summary>
            public int ExplicitBaseSquadCap = -1;
            /// <summary>
            /// Recomputed every frame by P1 and also saved, so a loaded group carries its last
            /// values until the first frame runs.
            /// </summary>
            public int EffectiveMark = -1;
            public int EffectiveSquadCap = -1;
            public int EffectiveFullMembershipStrength = -1;
            /// <summary>
            /// UI counterparts of the effective values; they are recomputed by P1 and are not
            /// saved.
            /// </summary>
            public int LocalPlayerUIMark = -1;
            public int LocalPlayerUISquadCap = -1;
            public int LocalPlayerUIFullMembershipStrength = -1;
            /// <summary>
            /// Set by P1 for single-cap leaders, guard posts, lone golems and unbuildable types.
            /// While it is set, P1 skips the added-ship and mark cap bonuses.
            /// </summary>
            public bool NotAllowedToIncreaseCap = false;
            public FInt MetalSpentConstructingCurrentReplacement;
            public EntityBehaviorType BehaviorAfterRallyingToFleet = EntityBehaviorType.None;
            /// <summary>
            /// Units paid for but not yet spawned. DeployDroneContents spawns them one at a time,
            /// the over-cap trim in P1 consumes them first, and the count is saved for drone fleets
            /// only.
            /// </summary>
            public int NumberCreatedButNotDeployed;
            public bool HasAlreadyDoneCapDoubling = false;

            /// <summary>
            /// Wrappers for member squads. A wrapper may stop resolving to a squad, so readers call
            /// GetSquad and skip nulls.
            /// </summary>
            public readonly List<SquadWrapper> Entities = new List<SquadWrapper>();
            /// <summary>
            /// Ships carried inside the centerpiece. Each counts as one plus its ExtraShipsInStack,
            /// and the list is saved for PlayerMobile groups only.
            /// </summary>
            public readonly List<TransportedShip> TransportContents = new List<TransportedShip>();

            /// <summary>
            /// Reset to the type's base costs at the start of P2 each frame for player fleets and
            /// then discounted. A value of 0 makes the getters fall back to the type's own cost.
            /// </summary>
            public int OverridingMetalCost = 0;
            public int OverridingEnergyUsage = 0;

            public bool IsFleetMembershipConstructionPaused = false;

            /// <summary>
            /// Per-frame bonus ship count for command fleets. It is zeroed and refilled before P1,
            /// which adds it to the cap.
            /// </summary>
            internal int WorkingAddedShipCountFromWhateverSource = 0;

            /// <summary>
            /// This enables the squad selection panel to always show transported ships as individuals
            /// </summary>
            public int ExtraShipsFromStacksInRawNotTransports = 0;
            /// <summary>
            /// Used to rapidly cycle through the entity membership while selecting all, for a player mobile fleet only, 
            /// </summary>
            public List<GameEntity_Squad> NonSim_PlayerOnly_UnitStacking_WorkingSquadsOrNull = null;



            public Membership(Fleet ParentFleet, GameEntityTypeData TypeD)
            {
                this.Fleet = ParentFleet;
                this.TypeData = TypeD;
            }

            /// <summary>
            /// The type is saved by internal name, followed by the differentiator and the cap
            /// fields. The parent's Category decides which extra block follows, so reading needs
            /// the same Category. The final flag is written for every category.
            /// </summary>
            public void SerializeTo(ZenmevelSerializationBuffer Buffer)
            {
                GameEntityTypeDataTable.Instance.SerializeByInternalName(TypeData, Buffer);
                Buffer.AddItem( UniqueTypeDataDifferentiatorForDuplicates );
                Buffer.AddItem(ExplicitBaseSquadCap);
                Buffer.AddItem(EffectiveMark);
                Buffer.AddItem(EffectiveSquadCap);
                Buffer.AddItem(EffectiveFullMembershipStrength);
                switch (Fleet.Category)
                {
                    case FleetCategory.PlayerMobile:
                        Buffer.AddItem((int)BehaviorAfterRallyingToFleet);
                        Buffer.AddItem(MetalSpentConstructingCurrentReplacement);
                        Buffer.AddItem(IsFleetMembershipConstructionPaused);
                        Buffer.AddItem(HasAlreadyDoneCapDoubling);
                        Buffer.AddItem(TransportContents.Count);
                        for (int i = 0; i < TransportContents.Count; i++)
                            TransportContents[i].SerializeTo(Buffer);
                        break;
                    case FleetCategory.Drone:
                        Buffer.AddItem(MetalSpentConstructingCurrentReplacement);
                        Buffer.AddItem(NumberCreatedButNotDeployed);
                        break;
                }
                Buffer.AddItem(NotAllowedToIncreaseCap);
            }
            /// <summary>
            /// Mirror of SerializeTo. Fields a save may lack keep their defaults, e.g.
            /// differentiator 0 and NotAllowedToIncreaseCap false.
            /// </summary>
            public static Membership DeserializeFrom(Fleet ParentFleet, ZenmevelDeserializationBuffer Buffer)
            {
                GameEntityTypeData typeData = GameEntityTypeDataTable.Instance.DeserializeByInternalName(Buffer, "FleetMemDeser");
                Membership membership = new Membership(ParentFleet, typeData);
                if ( Buffer.FromGameVersion.GetGreaterThanOrEqualTo( 1, 6 ) )
                    membership.UniqueTypeDataDifferentiatorForDuplicates = Buffer.ReadInt32();
                membership.ExplicitBaseSquadCap = Buffer.ReadInt32();
                membership.EffectiveMark = Buffer.ReadInt32();
                membership.EffectiveSquadCap = Buffer.ReadInt32();
                membership.EffectiveFullMembershipStrength = Buffer.ReadInt32();
                switch (membership.Fleet.Category)
                {
                    case FleetCategory.PlayerMobile:
                        membership.BehaviorAfterRallyingToFleet = (EntityBehaviorType)Buffer.ReadInt32();
                        membership.MetalSpentConstructingCurrentReplacement = Buffer.ReadFInt();
                        if ( Buffer.FromGameVersion.GetGreaterThanOrEqualTo( 0, 874 ) )
                            membership.IsFleetMembershipConstructionPaused = Buffer.ReadBool();
                        else
                            membership.IsFleetMembershipConstructionPaused = false;
                        if ( Buffer.FromGameVersion.GetGreaterThanOrEqualTo( 1, 5 ) )
                            membership.HasAlreadyDoneCapDoubling = Buffer.ReadBool();
                        else
                            membership.HasAlreadyDoneCapDoubling = false;
                        int transportCount = Buffer.ReadInt32();
                        for (int i = 0; i < transportCount; i++)
                            membership.TransportContents.Add(TransportedShip.DeserializeFrom(Buffer));
                        break;
                    case FleetCategory.Drone:
                        membership.MetalSpentConstructingCurrentReplacement = Buffer.ReadFInt();
                        membership.NumberCreatedButNotDeployed = Buffer.ReadInt32();
                        break;
                }
                if ( Buffer.FromGameVersion.GetGreaterThanOrEqualTo( 0, 886 ) )
                    membership.NotAllowedToIncreaseCap = Buffer.ReadBool();
                return membership;
            }

            /// <summary>
            /// Clamps each requested mark into the type's range, from StartingMarkLevel up to
            /// MaxMarkLevel, then caches the stats for it. With a start of 1 and a maximum of 7, a
            /// request of 9 gives 7 and a request of 0 gives 1.
            /// </summary>
            protected void SetEffectiveMarkTo(int RealValue, int LocalPlayerUIValue)
            {
                //not sure why, but for debugging reasons it felt right to relocate this cap / bottom check code from out here to inside this function
                int val = RealValue;
                if (val > TypeData.MaxMarkLevel)
                    val = TypeData.MaxMarkLevel;
                if (val < TypeData.StartingMarkLevel.Ordinal)
                    val = TypeData.StartingMarkLevel.Ordinal;

                EffectiveMark = val;
                ForMark = TypeData.ForMark[EffectiveMark];

                val = LocalPlayerUIValue;
                if ( val > TypeData.MaxMarkLevel )
                    val = TypeData.MaxMarkLevel;
                if ( val < TypeData.StartingMarkLevel.Ordinal )
                    val = TypeData.StartingMarkLevel.Ordinal;

                LocalPlayerUIMark = val;
                LocalPlayerUIForMark = TypeData.ForMark[LocalPlayerUIMark];
            }
            /// <summary>
            /// Assumes that you've already checked the command ship itself for null,
            /// WIll return an impossibly high number if it's an enemy ship (so that things always build)
            /// will return 999 for some non-player, non-drone fleets
            /// </summary>
            public int GetRemainingCap(bool IncludeCrippledConsiderations, int OverridingCapToUse, ExtraFromStacks StackStyle)
            {
                // A crippled mobile centerpiece leaves no room at all, but only when the caller
                // asks for crippling to count.
                if ( IncludeCrippledConsiderations )
                {
                    switch ( Fleet.Category )
                    {
                        case FleetCategory.PlayerMobile:
                            GameEntity_Squad centerPiece = Fleet.Centerpiece.GetSquad();
                            if ( centerPiece != null )
                            {
                                if ( centerPiece.GetIsCrippled() )
                                    return 0;
                            }
                            break;
                    }
                }

                // A positive override replaces the effective cap; 0 or less means
                // EffectiveSquadCap is used. E.g. a cap of 10 with 7 present leaves 3.
                int cap = OverridingCapToUse > 0 ? OverridingCapToUse : EffectiveSquadCap;

                // Drone and NPC groups subtract their present count directly and skip the faction
                // and mark checks below.
                switch (Fleet.Category)
                {
                    case FleetCategory.Drone:
                        int currentCount2 = GetCountPresent(true, StackStyle);
                        return cap - currentCount2;
                        //special enough to Drone that it doesn't need to check the faction type again
                    case FleetCategory.NPC:
                        int currentCount = GetCountPresent(true, StackStyle);
                        return cap - currentCount;
                }

                //first, if it's an AI ship, they never have a ship cap
                if ( Fleet.Faction.Type == FactionType.AI || Fleet.Faction.Type == FactionType.SpecialFaction)
                {
                    // AI and special factions get a fixed 999 for ordinary types, while the leader
                    // and station types listed here still follow their cap.
                    switch ( TypeData.SpecialType )
                    {
                        case SpecialEntityType.Frigate:
                        case SpecialEntityType.MobileOfficerCombatFleetFlagship:
                        case SpecialEntityType.BattlestationBasic:
                        case SpecialEntityType.DroneGeneral:
                        case SpecialEntityType.LoneGolem:
                        case SpecialEntityType.ThirdPartySellerToPlayers:
                        case SpecialEntityType.NPCFactionCenterpiece:
                        case SpecialEntityType.BattlestationCitadel:
                        case SpecialEntityType.MobileSupportFleetFlagship:
                        case SpecialEntityType.MobileLoneWolfFleetFlagship:
                        case SpecialEntityType.MobileStrikeCombatFleetFlagship:
                        case SpecialEntityType.DroneFrigate:
                        case SpecialEntityType.MobileCustomStrikeCombatFleetFlagship:
                            break;
                        default:
                            return 999;
                    }
                }

                // Without mark stats the group reports no room.
                if ( this.ForMark == null )
                    return 0;

                int currentCount3 = GetCountPresent( true, StackStyle );
                return cap - currentCount3;
            }
            /// <summary>
            /// Used to figure out how much squad cap each fleet member counts for. this is handled separately from the members themselves to alleviate any pressure on list iteration while gameplay is executing
            /// Perf CarefulReview
            /// </summary>
            public int CalculateTransportedContentsCount()
            {
                // Each non-null carried ship adds one plus its stacked extras, e.g. two ships with
                // 0 and 3 extras give 5.
                if ( TransportContents.Count <= 0 )
                    return 0;
                int count = 0;
                TransportedShip ship;
                for ( int i = 0; i < TransportContents.Count; i++ )
                {
                    ship = TransportContents[i];
                    if ( ship == null )
                        continue;
                    count++;
                    count += ship.ExtraShipsInStack;
                }
                return count;
            }

            public ZenmevelRejectionReason GetCanBuildAnother(bool IncludeCrippledConsiderations, int OverridingCapToUse, ExtraFromStacks StackStyle)
            {
                // Checks run in order: mark stats, a galaxy-wide limit for player factions, the
                // cap, then energy. Unknown is the value returned when none of the checks rejects
                // the build.
                if ( ForMark == null)
                    return ZenmevelRejectionReason.ForMarkOfGameEntityTypeDataIsNull;
                
                //before everything else, check to make sure that the galaxy-wide count isn't breached
                if ( TypeData != null && TypeData.GalaxyWideCapForPlayersConstructing > 0 && Fleet.Faction.Type == FactionType.Player )
                {
                    // Counts the faction's squads of this exact type among those in the rollup. At
                    // or over the limit, building stops even if the fleet still has room.
                    int countOfExisting = 0;
                    Fleet.Faction.Entities.DoForEntities( EntityRollupType.HasGalaxyWideCapForPlayersConstructing, delegate ( GameEntity_Squad squad )
                    {
                        if ( squad.TypeData == this.TypeData )
                        {
                            countOfExisting++;
                        }
                        return DelReturn.Continue;
                    } );
                    if ( countOfExisting >= TypeData.GalaxyWideCapForPlayersConstructing )
                        return ZenmevelRejectionReason.GalaxyWideCapForPlayersHasBeenHit;
                }

                // With an override only the remaining room matters. Without one, a group with no
                // cap of its own is refused, with a different reason, before remaining room is
                // checked.
                if ( OverridingCapToUse > 0 )
                {
                    if ( GetRemainingCap( IncludeCrippledConsiderations, OverridingCapToUse, StackStyle ) <= 0 )
                        return ZenmevelRejectionReason.FactionDoesNotHaveEnoughCap;
                }
                else
                {
                    if ( EffectiveSquadCap <= 0 )
                        return ZenmevelRejectionReason.FactionDoesNotHaveCapForThisFleet;
                    if ( GetRemainingCap( IncludeCrippledConsiderations, -1, StackStyle ) <= 0 )
                        return ZenmevelRejectionReason.FactionDoesNotHaveEnoughCap;
                }
                // Energy blocks only for fleets tied to a planet faction, when the type's listed
                // energy exceeds the faction's net energy and the group's effective usage is above
                // 0.
                if ( this.Fleet.PFaction != null && TypeData.EnergyUsage > this.Fleet.PFaction.Faction.NetEnergy && 
                     this.GetEnergyUsage() > 0 ) //if GetEnergyUsage is 0, then it's not necessary to include it in the conditional
                    return ZenmevelRejectionReason.FactionDoesNotHaveEnoughEnergy;
                return ZenmevelRejectionReason.Unknown;
            }

            public void AddEntityToFleetMembership( GameEntity_Squad Entity )
            {
                // Matching on PrimaryKeyID makes repeated adds of the same squad do nothing. The
                // back-link is set only on a real add.
                for ( int i = 0; i < Entities.Count; i++ )
                    if ( Entities[i].PrimaryKeyID == Entity.PrimaryKeyID )
                        return;
                this.Entities.Add( SquadWrapper.Create( Entity ) );
                Entity.FleetMembership = this;
            }

            /// <summary>
            /// Drops the first wrapper with this key. The squad's FleetMembership is left as it is.
            /// </summary>
            public void RemoveEntity(GameEntity_Squad Entity)
            {
                for (int i = 0; i < Entities.Count; i++)
                    if (Entities[i].PrimaryKeyID == Entity.PrimaryKeyID)
                    {
                        Entities.RemoveAt(i);
                        return;
                    }
            }
            /// <summary>
            /// Empties the list without touching the squads' back-links, unlike Clear below.
            /// </summary>
            public void Dismantle()
            {
                Entities.Clear();
            }

            /// <summary>
            /// Unlinks only squads whose FleetMembership still points at this group, so a squad
            /// already moved to another group keeps its new link.
            /// </summary>
            public void Clear()
            {
                for (int i = 0; i < Entities.Count; i++)
                {
                    GameEntity_Squad actual = Entities[i].GetSquad();
                    if ( actual == null || actual.FleetMembership != this )
                        continue;
                    actual.FleetMembership = null;
                }
                Entities.Clear();
            }

            /// <summary>
            /// Counts what holds a cap slot: wrappers, positive undeployed units and carried ships,
            /// plus stacked extras as ExtrasCountType selects (none, the cached value, or a recount
            /// that is also cached). NPC groups under a third-party seller are counted through the
            /// planet's player fleet instead.
            /// </summary>
            public int GetCountPresent(bool IncludeNotDeployed, ExtraFromStacks ExtrasCountType)
            {
                switch ( Fleet.Category )
                {
                    case FleetCategory.NPC:
                        GameEntity_Squad potentialTraderCommand = Fleet.Centerpiece.GetSquad();
                        // NPC groups not led by a seller count their own wrappers, cached extras
                        // and undeployed units, and ignore ExtrasCountType.
                        if ( potentialTraderCommand == null || potentialTraderCommand.TypeData.SpecialType != SpecialEntityType.ThirdPartySellerToPlayers )
                            return Entities.Count + ExtraShipsFromStacksInRawNotTransports + ( NumberCreatedButNotDeployed > 0 ? NumberCreatedButNotDeployed : 0 );

                        //This enables colonies to count sellers as if their ship cap was the faction's ship cap (which, for AI and human colonies, as seems to usually be the case, is "infinite"). or at least defends against obnoxious swarms.
                        Planet planet = potentialTraderCommand.Planet;
                        // A missing planet or a missing player fleet gives a fixed high count; an
                        // uncontrolled or non-player planet gives 0.
                        if ( planet == null )
                            return 992;
                        PlanetFaction pFaction = planet.GetControllingPlanetFaction();
                        if ( pFaction == null )
                            return 0;
                        if ( pFaction.Faction.Type != FactionType.Player )
                            return 0;
                        Fleet realFleet = pFaction.FleetUsedAtPlanet;
                        if ( realFleet == null )
                            return 993;
                        // The count comes from the player fleet's group of this type, found by
                        // type alone, so a seller's room is measured against what that planet's
                        // player already holds.
                        Fleet.Membership membershipRestricted = realFleet.GetButDoNotAddMembershipGroupBasedOnSquadType_AssumeNoDuplicates( TypeData );
                        if ( membershipRestricted == null )
                            return 0;
                        int buggedCount = membershipRestricted.Entities.Count;
                        switch ( ExtrasCountType )
                        {
                            case ExtraFromStacks.DoNotInclude:
                                break;
                            case ExtraFromStacks.IncludePrecalc:
                                buggedCount += membershipRestricted.ExtraShipsFromStacksInRawNotTransports;
                                break;
                            case ExtraFromStacks.Recalculate:
                                membershipRestricted.ExtraShipsFromStacksInRawNotTransports = membershipRestricted.CalculateExtrasFromStacks();
                                buggedCount += membershipRestricted.ExtraShipsFromStacksInRawNotTransports;
                                break;
                        }
                        return buggedCount;
                }
                int totalCount = Entities.Count + ( NumberCreatedButNotDeployed > 0 ? NumberCreatedButNotDeployed : 0 ) + CalculateTransportedContentsCount();
                switch ( ExtrasCountType )
                {
                    case ExtraFromStacks.DoNotInclude: break;
                    case ExtraFromStacks.IncludePrecalc: totalCount += this.ExtraShipsFromStacksInRawNotTransports; break;
                    case ExtraFromStacks.Recalculate:
                        this.ExtraShipsFromStacksInRawNotTransports = CalculateExtrasFromStacks();
                        totalCount += ExtraShipsFromStacksInRawNotTransports;
                        break;
                }
                return totalCount;
            }

            /// <summary>
            /// Sums ExtraStackedSquadsInThis over the live squads. A wrapper that throws while
            /// resolving is treated as missing.
            /// </summary>
            public int CalculateExtrasFromStacks()
            {
                int extraCount = 0;
                for ( int i = 0; i < Entities.Count; i++ )
                {
                    GameEntity_Squad squad = null;
                    try
                    {
                        squad = Entities[i].GetSquad();
                    }
                    catch
                    {
                    }
                    if ( squad != null )
                        extraCount += squad.ExtraStackedSquadsInThis;
                }
                return extraCount;
            }
            /// <summary>
            /// Returns the metal cost to build one of these after any explicit overrides and the like have been applied.
            /// This is the full cost, and will not count any missing metal from the currently-paused unit.
            /// </summary>
            public int GetMetalCost()
            {
                // For player fleets P2 refreshes the override each frame, so there this returns
                // the discounted cost.
                if ( OverridingMetalCost > 0 )
                    return OverridingMetalCost;
                else
                    return TypeData.MetalCost;
            }

            /// <summary>
            /// Returns the energy cost to build one of these after any explicit overrides and the like have been applied.
            /// </summary>
            public int GetEnergyUsage()
            {
                if ( OverridingEnergyUsage > 0 )
                    return OverridingEnergyUsage;
                else
                    return TypeData.EnergyUsage;
            }

            /// <summary>
            /// Estimates the strength gained from the next global mark of this line, as the local
            /// player sees it: the cap scaled by the next mark's multiplier times its strength,
            /// minus the current cap times the current strength. E.g. cap 10, multiplier 1.5,
            /// strength 20 then 30 gives 15 × 30 − 10 × 20 = 250.
            /// </summary>
            public FInt GetStrengthIncreaseFromLevelUp()
            {
                //this actually generally only applies to mobile combat fleets though
                Faction playerFaction = World_AIW2.Instance.GetLocalPlayerFaction();
                int newMark = playerFaction.GetGlobalMarkLevelForShipLine( TypeData );
                GameEntityTypeData.MarkLevelStats oldStats = TypeData.MarkStatsFor( newMark );
                GameEntityTypeData.MarkLevelStats newStats = TypeData.MarkStatsFor( newMark + 1 );
                int newSquadCap = ( EffectiveSquadCap * newStats.MarkLevel.SquadCapMultiplier ).GetNearestIntPreferringHigher();
                int oldStrength = EffectiveSquadCap * oldStats.StrengthPerSquad;
                int newStrength = newSquadCap * newStats.StrengthPerSquad;
                return newStrength - oldStrength;
            }
            /// <summary>
            /// First of three per-frame calculation functions that are called by the fleet to figure out rolldowns.
            /// This function does the actual sim logic behind determining plain previously-unspent exp, before returning the spent exp
            /// </summary>
            public void PerFrame_CalculateEffectiveFleetData_P1( int MinMarkLevelFromFleet, GameEntity_Squad CenterpieceOfFleet, Faction LocalPlayerFactionForUICalculations, ZenmevelSimContext Context  )
            {
                // The mark is the faction's global level for this line, plus fleet EXP levels if
                // the type takes them, plus science levels, and no lower than the minimum passed
                // in. E.g. global 2, EXP 1 and science 1 give 4 before clamping. The UI value
                // repeats this with the local player's global level.
                SetEffectiveMarkTo( Math.Max(MinMarkLevelFromFleet, Fleet.Faction.GetGlobalMarkLevelForShipLine( TypeData ) + ( TypeData.IsUpgradedViaFleetEXP ? Fleet.AddedMarkLevelsForFleet_FromEXP : 0 )+Fleet.AddedMarkLevelsForFleet_FromScience),
                                    Math.Max(MinMarkLevelFromFleet, LocalPlayerFactionForUICalculations.GetGlobalMarkLevelForShipLine(TypeData) + (TypeData.IsUpgradedViaFleetEXP ? Fleet.AddedMarkLevelsForFleet_FromEXP : 0) + Fleet.AddedMarkLevelsForFleet_FromScience));
                
                // Leader and station types are fixed at a cap of one and locked against bonuses.
                // Guard posts and lone golems keep their explicit cap but are locked. All other
                // types start from the explicit cap, which may still be -1.
                switch (TypeData.SpecialType)
                {
                    case SpecialEntityType.AIKingCommandStation:
                    case SpecialEntityType.AIKingMobile:
                    case SpecialEntityType.HumanHomeCommand:
                    case SpecialEntityType.NormalHumanCommandStation:
                    case SpecialEntityType.MobileOfficerCombatFleetFlagship:
                    case SpecialEntityType.BattlestationBasic:
                    case SpecialEntityType.AICommandStationOriginal:
                    case SpecialEntityType.BattlestationCitadel:
                    case SpecialEntityType.MobileSupportFleetFlagship:
                    case SpecialEntityType.MobileLoneWolfFleetFlagship:
                    case SpecialEntityType.AICommandStationReconquest:
                    case SpecialEntityType.MobileStrikeCombatFleetFlagship:
                    case SpecialEntityType.MobileCustomStrikeCombatFleetFlagship:
                        EffectiveSquadCap = 1;
                        LocalPlayerUISquadCap = 1;
                        NotAllowedToIncreaseCap = true;
                        break;
                    case SpecialEntityType.GuardPost:
                    case SpecialEntityType.LoneGolem:
                        NotAllowedToIncreaseCap = true;
                        EffectiveSquadCap = ExplicitBaseSquadCap;
                        LocalPlayerUISquadCap = ExplicitBaseSquadCap;
                        break;
                    default:
                        EffectiveSquadCap = ExplicitBaseSquadCap;
                        LocalPlayerUISquadCap = ExplicitBaseSquadCap;
                        break;
                }

                // Unbuildable types end at a cap of 0 and locked, whatever the switch set, and
                // this also wipes their explicit cap.
                if ( TypeData.CannotActuallyBeBuilt )
                {
                    NotAllowedToIncreaseCap = true;
                    ExplicitBaseSquadCap = 0;
                    EffectiveSquadCap = 0;
                    LocalPlayerUISquadCap = 0;
                }

                // Player bonuses apply in order and only to caps of at least 1: the frigate
                // multiplier, then, for unlocked non-drone types, the added count, the mark
                // multiplier, and the strikecraft and turret multipliers. E.g. explicit 4 with 2
                // added gives 6, and a mark multiplier of 1.5 makes that 9. The UI cap gets the
                // same steps except the turret one.
                if (Fleet.Faction.Type == FactionType.Player)
                {
                    switch (TypeData.SpecialType)
                    {
                        case SpecialEntityType.DroneGeneral:
                        case SpecialEntityType.DroneFrigate: break;
                        case SpecialEntityType.Frigate:
                            if (EffectiveSquadCap >= 1 && !TypeData.IsDisallowedFromGettingAnyShipCapBonusesWhenInFleets)
                            {
                                if (World_AIW2.Instance.Player_CurrentShipCapMultiplierFrigate > FInt.One)
                                    EffectiveSquadCap = (EffectiveSquadCap * World_AIW2.Instance.Player_CurrentShipCapMultiplierFrigate).GetNearestIntPreferringHigher();
                            }
                            if (LocalPlayerUISquadCap >= 1 && !TypeData.IsDisallowedFromGettingAnyShipCapBonusesWhenInFleets)
                            {
                                if (World_AIW2.Instance.Player_CurrentShipCapMultiplierFrigate > FInt.One)
                                    LocalPlayerUISquadCap = (LocalPlayerUISquadCap * World_AIW2.Instance.Player_CurrentShipCapMultiplierFrigate).GetNearestIntPreferringHigher();
                            }
                            break;
                    }

                    if ( !TypeData.SpecialType.GetIsDrone() && !NotAllowedToIncreaseCap && !TypeData.IsDisallowedFromGettingAnyShipCapBonusesWhenInFleets )
                    {
                        // Added ships first lift a cap of -1 to 0, so a group with no explicit cap
                        // and 3 added ships ends at 3.
                        if ( WorkingAddedShipCountFromWhateverSource > 0 )
                        {
                            if ( EffectiveSquadCap < 0 )
                                EffectiveSquadCap = 0;
                            EffectiveSquadCap += WorkingAddedShipCountFromWhateverSource;
                            if ( LocalPlayerUISquadCap < 0 )
                                LocalPlayerUISquadCap = 0;
                            LocalPlayerUISquadCap += WorkingAddedShipCountFromWhateverSource;
                        }

                        if ( EffectiveSquadCap >= 1 && !TypeData.IsDisallowedFromGettingAnyShipCapBonusesWhenInFleets )
                        {
                            if ( ForMark.MarkLevel.SquadCapMultiplier > FInt.One )
                                EffectiveSquadCap = ( EffectiveSquadCap * ForMark.MarkLevel.SquadCapMultiplier ).GetNearestIntPreferringHigher();
                            if ( TypeData.IsStrikecraft && World_AIW2.Instance.Player_CurrentShipCapMultiplierStrikeCraft > FInt.One )
                            {
                                EffectiveSquadCap = ( EffectiveSquadCap * World_AIW2.Instance.Player_CurrentShipCapMultiplierStrikeCraft ).GetNearestIntPreferringHigher();
                            }
                            if ( TypeData.IsTurret && World_AIW2.Instance.Player_CurrentShipCapMultiplierTurret > FInt.One )
                            {
                                EffectiveSquadCap = ( EffectiveSquadCap * World_AIW2.Instance.Player_CurrentShipCapMultiplierTurret ).GetNearestIntPreferringHigher();
                            }
                        }
                        if ( LocalPlayerUISquadCap >= 1 && !TypeData.IsDisallowedFromGettingAnyShipCapBonusesWhenInFleets )
                        {
                            if ( LocalPlayerUIForMark.MarkLevel.SquadCapMultiplier > FInt.One )
                                LocalPlayerUISquadCap = ( LocalPlayerUISquadCap * LocalPlayerUIForMark.MarkLevel.SquadCapMultiplier ).GetNearestIntPreferringHigher();
                            if ( TypeData.IsStrikecraft && World_AIW2.Instance.Player_CurrentShipCapMultiplierStrikeCraft > FInt.One )
                            {
                                LocalPlayerUISquadCap = ( LocalPlayerUISquadCap * World_AIW2.Instance.Player_CurrentShipCapMultiplierStrikeCraft ).GetNearestIntPreferringHigher();
                            }
                        }
                    }
                }
                else if (Fleet.Faction.Type == FactionType.NaturalObject)
                {
                    // NaturalObject factions change only the UI cap, with the same steps as the
                    // player UI path; their real cap stays at its base.
                    switch ( TypeData.SpecialType )
                    {
                        case SpecialEntityType.Frigate:
                            if ( LocalPlayerUISquadCap >= 1 && !TypeData.IsDisallowedFromGettingAnyShipCapBonusesWhenInFleets )
                            {
                                if ( World_AIW2.Instance.Player_CurrentShipCapMultiplierFrigate > FInt.One )
                                    LocalPlayerUISquadCap = ( LocalPlayerUISquadCap * World_AIW2.Instance.Player_CurrentShipCapMultiplierFrigate ).GetNearestIntPreferringHigher();
                            }
                            break;
                    }

                    if ( !TypeData.SpecialType.GetIsDrone() && !NotAllowedToIncreaseCap && !TypeData.IsDisallowedFromGettingAnyShipCapBonusesWhenInFleets )
                    {
                        if ( WorkingAddedShipCountFromWhateverSource > 0 )
                        {
                            if ( LocalPlayerUISquadCap < 0 )
                                LocalPlayerUISquadCap = 0;
                            LocalPlayerUISquadCap += WorkingAddedShipCountFromWhateverSource;
                        }

                        if ( LocalPlayerUISquadCap >= 1 && !TypeData.IsDisallowedFromGettingAnyShipCapBonusesWhenInFleets )
                        {
                            if ( LocalPlayerUIForMark.MarkLevel.SquadCapMultiplier > FInt.One )
                                LocalPlayerUISquadCap = ( LocalPlayerUISquadCap * LocalPlayerUIForMark.MarkLevel.SquadCapMultiplier ).GetNearestIntPreferringHigher();
                            if ( TypeData.IsStrikecraft && World_AIW2.Instance.Player_CurrentShipCapMultiplierStrikeCraft > FInt.One )
                            {
                                LocalPlayerUISquadCap = ( LocalPlayerUISquadCap * World_AIW2.Instance.Player_CurrentShipCapMultiplierStrikeCraft ).GetNearestIntPreferringHigher();
                            }
                        }
                    }
                }

                // Drone types in a fleet scale by the centerpiece's drone multipliers, one for
                // frigates and one for other types, when those are above zero; e.g. 4 with a
                // multiplier of 2.5 gives 10.
                if ( CenterpieceOfFleet != null && !TypeData.IsDisallowedFromGettingAnyShipCapBonusesWhenInFleets )
                {
                    switch (TypeData.SpecialType)
                    {
                        case SpecialEntityType.DroneFrigate:
                            if ( CenterpieceOfFleet.TypeData.MultipliedFrigateShipCapForDrones > FInt.Zero )
                            {
                                EffectiveSquadCap = ( EffectiveSquadCap * CenterpieceOfFleet.TypeData.MultipliedFrigateShipCapForDrones ).GetNearestIntPreferringHigher();
                                LocalPlayerUISquadCap = ( LocalPlayerUISquadCap * CenterpieceOfFleet.TypeData.MultipliedFrigateShipCapForDrones ).GetNearestIntPreferringHigher();
                            }
                            break;
                        case SpecialEntityType.DroneGeneral:
                            if ( CenterpieceOfFleet.TypeData.MultipliedNonFrigateShipCapForDrones > FInt.Zero )
                            {
                                EffectiveSquadCap = ( EffectiveSquadCap * CenterpieceOfFleet.TypeData.MultipliedNonFrigateShipCapForDrones ).GetNearestIntPreferringHigher();
                                LocalPlayerUISquadCap = ( LocalPlayerUISquadCap * CenterpieceOfFleet.TypeData.MultipliedNonFrigateShipCapForDrones ).GetNearestIntPreferringHigher();
                            }
                            break;
                    }
                }
                
                // The type's own multiplier applies for every faction, and a cap that was at least
                // 1 never drops below 1 because of it, so 1 with 0.25 stays 1. Multipliers of 0 or
                // 1 are skipped.
                if (TypeData.MultiplierToAllFleetCaps > FInt.Zero && TypeData.MultiplierToAllFleetCaps != FInt.One )
                {
                    int prior = EffectiveSquadCap;
                    EffectiveSquadCap = ( EffectiveSquadCap * TypeData.MultiplierToAllFleetCaps ).GetNearestIntPreferringHigher();
                    if ( prior >= 1 && EffectiveSquadCap < 1 )
                        EffectiveSquadCap = 1;

                    prior = LocalPlayerUISquadCap;
                    LocalPlayerUISquadCap = ( LocalPlayerUISquadCap * TypeData.MultiplierToAllFleetCaps ).GetNearestIntPreferringHigher();
                    if ( prior >= 1 && LocalPlayerUISquadCap < 1 )
                        LocalPlayerUISquadCap = 1;
                }

                // A positive absolute maximum is a hard ceiling applied after every multiplier,
                // e.g. 12 with a maximum of 8 becomes 8.
                if ( TypeData.AbsoluteMaxCapWhenInFleets > 0 )
                {
                    if ( TypeData.AbsoluteMaxCapWhenInFleets < EffectiveSquadCap )
                        EffectiveSquadCap = TypeData.AbsoluteMaxCapWhenInFleets;
                    if (TypeData.AbsoluteMaxCapWhenInFleets < LocalPlayerUISquadCap)
                        LocalPlayerUISquadCap = TypeData.AbsoluteMaxCapWhenInFleets;
                }

                // Full strength is cap times strength per squad. An unset cap of -1 gives a
                // negative value, which the fleet strength totals skip by requiring a value above
                // 0.
                EffectiveFullMembershipStrength = EffectiveSquadCap * ForMark.StrengthPerSquad;
                LocalPlayerUIFullMembershipStrength = LocalPlayerUISquadCap * LocalPlayerUIForMark.StrengthPerSquad;

                {
                    // A negative cap counts as 0 for the over-cap check, so with an unset cap
                    // every present unit is over.
                    int numberToUse = EffectiveSquadCap;
                    if (numberToUse < 0)
                        numberToUse = 0;

                    // Cached stack extras are refreshed only for player categories and stay at
                    // zero elsewhere, before GetCountPresent reads the cached value below.
                    this.ExtraShipsFromStacksInRawNotTransports = 0;
                    switch ( Fleet.Category )
                    {
                        case FleetCategory.PlayerMobile:
                        case FleetCategory.PlayerPlanetaryCommand:
                        case FleetCategory.PlayerPlanetaryDefense:
                            ExtraShipsFromStacksInRawNotTransports = CalculateExtrasFromStacks();
                            break;
                    }



                    //CYA code check that this unit has enough cap
                    if ( !TypeData.IsAutoScrappingSkippedWhenCommandStationTypeChanges && 
                         this.GetCountPresent(true, ExtraFromStacks.IncludePrecalc) > numberToUse )
                    {
                        int over = GetCountPresent(true, ExtraFromStacks.IncludePrecalc) - numberToUse;

                        // Over-cap trimming eats queued drones first: undeployed count drops by
                        // the full overage and stops at zero, so ships that already exist are only
                        // despawned if undeployed units alone could not cover it. For example, 3
                        // over with 2 undeployed leaves 0 undeployed, and the despawn check below
                        // sees over as 1.
                        if (NumberCreatedButNotDeployed > 0)
                        {
                            int consumed = Math.Min( over, NumberCreatedButNotDeployed );
                            NumberCreatedButNotDeployed -= consumed;
                            over -= consumed;
                        }

                        // Only planetary player fleets whose type is flagged to self-destruct lose
                        // built ships, and at most one per frame. The first choice is a squad
                        // lying as remains, otherwise the live squad with the most hull lost.
                        // Because P1 runs every frame, the remaining overage is trimmed on later
                        // frames.
                        if ( over > 0 && ( Fleet.Category == FleetCategory.PlayerPlanetaryCommand || Fleet.Category == FleetCategory.PlayerPlanetaryDefense ) &&
                             CenterpieceOfFleet != null && TypeData.DestroysSelfUntilNotOverShipCapIfPlanetaryCommand )
                        {
                            GameEntity_Squad worstShip = null;
                            bool hitNull = false;
                            for (int i = 0; i < this.Entities.Count; i++)
                            {
                                GameEntity_Squad squad = Entities[i].GetSquad();
                                // A stale wrapper is removed and the despawn is skipped this
                                // frame, since removing the wrapper already lowers the count.
                                if (squad == null)
                                {
                                    Entities.RemoveAt( i );
                                    hitNull = true;
                                    break;
                                }
                                if ( worstShip == null )
                                    worstShip = squad;
                                else if ( squad.SecondsSpentAsRemains > 0 && worstShip.SecondsSpentAsRemains <= 0 )
                                    worstShip = squad;
                                else if ( squad.SecondsSpentAsRemains <= 0 && worstShip.SecondsSpentAsRemains <= 0 && squad.HullPointsLost > worstShip.HullPointsLost )
                                    worstShip = squad;
                            }
                            if ( !hitNull && worstShip != null )
                            {
                                hitNull = true; //so that multiple things don't get killed
                                worstShip.Despawn( Context, true, InstancedRendererDeactivationReason.SelfDestructOnTooHighOfCap );
                            }
                        }
                    }

                    // Feeds the fleet fields that were reset before the P1 loop. P2 relies on
                    // MaxMarkLevelOfAnyInFleet being complete, so every group's P1 must finish
                    // before any P2 runs.
                    switch ( Fleet.Category )
                    {
                        case FleetCategory.PlayerMobile:
                        case FleetCategory.PlayerPlanetaryCommand:
                        case FleetCategory.PlayerPlanetaryDefense:
                            if ( TypeData.SuperchargesMinSpeedOfRestOfPlayerFleet )
                            {
                                if ( ForMark.Speed > Fleet.OverridingMinSpeed )
                                    Fleet.OverridingMinSpeed = ForMark.Speed;
                            }
                            if ( EffectiveMark > Fleet.MaxMarkLevelOfAnyInFleet )
                                Fleet.MaxMarkLevelOfAnyInFleet = EffectiveMark;
                            break;
                    }
                }
            }
            
            /// <summary>
            /// This logic pulled apart from PerFrame_CalculateEffectiveFleetData_P1 to help reduce any sort of evil co-recursive loops 
            /// </summary>
            public void PerFrame_CalculateEffectiveFleetData_P2_PlayerFleetOnly(ZenmevelSimContext Context)
            {
                // Costs restart from the type's base each frame, so discounts never stack from one
                // frame to the next. A group below the fleet's highest mark gets the discount for
                // the gap, e.g. a fleet maximum of 5 and a group at 3 use the two-marks-lower
                // factors. Drone types and groups at mark 0 or below pay full cost.
                OverridingMetalCost = TypeData.MetalCost;
                OverridingEnergyUsage = TypeData.EnergyUsage;

                //things that can be in multiple fleets would determine the derivative value individually here, when the value is complex or costly to calculate and invarying
                //but detecting that fact an ahead-of-time process is a bit difficult, so we just let them redundantly calc their values like anything else

                //determine whether you are subject to MaxMarkLevelOfAnyInFleet or not
                bool canBeAffectedByMaxMark = true;
                switch ( TypeData.SpecialType )
                {
                    case SpecialEntityType.DroneGeneral:
                    case SpecialEntityType.DroneFrigate: canBeAffectedByMaxMark = false; break;
                }

                if ( EffectiveMark > 0 & canBeAffectedByMaxMark )
                {
                    int difference = Fleet.MaxMarkLevelOfAnyInFleet - EffectiveMark;
                    // A gap of six or more uses the last pair of factors.
                    if ( difference > 0 )
                    {
                        switch ( difference )
                        {
                            case 1:
                                OverridingMetalCost = ( OverridingMetalCost * ExternalConstants.Instance.MetalDiscount_Players_OneMarkLower ).IntValue;
                                OverridingEnergyUsage = ( OverridingEnergyUsage * ExternalConstants.Instance.EnergyDiscount_Players_OneMarkLower ).IntValue;
                                break;
                            case 2:
                                OverridingMetalCost = ( OverridingMetalCost * ExternalConstants.Instance.MetalDiscount_Players_TwoMarksLower ).IntValue;
                                OverridingEnergyUsage = ( OverridingEnergyUsage * ExternalConstants.Instance.EnergyDiscount_Players_TwoMarksLower ).IntValue;
                                break;
                            case 3:
                                OverridingMetalCost = ( OverridingMetalCost * ExternalConstants.Instance.MetalDiscount_Players_ThreeMarksLower ).IntValue;
                                OverridingEnergyUsage = ( OverridingEnergyUsage * ExternalConstants.Instance.EnergyDiscount_Players_ThreeMarksLower ).IntValue;
                                break;
                            case 4:
                                OverridingMetalCost = ( OverridingMetalCost * ExternalConstants.Instance.MetalDiscount_Players_FourMarksLower ).IntValue;
                                OverridingEnergyUsage = ( OverridingEnergyUsage * ExternalConstants.Instance.EnergyDiscount_Players_FourMarksLower ).IntValue;
                                break;
                            case 5:
                                OverridingMetalCost = ( OverridingMetalCost * ExternalConstants.Instance.MetalDiscount_Players_FiveMarksLower ).IntValue;
                                OverridingEnergyUsage = ( OverridingEnergyUsage * ExternalConstants.Instance.EnergyDiscount_Players_FiveMarksLower ).IntValue;
                                break;
                            default:
                                OverridingMetalCost = ( OverridingMetalCost * ExternalConstants.Instance.MetalDiscount_Players_SixPlusMarksLower ).IntValue;
                                OverridingEnergyUsage = ( OverridingEnergyUsage * ExternalConstants.Instance.EnergyDiscount_Players_SixPlusMarksLower ).IntValue;
                                break;
                        }
                    }
                }
            }
            /// <summary>
            /// For fleets that can push things into other fleets (like mobile fleets going into planetary fleets), this logic here looks for ships that have a delivery order and are within range of their target
            /// </summary>
            public void PerFrame_CheckForPlayerFleetLoading( ZenmevelSimContext Context, GameEntity_Squad centerpieceSquad )
            {
                // Needs members and a centerpiece squad, and groups of the centerpiece's own type
                // are never told to board.
                if ( Entities.Count == 0 || centerpieceSquad == null )
                    return; //no ships in this group to worry about
                if ( TypeData.GetCanBeTransported() == CannotTransportReason.TranportingIsFine )
                    return; //can't load other ships
                if ( centerpieceSquad.TypeData == TypeData )
                    return;

                // debugStage records how far each squad got, so a caught exception's log names the
                // failing step. The exception skips only that squad.
                int debugStage = 1;
                GameEntity_Squad squad;
                for ( int i = 0; i < Entities.Count; i++ )
                {
                    try
                    {
                        debugStage = 10;
                        squad = Entities[i].GetSquad();
                        if ( squad == null )
                            continue; //pointer error somehow???

                        debugStage = 100;
                        // Being in range means being on the same planet as the centerpiece;
                        // closing the distance within the planet is left to the boarding order.
                        bool inRange = true;
                        if ( !(squad.Planet == centerpieceSquad.Planet) )
                            inRange = false;
                        debugStage = 200;
                            EntityOrder firstValid = squad.RemoveInvalidatedOrdersAndReturnFirstValid_IncludingDecollision();
                        List<Planet> wormholePath = null;
                        debugStage = 300;
                        // Squads already heading into the transport on the centerpiece's planet,
                        // or already jumping toward the first planet on the path, keep their
                        // orders.
                        if ( firstValid != null )
                        {
                            if ( inRange )
                            {
                                if ( firstValid.TypeData.Type == EntityOrderType.GetIntoTransport ) //if it's in range and already moving to get in the transport, then it's fine
                                    continue;
                            }
                            else
                            {
                                if ( firstValid.TypeData.Type == EntityOrderType.Wormhole ) //if it's multi-jumps away and already moving, then also fine
                                {
                                    debugStage = 400;
                                    wormholePath = squad.PlanetFaction.Faction.FindPath( squad.Planet, centerpieceSquad.Planet, Engine_AIW2.Instance.MainThreadContext );
                                    if ( firstValid.RelatedPlanetIndex == wormholePath[0].PlanetIndex ) //order is to wormhole to the right spot
                                        continue;
                                }
                            }
                        }
                        // Removed squads and squads under an active hack are given no new orders.
                        if ( squad.Planet == null || squad.HasBeenRemovedFromSim || squad.ToBeRemovedAtEndOfThisFrame )
                            continue;
                        if ( squad.ActiveHack != null )
                            continue; //pwned by pwnable
                        debugStage = 500;
                        EntityOrderCollection orders = squad.Orders;
                        // Otherwise every order is cleared, including ones a human gave, and
                        // replaced: a wormhole jump for each planet on the path when the squad is
                        // elsewhere, or one boarding order aimed at the centerpiece when it is on
                        // the same planet.
                        if ( !inRange )
                        {
                            debugStage = 700;
                            orders.ClearOrders( ClearBehavior.AnythingIncludingAttackerMode, ClearDecollisionOnParent.YesClear_AndAlsoClearDecollisionMoveOrders, ClearSource.YesClearAnyOrders_IncludingFromHumans );
                            debugStage = 800;
                            if ( wormholePath == null )
                                wormholePath = squad.PlanetFaction.Faction.FindPath( squad.Planet, centerpieceSquad.Planet, Engine_AIW2.Instance.MainThreadContext );
                            debugStage = 900;
                            for ( int j = 0; j < wormholePath.Count; j++ )
                            {
                                EntityOrder order = EntityOrder.Create_Wormhole(squad, wormholePath[j].PlanetIndex, true, true, OrderSource.Other);
                                orders.QueueOrder( squad, order);
                            }
                        }
                        else
                        {
                            debugStage = 1000;
                            orders.ClearOrders( ClearBehavior.AnythingIncludingAttackerMode, ClearDecollisionOnParent.YesClear_AndAlsoClearDecollisionMoveOrders, ClearSource.YesClearAnyOrders_IncludingFromHumans );
                            debugStage = 1100;
                            EntityOrder order = EntityOrder.Create_GetIntoTransport(squad, centerpieceSquad.PrimaryKeyID, OrderSource.Other);
                            orders.QueueOrder( squad, order);
                        }
                    }
                    catch ( Exception e )
                    {
                        ZenmevelDebugging.ZenmevelDebugLogSingleLine( "PerFrame_CheckForPlayerFleetLoading exception at stage " + debugStage + ": " + e.ToString(), Verbosity.ShowAsError );
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// Total EXP ever earned: the unspent amount plus the cost of each level already taken,
        /// e.g. 2 levels costing 100 and 200 with 50 unspent give 350.
        /// </summary>
        public int CalculateTotalEXPCollected()
        {
            int totalEXP = UnspentFleetEXP_MobileOnly;
            for(int i = 0; i < AddedMarkLevelsForFleet_FromEXP; i++)
            {
                totalEXP += GetEXPNeededForNextLevelUp( i );
            }
            return totalEXP;
        }
        /// <summary>
        /// Cost of the next level after AddedMarkLevelsAlready levels. Values 0 to 5 map to six
        /// cost constants, and any other value gives 0, which the per-frame check reads as no
        /// further level.
        /// </summary>
        public int GetEXPNeededForNextLevelUp( int AddedMarkLevelsAlready )
        {
            switch ( AddedMarkLevelsAlready )
            {
                case 0:
                    return ExternalConstants.Instance.FleetLevelUpEXPCost_1;
                case 1:
                    return ExternalConstants.Instance.FleetLevelUpEXPCost_2;
                case 2:
                    return ExternalConstants.Instance.FleetLevelUpEXPCost_3;
                case 3:
                    return ExternalConstants.Instance.FleetLevelUpEXPCost_4;
                case 4:
                    return ExternalConstants.Instance.FleetLevelUpEXPCost_5;
                case 5:
                    return ExternalConstants.Instance.FleetLevelUpEXPCost_6;
            }
            return 0;
        }

        /// <summary>
        /// Science cost per level. Unlike EXP there is no last level: 5 or more, and any negative
        /// value, all use the sixth cost.
        /// </summary>
        public int GetScienceNeededForNextLevelUp( int AddedMarkLevelsAlready )
        {
            switch ( AddedMarkLevelsAlready )
            {
                case 0:
                    return ExternalConstants.Instance.CommandStationFleetLevelUpScienceCost_1;
                case 1:
                    return ExternalConstants.Instance.CommandStationFleetLevelUpScienceCost_2;
                case 2:
                    return ExternalConstants.Instance.CommandStationFleetLevelUpScienceCost_3;
                case 3:
                    return ExternalConstants.Instance.CommandStationFleetLevelUpScienceCost_4;
                case 4:
                    return ExternalConstants.Instance.CommandStationFleetLevelUpScienceCost_5;
                default:
                    return ExternalConstants.Instance.CommandStationFleetLevelUpScienceCost_6;
            }
        }

        /// <summary>
        /// Per-frame refresh of one fleet. The order of steps matters: presence first, then
        /// centerpiece repair or disband, template seeding, per-fleet resets, level-up and command
        /// bonuses, then P1 for every group before P2, and transport handling last.
        /// </summary>
        public void PerFrame_CalculateEffectiveFleetData( ZenmevelSimContext Context, Faction LocalPlayerFactionForUICalculations )
        {
            CalculatePresenceOnPlanets();

            //handle the possibility that the centerpiece was destroyed and the fleet is otherwise still active
            GameEntity_Squad centerpiece = Centerpiece.GetSquad();
            // A lost centerpiece is replaced from the members where possible. If that fails, drone
            // fleets hand their ships to the loose fleet, and mobile or defense fleets are
            // destroyed. Either way the fleet leaves the world list, and the remaining steps of
            // this call run with a null centerpiece.
            if ( centerpiece == null )
            {
                switch ( Category )
                {
                    case FleetCategory.Drone:
                        if ( centerpiece == null )
                        {
                            RepairMissingCenterpieceFromMembershipContents();
                            centerpiece = Centerpiece.GetSquad();
                        }
                        if ( centerpiece == null )
                            DumpFleetContentsIntoFactionLoose();
                        break;
                    case FleetCategory.PlayerMobile:
                        if ( centerpiece == null )
                        {
                            RepairMissingCenterpieceFromMembershipContents();
                            centerpiece = Centerpiece.GetSquad();
                        }
                        if ( centerpiece == null )
                            DestroyFleetContentsSilent();
                        break;
                    case FleetCategory.PlayerPlanetaryDefense:
                        if ( centerpiece == null )
                        {
                            RepairMissingCenterpieceFromMembershipContents();
                            centerpiece = Centerpiece.GetSquad();
                        }
                        if ( centerpiece == null )
                            DestroyFleetContentsSilent();
                        break;
                }
            }

            //these happen really early
            if ( centerpiece != null && centerpiece.TypeData.FleetDesignTemplateIUseForDrones != null )
                this.SetAllMembershipsUpFromDesignTemplate_FullCapOverwritingNotAdding_AssumeNoDuplicates( centerpiece.TypeData.FleetDesignTemplateIUseForDrones, Context );
            // A centerpiece with a drone template has its drone caps raised to full every frame,
            // whatever HasBeenSetUp says. The fill here runs only while HasBeenSetUp is false:
            // drone fleets use the full-cap fill, and other fleets use the centerpiece's granted
            // templates.
            if ( HasBeenSetUp == false && centerpiece != null )
            {
                switch ( Category )
                {
                    case FleetCategory.Drone:
                        this.SetAllMembershipsUpFromDesignTemplate_FullCapOverwritingNotAdding_AssumeNoDuplicates( centerpiece.TypeData.FleetDesignTemplateIUseForDrones, Context );
                        break;
                    default:
                        this.SetAllMembershipsUpFromDesignTemplates( null, centerpiece.TypeData.FleetDesignLogicIGrantOneOf, centerpiece.TypeData.FleetDesignTemplatesIAlwaysGrant, Context );
                        break;
                }
            }

            //this overridden min level will be specific to only this fleet's calculations
            int overriddenMinLevel = -1;
            // Drone groups may not fall below the mark of the centerpiece's own group. Other
            // fleets pass -1, which sets no floor.
            switch ( Category )
            {
                case FleetCategory.Drone:
                    if ( centerpiece != null )
                        overriddenMinLevel = centerpiece.FleetMembership.EffectiveMark;
                    break;
            }

            switch (Category)
            {
                case FleetCategory.PlayerPlanetaryCommand:
                case FleetCategory.PlayerPlanetaryDefense:
                case FleetCategory.PlayerMobile:
                    OverridingMinSpeed = 0;
                    MaxMarkLevelOfAnyInFleet = 0;
                    break;
            }

            switch (Category)
            {
                case FleetCategory.PlayerMobile:
                    #region Per-frame exp->level check
                    // At most one level is gained per frame. E.g. 250 unspent with a cost of 100
                    // leaves 150 and adds one level and one perk, and the next frame checks the
                    // next cost. A cost of 0 means no further levels.
                    int expCost = GetEXPNeededForNextLevelUp(AddedMarkLevelsForFleet_FromEXP);
                    if ( expCost > 0 && UnspentFleetEXP_MobileOnly >= expCost ) //if there is a level to collect that could be
                    {
                        UnspentFleetEXP_MobileOnly -= expCost;
                        UnspentFleetLevelUpPerkCount++;
                        AddedMarkLevelsForFleet_FromEXP++;
                        // Only the local faction gets a log message. It mentions mark gains when
                        // some non-flagship group takes fleet EXP.
                        if ( this.Faction.GetIsLocalFaction() )
                        {
                            bool someShipsLevelUp = false;
                            DoForMemberGroups( delegate( Membership mem )
                            {
                                if ( mem.TypeData.IsUpgradedViaFleetEXP && !mem.TypeData.RollupLookup[EntityRollupType.MobileFleetFlagships] )
                                {
                                    someShipsLevelUp = true;
                                    return DelReturn.Break;
                                }
                                return DelReturn.Continue;
                            } );
                            string mobileName = "Fleet " + GetName();
                            if ( Category == FleetCategory.PlayerPlanetaryCommand )
                                mobileName = GetName();
                            if ( someShipsLevelUp )
                                World_AIW2.Instance.QueueLogMessageCommand( mobileName + " leveled up! Some ship types +1 mark level (up to individual max).", string.Empty, Context );
                            else
                                World_AIW2.Instance.QueueLogMessageCommand( mobileName + " leveled up!", string.Empty, Context );
                        }
                    }
                    #endregion
                    break;
                default:
                    // Other categories never keep unspent EXP.
                    UnspentFleetEXP_MobileOnly = 0;
                    break;
            }
            
            switch (Category)
            {
                case FleetCategory.PlayerPlanetaryCommand:
                    //clean the field before each Player_AddedToCommandStation check, this keeps the counts accurate
                    for ( int i = 0; i < MemberGroups.Count; i++ )
                        this.MemberGroups[i].WorkingAddedShipCountFromWhateverSource = 0;

                    // Each world bonus pair adds its count times the centerpiece's multiplier to
                    // the group of that type, creating the group if it is missing; e.g. 3 with a
                    // multiplier of 2 adds 6, and results of 0 or less are skipped. Without a
                    // centerpiece the multiplier stays 1.
                    if (World_AIW2.Instance.Player_AddedToCommandStation_Current.Count > 0)
                    {
                        //if it's a real ship, check if it has the CommandStation_AddedToCommandStation_Multiplier at all
                        FInt theMultiplier = FInt.One;
                        if ( centerpiece != null )
                            theMultiplier = centerpiece.TypeData.CommandStation_AddedToCommandStation_Multiplier;
                        for ( int i = 0; i < World_AIW2.Instance.Player_AddedToCommandStation_Current.Count; i++ )
                        {
                            RefPair<GameEntityTypeData, int> pair = World_AIW2.Instance.Player_AddedToCommandStation_Current[i];
                            int newCount = (pair.RightItem * theMultiplier).GetNearestIntPreferringHigher();
                            if ( newCount <= 0 )
                                continue;
                            Membership mem = GetOrAddMembershipGroupBasedOnSquadType_AssumeNoDuplicates( pair.LeftItem );
                            mem.WorkingAddedShipCountFromWhateverSource += newCount;
                        }
                    }
                    break;
            }


            //loop over memberships for several items
            for ( int i = 0; i < MemberGroups.Count; i++ )
                this.MemberGroups[i].PerFrame_CalculateEffectiveFleetData_P1( overriddenMinLevel, centerpiece, LocalPlayerFactionForUICalculations, Context );
            switch (Category)
            {
                case FleetCategory.PlayerMobile:
                    // Factory support is rebuilt each frame from active factories not in hold-fire
                    // mode, owned by this faction, on the centerpiece's planet and its linked
                    // neighbours; allies' factories do not count.
                    if ( centerpiece != null )
                    {
                        //search around it for buildings that are supporting repel and like like that
                        workingFactoriesList.Clear();
                        Planet relativeToPlanet = centerpiece.Planet;
                        relativeToPlanet.DoForLinkedNeighborsAndSelf( delegate ( Planet planet )
                        {
                            planet.DoForEntities( EntityRollupType.FactoryForPlayerMobileFleets, delegate ( GameEntity_Squad Factory )
                            {
                                //you can turn off the slowdown power of factories on patrol, if you like -- might be useful if you're running low on energy and trying to save or want to poke around a bit
                                if ( Factory.IsInHoldFireMode || !Factory.IsConsideredActive )
                                    return DelReturn.Continue;
                                //allies no longer get to count
                                if ( Factory.PlanetFaction.Faction != this.Faction )
                                    return DelReturn.Continue;
                                workingFactoriesList.Add( SquadWrapper.Create( Factory ) );
                                return DelReturn.Continue;
                            } );
                            return DelReturn.Continue;
                        } );
                        this.SupportingFactoriesInRange.Clear();
                        this.SupportingFactoriesInRange.AddRange( workingFactoriesList );
                        workingFactoriesList.Clear();
                    }
                    break;
            }
            // P2 runs only for player categories, after every group's P1 has raised the fleet's
            // highest mark.
            switch ( this.Category )
            {
                case FleetCategory.PlayerMobile:
                case FleetCategory.PlayerPlanetaryCommand:
                case FleetCategory.PlayerPlanetaryDefense: //eh, add to a planetary fleet if it's good and land?
                    for ( int i = 0; i < MemberGroups.Count; i++ )
                        this.MemberGroups[i].PerFrame_CalculateEffectiveFleetData_P2_PlayerFleetOnly( Context );
                    break;
            }
            switch (Category)
            {
                case FleetCategory.PlayerMobile:
                    if ( centerpiece == null )
                        break;
                    // In load mode a crippled centerpiece turns load mode off, and the host queues
                    // an unload if anything is aboard; with a healthy centerpiece each group
                    // issues boarding orders. Outside load mode the host queues an unload every
                    // frame while anything remains aboard.
                    if ( IsFleetInTransportLoadMode )
                    {
                        if ( centerpiece.GetIsCrippled() )
                        {
                            IsFleetInTransportLoadMode = false;
                            if ( Engine_Universal.GetIsHostMode() )
                            {
                                if ( GetMobileFleetTransportContentsCount() > 0 )
                                {
                                    GameCommand cmd = GameCommand.Create( GameCommandTypeTable.Instance.GetRowByName( "UnloadTransports" ), GameCommandSource.AnythingElse );
                                    cmd.RelatedEntityIDs.Add( centerpiece.PrimaryKeyID );
                                    World_AIW2.Instance.QueueGameCommand( cmd, true );
                                }
                            }
                        }
                        else
                        {
                            for ( int i = 0; i < MemberGroups.Count; i++ )
                                this.MemberGroups[i].PerFrame_CheckForPlayerFleetLoading( Context, centerpiece );
                        }
                    }
                    else
                    {
                        if ( Engine_Universal.GetIsHostMode() )
                        {
                            if ( GetMobileFleetTransportContentsCount() > 0 )
                            {
                                GameCommand cmd = GameCommand.Create( GameCommandTypeTable.Instance.GetRowByName( "UnloadTransports" ), GameCommandSource.AnythingElse );
                                cmd.RelatedEntityIDs.Add( centerpiece.PrimaryKeyID );
                                World_AIW2.Instance.QueueGameCommand( cmd, true );
                            }
                        }
                    }
                    break;
            }
        }
    }
}
