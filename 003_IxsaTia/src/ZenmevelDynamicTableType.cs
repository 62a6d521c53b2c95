namespace IxsaTia {
    /// <summary>
    /// XMLDirectory is 0 and so is the default value for this type.
    /// </summary>
    public enum ZenmevelDynamicTableType {
        XMLDirectory = 0,
        Custom
    } //ZenmevelDynamicTableType
}
