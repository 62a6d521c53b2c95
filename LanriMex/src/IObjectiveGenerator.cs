namespace LanriMex
{
    public interface IObjectiveGenerator
    {
        /// <summary>
        /// Adds this generator's objectives to the building side of the objective categories; see
        /// ObjectiveGeneratorTable.RegenerateAllObjectives.
        /// </summary>
        void Generate( ZenmevelSimContext Context );
    }
}
