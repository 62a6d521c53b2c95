/*
 * Groups music tracks by MusicType. Initialize creates one entry per type in the static Lookup
 * array and then loads the track table, whose rows append to each entry's full list.
 * FillWorkingList rebuilds the playable list from that full list, skipping tracks whose path has
 * failed and, when given a sub-tag, tracks carrying it, and then shuffles the result.
 */
using System.Collections.Generic;

namespace IxsaTia {
    public class MusicTypeData {
        public static MusicTypeData[] Lookup = new MusicTypeData[(int)MusicType.Length];
        public static MusicTypeData currentMusicTypeData = null;

        public MusicType Type;
        private readonly List<MusicTrack> MusicListFull = new List<MusicTrack>();
        public readonly List<MusicTrack> MusicListWorking = new List<MusicTrack>();

        public MusicTypeData( MusicType Type ) {
            this.Type = Type;
        }

        /// <summary>
        /// called by the table for each music track with its relevant type
        /// </summary>
        public void AddMusicTrackToFullList( MusicTrack Track ) {
            MusicListFull.Add( Track );
        }

        /// <summary>
        /// is this music type completely empty?
        /// </summary>
        public bool GetHasAnyTracks() {
            return MusicListFull.Count > 0;
        }

        /// <summary>
        /// Create the Lookup items and load up the MusicTrackTable
        /// </summary>
        public static void Initialize() {
            // Must run before the table load below, since each row indexes Lookup by its type.
            // Every value from None up to, but not including, Length gets an entry.
            for ( MusicType t = MusicType.None; t < MusicType.Length; t++ )
                Lookup[(int)t] = new MusicTypeData( t );
            MusicTrackTable.Instance.Initialize( XmlLoadType.LoadBaseAndExpansionsAndMods );
        }

        public void FillWorkingList(string DisallowedSubTag) {
            // With no tracks at all, it returns before clearing and leaves the working list as it
            // was.
            if (MusicListFull.Count <= 0)
                return;
            MusicListWorking.Clear();
            for (int i = 0; i < MusicListFull.Count; i++) {
                MusicTrack track = MusicListFull[i];
                if ( track.Filename.HasEverFailedToFind )
                    continue;
                // A null or empty sub-tag turns the filter off; with "Battle", every track whose
                // sub-tag is "Battle" is left out.
                if ( DisallowedSubTag != null && DisallowedSubTag.Length > 0 && track.SubTag == DisallowedSubTag )
                    continue;
                MusicListWorking.Add( track );
            }

            if ( MusicListWorking.Count > 0 ) {
                // The list is shuffled three times in a row with the same random source; an empty
                // list is not shuffled.
                Engine_Universal.Randomize( MusicListWorking, Engine_Universal.PermanentQualityRandom );
                Engine_Universal.Randomize( MusicListWorking, Engine_Universal.PermanentQualityRandom );
                Engine_Universal.Randomize( MusicListWorking, Engine_Universal.PermanentQualityRandom );
            }
        }
    }
}
