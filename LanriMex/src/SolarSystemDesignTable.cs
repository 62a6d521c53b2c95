/*
 * Loads solar system layouts from XML into one shared table; each row gives a star type, an
 * overall radius and a list of planets with orbit settings. NodeProcessor fills one
 * SolarSystemDesign per XML node. It logs out-of-range values without rejecting them. It leaves
 * the planet list sorted by orbital radius.
 */
using System;
using System.Collections.Generic;
using IxsaTia;

namespace LanriMex
{
  public class SolarSystemDesign : ZenmevelDynamicTableRow
  {
    public StarType StarType;
    /// <summary>
    /// Expected between 10 and 400
    /// </summary>
    public int Radius;
    /// <summary>
    /// Runs from the innermost orbit to the outermost once NodeProcessor has finished.
    /// </summary>
    public readonly List<PlanetDesign> Planets = new List<PlanetDesign>();
  }
  public class PlanetDesign
  {
    public PlanetDesignType Type;
    /// <summary>
    /// Between 10 and whatever, based on the Radius of the entire SolarSystemDesign
    /// </summary>
    public int OrbitalRadius;
    /// <summary>
    /// 0 means it is stationary ... otherwise 5 to 240 minutes
    /// </summary>
    public int OrbitalPeriodInMinutes;
    public int OrbitalBeltWidth;
  }
  public class SolarSystemDesignTable : ZenmevelDynamicTable<SolarSystemDesign>
  {
    public SolarSystemDesignTable() : base( "SolarSystemDesign", ZenmevelDynamicTableType.MainGameData, true, false ) { }
    public static readonly SolarSystemDesignTable Instance = new SolarSystemDesignTable();
    public override DelReturn NodeProcessor( ZenmevelXMLElement Data, SolarSystemDesign TypeDataObject )
    {
      // The third argument is true for a full record and false for a partial one, so a partial
      // record can leave StarType and Radius as they were.
      Data.FillEnum<StarType>( "star_type", ref TypeDataObject.StarType, !ZenmevelXML.ReadingPartialRecord );
      Data.Fill( "radius", ref TypeDataObject.Radius, !ZenmevelXML.ReadingPartialRecord );
      // Out-of-range radii are logged but kept, so a radius of 5 still loads.
      if ( TypeDataObject.Radius < 10 )
        LogError( "solar design " + TypeDataObject.InternalName + " Radius < 10" );
      if ( TypeDataObject.Radius > 400 )
        LogError( "solar design " + TypeDataObject.InternalName + " Radius > 400" );

      // A full record rebuilds the planet list, while a partial record appends its planets to the
      // ones already there.
      if ( !ZenmevelXML.ReadingPartialRecord )
        TypeDataObject.Planets.Clear();
      List<ZenmevelXMLElement> PlanetElements = Data.GetChildrenOfType( "planet" );
      for ( int i = 0; i < PlanetElements.Count; i++ )
      {
        ZenmevelXMLElement PlanetDataElement = PlanetElements[i];
        PlanetDesign design = new PlanetDesign();
        TypeDataObject.Planets.Add( design );
        PlanetDataElement.FillEnum<PlanetDesignType>( "type", ref design.Type, true );
        PlanetDataElement.Fill( "orbital_radius", ref design.OrbitalRadius, true );
        if ( design.OrbitalRadius < 10 )
          LogError( "solar design " + TypeDataObject.InternalName + " planet " + i + " Radius < 10" );
        // Checked against the radius read just above: a planet at 120 in a system of radius 100 is
        // logged but kept.
        if ( design.OrbitalRadius > TypeDataObject.Radius )
          LogError( "solar design " + TypeDataObject.InternalName + " planet " + i + " Radius > solar radius (" + TypeDataObject.Radius + ")" );
        // Period and belt width are read with false, unlike type and orbital radius. A period of 0
        // skips the range checks below.
        PlanetDataElement.Fill( "orbital_period_in_minutes", ref design.OrbitalPeriodInMinutes, false );
        if ( design.OrbitalPeriodInMinutes > 0 )
        {
          if ( design.OrbitalPeriodInMinutes < 5 )
            LogError( "solar design " + TypeDataObject.InternalName + " planet " + i + " orbital period < 5 minutes" );
          if ( design.OrbitalPeriodInMinutes > 240 )
            LogError( "solar design " + TypeDataObject.InternalName + " planet " + i + " orbital period > 240 minutes" );
        }
        PlanetDataElement.Fill( "orbital_belt_width", ref design.OrbitalBeltWidth, false );
      }
      // Sorting runs after every planet is added, so the index i in the log messages above follows
      // XML order, not final position. List.Sort is not stable, so planets with equal radii may
      // swap places.
      TypeDataObject.Planets.Sort( delegate ( PlanetDesign left, PlanetDesign right )
      {
        return left.OrbitalRadius.CompareTo( right.OrbitalRadius );
      } );
      return DelReturn.Continue;
    }
  }
}
