/*
 * One game version, ordered by major number and then by minor number. Ordering checks either pack
 * the pair into one integer or compare the two fields in turn. The three AreAllVersionsOlder flags
 * come from XML and make a version a cutoff, while the AmITooOld flags are set later by
 * GameVersionTable for versions below a cutoff.
 */
namespace IxsaTia {
    public class GameVersion : ZenmevelDynamicTableRow {
        public int MajorVersion;
        public int MinorVersion;
        public string ReleaseDateText = "???";

        //helpers for validity checking
        private string tempSaved_Name = string.Empty;

        //flags used for validity checking
        public bool AreAllVersionsOlderThanThisInvalid_ForWorld = false;
        public bool AreAllVersionsOlderThanThisInvalid_ForProfiles = false;
        public bool AreAllVersionsOlderThanThisInvalid_ForSettings = false;
        public bool AmITooOldToBeValid_ForWorld = false;
        public bool AmITooOldToBeValid_ForProfiles = false;
        public bool AmITooOldToBeValid_ForSettings = false;

        public GameVersion() {
        }

        public int GetAsInt() {
            if ( this == null )
                return 0;
            // Packs the pair, so 2.15 becomes 2015; ordering by this number matches ordering by
            // fields only while minor stays below 1000.
            return ( MajorVersion * 1000 ) + MinorVersion;
        }
        public string GetAsString() {
            if ( tempSaved_Name.Length > 0 )
                return tempSaved_Name;
            if ( this == null )
                tempSaved_Name = "None";
            // Minor is padded to three digits, so 2 and 15 give "2.015". The string is cached on
            // the first call, and later calls return it unchanged.
            tempSaved_Name = MajorVersion + "." + MinorVersion.ToString( "000" );
            return tempSaved_Name;
        }

        public bool GetGreaterThanOrEqualTo( string OtherName ) {
            // Expects a row with that name to exist, then compares packed integers, so equal
            // versions count as greater or equal.
            GameVersion gv = (GameVersion)GameVersionTable.Instance.GetRowByName( OtherName, false );
            if ( GetAsInt() < gv.GetAsInt() )
                return false;
            return true;
        }

        /// <summary>
        /// Compares major first and minor only on a tie: against 3.5, the version 3.5 or 3.6 gives
        /// true, while 3.4 gives false.
        /// </summary>
        public bool GetGreaterThanOrEqualTo(int MajorVersion, int MinorVersion) {
            //note that this is not a null-safe comparison
            if ( this.MajorVersion < MajorVersion )
                return false;
            if ( this.MajorVersion > MajorVersion )
                return true;
            //else the same
            if ( this.MinorVersion < MinorVersion )
                return false;
            return true;
        }

        public bool GetLessThan( GameVersion OtherVersion ) {
            return GetLessThan( OtherVersion.MajorVersion, OtherVersion.MinorVersion );
        }

        /// <summary>
        /// Strictly less: 2.9 against 3.0 gives true, and 3.0 against 3.0 gives false.
        /// </summary>
        public bool GetLessThan(int MajorVersion, int MinorVersion) {
            //note that this is not a null-safe comparison
            if ( this.MajorVersion < MajorVersion )
                return true;
            if (this.MajorVersion == MajorVersion) {
                if ( this.MinorVersion < MinorVersion )
                    return true;
            }
            //else the same
            return false;
        }
    }
}
