/*
 * Supplies the planet name lists. Each row names a subdirectory under PlanetNames, and its names
 * are read from there the first time they are asked for.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxsaTia;
namespace LanriMex
{
  public class PlanetNameTypeData : ZenmevelDynamicTableRow
  {
    public string Description = string.Empty;
    public string Subdirectory;
    private List<string> PossibleNames = new List<string>();
    /// <summary>
    /// Loads lazily while the list is empty. An import that throws is logged, and a single fallback
    /// name is added so later calls do not retry. The cached list itself is returned, so changes
    /// made by callers persist.
    /// </summary>
    public List<string> GetPossibleNames()
    {
      if ( this.PossibleNames.Count == 0 )
      {
        try
        {
          ZenmevelXML.ImportIntoStringList_Directory( this.PossibleNames,"PlanetNames/" + this.Subdirectory, false );
        }
        catch ( Exception e )
        {
          ZenmevelDebugging.ZenmevelDebugLog( "Error when trying to import from the directory 'PlanetNames/" + this.Subdirectory + "': \n\n" + e, Verbosity.ShowAsError );
          this.PossibleNames.Add( "Malkovich" );
        }
      }
      return PossibleNames;
    }
  }
  public class PlanetNameTypeDataTable : ZenmevelDynamicTable<PlanetNameTypeData>
  {
    public static readonly PlanetNameTypeDataTable Instance = new PlanetNameTypeDataTable();
    public PlanetNameTypeDataTable() : base( "PlanetNameType", ZenmevelDynamicTableType.DataOnly ) { }
    public override DelReturn NodeProcessor( ZenmevelXMLElement Data, PlanetNameTypeData TypeDataObject )
    {
      Data.Fill( "description", ref TypeDataObject.Description, !ZenmevelXML.ReadingPartialRecord );
      // The subdirectory is used as read, appended after "PlanetNames/".
      Data.Fill( "subdir", ref TypeDataObject.Subdirectory, !ZenmevelXML.ReadingPartialRecord );
      return DelReturn.Continue;
    }
  }
}
