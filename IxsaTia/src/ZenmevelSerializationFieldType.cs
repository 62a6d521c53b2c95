namespace IxsaTia {
    /// <summary>
    /// These are the types that can possibly be in items that we serialize without having them public
    /// NOTE WELL: Add to this when you add elsewhere, in ProcessInitialSerializationInfo
    /// </summary>
    public enum ZenmevelSerializationFieldType {
        /// <summary>
        /// Int32 is 0. The type list has to be kept in step with ProcessInitialSerializationInfo,
        /// as the summary above says.
        /// </summary>
        Int32 = 0,
        Int64,
        Bool,
        Float,
        Char,
        String
    } //ZenmevelSerializationFieldType
}
