/*
 * Value types an XML attribute can hold; None is zero, and Length, fourteen, counts all entries.
 */
namespace IxsaTia {
    public enum ZenmevelXMLAttributeType {
        None = 0,
        Int32,
        Int64,
        Float,
        Double,
        Bool,
        String,
        Enum,
        TableRow,
        ZenmevelPoint,
        Vector2,
        Color,
        FInt,
        Vector3,

        Length
    } //ZenmevelXMLAttributeType
}
