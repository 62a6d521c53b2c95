using System.Collections.Generic;
using IxsaTia;
using LanriMex;

namespace Zenmevel.AIW2.External
{
    /// <summary>
    /// What the map types share once their planets are laid out and linked: AI homeworlds as far
    /// as can be from the human homeworlds, ownership after the map configuration's AI layout,
    /// starting vision around the human homeworlds, and a wormhole on each planet for each of its
    /// links. Each map type lays out its own planets and links in Generate.
    /// </summary>
    public abstract class MapGenerator_Base : IMapGenerator
    {
        /// <summary>
        /// Planets are set about this far apart on the galaxy map.
        /// </summary>
        protected const int PlanetSpacing = 200;

        public abstract void Generate( Galaxy galaxy, ZenmevelSimContext Context, MapConfiguration MapConfig, MapTypeData MapType );

        /// <summary>
        /// Writes each planet with its position and links to the mapgen log.
        /// </summary>
        protected static void LogPlanets( Galaxy galaxy )
        {
            if ( !MapgenLogger.IsActive )
                return;
            for ( int i = 0; i < galaxy.Planets.Count; i++ )
            {
                Planet planet = galaxy.Planets[i];
                string links = string.Empty;
                planet.DoForLinkedNeighbors( delegate ( Planet neighbor )
                {
                    links += ( links.Length > 0 ? ", " : string.Empty ) + neighbor.PlanetIndex;
                    return DelReturn.Continue;
                } );
                MapgenLogger.Log( "Planet " + planet.PlanetIndex + " " + planet.Name + " at " + planet.GalaxyLocation + " linked to " + links );
            }
        }

        /// <summary>
        /// Each AI faction in turn takes the unassigned planet farthest by hops from the human
        /// homeworlds and the AI homeworlds placed before it (the lower index on a tie). When no
        /// planet is left for one, the map is too small for the factions, and that is reported
        /// as a map generation error.
        /// </summary>
        public void DetermineAiHomeworlds( Galaxy galaxy, ZenmevelSimContext Context, MapConfiguration MapConfig, MapTypeData MapType )
        {
            List<Faction> aiFactions = World_AIW2.Instance.AIFactions;
            for ( int i = 0; i < aiFactions.Count; i++ )
            {
                Planet best = null;
                int bestHops = -1;
                for ( int j = 0; j < galaxy.Planets.Count; j++ )
                {
                    Planet planet = galaxy.Planets[j];
                    if ( planet.PopulationType != PlanetPopulationType.Unassigned )
                        continue;
                    int hops = planet.OriginalHopsToHumanHomeworld;
                    if ( i > 0 && planet.OriginalHopsToAIHomeworld < hops )
                        hops = planet.OriginalHopsToAIHomeworld;
                    if ( hops <= bestHops )
                        continue;
                    best = planet;
                    bestHops = hops;
                }
                if ( best == null )
                {
                    Engine_AIW2.Instance.LogErrorDuringCurrentMapGen( "Not enough planets for the factions: " + galaxy.Planets.Count + " planets leave no homeworld for " + aiFactions[i].GetDisplayName() + " (AI faction " + ( i + 1 ) + " of " + aiFactions.Count + ")." );
                    return;
                }
                World_AIW2.Helper_AssignAIHomeworld( galaxy, best.PlanetIndex, aiFactions[i].FactionIndex );
                if ( MapgenLogger.IsActive )
                    MapgenLogger.Log( "AI homeworld: " + best.PlanetIndex + " " + best.Name + " for faction index " + aiFactions[i].FactionIndex );
            }
        }

