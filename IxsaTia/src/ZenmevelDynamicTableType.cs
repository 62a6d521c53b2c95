namespace IxsaTia {
    /// <summary>
    /// XMLDirectory is 0 and so is the default value for this type.
    /// </summary>
    public enum ZenmevelDynamicTableType {
        XMLDirectory = 0,
        Custom,

        /// <summary>
        /// Other names the game core's tables give for XMLDirectory; each of those tables is read
        /// from its XML folder through NodeProcessor.
        /// </summary>
        ComplexConstantTable = XMLDirectory,
        Core = XMLDirectory,
        CoreGameOnly = XMLDirectory,
        Core_TakesFromOtherFilesOutsideBaseGame = XMLDirectory,
        DataOnly = XMLDirectory,
        Default = XMLDirectory,
        GameLogic = XMLDirectory,
        MainGameData = XMLDirectory,
        ModOnly = XMLDirectory,
        XML_Root = XMLDirectory,
        ZenmevelAIW2Resource = XMLDirectory
    } //ZenmevelDynamicTableType
}
