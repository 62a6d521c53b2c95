/*
 * Reads tech upgrades from XML and keeps them in a list ordered by sort group, then sort index,
 * then internal name. From that list it derives the upgrades that are both visible on menus and
 * weapon upgrades, and random picks come from that subset. TechHistoryEvent records one unlock's
 * upgrade, cost, time and mark, round-trips it through serialization buffers in a fixed order, and
 * formats it as a coloured line of text.
 */
using IxsaTia;
using System.Collections.Generic;
namespace LanriMex {
	public class TechUpgrade : ZenmevelDynamicTableRow {
		public string IconPath;
		public bool IsVisibleOnMenus = true;
		public int SortGroup = 0;
		public int SortIndex = 0;
		public bool IsWeaponUpgrade = false;
		public List<int> ScienceCostPerTimeUnlocked = new List<int>();
		public readonly List<GameEntityTypeData> ShipTypesThatThisBenefits = new List<GameEntityTypeData>();

		public TechUpgrade() {
		}
		public void NodeProcessor( ZenmevelXMLElement Data ) {
			Data.FillList( "science_cost_per_time_unlocked", ScienceCostPerTimeUnlocked, !ZenmevelXML.ReadingPartialRecord, true );
			Data.Fill( "is_visible_on_menus", ref IsVisibleOnMenus );
			Data.Fill( "sort_group", ref SortGroup, !ZenmevelXML.ReadingPartialRecord );
			Data.Fill( "sort_index", ref SortIndex, !ZenmevelXML.ReadingPartialRecord );
			Data.Fill( "weapon_upgrade", ref IsWeaponUpgrade );
			Data.Fill( "icon_path", ref IconPath );
		}
	}
	public class TechUpgradeTable : ZenmevelDynamicTable<TechUpgrade> {
		public static readonly TechUpgradeTable Instance = new TechUpgradeTable();
		public readonly List<TechUpgrade> SortedTechUpgrades = new List<TechUpgrade>();
		public readonly List<TechUpgrade> TechVaultEligibleUpgrades = new List<TechUpgrade>();

		public TechUpgradeTable() : base( "TechUpgrade" ) {
		}
		public override DelReturn NodeProcessor( ZenmevelXMLElement Data, TechUpgrade TypeDataObject ) {
			TypeDataObject.NodeProcessor( Data );
			if ( !SortedTechUpgrades.Contains( TypeDataObject ) )
				SortedTechUpgrades.Add( TypeDataObject );
			return DelReturn.Continue;
		}
		public override void DoPostInitializationLogic() {
			// Ties fall through to the next key, so (group 1, index 2, "B") sorts after (1, 2,
			// "A") and before (1, 3, "A").
			SortedTechUpgrades.Sort( delegate( TechUpgrade tech1, TechUpgrade tech2 ) {
				int val = tech1.SortGroup.CompareTo( tech2.SortGroup );
				if ( val != 0 ) return val;

				val = tech1.SortIndex.CompareTo( tech2.SortIndex );
				if ( val != 0 ) return val;

				return tech1.InternalName.CompareTo( tech2.InternalName );
			} );
			// This runs after the sort, so the eligible list keeps the same order.
			for ( int i = 0; i < SortedTechUpgrades.Count; i++ ) {
				if ( SortedTechUpgrades[i].IsVisibleOnMenus && SortedTechUpgrades[i].IsWeaponUpgrade )
					TechVaultEligibleUpgrades.Add( SortedTechUpgrades[i] );
			}
		}
		public TechUpgrade GetRandomRow( ZenmevelSimContext Context ) {
			return TechVaultEligibleUpgrades[Context.RandomToUse.Next( 0, TechVaultEligibleUpgrades.Count )];
		}
	}
	public class TechHistoryEvent {
		/// <summary>
		/// With the constructor private, Create and DeserializeFrom are the only ways to build an
		/// event.
		/// </summary>
		private TechHistoryEvent() {
		}
		public static TechHistoryEvent Create( TechUpgrade upgrade, int cost, int time, int mark ) {
			TechHistoryEvent toReturn = new TechHistoryEvent();
			toReturn.upgrade = upgrade;
			toReturn.cost = cost;
			toReturn.time = time;
			toReturn.mark = mark;
			return toReturn;
		}

		public TechUpgrade upgrade;
		public int cost;
		public int time;
		public int mark;
		/// <summary>
		/// DeserializeFrom reads the upgrade, cost, time and mark in exactly this order, so both
		/// methods must change together.
		/// </summary>
		public void SerializeTo( ZenmevelSerializationBuffer Buffer ) {
			TechUpgradeTable.Instance.SerializeByInternalName( this.upgrade, Buffer );
			Buffer.AddItem( this.cost );
			Buffer.AddItem( this.time );
			Buffer.AddItem( this.mark );
		}
		public static TechHistoryEvent DeserializeFrom( ZenmevelDeserializationBuffer Buffer ) {
			TechHistoryEvent toReturn = new TechHistoryEvent();
			toReturn.upgrade = TechUpgradeTable.Instance.DeserializeByInternalName( Buffer, "TechHistoryEvent" );
			toReturn.cost = Buffer.ReadInt32();
			toReturn.time = Buffer.ReadInt32();
			toReturn.mark = Buffer.ReadInt32();
			return toReturn;
		}
		public override string ToString() {
			ZenmevelDoubleCharacterBuffer buffer = new ZenmevelDoubleCharacterBuffer();
			// A negative mark uses ordinal 0 for the colour lookup, but the text still shows the
			// raw mark.
			Balance_MarkLevel markLevel = Balance_MarkLevelTable.RowsByOrdinal[mark < 0 ? 0 : mark];
			buffer.Add( Engine_Universal.ToHoursAndMinutesString( time ) );
			buffer.Add( ": unlocked " ).Add( upgrade.DisplayName, "a1ffa1" ).Add( " mark " ).Add( mark.ToString(), markLevel.ColorHex ).Add( " at a cost of " ).Add( cost.ToString(), "7CE9FF" ).Add( "\n" );
			return buffer.GetStringAndResetForNextUpdate();
		}
	}
}