        /// <summary>
        /// A human homeworld is owned by the player faction that starts there, at its starting
        /// planet index as the homeworld was chosen from it. Every other planet that is not an AI
        /// homeworld goes to an AI faction by the configuration's layout: none, the first AI, one
        /// drawn at random, or (in clusters) the AI with the nearest homeworld.
        /// </summary>
        public void DetermineAiOwnership( Galaxy galaxy, ZenmevelSimContext Context, MapConfiguration MapConfig, MapTypeData MapType )
        {
            List<ConfigurationForFaction> configs = World_AIW2.Instance.SetupStoredLongTerm.FactionConfigurations;
            for ( int i = 0; i < World_AIW2.Instance.Factions.Count && i < configs.Count; i++ )
            {
                Faction faction = World_AIW2.Instance.Factions[i];
                if ( faction.ControlledByPlayerAccounts_DuringGame.Count <= 0 )
                    continue;
                int index = configs[i].StartingPlanetIndex;
                if ( index < 0 || index >= galaxy.Planets.Count )
                    index = 0;
                galaxy.Planets[index].InitialOwningAIFactionIndex = faction.FactionIndex;
            }

            List<Faction> aiFactions = World_AIW2.Instance.AIFactions;
            if ( aiFactions.Count == 0 || MapConfig.AILayout == AIOwnershipLayout.None )
                return;
            for ( int i = 0; i < galaxy.Planets.Count; i++ )
            {
                Planet planet = galaxy.Planets[i];
                if ( planet.PopulationType != PlanetPopulationType.NonHomeworld )
                    continue;
                Faction owner = aiFactions[0];
                switch ( MapConfig.AILayout )
                {
                    case AIOwnershipLayout.SingleAI:
                        break;
                    case AIOwnershipLayout.Random:
                        owner = aiFactions[Context.RandomToUse.Next( 0, aiFactions.Count )];
                        break;
                    default:
                        int nearestHops = -1;
                        for ( int j = 0; j < galaxy.Planets.Count; j++ )
                        {
                            Planet homeworld = galaxy.Planets[j];
                            if ( homeworld.PopulationType != PlanetPopulationType.AIHomeworld )
                                continue;
                            int hops = planet.GetHopsTo( homeworld );
                            if ( nearestHops >= 0 && hops >= nearestHops )
                                continue;
                            nearestHops = hops;
                            owner = World_AIW2.Instance.Factions[homeworld.InitialOwningAIFactionIndex];
                        }
                        break;
                }
                planet.InitialOwningAIFactionIndex = owner.FactionIndex;
            }
        }

        /// <summary>
        /// The humans watch their homeworlds and know what is on the planets linked to them.
        /// </summary>
        public void SetInitialPlayerVision( Galaxy galaxy, ZenmevelSimContext Context, MapConfiguration MapConfig, MapTypeData MapType )
        {
            for ( int i = 0; i < galaxy.Planets.Count; i++ )
            {
                Planet planet = galaxy.Planets[i];
                if ( planet.PopulationType != PlanetPopulationType.HumanHomeworld )
                    continue;
                planet.GrantIntel( PlanetIntelLevel.CurrentlyWatched, Context );
                planet.DoForLinkedNeighbors( delegate ( Planet neighbor )
                {
                    neighbor.GrantIntel( PlanetIntelLevel.ExploredByNaturalMeans, Context );
                    return DelReturn.Continue;
                } );
            }
        }

        /// <summary>
        /// Each link gets a wormhole at the planet's end, near the edge of its gravity well in the
        /// direction of the linked planet, held by the natural objects faction.
        /// </summary>
        public void SeedNormalEntities( Planet planet, ZenmevelSimContext Context, MapTypeData MapType, Tutorial.TutorialPlanetOwnershipAndSpawning TutorialDataOrNull )
        {
            GameEntityTypeData wormholeType = GameEntityTypeDataTable.Instance.GetRandomRowOfOtherSpecialType( Context, OtherSpecialEntityType.Wormhole );
            PlanetFaction natural = planet.GetFirstFactionOfType( FactionType.NaturalObject );
            if ( wormholeType == null || natural == null )
                return;
            int distance = ExternalConstants.Instance.DistanceScale_GravwellRadius * 8 / 10;
            planet.DoForLinkedNeighbors( delegate ( Planet neighbor )
            {
                ZenmevelPoint location = Engine_AIW2.Instance.CombatCenter.GetPointAtAngleAndDistance( planet.GalaxyLocation.GetAngleToDegrees( neighbor.GalaxyLocation ), distance );
                GameEntity_Other wormhole = GameEntity_Other.CreateNew( natural, wormholeType, location, Context );
                if ( wormhole != null )
                    wormhole.SetLinkedPlanetIndex( neighbor.PlanetIndex );
                return DelReturn.Continue;
            } );
        }

        // These map types place no special entities; the factions seed their own.
        public void SeedSpecialEntities_EarlyPreMajorFactionClaims( Galaxy galaxy, ZenmevelSimContext Context, MapTypeData MapType )
        {
        }

        public void SeedSpecialEntities_MiddlePostMajorFactionClaims( Galaxy galaxy, ZenmevelSimContext Context, MapTypeData MapType )
        {
        }

        public void SeedSpecialEntities_LateAfterAllFactionSeeding( Galaxy galaxy, ZenmevelSimContext Context, MapTypeData MapType )
        {
        }
    }
}
