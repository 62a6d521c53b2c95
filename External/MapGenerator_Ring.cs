using IxsaTia;
using LanriMex;

namespace Zenmevel.AIW2.External
{
    /// <summary>
    /// Lays the planets out around a circle and links each to the next.
    /// </summary>
    public class MapGenerator_Ring : IMapGenerator
    {
        public void Generate( Galaxy galaxy, ZenmevelSimContext Context, MapConfiguration MapConfig, MapTypeData MapType )
        {
            // Map layout: the new-game job (issue 7).
        }

        public void DetermineAiHomeworlds( Galaxy galaxy, ZenmevelSimContext Context, MapConfiguration MapConfig, MapTypeData MapType )
        {
            // AI homeworlds: the new-game job (issue 7).
        }

        public void DetermineAiOwnership( Galaxy galaxy, ZenmevelSimContext Context, MapConfiguration MapConfig, MapTypeData MapType )
        {
            // AI ownership: the new-game job (issue 7).
        }

        public void SetInitialPlayerVision( Galaxy galaxy, ZenmevelSimContext Context, MapConfiguration MapConfig, MapTypeData MapType )
        {
            // Starting vision: the new-game job (issue 7).
        }

        public void SeedNormalEntities( Planet planet, ZenmevelSimContext Context, MapTypeData MapType, Tutorial.TutorialPlanetOwnershipAndSpawning TutorialDataOrNull )
        {
            // Planet contents: the new-game job (issue 7).
        }

        public void SeedSpecialEntities_EarlyPreMajorFactionClaims( Galaxy galaxy, ZenmevelSimContext Context, MapTypeData MapType )
        {
            // Special entities: the new-game job (issue 7).
        }

        public void SeedSpecialEntities_MiddlePostMajorFactionClaims( Galaxy galaxy, ZenmevelSimContext Context, MapTypeData MapType )
        {
            // Special entities: the new-game job (issue 7).
        }

        public void SeedSpecialEntities_LateAfterAllFactionSeeding( Galaxy galaxy, ZenmevelSimContext Context, MapTypeData MapType )
        {
            // Special entities: the new-game job (issue 7).
        }
    }
}
