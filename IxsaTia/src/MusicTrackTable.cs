/*
 * Reads each track's bundle name, file name, type and optional sub-tag, then appends the track to
 * the full list kept for its type in MusicTypeData.Lookup. MusicTypeData.Initialize fills that
 * array before it loads this table, so the slot is filled before any row is read.
 */
using System;
using UnityEngine;

namespace IxsaTia {
    public class MusicTrackTable : ZenmevelDynamicTable<MusicTrack> {
        public static readonly MusicTrackTable Instance = new MusicTrackTable();

        public MusicTrackTable() : base( "Music", ZenmevelDynamicTableType.XMLDirectory, true, false ) {
        }

        public override DelReturn NodeProcessor( ZenmevelXMLElement Data, MusicTrack TypeDataObject ) {
            Data.Fill( "bundle_name", ref TypeDataObject.Filename.BundleName, !ZenmevelXML.ReadingPartialRecord );
            Data.Fill( "filename", ref TypeDataObject.Filename.PathInBundle, !ZenmevelXML.ReadingPartialRecord );
            Data.FillEnum<MusicType>( "type", ref TypeDataObject.Type, !ZenmevelXML.ReadingPartialRecord );
            Data.Fill( "sub_tag", ref TypeDataObject.SubTag, false );
            MusicTypeData.Lookup[(int)TypeDataObject.Type].AddMusicTrackToFullList( TypeDataObject );
            return DelReturn.Continue;
        }
    }
}
