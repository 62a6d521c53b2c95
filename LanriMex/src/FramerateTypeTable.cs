/// This file contains the tables that are used for defining framerate options.
///  You can have as many framerates as you'd like.  There are certain
///  limitations on what framerate choices are possible on mac, linux,
///  and windows, as defined by Unity itself.  But even given those limitations
///  these are the values you set for targeting those framerates

using System.Collections.Generic;

using IxsaTia;

namespace LanriMex
{
	/// The framerates that are allowed in the game defined in FramerateType.xml.
	public class FramerateType : ZenmevelDynamicTableRow
	{
		public int VSyncCount = 0; ///< This framerate is for a g_vSyncCount value.
		public int TargetFramerate = 0; ///< Or this framerate is for a target_framerate value.
	}

	///This is the links to the appropriate FramerateType elements.
	/// Used by table FramerateType.xml.
	public class FramerateTypeTable : ZenmevelDynamicTable<FramerateType>
	{
		public static readonly FramerateTypeTable Instance = new FramerateTypeTable();

		public List<FramerateType> FramerateTypes = new List<FramerateType>();

		public FramerateTypeTable() : base( "FramerateType", ZenmevelDynamicTableType.Core_TakesFromOtherFilesOutsideBaseGame, true, false ) { }

		public override void DoPreInitializationLogic()
		{
			// Emptied before loading so a reload does not append duplicate entries to the list
			// filled in NodeProcessor.
			FramerateTypes.Clear();
		}

		public override DelReturn NodeProcessor( ZenmevelXMLElement Data, FramerateType TypeDataObject ){
			// Both values are optional and default to 0, so a row normally sets only the one that
			// applies to it.
			Data.Fill( "vsync_count", ref TypeDataObject.VSyncCount, false ); 
			Data.Fill( "target_framerate", ref TypeDataObject.TargetFramerate, false );

			if ( !FramerateTypes.Contains( TypeDataObject ) )
				FramerateTypes.Add( TypeDataObject );

			return DelReturn.Continue;
		}
	}
}
