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
        /// </summary>
        [Command( "newgame", "Starts a new game from a map type, seed, planet count and number of AI factions", "maptype seed planets ais" )]
        public static string NewGame( string MapType, int Seed, int Planets, int AIs )
        {
            MapTypeData mapType = MapTypeDataTable.Instance.GetRowByName( MapType );
            if ( mapType == null )
                return "No map type named " + MapType;
            WorldSetup setup = GameSettings_AIW2.Current.LastSetup;
            setup.MapType = mapType;
            setup.Seed = Seed;
            setup.MapConfig.SetClampedNumberOfPlanetsForMapType( mapType, Planets );
            setup.Scenario = ScenarioDataTable.Instance.DefaultRow;
            setup.SetUpDefaultFactionConfigurations( false );
            // The scenario's defaults hold one AI faction; it is dropped or joined by more.
            int aiIndex = -1;
            for ( int i = 0; i < setup.FactionConfigurations.Count && aiIndex < 0; i++ )
            {
                if ( setup.FactionConfigurations[i].FactionData.Type == FactionType.AI )
                    aiIndex = i;
            }
            if ( aiIndex >= 0 )
            {
                SpecialFactionData aiData = setup.FactionConfigurations[aiIndex].FactionData;
                if ( AIs <= 0 )
                    setup.FactionConfigurations.RemoveAt( aiIndex );
                for ( int i = 1; i < AIs; i++ )
                    setup.FactionConfigurations.Insert( aiIndex + i, ConfigurationForFaction.Create( "AI" + ( i + 1 ), aiData ) );
            }
            setup.ShouldSeedDetailsYet = true;
            Engine_AIW2.Instance.InnerDoStartNewWorldOKLogic( setup.Scenario, null, false );
            WorldSetup started = World_AIW2.Instance.SetupStoredLongTerm;
            return "Generating " + started.MapType.InternalName + " map, seed " + started.Seed + ", " + started.MapConfig.NumberOfPlanetsRaw + " planets, " + AIs + " AI faction(s)";
        }
    }
}
