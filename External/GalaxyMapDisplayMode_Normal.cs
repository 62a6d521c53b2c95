using IxsaTia;
using LanriMex;
using UnityEngine;

namespace Zenmevel.AIW2.External
{
    /// <summary>
    /// The plain galaxy map: white links of normal width, the planet's name and no side text. A
    /// link from a planet with an AI warp entry point to a player's planet warns of waves, and the
    /// things at a planet that are drawn in the galaxy view show beside it.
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

        /// <summary>
        /// Forward runs from PlanetOne to PlanetTwo, the way the waves would come.
        /// </summary>
        public GalaxyMapPlanetLinkBase.WarningLevel GetWarningLevelForPlanetLink( Planet PlanetOne, Planet PlanetTwo, out bool IsForwardDirection )
        {
            IsForwardDirection = GetCanWavesComeFrom( PlanetOne, PlanetTwo );
            if ( IsForwardDirection || GetCanWavesComeFrom( PlanetTwo, PlanetOne ) )
                return GalaxyMapPlanetLinkBase.WarningLevel.PotentialWaves;
            return GalaxyMapPlanetLinkBase.WarningLevel.None;
        }

        private static bool GetCanWavesComeFrom( Planet From, Planet To )
        {
            if ( !To.GetIsControlledByFactionType( FactionType.Player ) )
                return false;
            bool hasEntryPoint = false;
            From.DoForEntities( EntityRollupType.WarpEntryPoints, delegate ( GameEntity_Squad entity )
            {
                hasEntryPoint = entity.PlanetFaction.Faction.Type == FactionType.AI;
                return hasEntryPoint ? DelReturn.Break : DelReturn.Continue;
            } );
            return hasEntryPoint;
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
            // The plain map writes no side text.
        }

        /// <summary>
        /// The planet's squads drawn in the galaxy view, in the order the planet holds them, as many
        /// as there are slots. The king is left out: the planet's own icon stands for it.
        /// </summary>
        public void PickOtherThingsToShow( Planet planet, GameEntity_Squad KingShownAtPlanet, GameEntity_Squad[] OtherEntitiesToShow )
        {
            int count = 0;
            planet.DoForEntities( EntityRollupType.DrawsInGalaxyView, delegate ( GameEntity_Squad entity )
            {
                if ( entity == KingShownAtPlanet )
                    return DelReturn.Continue;
                if ( count >= OtherEntitiesToShow.Length )
                    return DelReturn.Break;
                OtherEntitiesToShow[count++] = entity;
                return DelReturn.Continue;
            } );
        }
    }
}
