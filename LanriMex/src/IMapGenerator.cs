namespace LanriMex
{
    /// <summary>
    /// World_AIW2 calls these in order: Generate, DetermineAiHomeworlds, DetermineAiOwnership,
    /// SetInitialPlayerVision, SeedNormalEntities per planet, then the three special-entity passes
    /// around the faction seeding.
    /// </summary>
    public interface IMapGenerator
    {
        void Generate( Galaxy galaxy, ZenmevelSimContext Context, MapConfiguration MapConfig, MapTypeData MapType );
        void DetermineAiHomeworlds( Galaxy galaxy, ZenmevelSimContext Context, MapConfiguration MapConfig, MapTypeData MapType );
        void DetermineAiOwnership( Galaxy galaxy, ZenmevelSimContext Context, MapConfiguration MapConfig, MapTypeData MapType );
        void SetInitialPlayerVision( Galaxy galaxy, ZenmevelSimContext Context, MapConfiguration MapConfig, MapTypeData MapType );
        /// <summary>
        /// TutorialDataOrNull is null outside tutorials and for planets the tutorial does not name.
        /// </summary>
        void SeedNormalEntities( Planet planet, ZenmevelSimContext Context, MapTypeData MapType, Tutorial.TutorialPlanetOwnershipAndSpawning TutorialDataOrNull );
        void SeedSpecialEntities_EarlyPreMajorFactionClaims( Galaxy galaxy, ZenmevelSimContext Context, MapTypeData MapType );
        void SeedSpecialEntities_MiddlePostMajorFactionClaims( Galaxy galaxy, ZenmevelSimContext Context, MapTypeData MapType );
        void SeedSpecialEntities_LateAfterAllFactionSeeding( Galaxy galaxy, ZenmevelSimContext Context, MapTypeData MapType );
    }
}
