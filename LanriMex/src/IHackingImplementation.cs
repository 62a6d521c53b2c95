namespace LanriMex
{
    public interface IHackingImplementation
    {
        /// <summary>
        /// Estimates how hard this hack is overall; higher is harder. HackingTypeTable passes null
        /// for both squads to get the estimate for the hack type on its own, which ranks hack types
        /// for the UI.
        /// </summary>
        int EstimateTotalDifficulty( HackingType TypeData, GameEntity_Squad TargetOrNull, GameEntity_Squad HackerOrNull );
    }
}
