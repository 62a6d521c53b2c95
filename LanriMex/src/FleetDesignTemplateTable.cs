using System.Collections.Generic;
using IxsaTia;

namespace LanriMex
{
    /// <summary>
    /// Must load before the GameEntity table, whose fleet_membership elements fill the templates'
    /// categories. The static lists and bags are built by PostAllLoadingParseIntoFleetTemplates once
    /// everything has loaded.
    /// </summary>
    public class FleetDesignTemplateTable : ZenmevelDynamicTable<FleetDesignTemplate>
    {
        public static readonly FleetDesignTemplateTable Instance = new FleetDesignTemplateTable();

        /// <summary>
        /// The first entry of each initial list is the default for a new player.
        /// </summary>
        public static readonly List<FleetDesignTemplate> InitialPlayerFleets = new List<FleetDesignTemplate>();
        public static readonly List<FleetDesignTemplate> InitialPlayerBattlestations = new List<FleetDesignTemplate>();
        public static readonly List<FleetDesignTemplate> InitialPlayerSupportFleets = new List<FleetDesignTemplate>();
        public static readonly ZenmevelRandomDrawBag<FleetDesignTemplate> MobileCombatFleetTemplates = new ZenmevelRandomDrawBag<FleetDesignTemplate>();
        public static readonly ZenmevelRandomDrawBag<FleetDesignTemplate> MobileSupportFleetTemplates = new ZenmevelRandomDrawBag<FleetDesignTemplate>();
        public static readonly ZenmevelRandomDrawBag<FleetDesignTemplate> PlanetaryTemplates = new ZenmevelRandomDrawBag<FleetDesignTemplate>();

        public FleetDesignTemplateTable() : base( "FleetDesignTemplate", ZenmevelDynamicTableType.CoreGameOnly, true, false )
        {
        }

        public override DelReturn NodeProcessor( ZenmevelXMLElement Data, FleetDesignTemplate TypeDataObject )
        {
            Data.FillEnum<FleetDesignLogic>( "logic", ref TypeDataObject.Logic, false );
            Data.Fill( "weight", ref TypeDataObject.WeightInDrawBag, false );
            Data.Fill( "is_initial_player_fleet", ref TypeDataObject.IsInitialPlayerFleet, false );
            Data.Fill( "is_initial_player_battlestation", ref TypeDataObject.IsInitialPlayerBattlestation, false );
            Data.Fill( "is_initial_player_support_fleet", ref TypeDataObject.IsInitialPlayerSupportFleet, false );
            Data.Fill( "include_full_cap_of_each_type", ref TypeDataObject.IncludeFullCapOfEachType, false );
            FillCategory( Data, "strikecraft", TypeDataObject.Strikecraft );
            FillCategory( Data, "frigates", TypeDataObject.Frigates );
            FillCategory( Data, "turrets", TypeDataObject.Turrets );
            FillCategory( Data, "other_defenses", TypeDataObject.OtherDefenses );
            FillCategory( Data, "civilians", TypeDataObject.Civilians );
            return DelReturn.Continue;
        }

        /// <summary>
        /// Reads e.g. strikecraft_min_types and strikecraft_max_types.
        /// </summary>
        private static void FillCategory( ZenmevelXMLElement Data, string Prefix, FleetItemCategory Category )
        {
            Data.Fill( Prefix + "_min_types", ref Category.MinTypes, false );
            Data.Fill( Prefix + "_max_types", ref Category.MaxTypes, false );
        }

        /// <summary>
        /// Sorts every template into the initial lists and draw bags it asks for. Runs after all
        /// tables have loaded, so partial records have been merged and each template is counted once.
        /// </summary>
        public void PostAllLoadingParseIntoFleetTemplates()
        {
            InitialPlayerFleets.Clear();
            InitialPlayerBattlestations.Clear();
            InitialPlayerSupportFleets.Clear();
            MobileCombatFleetTemplates.Clear();
            MobileSupportFleetTemplates.Clear();
            PlanetaryTemplates.Clear();
            for ( int i = 0; i < this.Rows.Count; i++ )
            {
                FleetDesignTemplate template = this.Rows[i];
                if ( template.IsInitialPlayerFleet )
                    InitialPlayerFleets.Add( template );
                if ( template.IsInitialPlayerBattlestation )
                    InitialPlayerBattlestations.Add( template );
                if ( template.IsInitialPlayerSupportFleet )
                    InitialPlayerSupportFleets.Add( template );
                switch ( template.Logic )
                {
                    case FleetDesignLogic.MobileCombatFleet:
                        MobileCombatFleetTemplates.AddItem( template, template.WeightInDrawBag );
                        break;
                    case FleetDesignLogic.MobileSupportFleet:
                        MobileSupportFleetTemplates.AddItem( template, template.WeightInDrawBag );
                        break;
                    case FleetDesignLogic.Planetary:
                        PlanetaryTemplates.AddItem( template, template.WeightInDrawBag );
                        break;
                }
            }
        }

