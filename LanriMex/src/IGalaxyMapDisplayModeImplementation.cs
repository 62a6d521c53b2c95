using IxsaTia;
using UnityEngine;

namespace LanriMex
{
    /// <summary>
    /// Decides what the galaxy map shows for each planet and link while this display mode is
    /// chosen.
    /// </summary>
    public interface IGalaxyMapDisplayModeImplementation
    {
        Color GetColorForLinkBetweenPlanets( Planet PlanetOne, Planet PlanetTwo );
        float GetThicknessMultiplierForLinkBetweenPlanets( Planet PlanetOne, Planet PlanetTwo );
        bool GetShouldPlanetLinkBeDottedStyle( Planet PlanetOne, Planet PlanetTwo );
        /// <summary>
        /// IsForwardDirection tells whether the warning points from PlanetOne to PlanetTwo.
        /// </summary>
        GalaxyMapPlanetLinkBase.WarningLevel GetWarningLevelForPlanetLink( Planet PlanetOne, Planet PlanetTwo, out bool IsForwardDirection );
        int GetWaveLaunchTime( Planet PlanetOne, Planet PlanetTwo );
        void WriteNameText( Planet planet, ZenmevelDoubleCharacterBuffer Buffer );
        void WriteLeftRightText( Planet planet, ZenmevelDoubleCharacterBuffer LeftBuffer, ZenmevelDoubleCharacterBuffer RightBuffer );
        /// <summary>
        /// Fills OtherEntitiesToShow with the entities shown around the planet besides the king
        /// unit, which may be null.
        /// </summary>
        void PickOtherThingsToShow( Planet planet, GameEntity_Squad KingShownAtPlanet, GameEntity_Squad[] OtherEntitiesToShow );
    }
}
