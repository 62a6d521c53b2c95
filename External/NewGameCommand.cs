using System;
using IxsaTia.UnitermData;
using LanriMex;

namespace Zenmevel.AIW2.External
{
    /// <summary>
    /// The console's stand-in for the lobby window, which is not part of the game yet.
    /// </summary>
    public class NewGameCommand
    {
        /// <summary>
        /// Sets the lobby's last setup as the lobby window would (map type, seed, planet count
        /// within the map type's range, the scenario's default factions with the asked number of
        /// AI factions) and starts the game from it. Map generation then runs on the work thread
        /// while frames go on. An unknown map type starts nothing; the table logs it as an error.
        /// A game needs an AI faction, as the lobby would ask, or nothing starts.
        /// </summary>
        [Command( "newgame", "Starts a new game from a map type, seed, planet count and number of AI factions", "maptype seed planets ais" )]
        public static string NewGame( string MapType, int Seed, int Planets, int AIs )
        {
            MapTypeData mapType = MapTypeDataTable.Instance.GetRowByName( MapType );
            if ( mapType == null )
                return "No map type named " + MapType;
            if ( AIs < 1 )
                return "A game needs at least one AI faction";
            WorldSetup setup = GameSettings_AIW2.Current.LastSetup;
            setup.MapType = mapType;
            setup.Seed = Seed;
            setup.MapConfig.SetClampedNumberOfPlanetsForMapType( mapType, Planets );
            setup.Scenario = ScenarioDataTable.Instance.DefaultRow;
            setup.SetUpDefaultFactionConfigurations( false );
            // The scenario's defaults hold one AI faction; it is joined by more.
            int aiIndex = -1;
            for ( int i = 0; i < setup.FactionConfigurations.Count && aiIndex < 0; i++ )
            {
                if ( setup.FactionConfigurations[i].FactionData.Type == FactionType.AI )
                    aiIndex = i;
            }
            if ( aiIndex >= 0 )
            {
                SpecialFactionData aiData = setup.FactionConfigurations[aiIndex].FactionData;
                for ( int i = 1; i < AIs; i++ )
                    setup.FactionConfigurations.Insert( aiIndex + i, ConfigurationForFaction.Create( "AI" + ( i + 1 ), aiData ) );
            }
            setup.ShouldSeedDetailsYet = true;
            Engine_AIW2.Instance.InnerDoStartNewWorldOKLogic( setup.Scenario, null, false );
            WorldSetup started = World_AIW2.Instance.SetupStoredLongTerm;
            // The row's own max_planets says how many planets a map type that makes fewer than
            // the lobby's range (the test chamber's one) really has.
            return "Generating " + started.MapType.InternalName + " map, seed " + started.Seed + ", " + Math.Min( started.MapConfig.NumberOfPlanetsRaw, mapType.MaxPlanetsBase ) + " planets, " + AIs + " AI faction(s)";
        }
    }
}
