/*
 * Loads scenario rows from XML and resolves each row's implementation from its dll and type names
 * as soon as they are read. A chosen scenario can then copy its forced map type and seed into both
 * the lobby working setup and the long-term stored setup.
 */
using IxsaTia;
namespace LanriMex {
	public class ScenarioData : ZenmevelDynamicTableRow {
		public bool DoNotSerializeSetupToOrFromSettings;
		public string DllName = string.Empty;
		public string TypeName = string.Empty;
		public MapTypeData ForceMapType;
		public int ForceMapSeed;

		public IScenarioImplementation Implementation;
		public ScenarioData() {
		}
		/// <summary>
		/// Always records this scenario in the stored setup. The map type is overridden only when
		/// one is forced, and the seed only when it is above zero, so a seed of 0 or below leaves
		/// both setups' seeds unchanged.
		/// </summary>
		public void ApplyForcedSetupRules() {
			World_AIW2.Instance.SetupStoredLongTerm.Scenario = this;
			if ( ForceMapType != null ) {
				World_AIW2.Instance.SetupWorkingForLobbyOnly.MapType = this.ForceMapType;
				World_AIW2.Instance.SetupStoredLongTerm.MapType = this.ForceMapType;
			}
			if ( ForceMapSeed > 0 ) {
				World_AIW2.Instance.SetupWorkingForLobbyOnly.Seed = this.ForceMapSeed;
				World_AIW2.Instance.SetupStoredLongTerm.Seed = this.ForceMapSeed;
			}
		}
	}
	public class ScenarioDataTable : ZenmevelDynamicTable<ScenarioData> {
		public static readonly ScenarioDataTable Instance = new ScenarioDataTable();
		public ScenarioDataTable() : base( "Scenario" ) {
		}
		public override DelReturn NodeProcessor( ZenmevelXMLElement Data, ScenarioData TypeDataObject ) {
			Data.Fill( "dll_name", ref TypeDataObject.DllName, !ZenmevelXML.ReadingPartialRecord );
			Data.Fill( "type_name", ref TypeDataObject.TypeName, !ZenmevelXML.ReadingPartialRecord );
			Data.Fill( "do_not_serialize_setup_to_or_from_settings", ref TypeDataObject.DoNotSerializeSetupToOrFromSettings );
			Data.Fill( "force_map_type", MapTypeDataTable.Instance, ref TypeDataObject.ForceMapType );
			Data.Fill( "force_map_seed", ref TypeDataObject.ForceMapSeed );
			TypeDataObject.Implementation = ZenmevelExternalTypeManager.LoadType<IScenarioImplementation>( TypeDataObject.DllName, string.Empty, TypeDataObject.TypeName );
			return DelReturn.Continue;
		}
	}
}
