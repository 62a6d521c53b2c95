/*
 * Loads camera types from XML, each naming an assembly and a type for its camera logic, and builds
 * ordered lists of them for the main view and the galaxy map. Pre-initialization empties the
 * working lists, and each processed record adds its row once. Post-initialization sorts by
 * SortForSettings and copies the result into arrays, with galaxy-map types taken as a subset in
 * the same order.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using IxsaTia;

namespace LanriMex
{
    public class ZenmevelCameraType : ZenmevelDynamicTableRow
    {

		public bool IsAvailableForGalaxyMap;
		public int SortForSettings = 0;
        public string DllName = string.Empty;
        public string TypeName = string.Empty;
		/// <summary>
		/// Resolves the logic from DllName and TypeName at call time, so both names must be filled
		/// first.
		/// </summary>
		public ICameraLogic GenerateImplementation()
		{
            return ZenmevelExternalTypeManager.LoadType<ICameraLogic>( this.DllName, string.Empty, this.TypeName );
		}
    }

    public class ZenmevelCameraTypeTable : ZenmevelDynamicTable<ZenmevelCameraType>
    {
		public ZenmevelCameraType[] OrderedCameraTypesForMain;
		public ZenmevelCameraType[] OrderedCameraTypesForGalaxyMap;

		public List<ZenmevelCameraType> CameraTypesForMain = new List<ZenmevelCameraType>();
		public List<ZenmevelCameraType> CameraTypesForGalaxyMap = new List<ZenmevelCameraType>();
        public static readonly ZenmevelCameraTypeTable Instance = new ZenmevelCameraTypeTable();

        public ZenmevelCameraTypeTable() : base( "CameraType", ZenmevelDynamicTableType.Core, true, false )
        {
        }

        public override void DoPreInitializationLogic()
        {
			// The lists are emptied before records are read so that a reload starts from nothing.
			this.CameraTypesForMain.Clear();
			this.CameraTypesForGalaxyMap.Clear();
        }

        public override DelReturn NodeProcessor( ZenmevelXMLElement Data, ZenmevelCameraType TypeDataObject )
        {
			Data.Fill( "sort_for_settings", ref TypeDataObject.SortForSettings, !ZenmevelXML.ReadingPartialRecord );
			Data.Fill( "is_available_for_galaxy_map", ref TypeDataObject.IsAvailableForGalaxyMap, !ZenmevelXML.ReadingPartialRecord );

            Data.Fill( "dll_name", ref TypeDataObject.DllName, !ZenmevelXML.ReadingPartialRecord );
            Data.Fill( "type_name", ref TypeDataObject.TypeName, !ZenmevelXML.ReadingPartialRecord );
            TypeDataObject.GenerateImplementation();

			if ( !this.CameraTypesForMain.Contains( TypeDataObject ) )
				this.CameraTypesForMain.Add( TypeDataObject );
            return DelReturn.Continue;
        }

		public override void DoPostInitializationLogic()
		{
            // For example, sort values 2, 0, 1 give the order 0, 1, 2. List.Sort is not stable, so
            // equal values have no fixed order.
            this.CameraTypesForMain.Sort( delegate( ZenmevelCameraType t1, ZenmevelCameraType t2 )
            {
                return t1.SortForSettings.CompareTo( t2.SortForSettings );
            } );

            this.OrderedCameraTypesForMain = new ZenmevelCameraType[this.CameraTypesForMain.Count];
            for (int i=0;i<this.CameraTypesForMain.Count;i++)
			{
                ZenmevelCameraType type = this.CameraTypesForMain[ i ];
				// Filtering happens after the sort, so the galaxy-map list inherits the main
				// order.
				if ( type.IsAvailableForGalaxyMap )
					this.CameraTypesForGalaxyMap.Add( type );
				this.OrderedCameraTypesForMain[ i ] = type;
			}
            this.OrderedCameraTypesForGalaxyMap = new ZenmevelCameraType[this.CameraTypesForGalaxyMap.Count];
            for ( int i = 0; i < this.CameraTypesForGalaxyMap.Count; i++ )
            {
                ZenmevelCameraType type = this.CameraTypesForGalaxyMap[ i ];
                this.OrderedCameraTypesForGalaxyMap[ i ] = type;
            }
		}
    }
}
