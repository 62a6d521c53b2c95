/*
 * Describes one kind of map that can be generated. Each row is filled from data by the table's
 * NodeProcessor, which also loads the generator object named by the row's library and type name.
 * The planet-count getters raise values below a floor to that floor.
 */
using System.Text;
using IxsaTia;
namespace LanriMex
{
  public class MapTypeData : ZenmevelDynamicTableRow
  {
    public string Description = string.Empty;
    public bool IsTestChamber = false;
    public string DllName = string.Empty;
    public string TypeName = string.Empty;
    public string Name = string.Empty;
    public int MinPlanetsBase;
    public int MaxPlanetsBase;
    /// <summary>
    /// Values under 10 are raised to 10, so min_planets 5 gives 10, while 15 stays 15.
    /// </summary>
    public int GetMinPlanets()
    {
      if ( this.MinPlanetsBase < 10 )
        return 10;
      return this.MinPlanetsBase;
    }
    /// <summary>
    /// Values under 90 are raised to 90, so max_planets 60 gives 90, while 120 stays 120.
    /// </summary>
    public int GetMaxPlanets()
    {
      if ( this.MaxPlanetsBase < 90 )
        return 90;
      return this.MaxPlanetsBase;
    }
    public IMapGenerator Generator = null;
  }
  public class MapTypeDataTable : ZenmevelDynamicTable<MapTypeData>
  {
    public static readonly MapTypeDataTable Instance = new MapTypeDataTable();
    public MapTypeDataTable() : base( "MapType", ZenmevelDynamicTableType.DataOnly ) { }
    /// <summary>
    /// The author line is read and discarded. The is_test_chamber flag is filled without the extra
    /// argument the other fields pass.
    /// </summary>
    public override DelReturn NodeProcessor( ZenmevelXMLElement Data, MapTypeData TypeDataObject )
    {
      /*AuthorLine*/Data.GetString( "author_line" );
      Data.Fill( "name", ref TypeDataObject.Name, !ZenmevelXML.ReadingPartialRecord );
      Data.Fill( "description", ref TypeDataObject.Description, !ZenmevelXML.ReadingPartialRecord );
      Data.Fill( "dll_name", ref TypeDataObject.DllName, !ZenmevelXML.ReadingPartialRecord );
      Data.Fill( "type_name", ref TypeDataObject.TypeName, !ZenmevelXML.ReadingPartialRecord );
      Data.Fill( "min_planets", ref TypeDataObject.MinPlanetsBase, !ZenmevelXML.ReadingPartialRecord );
      Data.Fill( "max_planets", ref TypeDataObject.MaxPlanetsBase, !ZenmevelXML.ReadingPartialRecord );
      Data.Fill( "is_test_chamber", ref TypeDataObject.IsTestChamber );
      // Loads the generator at data-load time from the DLL and type names just read, so both must
      // be filled first.
      TypeDataObject.Generator = ZenmevelExternalTypeManager.LoadType<IMapGenerator>( TypeDataObject.DllName, string.Empty, TypeDataObject.TypeName );
      return DelReturn.Continue;
    }
  }
}
