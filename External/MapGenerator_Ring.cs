using IxsaTia;
using LanriMex;

namespace Zenmevel.AIW2.External
{
    /// <summary>
    /// Lays the planets out around a circle and links each to the next.
    /// </summary>
    public class MapGenerator_Ring : MapGenerator_Base
    {
        /// <summary>
        /// The planets go round a circle centred on the galaxy, sized so that neighbours are about
        /// the planet spacing apart, each moved in or out and along the circle by a little. Each is
        /// linked to the next, the last to the first; and about one planet in four also gets a
        /// shortcut to the planet two further on.
        /// </summary>
        public override void Generate( Galaxy galaxy, ZenmevelSimContext Context, MapConfiguration MapConfig, MapTypeData MapType )
        {
            int count = MapConfig.GetClampedNumberOfPlanetsForMapType( MapType );
            int radius = count * PlanetSpacing * 1000 / 6283;
            int jitter = PlanetSpacing / 4;
            for ( int i = 0; i < count; i++ )
            {
                float angle = ( i * 360f + Context.RandomToUse.NextInclus( -90, 90 ) ) / count;
                int distance = radius + Context.RandomToUse.NextInclus( -jitter, jitter );
                ZenmevelPoint point = Mat.GetPointFromCircleCenter( ZenmevelPoint.ZeroZeroPoint, distance, AngleDegrees.Create( angle ) );
                Planet planet = galaxy.AddPlanet( PlanetType.Normal, point, Context );
                if ( i > 0 )
                    planet.AddLinkTo( galaxy.Planets[i - 1] );
            }
            galaxy.Planets[count - 1].AddLinkTo( galaxy.Planets[0] );

            for ( int i = 0; i < count; i++ )
            {
                if ( Context.RandomToUse.Next( 0, 4 ) != 0 )
                    continue;
                galaxy.Planets[i].AddLinkTo( galaxy.Planets[( i + 2 ) % count] );
            }
            LogPlanets( galaxy );
        }
    }
}
