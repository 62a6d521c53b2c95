using System.Collections.Generic;
using IxsaTia;
using LanriMex;

namespace Zenmevel.AIW2.External
{
    /// <summary>
    /// An AI faction: at war with the players and allied with the other AI factions. It holds
    /// each of its planets with a command station (a king on its homeworld) and guardians,
    /// stronger the farther the planet lies from the humans.
    /// </summary>
    public class SpecialFaction_AI : SpecialFaction_NaturalObject
    {
        public override void SetStartingFactionRelationships( Faction faction )
        {
            SetStartingFactionRelationships( faction, FactionType.Player, FactionType.AI );
        }

        public override string GetSpecialFactionName()
        {
            return "AI";
        }

        /// <summary>
        /// Every planet gets an AI mark: the highest on AI homeworlds, otherwise one more for each
        /// two hops from the nearest human homeworld, below the highest. The planets this faction
        /// holds draw the ship groups their waves and guardians come from.
        /// </summary>
        public override void AssignDefenseValuesTo( Faction faction, List<Planet> planets, ZenmevelSimContext Context )
        {
            AIShipGroupCategory waves = AIShipGroupCategoryTable.Instance.GetRowByName( "Strikecraft" );
            AIShipGroupCategory guardians = AIShipGroupCategoryTable.Instance.GetRowByName( "Guardians" );
            int maxOrdinal = Balance_MarkLevelTable.MaxOrdinal;
            for ( int i = 0; i < planets.Count; i++ )
            {
                Planet planet = planets[i];
                int ordinal = 1 + planet.OriginalHopsToHumanHomeworld / 2;
                if ( ordinal > maxOrdinal - 1 )
                    ordinal = maxOrdinal - 1;
                if ( planet.PopulationType == PlanetPopulationType.AIHomeworld )
                    ordinal = maxOrdinal;
                planet.MarkLevelForAIOnly = Balance_MarkLevelTable.RowsByOrdinal[ordinal];
                if ( planet.InitialOwningAIFactionIndex != faction.FactionIndex )
                    continue;
                planet.ShipGroup_WavesFromHere_Normal = waves.DrawBag.PickRandomItemAndReplace( Context.RandomToUse );
                planet.ShipGroup_WavesFromHere_Guardians = guardians.DrawBag.PickRandomItemAndReplace( Context.RandomToUse );
            }
        }

        /// <summary>
        /// A king command station on each of the faction's homeworlds and a command station on
        /// each other planet it holds, at the centre of the gravity well.
        /// </summary>
        public override void SeedStartingEntities_EarlyMajorFactionClaimsOnly( Faction faction, Galaxy galaxy, ZenmevelSimContext Context, MapTypeData mapType )
        {
            for ( int i = 0; i < galaxy.Planets.Count; i++ )
            {
                Planet planet = galaxy.Planets[i];
                if ( planet.InitialOwningAIFactionIndex != faction.FactionIndex )
                    continue;
                SpecialEntityType stationType = planet.PopulationType == PlanetPopulationType.AIHomeworld ? SpecialEntityType.AIKingCommandStation : SpecialEntityType.AICommandStationOriginal;
                SpawnUnit( faction, planet, GameEntityTypeDataTable.Instance.GetRandomRowOfSpecialType( Context, stationType ), Engine_AIW2.Instance.CombatCenter,
                    planet.GetPlanetFactionForFaction( faction ).FleetUsedAtPlanet, 0, Context );
            }
        }

        /// <summary>
        /// As many guardians as the planet's mark, drawn from its guardian group, round each of
        /// the faction's planets.
        /// </summary>
        public override void SeedStartingEntities_LaterEverythingElse( Faction faction, Galaxy galaxy, ZenmevelSimContext Context, MapTypeData mapType )
        {
            int gravwell = ExternalConstants.Instance.DistanceScale_GravwellRadius;
            for ( int i = 0; i < galaxy.Planets.Count; i++ )
            {
                Planet planet = galaxy.Planets[i];
                if ( planet.InitialOwningAIFactionIndex != faction.FactionIndex || planet.ShipGroup_WavesFromHere_Guardians == null )
                    continue;
                for ( int j = 0; j < planet.MarkLevelForAIOnly.Ordinal; j++ )
                {
                    ZenmevelPoint location = Engine_AIW2.Instance.GetRandomPointWithinCircleAndAlsoWithinGravWell( Engine_AIW2.Instance.CombatCenter, gravwell / 10, gravwell / 2, Context.RandomToUse );
                    SpawnUnit( faction, planet, planet.ShipGroup_WavesFromHere_Guardians.DrawBag.PickRandomItemAndReplace( Context.RandomToUse ), location,
                        planet.GetPlanetFactionForFaction( faction ).FleetUsedAtPlanet, 0, Context );
                }
            }
        }

        /// <summary>
        /// How many idle attacking ships must gather on one of the faction's planets before they
        /// set out together.
        /// </summary>
        private const int ShipsNeededToAttack = 5;

        /// <summary>
        /// Once a second, after every faction has aggregated: the idle mobile attackers (not the
        /// guardians or stations) on each planet the faction holds, once there are enough of them,
        /// take the faction's path to the nearest planet held by a faction it is hostile to and may
        /// send waves against. On arrival their attacker behaviour takes them into the fight.
        /// </summary>
        public override void DoPerSecondLogic_Stage3Main_OnMainThread( Faction faction, ZenmevelSimContext Context )
        {
            List<Planet> planets = World_AIW2.Instance.Galaxies[0].Planets;
            List<GameEntity_Squad> attackers = new List<GameEntity_Squad>();
            for ( int i = 0; i < planets.Count; i++ )
            {
                Planet planet = planets[i];
                if ( planet.GetControllingFaction() != faction )
                    continue;
                attackers.Clear();
                int ships = 0;
                planet.GetPlanetFactionForFaction( faction ).Entities.DoForEntities( delegate ( GameEntity_Squad squad )
                {
                    if ( !squad.TypeData.IsMobile || !squad.Orders.Behavior.GetIsAttackerType_Full() || squad.Orders.QueuedOrders.Count > 0 )
                        return DelReturn.Continue;
                    attackers.Add( squad );
                    ships += 1 + squad.ExtraStackedSquadsInThis;
                    return DelReturn.Continue;
                } );
                if ( ships < ShipsNeededToAttack )
                    continue;
                Planet target = null;
                planet.DoForPlanetsWithinXHops( Context, -1, delegate ( Planet other, int Distance )
                {
                    Faction owner = other.GetControllingFaction();
                    if ( owner == null || !faction.GetIsHostileTowards( owner ) || !owner.SpecialFactionData.AICanSendWavesAgainstThis )
                        return DelReturn.Continue;
                    target = other;
                    return DelReturn.Break;
                } );
                if ( target == null )
                    continue;
                List<Planet> path = faction.FindPath( planet, target, Context );
                for ( int j = 0; j < attackers.Count; j++ )
                    for ( int k = 0; k < path.Count; k++ )
                        attackers[j].Orders.QueueOrder( attackers[j], EntityOrder.Create_Wormhole( attackers[j], path[k].PlanetIndex, true, false, OrderSource.Other ) );
            }
        }
    }
}
