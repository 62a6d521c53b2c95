/*
 * Two-state expansion flag; zero, the default, means missing or disabled.
 */
namespace IxsaTia {
	public enum ExpansionsStatus {
		MissingOrDisabled = 0,
		InstalledAndEnabled
	} //ExpansionsStatus
}
