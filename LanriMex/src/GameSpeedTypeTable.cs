/*
 * Loads game speed rows carrying attack and move multipliers and collects them into a static list.
 * After loading it sorts that list and settles which speed is the default and where it sits.
 */
using System.Collections.Generic;
using System;

using IxsaTia;

namespace LanriMex
{
	public class GameSpeedType : ZenmevelDynamicTableRow
	{
		public int SortedIndex = 0;
		public FInt AttackDamage = FInt.One;
		public FInt MoveSpeed = FInt.One;
		public bool AmITheDefault = false;

		public class OffenseTier
		{
			public string Name;
			public FInt AbilityMultiplier = FInt.Zero;
		}
	}

	public class GameSpeedTypeTable : ZenmevelDynamicTable<GameSpeedType>
	{
		public static readonly GameSpeedTypeTable Instance = new GameSpeedTypeTable();

		public GameSpeedTypeTable()
			: base( "GameSpeedType", ZenmevelDynamicTableType.Core_TakesFromOtherFilesOutsideBaseGame, true, false )
		{
		}

		public override DelReturn NodeProcessor( ZenmevelXMLElement Data, GameSpeedType TypeDataObject )
		{
			Data.Fill( "attack_multiplier", ref TypeDataObject.AttackDamage, !ZenmevelXML.ReadingPartialRecord ); 
			Data.Fill( "move_multiplier", ref TypeDataObject.MoveSpeed, !ZenmevelXML.ReadingPartialRecord ); 
			Data.Fill( "sort_index", ref TypeDataObject.SortedIndex, !ZenmevelXML.ReadingPartialRecord ); 
			Data.Fill( "is_the_default", ref TypeDataObject.AmITheDefault, false ); 

			// Every row flagged as default overwrites DefaultSpeed, so the last one processed
			// wins.
			if ( TypeDataObject.AmITheDefault )
				DefaultSpeed = TypeDataObject;

			if ( !SortedGameSpeeds.Contains( TypeDataObject ) )
				SortedGameSpeeds.Add( TypeDataObject );

			return DelReturn.Continue;
		}

		public override void DoPostInitializationLogic()
		{
			// Orders by sort_index and breaks ties by InternalName, so rows with equal indexes
			// still come out in the same order each time.
			SortedGameSpeeds.Sort( delegate( GameSpeedType speed1, GameSpeedType speed2 )
			{
				int num = speed1.SortedIndex.CompareTo( speed2.SortedIndex );
				if ( num != 0 )
					return num;

				return speed1.InternalName.CompareTo( speed2.InternalName );
			} );

			// With no row flagged as default, the first speed after sorting becomes the default;
			// DefaultSpeedIndex is looked up only after the sort so it matches the final order.
			if ( DefaultSpeed == null )
				DefaultSpeed = SortedGameSpeeds[0];

			DefaultSpeedIndex = SortedGameSpeeds.IndexOf( DefaultSpeed );
		}

		public static List<GameSpeedType> SortedGameSpeeds = new List<GameSpeedType>();
		public static int DefaultSpeedIndex;
		public static GameSpeedType DefaultSpeed;
	}
}
