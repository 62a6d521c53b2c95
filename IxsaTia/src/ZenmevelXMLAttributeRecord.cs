/*
 * Holds one XML attribute's name, base type, list flag and related enum or table name.
 */
namespace IxsaTia
{
    public class ZenmevelXMLAttributeRecord
    {
        public string Name = string.Empty;

        public ZenmevelXMLAttributeType BaseType;
        public bool IsList;
        public string RelatedEnumOrTableName = string.Empty;
    }
}
