/*
 * Loads game versions and, while reading each row, keeps the highest version seen as
 * CurrentVersion. For each of world, profiles and settings, it also keeps the highest version
 * flagged as invalidating older ones. Once every row is read, each version strictly below a
 * category's cutoff is marked too old for that category. A category with no flagged version keeps
 * a null cutoff and marks nothing.
 */
namespace IxsaTia {
    public class GameVersionTable : ZenmevelDynamicTable<GameVersion> {
        public static readonly GameVersionTable Instance = new GameVersionTable();
        public GameVersion CurrentVersion;
        //what is the highest version with a flag indicating it's ok to invalidate older versions
        public GameVersion MinValidVersion_ForWorld;
        public GameVersion MinValidVersion_ForProfiles;
        public GameVersion MinValidVersion_ForSettings;

        public GameVersionTable() : base( "GameVersion", ZenmevelDynamicTableType.XMLDirectory, true, false ) {
        }

        public override DelReturn NodeProcessor( ZenmevelXMLElement Data, GameVersion TypeDataObject ) {
            Data.Fill( "major_version", ref TypeDataObject.MajorVersion, false );
            Data.Fill( "minor_version", ref TypeDataObject.MinorVersion, true );
            Data.Fill("release_date_text", ref TypeDataObject.ReleaseDateText, false);
            Data.Fill("are_all_versions_older_than_this_invalid_for_world", ref TypeDataObject.AreAllVersionsOlderThanThisInvalid_ForWorld, false);
            Data.Fill("are_all_versions_older_than_this_invalid_for_profiles", ref TypeDataObject.AreAllVersionsOlderThanThisInvalid_ForProfiles, false);
            Data.Fill("are_all_versions_older_than_this_invalid_for_settings", ref TypeDataObject.AreAllVersionsOlderThanThisInvalid_ForSettings, false);
            // The row is taken directly when nothing is set yet or Rows holds at most one entry;
            // otherwise it replaces CurrentVersion only when strictly higher, so rows may arrive
            // in any order.
            if (CurrentVersion == null || Rows.Count <= 1) {
                CurrentVersion = TypeDataObject; }
            else { if (CurrentVersion.GetLessThan(TypeDataObject)) CurrentVersion = TypeDataObject; }

            // Keeps the highest flagged version: flags on 1.100 and 2.005 leave the world cutoff
            // at 2.005, whichever is read first.
            if (TypeDataObject.AreAllVersionsOlderThanThisInvalid_ForWorld) {
                if (MinValidVersion_ForWorld == null) MinValidVersion_ForWorld = TypeDataObject;
                else if (MinValidVersion_ForWorld.GetLessThan(TypeDataObject)) MinValidVersion_ForWorld = TypeDataObject;
            }
            if (TypeDataObject.AreAllVersionsOlderThanThisInvalid_ForProfiles) {
                if (MinValidVersion_ForProfiles == null) MinValidVersion_ForProfiles = TypeDataObject;
                else if (MinValidVersion_ForProfiles.GetLessThan(TypeDataObject)) MinValidVersion_ForProfiles = TypeDataObject;
            }
            if (TypeDataObject.AreAllVersionsOlderThanThisInvalid_ForSettings) {
                if (MinValidVersion_ForSettings == null) MinValidVersion_ForSettings = TypeDataObject;
                else if (MinValidVersion_ForSettings.GetLessThan(TypeDataObject)) MinValidVersion_ForSettings = TypeDataObject;
            }

            return DelReturn.Continue;
        }

        public override void DoPostInitializationLogic() {
            for (int i = 0; i < Rows.Count; i++) {
                GameVersion gv = Rows[i];
                if (gv == null) continue;
                // GetLessThan is strict, so with a cutoff of 2.005 the versions 2.004 and 1.999
                // are marked, while 2.005 itself stays valid.
                if (MinValidVersion_ForWorld != null && gv.GetLessThan(MinValidVersion_ForWorld) ) gv.AmITooOldToBeValid_ForWorld = true;
                if (MinValidVersion_ForProfiles != null && gv.GetLessThan(MinValidVersion_ForProfiles) ) gv.AmITooOldToBeValid_ForProfiles = true;
                if (MinValidVersion_ForSettings != null && gv.GetLessThan(MinValidVersion_ForSettings) ) gv.AmITooOldToBeValid_ForSettings = true;
            }
        }
    }
}
