using System.Collections.Generic;
using IxsaTia;
using LanriMex;

namespace Zenmevel.AIW2.External
{
    /// <summary>
    /// A human player's faction: at war with the AI factions and allied with the other players.
    /// It starts with its home command station on its homeworld and the three starting fleets
    /// its configuration names.
    /// </summary>
    public class SpecialFaction_Player : SpecialFaction_NaturalObject
    {
        public override void SetStartingFactionRelationships( Faction faction )
        {
            SetStartingFactionRelationships( faction, FactionType.AI, FactionType.Player );
        }

        public override string GetSpecialFactionName()
        {
            return "Human";
        }

        /// <summary>
        /// The faction's homeworld: the human homeworld the map generator gave it.
        /// </summary>
        private static Planet GetHomeworld( Faction faction, Galaxy galaxy )
        {
            for ( int i = 0; i < galaxy.Planets.Count; i++ )
            {
                Planet planet = galaxy.Planets[i];
                if ( planet.PopulationType == PlanetPopulationType.HumanHomeworld && planet.InitialOwningAIFactionIndex == faction.FactionIndex )
                    return planet;
            }
            return null;
        }

        /// <summary>
        /// The home command station claims the homeworld, at the centre of its gravity well, and
        /// is the centerpiece of the planet's command fleet, as a loaded game links it.
        /// </summary>
        public override void SeedStartingEntities_EarlyMajorFactionClaimsOnly( Faction faction, Galaxy galaxy, ZenmevelSimContext Context, MapTypeData mapType )
        {
            Planet home = GetHomeworld( faction, galaxy );
            if ( home == null )
                return;
            Fleet fleet = home.GetPlanetFactionForFaction( faction ).FleetUsedAtPlanet;
            fleet.Centerpiece = SquadWrapper.Create( SpawnUnit( faction, home, GameEntityTypeDataTable.Instance.GetRandomRowOfSpecialType( Context, SpecialEntityType.HumanHomeCommand ),
                Engine_AIW2.Instance.CombatCenter, fleet, 0, Context ) );
        }

        /// <summary>
        /// Each second the faction sees the planets where it has units: that second is their last
        /// vision, and they are watched (and so explored, the first time).
        /// </summary>
        public override void DoPerSecondLogic_Stage2Aggregating_OnMainThread( Faction faction, ZenmevelSimContext Context )
        {
            List<Planet> planets = World_AIW2.Instance.Galaxies[0].Planets;
            for ( int i = 0; i < planets.Count; i++ )
            {
                if ( planets[i].GetPlanetFactionForFaction( faction ).Entities.Count == 0 )
                    continue;
                planets[i].GameSecondLastHadVisionBase = World_AIW2.Instance.GameSecond;
                planets[i].GrantIntel( PlanetIntelLevel.CurrentlyWatched, Context );
            }
        }

        /// <summary>
        /// The starting combat fleet, battlestation and support fleet of the faction's
        /// configuration, each round its flagship near the command station.
        /// </summary>
        public override void SeedStartingEntities_LaterEverythingElse( Faction faction, Galaxy galaxy, ZenmevelSimContext Context, MapTypeData mapType )
        {
            Planet home = GetHomeworld( faction, galaxy );
            if ( home == null )
                return;
            ConfigurationForFaction config = World_AIW2.Instance.SetupStoredLongTerm.FactionConfigurations[faction.FactionIndex];
            SeedFleet( faction, home, SpecialEntityType.MobileStrikeCombatFleetFlagship, FleetCategory.PlayerMobile, config.InitialFleet, Context );
            SeedFleet( faction, home, SpecialEntityType.BattlestationBasic, FleetCategory.PlayerPlanetaryDefense, config.InitialBattlestation, Context );
            SeedFleet( faction, home, SpecialEntityType.MobileSupportFleetFlagship, FleetCategory.PlayerMobile, config.InitialSupportFleet, Context );
        }

        /// <summary>
        /// Spawns a flagship of the special type, makes the fleet round it, sets the fleet's
        /// member groups from the template (and the flagship's own grants), and fills each group
        /// to its cap.
        /// </summary>
        private static void SeedFleet( Faction faction, Planet planet, SpecialEntityType FlagshipType, FleetCategory Category, FleetDesignTemplate Template, ZenmevelSimContext Context )
        {
            int gravwell = ExternalConstants.Instance.DistanceScale_GravwellRadius;
            ZenmevelPoint location = Engine_AIW2.Instance.GetRandomPointWithinCircleAndAlsoWithinGravWell( Engine_AIW2.Instance.CombatCenter, gravwell / 10, gravwell / 4, Context.RandomToUse );
            GameEntity_Squad flagship = SpawnUnit( faction, planet, GameEntityTypeDataTable.Instance.GetRandomRowOfSpecialType( Context, FlagshipType ), location, null, 0, Context );
            if ( flagship == null )
                return;
            Fleet fleet = Fleet.Create( Category, faction, planet.GetPlanetFactionForFaction( faction ), flagship );
            fleet.SetAllMembershipsUpFromDesignTemplates( Template, FleetDesignLogic.Unused, flagship.TypeData.FleetDesignTemplatesIAlwaysGrant, Context );
            for ( int i = 0; i < fleet.MemberGroups.Count; i++ )
            {
                Fleet.Membership membership = fleet.MemberGroups[i];
                for ( int j = membership.Entities.Count; j < membership.ExplicitBaseSquadCap; j++ )
                    SpawnUnit( faction, planet, membership.TypeData, flagship.WorldLocation, fleet, membership.UniqueTypeDataDifferentiatorForDuplicates, Context );
            }
        }
    }
}