        /// <summary>
        /// Fills GrantsList with what a command station gets from one producer: one planetary
        /// template is drawn, and from each of its categories MinTypes to MaxTypes distinct types,
        /// each with a count from its MinCap to MaxCap, as a fleet built from it would get.
        /// </summary>
        public void GetAddedToCommandStationsForEntity( ZenmevelSimContext Context, List<RefPair<GameEntityTypeData, int>> GrantsList )
        {
            FleetDesignTemplate template = PlanetaryTemplates.PickRandomItemAndReplace( Context.RandomToUse );
            if ( template == null )
                return;
            AddDrawsFromCategory( Context, template.Strikecraft, GrantsList );
            AddDrawsFromCategory( Context, template.Frigates, GrantsList );
            AddDrawsFromCategory( Context, template.Turrets, GrantsList );
            AddDrawsFromCategory( Context, template.OtherDefenses, GrantsList );
            AddDrawsFromCategory( Context, template.Civilians, GrantsList );
        }

        private static void AddDrawsFromCategory( ZenmevelSimContext Context, FleetItemCategory Category, List<RefPair<GameEntityTypeData, int>> GrantsList )
        {
            if ( Category.MaxTypes <= 0 )
                return;
            int typesRemaining = Category.MaxTypes <= Category.MinTypes ? Category.MaxTypes : Context.RandomToUse.NextInclus( Category.MinTypes, Category.MaxTypes );
            ZenmevelRandomDrawBag<FleetItem> workingBag = new ZenmevelRandomDrawBag<FleetItem>();
            workingBag.CopyFrom( Category.DrawBag );
            while ( typesRemaining > 0 && workingBag.GetHasItems() )
            {
                FleetItem item = workingBag.PickRandomItemAndReplace( Context.RandomToUse );
                workingBag.RemoveAnyItemsMatching( item );
                int count = item.MaxCap <= item.MinCap ? item.MaxCap : Context.RandomToUse.NextInclus( item.MinCap, item.MaxCap );
                GrantsList.Add( RefPair<GameEntityTypeData, int>.Create( item.TypeData, count ) );
                typesRemaining--;
            }
        }

        /// <summary>
        /// Fills GrantsList with what player fleets get from one producer: one mobile combat fleet
        /// template is drawn, and NumberOfTypes distinct types from all its categories, each with
        /// CountOfEach.
        /// </summary>
        public void GetAddedToFleetsForEntity( ZenmevelSimContext Context, List<RefPair<GameEntityTypeData, int>> GrantsList, int NumberOfTypes, int CountOfEach )
        {
            FleetDesignTemplate template = MobileCombatFleetTemplates.PickRandomItemAndReplace( Context.RandomToUse );
            if ( template == null )
                return;
            ZenmevelRandomDrawBag<FleetItem> workingBag = new ZenmevelRandomDrawBag<FleetItem>();
            workingBag.AddAllFromOtherToThis( template.Strikecraft.DrawBag );
            workingBag.AddAllFromOtherToThis( template.Frigates.DrawBag );
            workingBag.AddAllFromOtherToThis( template.Turrets.DrawBag );
            workingBag.AddAllFromOtherToThis( template.OtherDefenses.DrawBag );
            workingBag.AddAllFromOtherToThis( template.Civilians.DrawBag );
            int typesRemaining = NumberOfTypes;
            while ( typesRemaining > 0 && workingBag.GetHasItems() )
            {
                FleetItem item = workingBag.PickRandomItemAndReplace( Context.RandomToUse );
                workingBag.RemoveAnyItemsMatching( item );
                GrantsList.Add( RefPair<GameEntityTypeData, int>.Create( item.TypeData, CountOfEach ) );
                typesRemaining--;
            }
        }
    }
}
