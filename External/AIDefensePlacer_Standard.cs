using LanriMex;

namespace Zenmevel.AIW2.External
{
    /// <summary>
    /// The defense placer the AI uses for its planets.
    /// </summary>
    public class AIDefensePlacer_Standard : IAIDefensePlacerImplementation
    {
        /// <summary>
        /// A planet's defenses are saved with the world, so a loaded game needs nothing redone
        /// there.
        /// </summary>
        public void ProcessAfterGameLoad( ZenmevelSimContext Context, Planet planet, Faction ControllingFaction )
        {
        }
    }
}
