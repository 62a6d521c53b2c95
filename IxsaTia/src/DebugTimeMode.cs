namespace IxsaTia {
    /// <summary>
    /// Normal is 0, so by default time keeps passing.
    /// </summary>
    public enum DebugTimeMode {
        Normal = 0, //time continues to pass
        StopSim, //simulation halts for all actions
        StopSimAndVisualUpdates, //simulation halts for all actions, and most visual updates
    } //DebugTimeMode
}
