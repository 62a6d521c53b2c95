/*
 * Callback for processing an XML folder, given another source name or null and the DataSource.
 */
namespace IxsaTia {
	public delegate void ZenmevelXmlFolderProcessor(string OtherSourceNameOrNull, DataSource Source );
}
