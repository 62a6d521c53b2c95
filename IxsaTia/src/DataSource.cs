/*
 * Tags loaded data by origin; Normal is zero and so the default.
 */
namespace IxsaTia {
    public enum DataSource {
        Normal = 0,
        Expansion,
        XmlMod
    } //DataSource
}
