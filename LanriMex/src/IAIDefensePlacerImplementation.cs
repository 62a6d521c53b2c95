namespace LanriMex
{
    public interface IAIDefensePlacerImplementation
    {
        /// <summary>
        /// Runs for each planet after a save is read from disk (not for network loads).
        /// ControllingFaction is the planet's controlling faction.
        /// </summary>
        void ProcessAfterGameLoad( ZenmevelSimContext Context, Planet planet, Faction ControllingFaction );
    }
}
