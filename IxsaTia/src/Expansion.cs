using System;

namespace IxsaTia {
    /// <summary>
    /// An expansion row whose installed state is found by checking the disk when its record is
    /// read.
    /// </summary>
    public class Expansion : ZenmevelDynamicTableRow {
        public string FullDirectoryPath; //file path given by appending to CurrentBaseDirectory
        public bool IsInstalled = false;

        public Expansion() {
        }

        /// <summary>
        /// Checks the status of a potentially null expansion
        /// </summary>
        public static ExpansionsStatus GetExpansionStatus(Expansion expansion, bool CaresAboutCampaignSettings) {
            //null expansion means that controlling expansion is base, so that's always installed and enabled
            if (expansion == null) return ExpansionsStatus.InstalledAndEnabled;

            //not installed, so it doesn't matter if it's enabled
            if ( !expansion.IsInstalled) return ExpansionsStatus.MissingOrDisabled;

            // A campaign's enabled list is only consulted when a World exists; with none, every
            // installed expansion counts as enabled.
            if (CaresAboutCampaignSettings) {
                if ( World.Instance != null ) { //it will be null on the main menu and game lobby, as one example
                    if ( !World.Instance.EnabledExpansions.Contains( expansion ) )
                        return ExpansionsStatus.MissingOrDisabled;
                }
            }

            return ExpansionsStatus.InstalledAndEnabled;
        }
    }
}
