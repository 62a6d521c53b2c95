namespace IxsaTia {
    /// <summary>
    /// Enum to represent the type of conclusion that happened in a game.
    /// </summary>
    public enum CampaignConclusionType {
        /// <summary>
        /// NotConcluded is 0, so a game whose outcome was never set reads as not concluded.
        /// </summary>
        NotConcluded,
        Won,
        Lost,

        /// <summary>
        /// Other names for the three outcomes, as the game core calls them.
        /// </summary>
        None = NotConcluded,
        Victory = Won,
        PlayerVictory = Won,
        Loss = Lost,
        PlayerLoss = Lost
    } //CampaignConclusionType
}
