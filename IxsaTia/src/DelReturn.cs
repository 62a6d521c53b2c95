namespace IxsaTia {
    /// <summary>
    /// Basically a simpler way of return simply whether to continue or break
    /// </summary>
    public enum DelReturn {
        /// <summary>
        /// Continue is 0, so a callback that returns the default keeps iterating.
        /// </summary>
        Continue = 0,
        Break,
        RemoveAndContinue,
        /// <summary>
        /// Another name for RemoveAndContinue: the selection walk unselects the squad and keeps
        /// going.
        /// </summary>
        Break_And_Remove_As_Unbuildable_Selection = RemoveAndContinue
    } //DelReturn
}
