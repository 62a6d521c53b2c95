namespace IxsaTia
{
    /// <summary>
    /// Base for a per-update worker manager, reachable through the static BaseInstance.
    /// </summary>
    public abstract class ZenmevelThreadManagerBase
    {
        /// <summary>
        /// Set by the concrete manager; null until it exists.
        /// </summary>
        public static ZenmevelThreadManagerBase BaseInstance;

        #region Abstracts
        public abstract void DoPerUpdateLogic();

        /// <summary>
        /// This does not need to be called by any Unity scenes, it's just for reference
        /// </summary>
        /// <param name="WriteAboutThreadKilling"></param>
        public abstract void DoOnWorldClearLogic(bool IsActuallyClearingForGameQuit, bool WriteAboutThreadKilling);
        #endregion
    }
}
