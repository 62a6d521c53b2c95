using IxsaTia;

namespace LanriMex
{
	/// <summary>
	/// This basically stores the formation that ships in a fleet will fly in. The column of ships that orbits a planet is one type of
	/// formation. There are various "flock" kinds of simulations that could result in different movement patterns, all
	/// of which would be formations.
	/// </summary>
	public class FleetFormationTypeData : ZenmevelDynamicTableRow
	{
		public IFleetFormationImplementation Implementation;
		public string DllName = string.Empty;
		public string TypeName = string.Empty;
	}

	public class FleetFormationTypeDataTable : ZenmevelDynamicTable<FleetFormationTypeData>
	{
		public static readonly FleetFormationTypeDataTable Instance = new FleetFormationTypeDataTable();
		public FleetFormationTypeDataTable() : base( "FleetFormation", ZenmevelDynamicTableType.Core_TakesFromOtherFilesOutsideBaseGame, true, false ) { }
		
		public override DelReturn NodeProcessor( ZenmevelXMLElement Data, FleetFormationTypeData TypeDataObject )
		{
			// On a partial record these are optional, so an override file can change other
			// attributes without restating the dll and type.
			Data.Fill( "dll_name", ref TypeDataObject.DllName, !ZenmevelXML.ReadingPartialRecord );
			Data.Fill( "type_name", ref TypeDataObject.TypeName, !ZenmevelXML.ReadingPartialRecord );

			// Resolves the implementation from the dll and type names just read, so both must be
			// filled before this call; a null result leaves Implementation null and skips
			// LoadCustomData.
			TypeDataObject.Implementation = ZenmevelExternalTypeManager.LoadType<IFleetFormationImplementation>( TypeDataObject.DllName, string.Empty, TypeDataObject.TypeName );
			if ( TypeDataObject.Implementation != null )
				TypeDataObject.Implementation.LoadCustomData( TypeDataObject );

			return DelReturn.Continue;
		}
	}
}
