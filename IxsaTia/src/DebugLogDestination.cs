namespace IxsaTia {
    /// <summary>
    /// ZenmevelDebugLog is 0 and so is the default destination.
    /// </summary>
    public enum DebugLogDestination {
        ZenmevelDebugLog = 0,
        ChunkGenTimes,
        MarketItemSubTypes
    } //DebugLogDestination
}
