/*
 * Builds a flat sketch of the planet being viewed and its link neighborhood, for drawing inside a
 * square of a given side length. GeneratePsuedoPlanetData puts the viewed planet at the square's
 * center as entry 0. It places each linked neighbor around that center along its real galaxy
 * angle. Each entry's ConnectedPoints holds the end points of the lines drawn from it.
 */
using System.Collections.Generic;
using IxsaTia;

namespace LanriMex
{
  /// <summary>
  /// Data for drawing stuff
  /// </summary>
  public class PsuedoPlanetData
  {
    public readonly ZenmevelPoint Coordinates;
    public readonly string Name = string.Empty;
    public readonly int PlanetIndex;
    /// <summary>
    /// End points of lines drawn from Coordinates. GeneratePsuedoPlanetData fills this list and may
    /// add the same point more than once.
    /// </summary>
    public readonly List<ZenmevelPoint> ConnectedPoints = new List<ZenmevelPoint>();
    public PsuedoPlanetData( ZenmevelPoint coordinates, string name, int planetIndex )
    {
      this.Coordinates = coordinates;
      this.Name = name;
      this.PlanetIndex = planetIndex;
    }
    public static List<PsuedoPlanetData> GeneratePsuedoPlanetData( int SquareSideLength )
    {
      List<PsuedoPlanetData> toreturn = new List<PsuedoPlanetData>();

      Planet currentPlanet = Engine_AIW2.Instance.NonSim_GetPlanetBeingCurrentlyViewed();
      // With no planet in view the result is an empty list, so callers can't assume entry 0
      // exists.
      if ( currentPlanet == null )
        return toreturn;


      // The center is half the side length, by shift: side 300 gives (150,150), and side 301 also
      // gives 150.
      ZenmevelPoint centerPoint = ZenmevelPoint.ZeroZeroPoint;
      centerPoint.X = SquareSideLength >> 1;
      centerPoint.Y = centerPoint.X;
      toreturn.Add( new PsuedoPlanetData( centerPoint, currentPlanet.Name, currentPlanet.PlanetIndex ) );
      // With side 300, neighbors sit 100 from the center. Anything farther sits 600 away, well
      // outside the square, so lines to those points run off its edge.
      int neighborDistance = SquareSideLength / 3;
      int nonNeighborDistance = SquareSideLength * 2;
      currentPlanet.DoForLinkedNeighbors( delegate ( Planet neighbor )
      {
        AngleDegrees degrees = currentPlanet.GalaxyLocation.GetAngleToDegrees( neighbor.GalaxyLocation );
        ZenmevelPoint neighborLoc = centerPoint.GetPointAtAngleAndDistance( degrees, neighborDistance );
        // Entry 0 gets one line end per neighbor, in the order DoForLinkedNeighbors visits them.
        toreturn[0].ConnectedPoints.Add( neighborLoc );
        PsuedoPlanetData neighborPlanetPsudeoData = new PsuedoPlanetData( neighborLoc, neighbor.Name, neighbor.PlanetIndex );
        toreturn.Add( neighborPlanetPsudeoData );
        neighbor.DoForLinkedNeighbors( delegate ( Planet neighborNeighbor )
        {
          // A link back to the viewed planet ends at the center. A link to another neighbor of the
          // viewed planet ends at that neighbor's own ring position, because both use the angle
          // measured from the viewed planet.
          if ( neighborNeighbor == currentPlanet )
          {
            neighborPlanetPsudeoData.ConnectedPoints.Add( centerPoint );
          }
          else
          {
            int distance;
            if ( neighborNeighbor.GetIsDirectlyLinkedTo( currentPlanet ) )
              distance = neighborDistance;
            else
              distance = nonNeighborDistance;
            AngleDegrees innerDegrees = currentPlanet.GalaxyLocation.GetAngleToDegrees( neighborNeighbor.GalaxyLocation );
            ZenmevelPoint innerNeighborLoc = centerPoint.GetPointAtAngleAndDistance( innerDegrees, distance );
            neighborPlanetPsudeoData.ConnectedPoints.Add( innerNeighborLoc );
          }
          return DelReturn.Continue;
        } );//don't bother to check against duplicates .. it is an expensive check
        return DelReturn.Continue;
      } );//no point in checking duplicates for this attempt

      return toreturn;
    }
  }
}
