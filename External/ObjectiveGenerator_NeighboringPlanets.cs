/*
 * Walks every galaxy's planets and visits the linked neighbours of each player-controlled one. A
 * neighbour that is not player-controlled and has not been seen yet is counted. Unless only a
 * count is wanted, an objective is then taken from the building pool and filed under the Expansion
 * category. One list is shared across all galaxies, so a neighbour bordering several player
 * planets gets a single objective.
 */
using System.Collections.Generic;
using IxsaTia;
using LanriMex;

namespace Zenmevel.AIW2.External
{
    /// <summary>
    /// One objective for each planet that links to a player-held planet and is not held by a
    /// player itself: take it. The AI mark level of the planet is the difficulty estimate.
    /// </summary>
    public class ObjectiveGenerator_NeighboringPlanets : IObjectiveGenerator
    {
        /// <summary>
        /// Planets already given an objective in the current pass. The list lives between calls, so
        /// each pass clears it first.
        /// </summary>
        private readonly List<Planet> planetsListed = new List<Planet>();

        public void Generate( ZenmevelSimContext Context )
        {
            planetsListed.Clear();
            for ( int g = 0; g < World_AIW2.Instance.Galaxies.Count; g++ )
            {
                List<Planet> planets = World_AIW2.Instance.Galaxies[g].Planets;
                for ( int i = 0; i < planets.Count; i++ )
                {
                    if ( !planets[i].GetIsControlledByFactionType( FactionType.Player ) )
                        continue;
                    planets[i].DoForLinkedNeighbors( delegate( Planet neighbor )
                    {
                        // A neighbour of two player planets is reached twice; the Contains check
                        // turns away the second visit. That check scans the list, so a pass costs
                        // about player planets times links times listed planets.
                        if ( neighbor.GetIsControlledByFactionType( FactionType.Player ) || planetsListed.Contains( neighbor ) )
                            return DelReturn.Continue;
                        planetsListed.Add( neighbor );
                        // The count rises before the count-only check, so a count-only pass and a
                        // full pass report the same number.
                        ObjectiveGenerator.ObjectiveCount_Building++;
                        if ( ObjectiveGenerator.ShouldOnlyGenerateObjectiveCount )
                            return DelReturn.Continue;

                        ActualObjective objective = ObjectiveCategoryTable.ActualObjectivesPool_Building.GetOrAddEntry();
                        objective.DisplayName = "Take " + neighbor.Name;
                        objective.RelatedPlanet1 = neighbor;
                        objective.ClickBehavior = ObjectiveClickBehavior.CenterOnRelatedPlanet1;
                        objective.Importance = ObjectiveImportance.Normal;
                        // A planet with no AI mark level gets a difficulty of 0.
                        objective.DifficultyEstimate = neighbor.MarkLevelForAIOnly == null ? 0 : neighbor.MarkLevelForAIOnly.Ordinal;
                        ObjectiveCategory.AddActualObjectiveByCategoryName( "Expansion", objective );
                        return DelReturn.Continue;
                    } );
                }
            }
        }
    }
}
