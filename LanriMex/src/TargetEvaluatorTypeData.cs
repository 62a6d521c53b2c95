/*
 * Loads target evaluator rows from XML. Each row names a dll and a type, which
 * ZenmevelExternalTypeManager.LoadType resolves into the row's ITargetEvaluatorImplementation.
 */
using IxsaTia;
namespace LanriMex {
	public class TargetEvaluatorTypeData : ZenmevelDynamicTableRow {
		public string DllName = string.Empty;
		public string TypeName = string.Empty;
		public ITargetEvaluatorImplementation Implementation;
		public TargetEvaluatorTypeData() {
		}
	}
	public class TargetEvaluatorTypeDataTable : ZenmevelDynamicTable<TargetEvaluatorTypeData> {
		public static readonly TargetEvaluatorTypeDataTable Instance = new TargetEvaluatorTypeDataTable();
		public TargetEvaluatorTypeDataTable() : base( "TargetEvaluator" ) {
		}
		public override DelReturn NodeProcessor( ZenmevelXMLElement Data, TargetEvaluatorTypeData TypeDataObject ) {
			Data.Fill( "dll_name", ref TypeDataObject.DllName, !ZenmevelXML.ReadingPartialRecord );
			Data.Fill( "type_name", ref TypeDataObject.TypeName, !ZenmevelXML.ReadingPartialRecord );
			// Both names must be filled before this call because LoadType reads them. The
			// implementation is resolved again each time the row is processed.
			TypeDataObject.Implementation = ZenmevelExternalTypeManager.LoadType<ITargetEvaluatorImplementation>( TypeDataObject.DllName, string.Empty, TypeDataObject.TypeName );
			return DelReturn.Continue;
		}
	}
}
