using IxsaTia;
using LanriMex;
using UnityEngine;

namespace Zenmevel.AIW2.External
{
    /// <summary>
    /// The plain galaxy map: white links of normal width, no warnings, the planet's name and no side
    /// text or extra icons.
    /// </summary>
    public class GalaxyMapDisplayMode_Normal : IGalaxyMapDisplayModeImplementation
    {
        public Color GetColorForLinkBetweenPlanets( Planet PlanetOne, Planet PlanetTwo )
        {
            return Color.white;
        }

        public float GetThicknessMultiplierForLinkBetweenPlanets( Planet PlanetOne, Planet PlanetTwo )
        {
            return 1f;
        }

        public bool GetShouldPlanetLinkBeDottedStyle( Planet PlanetOne, Planet PlanetTwo )
        {
            return false;
        }

        public GalaxyMapPlanetLinkBase.WarningLevel GetWarningLevelForPlanetLink( Planet PlanetOne, Planet PlanetTwo, out bool IsForwardDirection )
        {
            IsForwardDirection = true;
            return GalaxyMapPlanetLinkBase.WarningLevel.None;
        }

        /// <summary>
        /// 0 means no wave is on its way.
        /// </summary>
        public int GetWaveLaunchTime( Planet PlanetOne, Planet PlanetTwo )
        {
            return 0;
        }

        public void WriteNameText( Planet planet, ZenmevelDoubleCharacterBuffer Buffer )
        {
            Buffer.Add( planet.Name );
        }

        public void WriteLeftRightText( Planet planet, ZenmevelDoubleCharacterBuffer LeftBuffer, ZenmevelDoubleCharacterBuffer RightBuffer )
        {
            // Side text: the galaxy map display job.
        }

        public void PickOtherThingsToShow( Planet planet, GameEntity_Squad KingShownAtPlanet, GameEntity_Squad[] OtherEntitiesToShow )
        {
            // Extra icons: the galaxy map display job.
        }
    }
}
