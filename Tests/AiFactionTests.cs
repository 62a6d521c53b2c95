using System;
using System.Collections.Generic;
using IxsaTia;
using LanriMex;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The AI faction's own logic in a started game: its idle attackers gather on its planets and,
    /// once there are enough of them, set out for the nearest player planet.
    /// </summary>
    [Collection( "Started game" )]
    public class AiFactionTests : IDisposable
    {
        public void Dispose()
        {
            Engine_AIW2.Instance.QuitGameAndGoBackToMainMenu();
        }

        /// <summary>
        /// A fighter for the AI at the planet, by its wormhole to the other planet, attacking as its
        /// waves do.
        /// </summary>
        private static GameEntity_Squad SpawnAttacker( Planet Planet, Planet Other )
        {
            return World_AIW2.Instance.AIFactions[0].SpawnNewUnit( Engine_AIW2.Instance.MainThreadContext, Planet, Planet.GetWormholeTo( Other ).WorldLocation,
                GameEntityTypeDataTable.Instance.GetRowByName( "Fighter" ), 1, null, 0, EntityBehaviorType.Attacker_Full, -1, null );
        }

        [Fact]
        public void IdleAttackersOnAnAIPlanetWaitUntilThereAreEnoughThenHeadForTheNearestPlayerPlanet()
        {
            StartTests.StartedGame.StartGame( "newgame Lattice 5 12 1", false );
            Uniterm.Execute( "sim step 1" );
            Planet home = World_AIW2.Instance.Galaxies[0].GetFirstPlanetOf( PlanetPopulationType.HumanHomeworld );
            Planet aiPlanet = null;
            home.DoForPlanetsWithinXHops_NoFilters( -1, delegate ( Planet Planet, int Hops )
            {
                if ( Planet.GetControllingFaction().Type != FactionType.AI )
                    return DelReturn.Continue;
                aiPlanet = Planet;
                return DelReturn.Break;
            } );

            List<GameEntity_Squad> attackers = new List<GameEntity_Squad>();
            for ( int i = 0; i < 4; i++ )
                attackers.Add( SpawnAttacker( aiPlanet, home ) );
            Uniterm.Execute( "sim step 20" );
            Assert.All( attackers, Squad => Assert.Same( aiPlanet, Squad.Planet ) );

            attackers.Add( SpawnAttacker( aiPlanet, home ) );
            Uniterm.Execute( "sim step 20" );
            // Only the attackers set out: the guardians and the station stay.
            aiPlanet.GetPlanetFactionForFaction( World_AIW2.Instance.AIFactions[0] ).Entities.DoForEntities( delegate ( GameEntity_Squad Squad )
            {
                if ( !attackers.Contains( Squad ) )
                    Assert.Empty( Squad.Orders.QueuedOrders );
                return DelReturn.Continue;
            } );
            Assert.All( attackers, Squad => Assert.Same( home, Squad.Planet ) );
            // Units made outside the sim show as a desync.
            Assert.True( World_AIW2.Instance.DesyncDetected );
        }
    }
}
