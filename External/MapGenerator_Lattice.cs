using System;
using System.Collections.Generic;
using IxsaTia;
using LanriMex;

namespace Zenmevel.AIW2.External
{
    /// <summary>
    /// Lays the planets out on a grid and links each to its neighbours.
    /// </summary>
    public class MapGenerator_Lattice : MapGenerator_Base
    {
        /// <summary>
        /// The planets fill a square grid row by row, centred on the galaxy, each moved off its
        /// grid point by up to a third of the spacing. Each is linked to the planets left of and
        /// above it; then about one link in four is dropped, unless dropping it would cut the
        /// galaxy in two.
        /// </summary>
        public override void Generate( Galaxy galaxy, ZenmevelSimContext Context, MapConfiguration MapConfig, MapTypeData MapType )
        {
            int count = MapConfig.GetClampedNumberOfPlanetsForMapType( MapType );
            int columns = (int)Math.Ceiling( Math.Sqrt( count ) );
            int rows = ( count + columns - 1 ) / columns;
            int jitter = PlanetSpacing / 3;
            for ( int i = 0; i < count; i++ )
            {
                int column = i % columns;
                int row = i / columns;
                int x = ( column * 2 - columns + 1 ) * PlanetSpacing / 2 + Context.RandomToUse.NextInclus( -jitter, jitter );
                int y = ( row * 2 - rows + 1 ) * PlanetSpacing / 2 + Context.RandomToUse.NextInclus( -jitter, jitter );
                Planet planet = galaxy.AddPlanet( PlanetType.Normal, x, y, Context );
                planet.Mapgen_WorkingGridX = column;
                planet.Mapgen_WorkingGridY = row;
                if ( column > 0 )
                    planet.AddLinkTo( galaxy.Planets[i - 1] );
                if ( row > 0 )
                    planet.AddLinkTo( galaxy.Planets[i - columns] );
            }

            for ( int i = 0; i < count; i++ )
            {
                Planet planet = galaxy.Planets[i];
                List<Planet> later = new List<Planet>();
                planet.DoForLinkedNeighbors( delegate ( Planet neighbor )
                {
                    if ( neighbor.PlanetIndex > planet.PlanetIndex )
                        later.Add( neighbor );
                    return DelReturn.Continue;
                } );
                for ( int j = 0; j < later.Count; j++ )
                {
                    if ( Context.RandomToUse.Next( 0, 4 ) != 0 )
                        continue;
                    planet.RemoveLinkTo( later[j] );
                    if ( !planet.MapGenOnly_GetIsConnectedByAnyLinksTo( later[j] ) )
                        planet.AddLinkTo( later[j] );
                }
            }
            LogPlanets( galaxy );
        }
    }
}
