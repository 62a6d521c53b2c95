/*
 * Reads test chamber rows from XML as a list of spawn instructions, one per spawn child element.
 * Each instruction holds an entity type, a faction, x and y offsets and a mark level.
 */
using IxsaTia;
using System.Collections.Generic;
namespace LanriMex {
	public class TestChamber : ZenmevelDynamicTableRow {
		public readonly List<TestChamberInstruction> Instructions = new List<TestChamberInstruction>();
	}

	public class TestChamberTable : ZenmevelDynamicTable<TestChamber> {
		public static readonly TestChamberTable Instance = new TestChamberTable();
		public TestChamberTable() : base( "TestChamber" ) {
		}

		public override DelReturn NodeProcessor( ZenmevelXMLElement Data, TestChamber TypeDataObject ) {
			// Clearing first means a row processed again holds only the spawn children of the
			// latest element, not those of earlier passes as well.
			TypeDataObject.Instructions.Clear();
			List<ZenmevelXMLElement> spawnElements = Data.GetChildrenOfType( "spawn" );
			for ( int i = 0; i < spawnElements.Count; i++ ) {
				ZenmevelXMLElement element = spawnElements[i];
				TestChamberInstruction instruction = new TestChamberInstruction();
				element.Fill( "entity", GameEntityTypeDataTable.Instance, ref instruction.EntityType, true );
				element.FillEnum<FactionType>( "faction", ref instruction.FactionType, true );
				element.Fill( "x", ref instruction.SpawnXOffset );
				element.Fill( "y", ref instruction.SpawnYOffset );
				element.Fill( "mark_level", ref instruction.MarkLevel );
				TypeDataObject.Instructions.Add( instruction );
			}
			return DelReturn.Continue;
		}
	}
	/// <summary>
	/// A plain holder filled by TestChamberTable.NodeProcessor, with no logic of its own.
	/// </summary>
	public class TestChamberInstruction {
		public GameEntityTypeData EntityType;
		public FactionType FactionType;
		public int SpawnXOffset;
		public int SpawnYOffset;
		public int MarkLevel;
		public TestChamberInstruction() {
		}
	}
}
