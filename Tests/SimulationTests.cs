/*
 * Checks the simulation loop end to end: console sim commands become game commands stamped for the
 * next frame, pass the local network layer and run when stepping reaches that frame. Helpers find
 * the home planet, the player's ships of a type and a neighbouring AI planet, and SaveLoadTests
 * reuses them. PlayAGameToAnAIPlanet plays a scripted fight, run twice to show that the same seed
 * and orders give the same world. Other tests cover damage through shields and hull, formation
 * moves, rejected orders, desync detection when the world is changed outside the sim, and a client
 * sync snapshot that arrives ahead of the server.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using IxsaTia;
using LanriMex;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The simulation, orders and command sync: after a new game, the console's sim command steps
    /// frames and queues orders, which pass the local network layer to execution on their frame.
    /// Each test starts its own game and goes back to the main menu after it.
    /// </summary>
    [Collection( "Started game" )]
    public class SimulationTests : IDisposable
    {
        /// <summary>
        /// Fixture shared by the "Started game" collection; its PlayerDataDirectory locates
        /// DesyncErrors.txt.
        /// </summary>
        private readonly StartTests.StartedGame game;

        public SimulationTests( StartTests.StartedGame Game )
        {
            game = Game;
        }

        public void Dispose()
        {
            Engine_AIW2.Instance.QuitGameAndGoBackToMainMenu();
        }

        /// <summary>
        /// Starts the game and runs frames until its map is made, then one sim frame, which
        /// executes the automatic first unpause.
        /// </summary>
        private static void StartGame()
        {
            StartTests.StartedGame.StartGame( "newgame Lattice 5 20 1", false );
            // After this step the world is on frame 1 and unpaused, as the first test asserts.
            Uniterm.Execute( "sim step 1" );
        }

        internal static Planet HomePlanet()
        {
            return World_AIW2.Instance.Galaxies[0].GetFirstPlanetOf( PlanetPopulationType.HumanHomeworld );
        }

        /// <summary>
        /// The IDs of the player's ships of the type at home, comma-separated.
        /// </summary>
        internal static string PlayerShipIDs( string TypeName )
        {
            StringBuilder ids = new StringBuilder();
            // Only the home planet is scanned, so ships elsewhere are not listed; an empty string
            // means none of that type is there.
            HomePlanet().DoForEntities( delegate ( GameEntity_Squad squad )
            {
                if ( squad.PlanetFaction.Faction.Type == FactionType.Player && squad.TypeData.InternalName == TypeName )
                    ids.Append( ids.Length > 0 ? "," : string.Empty ).Append( squad.PrimaryKeyID );
                return DelReturn.Continue;
            } );
            return ids.ToString();
        }

        /// <summary>
        /// A neighbour of the player's homeworld that the AI holds.
        /// </summary>
        internal static Planet NeighbouringAIPlanet()
        {
            // Stays null when no linked neighbour is controlled by the AI.
            Planet result = null;
            HomePlanet().DoForLinkedNeighbors( delegate ( Planet neighbor )
            {
                if ( neighbor.GetControllingFaction().Type != FactionType.AI )
                    return DelReturn.Continue;
                result = neighbor;
                // Break stops the walk at the first AI neighbour found.
                return DelReturn.Break;
            } );
            return result;
        }

        /// <summary>
        /// Where every squad is, what it has lost and which orders it has.
        /// </summary>
        private static string DescribeSquads()
        {
            StringBuilder builder = new StringBuilder();
            World_AIW2.Instance.DoForEntities( delegate ( GameEntity_Squad squad )
            {
                // Values run together without separators, since the string is only compared whole
                // between two runs.
                builder.Append( squad.PrimaryKeyID ).Append( squad.Planet.PlanetIndex ).Append( squad.WorldLocation ).Append( squad.HullPointsLost ).Append( squad.Orders.QueuedOrders.Count ).Append( '\n' );
                return DelReturn.Continue;
            } );
            // The player's stored metal is appended last, so a difference in the economy also
            // counts.
            return builder.Append( World_AIW2.Instance.GetLocalPlayerFaction().StoredMetal ).ToString();
        }

        /// <summary>
        /// Spawns a unit of the type for the faction at the point on the planet, standing still.
        /// </summary>
        private static GameEntity_Squad Spawn( Faction Faction, Planet Planet, string TypeName, int X )
        {
            // Y is fixed at 200000, so spawned units differ only in X; the spawn is made directly
            // on the main thread context rather than through a command.
            return Faction.SpawnNewUnit( Engine_AIW2.Instance.MainThreadContext, Planet, ZenmevelPoint.Create( X, 200000 ),
                GameEntityTypeDataTable.Instance.GetRowByName( TypeName ), 1, null, 0, EntityBehaviorType.Stationary, -1, null );
        }

        /// <summary>
        /// Plays a game: the fleets are sent to a neighbouring AI planet, where they fight, and one
        /// ship is ordered to attack one AI unit. Returns the world afterwards.
        /// </summary>
        private string PlayAGameToAnAIPlanet( bool CheckOnTheWay )
        {
            // CheckOnTheWay only adds asserts; both runs send the same commands and step the same
            // number of frames, so their results are comparable.
            StartGame();
            Planet aiPlanet = NeighbouringAIPlanet();
            string flagshipID = PlayerShipIDs( "FleetFlagship" );
            // The goto is stamped for frame 2 because StartGame left the world on frame 1.
            Assert.StartsWith( "Queued MoveToPlanet for frame 2", Uniterm.Execute( "sim goto " + PlayerShipIDs( "Fighter" ) + "," + flagshipID + " " + aiPlanet.PlanetIndex ) );
            GameEntity_Squad flagship = World_AIW2.Instance.GetEntityByID_Squad( int.Parse( flagshipID ) );
            // AI units present before the fight are recorded so it can later be shown that at
            // least one of them no longer exists.
            List<int> aiUnitIDs = new List<int>();
            aiPlanet.DoForEntities( delegate ( GameEntity_Squad squad )
            {
                if ( squad.PlanetFaction.Faction.Type == FactionType.AI )
                    aiUnitIDs.Add( squad.PrimaryKeyID );
                return DelReturn.Continue;
            } );
            Uniterm.Execute( "sim step 400" );
            // An AI unit there that the flagship is not attacking already.
            GameEntity_Squad aiUnit = null;
            // Skips the unit the flagship's first order already targets, so the attack order below
            // names a new target; with no orders queued the first AI unit is taken.
            aiPlanet.GetFirstFactionOfType( FactionType.AI ).Entities.DoForEntities( delegate ( GameEntity_Squad squad )
            {
                if ( flagship.Orders.QueuedOrders.Count > 0 && flagship.Orders.QueuedOrders[0].RelatedSquad.PrimaryKeyID == squad.PrimaryKeyID )
                    return DelReturn.Continue;
                aiUnit = squad;
                return DelReturn.Break;
            } );
            if ( CheckOnTheWay )
            {
                Assert.Same( aiPlanet, flagship.Planet );
                Assert.Equal( PlanetIntelLevel.CurrentlyWatched, aiPlanet.IntelLevel );
                Assert.True( aiPlanet.GetDoHumansHaveVision() );
                Assert.True( aiUnit.HullPointsLost > 0 );
                // DoForEntities returns Break when the delegate broke, so this asserts that some
                // player ship has lost hull points.
                Assert.True( World_AIW2.Instance.GetLocalPlayerFaction().Entities.DoForEntities( delegate ( GameEntity_Squad squad )
                {
                    return squad.HullPointsLost > 0 ? DelReturn.Break : DelReturn.Continue;
                } ) == DelReturn.Break );
            }
            Uniterm.Execute( "sim attack " + flagshipID + " " + aiUnit.PrimaryKeyID );
            bool firedAtIt = false;
            // Shots exist only while in flight, so they are checked after each of 30 frames; the
            // |= keeps the flag once any shot from the flagship at the target has been seen.
            for ( int i = 0; i < 30; i++ )
            {
                Uniterm.Execute( "sim step 1" );
                aiPlanet.DoForEntities( delegate ( GameEntity_Shot shot )
                {
                    firedAtIt |= shot.Origin.ParentEntity == flagship && shot.Target.PrimaryKeyID == aiUnit.PrimaryKeyID;
                    return DelReturn.Continue;
                } );
            }
            if ( CheckOnTheWay )
            {
                Assert.Equal( aiUnit.PrimaryKeyID, flagship.Orders.QueuedOrders[0].RelatedSquad.PrimaryKeyID );
                Assert.True( firedAtIt );
            }
            // 600 more frames for the fight to destroy units.
            Uniterm.Execute( "sim step 600" );
            if ( CheckOnTheWay )
            {
                Assert.True( World_AIW2.Instance.TotalShipsKilled > 0 );
                // At least one AI unit recorded before the fight no longer resolves by its ID.
                Assert.Contains( aiUnitIDs, ID => World_AIW2.Instance.GetEntityByID_Squad( ID ) == null );
                Assert.False( World_AIW2.Instance.DesyncDetected );
            }
            return DescribeSquads();
        }

        [Fact]
        public void FramesRunTheCommandsStampedForThemAndStepTheWorldAlikeForTheSameSeedAndOrders()
        {
            StartGame();
            World_AIW2 world = World_AIW2.Instance;
            Faction player = world.GetLocalPlayerFaction();
            Assert.Equal( 1, world.CurrentFrameNumber );
            Assert.False( World.Instance.IsPaused );

            // Pause is not applied at once: it is queued for frame 2 and waits in the unsent list
            // until the next step sends and runs it.
            Assert.Equal( "Queued PauseOnly for frame 2", Uniterm.Execute( "sim pause" ) );
            Assert.Contains( world.OnClient_GameCommandsThatHaveNotYetBeenSentToServer, Command => Command.TypeData.InternalName == "PauseOnly" );
            Assert.Equal( "Frame 2, game second 0, paused", Uniterm.Execute( "sim step 1" ) );
            Assert.Empty( world.OnClient_GameCommandsThatHaveNotYetBeenSentToServer );
            FInt metal = player.StoredMetal;
            // 50 paused frames: the frame count moves from 2 to 52 while game seconds and metal
            // stay still.
            Assert.Equal( "Frame 52, game second 0, paused", Uniterm.Execute( "sim step 50" ) );
            Assert.Equal( metal, player.StoredMetal );
            Uniterm.Execute( "sim unpause" );
            // 100 unpaused frames advance game time from 0 to 10 seconds, 10 frames per game
            // second, just as frame 11 is game second 1 in the rejected-order test.
            Assert.Equal( "Frame 152, game second 10", Uniterm.Execute( "sim step 100" ) );
            Assert.True( player.StoredMetal > metal );
            // The player still sees its home, which the game lists as the planet the player views.
            Assert.True( HomePlanet().GetDoHumansHaveVision() );
            Assert.Equal( new[] { PlayerAccount.Local.PlayerPrimaryKeyID }, HomePlanet().ViewedByPlayerAccounts_DuringGame );
            // The frames also run from the program's own loop, once enough time has passed.
            for ( int i = 0; i < 20; i++ )
                PlayerLoop.RunFrame( 0.016f );
            Assert.True( world.CurrentFrameNumber > 152 );
            Engine_AIW2.Instance.QuitGameAndGoBackToMainMenu();

            // Two runs of the same scripted game, each from a fresh start, must leave identical
            // squad descriptions; only the first checks events on the way.
            string world1 = PlayAGameToAnAIPlanet( true );
            Engine_AIW2.Instance.QuitGameAndGoBackToMainMenu();
            Assert.Equal( world1, PlayAGameToAnAIPlanet( false ) );
        }

        [Fact]
        public void DamageGoesThroughTheModifiersIntoShieldsThenHullAndADestroyedSquadLeavesTheSim()
        {
            StartGame();
            Planet home = HomePlanet();
            GameEntity_Squad raider = Spawn( World_AIW2.Instance.GetLocalPlayerFaction(), home, "Raider", 190000 );
            GameEntity_Squad frigate = Spawn( World_AIW2.Instance.AIFactions[0], home, "ShieldFrigate", 191000 );
            // The raider's first system is its gun; DoShotHitLogic applies a hit directly, with no
            // shot entity involved.
            EntitySystem gun = raider.Systems[0];
            ZenmevelSimContext context = Engine_AIW2.Instance.MainThreadContext;

            // 1000 a slug: the frigate's shield takes half, and the armoured hull double.
            Assert.Equal( 1000, gun.GetAttackPowerAgainst( frigate, null, false ) );
            Assert.True( EntitySimLogic.Instance.DoShotHitLogic( null, gun, frigate, context ) );
            Assert.Equal( 500, frigate.ShieldPointsLost );
            // After two slugs the shield has lost 500 + 500 = 1000 of its 1200 points.
            EntitySimLogic.Instance.DoShotHitLogic( null, gun, frigate, context );
            // The third slug brings down the last 200 of the 1200 shield points with 400 of its
            // damage; the other 600 go on to the hull.
            EntitySimLogic.Instance.DoShotHitLogic( null, gun, frigate, context );
            Assert.Equal( 1200, frigate.ShieldPointsLost );
            Assert.Equal( 1200, frigate.HullPointsLost );

            // Keeps firing until the hull is gone, however many more slugs that takes.
            while ( frigate.GetCurrentHullPoints() > 0 )
                EntitySimLogic.Instance.DoShotHitLogic( null, gun, frigate, context );
            Assert.True( frigate.HasAlreadyDoneOnFirstDeath );
            // A hit on a squad that has already died returns false.
            Assert.False( EntitySimLogic.Instance.DoShotHitLogic( null, gun, frigate, context ) );
            int id = frigate.PrimaryKeyID;
            // The dead squad leaves the sim on the next frame, not at the hit itself.
            Uniterm.Execute( "sim step 1" );
            Assert.Null( World_AIW2.Instance.GetEntityByID_Squad( id ) );
            // The frigate was the AI faction's only unit on the home planet, so its count there
            // drops to 0.
            Assert.Equal( 0, home.GetPlanetFactionForFaction( World_AIW2.Instance.AIFactions[0] ).Entities.Count );
            // Units made and hit from outside the sim also show as a desync.
            Assert.True( World_AIW2.Instance.DesyncDetected );
        }

        [Fact]
        public void AMovedFleetFormsItsColumnAndAnAttackOnATargetItMayNotAttackIsDroppedAndTheShipKeepsItsOrders()
        {
            StartGame();
            string[] fighters = PlayerShipIDs( "Fighter" ).Split( ',' );
            GameEntity_Squad fighter = World_AIW2.Instance.GetEntityByID_Squad( int.Parse( fighters[0] ) );
            // Both fighters are moved to one point, then the first is ordered to attack the
            // second, a player ship it may not attack.
            Uniterm.Execute( "sim move " + fighters[0] + "," + fighters[1] + " 201000,201000" );
            Uniterm.Execute( "sim attack " + fighters[0] + " " + fighters[1] );
            Uniterm.Execute( "sim step 1" );
            // The attack was dropped, leaving only the move order.
            Assert.Single( fighter.Orders.QueuedOrders );
            Assert.Equal( EntityOrderType.Move_Normal, fighter.Orders.QueuedOrders[0].TypeData.Type );
            // The second ship of the column goes the formation's spacing behind the first.
            Assert.Equal( ZenmevelPoint.Create( 201000, 200700 ), World_AIW2.Instance.GetEntityByID_Squad( int.Parse( fighters[1] ) ).Orders.QueuedOrders[0].RelatedPoint );
        }

        [Fact]
        public void AMistakenOrderIsAnsweredAndNothingIsQueuedOrTakenFromThePool()
        {
            // Without a game, commands are refused before their arguments are checked.
            Assert.Equal( "No game is running", Uniterm.Execute( "sim goto 1 1" ) );
            Assert.Equal( "No game is running", Uniterm.Execute( "hack DownloadScience 1 2" ) );
            StartGame();
            string fighter = PlayerShipIDs( "Fighter" ).Split( ',' )[0];
            // The pool counter before the mistaken orders; any order that got as far as taking a
            // command would raise it.
            int created = GameCommand.TotalGameCommandsPooledOrCreated;
            Assert.Equal( "sim goto needs 2 argument(s)", Uniterm.Execute( "sim goto" ) );
            Assert.Equal( "No squad with ID 999999", Uniterm.Execute( "sim goto 999999 1" ) );
            Assert.Equal( "No planet with index 99", Uniterm.Execute( "sim goto " + fighter + " 99" ) );
            Assert.Equal( "No squad with ID 999999", Uniterm.Execute( "sim attack " + fighter + " 999999" ) );
            Assert.Equal( "No fleet with ID 999", Uniterm.Execute( "sim science 999" ) );
            // A non-numeric coordinate fails during parsing, and the reply starts with "sim
            // failed: ".
            Assert.StartsWith( "sim failed: ", Uniterm.Execute( "sim move " + fighter + " 1,x" ) );
            Assert.Equal( "No squad with ID 999", Uniterm.Execute( "hack DownloadScience 999 " + fighter ) );
            // No command was taken from the pool, so none was queued.
            Assert.Equal( created, GameCommand.TotalGameCommandsPooledOrCreated );
            // Ten frames from frame 1 reach frame 11 and game second 1, so nothing stray was
            // queued.
            Assert.Equal( "Frame 11, game second 1", Uniterm.Execute( "sim step 10" ) );
        }

        [Fact]
        public void AChangeMadeToTheWorldOutsideTheSimIsReportedAsADesync()
        {
            StartGame();
            Uniterm.Execute( "sim step 5" );
            Assert.False( World_AIW2.Instance.DesyncDetected );
            // Deleted so the later check reads only the report written by this desync.
            File.Delete( game.PlayerDataDirectory + "DesyncErrors.txt" );

            // Metal is changed directly, through no command, so the next frame's sync check sees a
            // mismatch.
            World_AIW2.Instance.GetLocalPlayerFaction().StoredMetal += 1;
            Uniterm.Execute( "sim step 1" );
            Assert.True( World_AIW2.Instance.DesyncDetected );
            // The report names the field that differs.
            Assert.Contains( "Metal_Stored", File.ReadAllText( game.PlayerDataDirectory + "DesyncErrors.txt" ) );
        }

        [Fact]
        public void AClientSnapshotForAFrameTheServerHasNotRunWaitsAndIsComparedOnceItHas()
        {
            StartGame();
            World_AIW2 world = World_AIW2.Instance;
            SyncInformation early = SyncInformation.Create();
            // A snapshot of the current state, moved forward to a frame the server has not yet
            // run.
            early.FrameNumber++;
            // The server cannot compare it yet, so it returns false and keeps the snapshot in its
            // backlog.
            Assert.False( world.OnServer_ProcessSyncInfoFromClient( early ) );
            Assert.Contains( "OnServer_BackloggedClientSyncInfo.Count: 0, checked again after each frame", Engine_Universal.LastErrorText );
            Assert.Contains( early, world.OnServer_BackloggedClientSyncInfo );
            Uniterm.Execute( "sim step 1" );
            // Once the server has run that frame, the backlog is processed and emptied.
            Assert.Empty( world.OnServer_BackloggedClientSyncInfo );
            Assert.DoesNotContain( world.OnServer_MySyncInfo, Info => Info.FrameNumber == early.FrameNumber );
            // The comparison raised no desync.
            Assert.False( world.DesyncDetected );
        }
    }
}
