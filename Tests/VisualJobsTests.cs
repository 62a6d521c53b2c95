/*
 * Exercises what the visual layer builds from a running game: galaxy map planets, links and icons,
 * pooled ship and object visuals in the planet view, selection by click and drag box, camera
 * movement and level of detail, and sprites read from the icon atlas. Every test gets a fresh game
 * from the constructor and is cleaned up by Dispose. Input is fed through console commands, and
 * render frames are run explicitly, so each check follows the frames that updated the visuals. The
 * helpers read engine state through the engine's entity and selection walks, collecting squads
 * into lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using IxsaTia;
using IxsaTia.Sprites;
using IxsaTia.Sprites.MeshBased;
using LanriMex;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The visual layer's jobs on a new game: the galaxy map, the planet view with its camera,
    /// selection, and the icon atlas. Each test starts its own game (a 12-planet lattice with one
    /// AI), plays it from its first unpause for ten game seconds, and goes back to the main menu
    /// after it.
    /// </summary>
    [Collection( "Started game" )]
    public class VisualJobsTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so these hold the current test's own galaxy
        /// and home planet.
        /// </summary>
        private Galaxy galaxy;
        private Planet home;

        public VisualJobsTests()
        {
            // Waits until the first unpause, then 100 sim frames play 10 game seconds before any
            // check.
            StartTests.StartedGame.StartGame( "newgame Lattice 5 12 1", true );
            Uniterm.Execute( "sim step 100" );
            galaxy = World_AIW2.Instance.Galaxies[0];
            // Home is the planet the view shows after the start.
            home = Engine_AIW2.Instance.NonSim_GetPlanetBeingCurrentlyViewed();
            // Three render frames let the visuals catch up with the sim state before the test
            // reads them.
            StartTests.StartedGame.RunFrames( 3 );
        }

        public void Dispose()
        {
            // Puts the pointer and the horizontal axis back to rest, since a test that set them
            // would otherwise keep moving the camera in the next game.
            Uniterm.Execute( "pointer 0 0" );
            Uniterm.Execute( "axis Horizontal 0" );
            Engine_AIW2.Instance.QuitGameAndGoBackToMainMenu();
            // One frame after quitting lets the return to the menu take effect before the next
            // test starts its game.
            StartTests.StartedGame.RunFrames( 1 );
        }

        /// <summary>
        /// Presses the left button at one screen point and releases it at another.
        /// </summary>
        private static void Drag( Vector3 From, Vector3 To )
        {
            // Invariant formatting keeps a dot as the decimal mark in the coordinates, whatever
            // the process culture.
            Uniterm.Execute( FormattableString.Invariant( $"drag {From.x} {From.y} {To.x} {To.y}" ) );
        }

        private static ZenmevelInstancedRendererItem ItemOf( GameEntity_Base Entity )
        {
            // The cast assumes the visual layer's own renderer item; any other kind of renderer
            // makes the cast throw.
            return (ZenmevelInstancedRendererItem)Entity.InstancedRenderer;
        }

        private List<GameEntity_Squad> SquadsAtHome()
        {
            List<GameEntity_Squad> squads = new List<GameEntity_Squad>();
            // Gathers every squad on the home planet, in the order the planet's walk gives them.
            home.DoForEntities( delegate ( GameEntity_Squad Squad )
            {
                squads.Add( Squad );
                return DelReturn.Continue;
            } );
            return squads;
        }

        private static List<GameEntity_Squad> Selected()
        {
            List<GameEntity_Squad> selected = new List<GameEntity_Squad>();
            // Gathers only the selection on the currently viewed planet.
            Engine_AIW2.Instance.DoForSelected( SelectionCommandScope.CurrentPlanet, delegate ( GameEntity_Squad Squad )
            {
                selected.Add( Squad );
                return DelReturn.Continue;
            } );
            return selected;
        }

        [Fact]
        public void TheGalaxyMapGivesEachPlanetAndLinkAVisualThatFollowsItsOwner()
        {
            Uniterm.Execute( "key Tab" );
            Assert.Equal( GameViewMode.GalaxyMapView, Engine_AIW2.Instance.CurrentGameViewMode );

            int links = 0;
            foreach ( Planet planet in galaxy.Planets )
            {
                // Each planet must own its map visual, placed at the planet's converted galaxy
                // position, labelled with its name and carrying one line per linked neighbour.
                GalaxyMapPlanet visual = (GalaxyMapPlanet)planet.GalaxyMapVisualObject;
                Assert.Same( planet, visual.RelatedPlanet );
                Assert.Equal( planet.GalaxyLocation.ToVisualGalaxyMapPlanetCoordinates_Unity(), visual.transform.position );
                Assert.Equal( planet.Name, visual.PlanetNameTextMesh.text );
                Assert.Equal( planet.GetLinkedNeighborCount(), visual.GalaxyMapLines.Count );
                foreach ( GalaxyMapPlanetLinkBase link in visual.GalaxyMapLines )
                {
                    // A link is listed from both of its ends, so it must appear in the other
                    // planet's list as well. Its far end must sit at that planet's position,
                    // whichever of its two endpoints that is.
                    Planet other = link.PlanetOne == planet ? link.PlanetTwo : link.PlanetOne;
                    Assert.Contains( link, other.GalaxyMapVisualObject.GalaxyMapLines );
                    Assert.Equal( other.GalaxyMapVisualObject.transform.position, link.PlanetOne == planet ? ( (GalaxyMapPlanetLink)link ).Position2 : ( (GalaxyMapPlanetLink)link ).Position1 );
                    // A link between A and B is counted once from A and once from B, adding 2 in
                    // all.
                    links++;
                }

                // Unexplored planets are drawn as such, in white; the others in their owner's colour.
                ZenmevelGalaxyMapIcon icon = visual.PlanetMapIcon;
                if ( planet.IntelLevel == PlanetIntelLevel.Unexplored )
                {
                    Assert.Equal( "Unexplored", icon.RelatedTypeData.InternalName );
                    Assert.Same( TeamColorDefinitionTable.White, icon.LastKnownTeamCenterColor );
                }
                else
                    Assert.Same( planet.GetControllingFaction().TeamCenterColor, icon.LastKnownTeamCenterColor );
            }
            Transform mapParent = ZenmevelVisualOrganizer.Instance.GalaxyMapPlanetParent;
            // Counts the map parent's children that carry a PlanetLinkMarker. Unity's Object
            // converts to false when GetComponent finds none, so only link objects are counted.
            int lineObjects = Enumerable.Range( 0, mapParent.childCount ).Count( i => mapParent.GetChild( i ).GetComponent<PlanetLinkMarker>() );
            // Halving the count made while walking the planets gives one drawn object per link,
            // with no duplicates.
            Assert.Equal( links / 2, lineObjects );
            Assert.Same( World_AIW2.Instance.GetLocalPlayerFaction(), home.GetControllingFaction() );
        }

        [Fact]
        public void TheMapsIconsAreChosenByTheDisplayModeFromOwnerAndIntel()
        {
            GalaxyMapPlanet homeVisual = (GalaxyMapPlanet)home.GalaxyMapVisualObject;
            // The home planet uses the player's home icon. Its command station is shown by the
            // planet icon itself, so none of the other icons points to it.
            Assert.Equal( "NonAIPlanetHome", homeVisual.PlanetMapIcon.RelatedTypeData.InternalName );
            // The home's king is the planet's own icon, so no other icon shows it.
            Assert.DoesNotContain( homeVisual.OtherMapIcons, Icon => Icon.RelatedEntityOrNull == home.GetCommandStationOrNull() );

            // The first explored planet held by the AI. Its icon name is built from the mark level
            // and vision: for example, mark 2 without vision gives "Mark2_NotVisible".
            Planet aiPlanet = galaxy.Planets.First( Planet => Planet.IntelLevel != PlanetIntelLevel.Unexplored && Planet.GetIsControlledByFactionType( FactionType.AI ) );
            GalaxyMapPlanet aiVisual = (GalaxyMapPlanet)aiPlanet.GalaxyMapVisualObject;
            Assert.Equal( "Mark" + aiPlanet.MarkLevelForAIOnly.Ordinal + ( aiPlanet.GetDoHumansHaveVision() ? "_Visible" : "_NotVisible" ), aiVisual.PlanetMapIcon.RelatedTypeData.InternalName );
            // Things drawn in the galaxy view show beside the planet, the others not.
            GameEntity_Squad station = aiPlanet.GetCommandStationOrNull();
            Assert.Same( station, aiVisual.OtherMapIcons[0].RelatedEntityOrNull );
            Assert.Same( station.TypeData.SpriteIcon, aiVisual.OtherMapIcons[0].RelatedTypeData.SpriteIcon );
            // The command station takes the first of the other icons, with its type's sprite.
            // Every later icon slot is unused: it has no entity and is inactive.
            Assert.True( aiVisual.OtherMapIcons.Skip( 1 ).All( Icon => Icon.RelatedEntityOrNull == null && !Icon.gameObject.activeSelf ) );
        }

        [Fact]
        public void OnTheGalaxyMapABoxAroundHomeSelectsItsFlagshipsAndAClickOneOfThem()
        {
            Uniterm.Execute( "key Tab" );
            Camera camera = ZenmevelMainGameVisuals.GalaxyViewCamera;
            GalaxyMapPlanet homeVisual = (GalaxyMapPlanet)home.GalaxyMapVisualObject;
            Vector3 homePoint = camera.WorldToScreenPoint( homeVisual.transform.position );
            home.DoForLinkedNeighbors( delegate ( Planet Neighbor )
            {
                // Every neighbour must be at least 50 pixels from home on screen. A box reaching
                // 20 pixels each way around home then cannot take in a neighbour's ships.
                Assert.True( Vector3.Distance( homePoint, camera.WorldToScreenPoint( Neighbor.GalaxyMapVisualObject.transform.position ) ) >= 50 );
                return DelReturn.Continue;
            } );

            Drag( homePoint - new Vector3( 20, 20, 0 ), homePoint + new Vector3( 20, 20, 0 ) );
            // "sim list" prints one line per squad, and selected squads end with ", selected".
            // Exactly the fleet flagship, battlestation and support flagship at home, for faction
            // 0, are expected.
            string[] selected = Uniterm.Execute( "sim list" ).Split( '\n' ).Where( Line => Line.EndsWith( ", selected" ) ).ToArray();
            Assert.Equal( 3, selected.Length );
            foreach ( string name in new[] { "FleetFlagship", "Battlestation", "SupportFlagship" } )
                Assert.Single( selected, Line => Line.Contains( " " + name + ", faction 0, planet " + home.PlanetIndex + " " ) );

            ZenmevelGalaxyMapIcon icon = homeVisual.OtherMapIcons.Single( Icon => Icon.RelatedEntityOrNull != null && Icon.RelatedEntityOrNull.TypeData.InternalName == "Battlestation" );
            Vector3 iconPoint = camera.WorldToScreenPoint( icon.transform.position );
            // A drag that starts and ends at the same point acts as a click, and on the
            // battlestation's icon it selects that squad alone.
            Drag( iconPoint, iconPoint );
            Assert.Equal( new[] { icon.RelatedEntityOrNull }, Selected() );

            // The test expects a click at (100, 100) to hit nothing and to clear the selection on
            // every planet.
            Uniterm.Execute( "click 100 100" );
            Assert.False( Engine_AIW2.Instance.GetHasSelection( SelectionCommandScope.AllPlanets ) );
        }

        [Fact]
        public void ThePlanetViewGivesShipsPooledVisualsThatFollowThemAndGoBackWhenTheyDie()
        {
            Assert.Equal( GameViewMode.MainGameView, Engine_AIW2.Instance.CurrentGameViewMode );
            List<GameEntity_Squad> squads = SquadsAtHome();
            // Exactly one shown item per squad on home. Each must be active and placed at its
            // squad's converted world location.
            Assert.Equal( squads.Count, ZenmevelInstancedRenderer.ItemsShown.Count );
            foreach ( GameEntity_Squad squad in squads )
            {
                GameObject shown = ItemOf( squad ).ShownObject;
                Assert.True( shown.activeSelf );
                Assert.Equal( squad.WorldLocation.ToVisualMainGameCoordinates_Unity(), shown.transform.position );
            }

            // Natural objects (the wormholes) get generic objects, and the planet its own object.
            int others = 0;
            // Each natural object, counted once per linked neighbour, has an active generic object
            // at its location.
            home.DoForEntities( delegate ( GameEntity_Other Other )
            {
                GameObject shown = Other.VisualLinkObject_GenericOnly.GetGameObject();
                Assert.True( shown.activeSelf );
                Assert.Equal( Other.WorldLocation.ToVisualMainGameCoordinates_Unity(), shown.transform.position );
                others++;
                return DelReturn.Continue;
            } );
            Assert.Equal( home.GetLinkedNeighborCount(), others );
            Assert.Same( home.PlanetDefinition, ZenmevelVisualOrganizer.Instance.MainGamePlanetDefinition );
            // Exactly one generic object under the planet parent has no related entity, and it is
            // the planet's own object.
            Assert.Single( ZenmevelGameObjectResourcePool.ParentForPlanets.GetComponentsInChildren<ZenmevelVisualGenericObject>(), Shown => Shown.GetEntityRelatedTo() == null );

            GameEntity_Squad fighter = squads.First( Squad => Squad.TypeData.InternalName == "Fighter" );
            GameObject fighterObject = ItemOf( fighter ).ShownObject;
            // Moving the fighter by (3000, -1000) world units: after two frames the same pooled
            // object it had before has followed it to the new spot.
            fighter.SetWorldLocation( fighter.WorldLocation + ZenmevelPoint.Create( 3000, -1000 ) );
            StartTests.StartedGame.RunFrames( 2 );
            Assert.Equal( fighter.WorldLocation.ToVisualMainGameCoordinates_Unity(), fighterObject.transform.position );

            // A sim step's outgoing line runs from the ship to its target until the next step's.
            GameEntity_Squad station = home.GetCommandStationOrNull();
            // A tractor line to the station is queued as the fighter's next outgoing line. Raising
            // the visual sim frame counter makes the next render frame take it up.
            fighter.Visual_NextOutgoingLines.Add( new EntityLine { ToEntity = station, TypeData = EntityLineTypeTable.Instance.RowsByHardcodedType[EntityLineHardcodedType.Tractor] } );
            Engine_AIW2.Instance.CurrentSimFrameVisualOnly++;
            StartTests.StartedGame.RunFrames( 1 );
            LineRenderer line = ZenmevelGameObjectResourcePool.ParentForObjects.GetComponentsInChildren<ZenmevelShipToShipLine>().Single().Line;
            Assert.Equal( fighterObject.transform.position, line.transform.position );
            // Taking the line up empties the queue, and one line object is drawn from the
            // fighter's position. After the next counter raise and frame, with nothing queued, the
            // line is gone.
            Assert.Empty( fighter.Visual_NextOutgoingLines );
            Engine_AIW2.Instance.CurrentSimFrameVisualOnly++;
            StartTests.StartedGame.RunFrames( 1 );
            Assert.Empty( ZenmevelGameObjectResourcePool.ParentForObjects.GetComponentsInChildren<ZenmevelShipToShipLine>() );

            // Despawning clears the fighter's renderer and returns its object to the ship pool:
            // inactive, parented back under ParentForShips, and no longer counted among shown
            // items.
            fighter.Despawn( null, true, InstancedRendererDeactivationReason.WasInEntitiesToRemoveFromSimList );
            Assert.Null( fighter.InstancedRenderer );
            Assert.False( fighterObject.activeSelf );
            Assert.Same( ZenmevelGameObjectResourcePool.ParentForShips, fighterObject.transform.parent );
            Assert.Equal( squads.Count - 1, ZenmevelInstancedRenderer.ItemsShown.Count );

            // Leaving the planet view lets go of every visual.
            Uniterm.Execute( "key Tab" );
            // Leaving the planet view returns every ship item and every generic object under the
            // planet parent.
            Assert.Empty( ZenmevelInstancedRenderer.ItemsShown );
            Assert.Empty( ZenmevelGameObjectResourcePool.ParentForPlanets.GetComponentsInChildren<ZenmevelVisualGenericObject>() );
        }

        [Fact]
        public void AShipsLevelOfDetailFollowsItsDistanceFromTheCamera()
        {
            GameEntity_Squad station = home.GetCommandStationOrNull();
            ZenmevelVisualSolomeshShip ship = ItemOf( station ).ShownObject.GetComponent<ZenmevelVisualSolomeshShip>();
            Renderer renderer = ship.GetComponent<MeshRenderer>();
            // A single mesh with a single 1000 threshold. Beyond it the level index becomes 1,
            // which has no mesh, so the renderer is turned off; near the ship it is 0 and that
            // mesh is used.
            ship.MeshesPerLOD = new[] { new Mesh() };
            ship.LODDistances = new float[] { 1000 };
            CameraLogicWrapper camera = ZenmevelVisualOrganizer.Instance.MainViewCameraWrapper;

            // Two frames after each camera move let the ship reselect its level before the checks.
            camera.SetCameraToLocation( 5000, 0, true );
            StartTests.StartedGame.RunFrames( 2 );
            Assert.Equal( 1, ship.LastLODShown );
            Assert.False( renderer.enabled );

            camera.SetCameraToLocation( 0, 0, true );
            StartTests.StartedGame.RunFrames( 2 );
            Assert.Equal( 0, ship.LastLODShown );
            Assert.True( renderer.enabled );
            Assert.Same( ship.MeshesPerLOD[0], ship.GetComponent<MeshFilter>().sharedMesh );
        }

        [Fact]
        public void TheCameraMovesOnInput()
        {
            Transform camera = ZenmevelVisualOrganizer.Instance.MainViewCameraWrapper.transform;
            Vector3 before = camera.position;
            // A held horizontal axis of 1 for 30 frames must move the camera more than one unit
            // along x and leave z unchanged to three decimals. Dispose resets the axis afterwards.
            Uniterm.Execute( "axis Horizontal 1" );
            StartTests.StartedGame.RunFrames( 30 );
            Assert.True( camera.position.x > before.x + 1f );
            Assert.Equal( before.z, camera.position.z, 3 );
        }

        [Fact]
        public void AClickAndADragBoxSelectTheSquadsUnderThemAndTheQueriesAgree()
        {
            Camera camera = ZenmevelMainGameVisuals.MainViewCamera;
            List<GameEntity_Squad> squads = SquadsAtHome();
            GameEntity_Squad station = home.GetCommandStationOrNull();
            Vector3 stationPoint = camera.WorldToScreenPoint( ItemOf( station ).ShownObject.transform.position );
            Assert.False( Engine_AIW2.Instance.GetHasSelection( SelectionCommandScope.CurrentPlanet ) );

            // A click on the station's screen point selects the station alone, and "sim list" for
            // home marks it as selected.
            Drag( stationPoint, stationPoint );
            Assert.Equal( new[] { station }, Selected() );
            Assert.Contains( "Squad " + station.PrimaryKeyID + " " + station.TypeData.InternalName + ", faction 0, planet " + home.PlanetIndex + " at " + station.WorldLocation + ", hull " + station.GetCurrentHullPoints() + ", selected\n", Uniterm.Execute( "sim list " + home.PlanetIndex ) );
            // The station counts as a king unit, so the selection now holds one.
            Assert.True( Engine_AIW2.Instance.GetSelectionContains( SelectionCommandScope.CurrentPlanet, EntityRollupType.KingUnitsOnly ) );

            // A box around the fleet, which stands apart from the station.
            GameEntity_Squad flagship = squads.First( Squad => Squad.TypeData.InternalName == "FleetFlagship" );
            Vector3 fleetPoint = camera.WorldToScreenPoint( flagship.WorldLocation.ToVisualMainGameCoordinates_Unity() );
            // A box 5 pixels each way around the flagship should select exactly the squads
            // standing at the flagship's exact location. It should drop the station's earlier
            // selection, and with it the king unit.
            Drag( fleetPoint + new Vector3( -5, -5, 0 ), fleetPoint + new Vector3( 5, 5, 0 ) );
            List<GameEntity_Squad> fleet = squads.Where( Squad => Squad.WorldLocation == flagship.WorldLocation ).ToList();
            Assert.Equal( fleet.OrderBy( Squad => Squad.PrimaryKeyID ), Selected().OrderBy( Squad => Squad.PrimaryKeyID ) );
            Assert.False( station.GetIsSelected() );
            Assert.False( Engine_AIW2.Instance.GetSelectionContains( SelectionCommandScope.CurrentPlanet, EntityRollupType.KingUnitsOnly ) );

            // Clearing the current planet's selection empties it and unmarks each squad that was
            // in it.
            Engine_AIW2.Instance.ClearSelection( SelectionCommandScope.CurrentPlanet, true, false );
            Assert.False( Engine_AIW2.Instance.GetHasSelection( SelectionCommandScope.CurrentPlanet ) );
            Assert.False( flagship.GetIsSelected() );
        }

        [Fact]
        public void ATypedLineNamingAnUnknownKeyActionOrPlanetIsAnsweredAndChangesNothing()
        {
            Assert.Equal( "Unknown key: Tabb", Uniterm.Execute( "key Tabb" ) );
            Assert.Equal( "Unknown action: ToggleMap", Uniterm.Execute( "bind ToggleMap G" ) );
            // A failed bind leaves the toggle on Tab. Planet indexes run from 0 to count minus 1,
            // so the count itself names no planet.
            Assert.Equal( "Unknown key: GG", Uniterm.Execute( "bind ToggleGalaxyMap GG" ) );
            Assert.Equal( "Tab", InputActionTypeDataTable.GetActionByName_FairlySlow( "ToggleGalaxyMap" ).GetHumanReadableKeyCombo() );
            Assert.Equal( "No planet with index " + galaxy.Planets.Count, Uniterm.Execute( "sim list " + galaxy.Planets.Count ) );
            Assert.Equal( GameViewMode.MainGameView, Engine_AIW2.Instance.CurrentGameViewMode );
        }

        [Fact]
        public void TheIconAtlasFillsTheSpriteLookupAndASpriteDrawsFromItsRectangle()
        {
            // The Fighter entry of the atlas XML gives the sprite's pixel position. Its pixel box
            // must be that position with a 32 by 32 size, and the type table's icon must be the
            // very same sprite object.
            XmlElement entry = (XmlElement)new XmlDocument { InnerXml = System.IO.File.ReadAllText( Engine_Universal.CurrentGameDataDirectory + "ExternalIcons/icons.xml" ) }.SelectSingleNode( "//sprite[@n='Fighter']" );
            ZenmevelSprite sprite = ZenmevelSprite.Get( "icons/Fighter" );
            Assert.Equal( new Vector4( int.Parse( entry.GetAttribute( "x" ) ), int.Parse( entry.GetAttribute( "y" ) ), 32, 32 ), sprite.SpritePixelBox );
            Assert.Same( sprite, GameEntityTypeDataTable.Instance.GetRowByName( "Fighter" ).SpriteIcon );
            Assert.Same( ZenmevelSprite.Get( "icons/Fighter_Border" ), GameEntityTypeDataTable.Instance.GetRowByName( "Fighter" ).SpriteIconBorder );
            Assert.Same( ZenmevelSprite.Get( "icons/Selected" ), ExternalVisualConstants.Instance.SpritesLarge.Sprite_Selected );

            // The quad spans the sprite's pixels and its UVs the sprite's part of the 1024 atlas.
            ZenmevelSpriteMesh mesh = ZenmevelSpriteMeshPool.GetFromPool( 1 );
            // Writes one quad for the sprite with no offset, rotation or scaling, then publishes
            // it into the mesh. The mesh is read after going back to the pool.
            mesh.WriteIntoBufferRaw( sprite, 0, Color.white, false, false, Vector3.zero, Quaternion.identity, Vector3.one );
            mesh.PublishDataIntoMesh();
            ZenmevelSpriteMeshPool.PutBackInPool( mesh );
            // The fourth vertex is the quad's far corner, at the sprite's full 32 by 32 pixel
            // size.
            Assert.Equal( new Vector3( 32, 32, 0 ), mesh.mesh.vertices[3] );
            float left = sprite.X / 1024f;
            // Atlas Y runs down from the top while V runs up, hence 1 minus. For example, a sprite
            // at (64, 128) spans U 0.0625 to 0.09375 and V 0.84375 to 0.875.
            float top = 1f - sprite.Y / 1024f;
            Assert.Equal( new[] { left, left + 32 / 1024f }, mesh.mesh.uv.Select( Uv => Uv.x ).Distinct().OrderBy( U => U ) );
            Assert.Equal( new[] { top - 32 / 1024f, top }, mesh.mesh.uv.Select( Uv => Uv.y ).Distinct().OrderBy( V => V ) );
        }
    }
}
