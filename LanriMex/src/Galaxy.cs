/*
 * Holds the galaxy's planets and a random seed base, and writes them out and reads them back.
 * After reading the planets, DeserializeFrom drains the world's post-processing queues for squads,
 * shots and speed groups, then rebuilds each planet's hop distances and wormhole mapping instead
 * of reading them. The static HasBeenPopulated flag is shared by every Galaxy instance: it stops
 * UpdateVisuals and RecalculateOwnerships from doing work until the presentation layer has been
 * given a non-empty map, and ClearEntireGalaxyMap resets it. The Check methods test a proposed
 * point or link against existing planets' radii and existing links.
 */
using System;
using System.Collections.Generic;
using IxsaTia;

namespace LanriMex
{
    //A thin container object that just holds systems; I'm using a container for serialization purposes, even though you could in theory just use a List object
    public class Galaxy
    {
        /// <summary>
        /// Read by UpdateVisuals as the camera height that decides when side text and special
        /// entity icons hide on the galaxy map.
        /// </summary>
        public static float GalaxyCamY = 0f;
        /// <summary>
        /// Static, so populating one galaxy counts as populated for all of them until
        /// ClearEntireGalaxyMap resets it.
        /// </summary>
        private static bool HasBeenPopulated = false;
        /// <summary>
        /// Drawn from the sim context's random stream in Create, and written after the planets so
        /// the read order in DeserializeFrom matches.
        /// </summary>
        public int RandomSeedBase;
        public readonly List<Planet> Planets = new List<Planet>();

        /// <summary>
        /// Private so that instances come only from Create or DeserializeFrom.
        /// </summary>
        private Galaxy()
        {
        }

        public static Galaxy Create(ZenmevelSimContext Context)
        {
            Galaxy result = new Galaxy();
            // Takes the next value from Context.RandomToUse, so creating a galaxy advances that
            // shared random stream.
            result.RandomSeedBase = Context.RandomToUse.Next();
            return result;
        }

        /// <summary>
        /// The write order is planet count, each planet, then RandomSeedBase, and DeserializeFrom
        /// reads in exactly this order.
        /// </summary>
        public void SerializeTo( ZenmevelSerializationBuffer Buffer )
        {
            Buffer.AddItem( this.Planets.Count );
            for ( int i = 0; i < this.Planets.Count; i++ )
                this.Planets[i].SerializeTo( Buffer );
            Buffer.AddItem( this.RandomSeedBase );
        }

        public static Galaxy DeserializeFrom( ZenmevelDeserializationBuffer Buffer )
        {
            Galaxy result = new Galaxy();

            int planetCount = Buffer.ReadInt32();
            for ( int i = 0; i < planetCount; i++ )
                result.Planets.Add( Planet.DeserializeFrom( result, Buffer ) );

            // These queues run only after every planet, and so every squad, has been read, because
            // the work resolves references by ID. SpeedGroup.ProcessPostALLDeserialization, for
            // example, looks squads up with GetEntityByID_Squad. Each queue is cleared afterwards
            // so that a later load does not process the same objects again.
            for ( int i = 0; i < World_AIW2.Instance.SquadsNeedingPostProcessingWork.Count; i++ )
                World_AIW2.Instance.SquadsNeedingPostProcessingWork[i].ProcessPostALLDeserialization();
            World_AIW2.Instance.SquadsNeedingPostProcessingWork.Clear();

            for ( int i = 0; i < World_AIW2.Instance.ShotsNeedingPostProcessingWork.Count; i++ )
                World_AIW2.Instance.ShotsNeedingPostProcessingWork[i].ProcessPostALLDeserialization();
            World_AIW2.Instance.ShotsNeedingPostProcessingWork.Clear();

            for (int i = 0; i < World_AIW2.Instance.SpeedGroupsNeedingPostProcessingWork.Count; i++)
                World_AIW2.Instance.SpeedGroupsNeedingPostProcessingWork[i].ProcessPostALLDeserialization();
            World_AIW2.Instance.SpeedGroupsNeedingPostProcessingWork.Clear();




            // Hop distances and wormhole mappings are not stored, so they are rebuilt here using
            // the main thread's context.
            result.RecomputePlanetDistances(Engine_AIW2.Instance.MainThreadContext);
            result.RecomputeDestinationPlanetIndexToWormholeMapping(Engine_AIW2.Instance.MainThreadContext);

            // Read last because SerializeTo writes it after the planets.
            result.RandomSeedBase = Buffer.ReadInt32();
            return result;
        }

        public void DoPostDeserializationLogic(bool IsFromNetworkInsteadOfDisk, ZenmevelSimContext Context)
        {
            for(int i = 0; i < this.Planets.Count; i++)
                this.Planets[i].DoPostDeserializationLogic(IsFromNetworkInsteadOfDisk, Context);
        }

  

        public Planet AddPlanet(PlanetType Type, ZenmevelPoint Point, ZenmevelSimContext Context)
        {
            return this.AddPlanet( Type, Point.X, Point.Y, Context );
        }

        /// <summary>
        /// Returns whatever Planet.Create produces for this galaxy. This method itself does not
        /// touch the Planets list.
        /// </summary>
        public Planet AddPlanet(PlanetType Type, int X, int Y, ZenmevelSimContext Context)
        {
            Planet result = Planet.Create( Type, this, X, Y, Context );

  
            return result;
        }

        /// <summary>
        /// Dismantles every planet with true as its argument, then empties the list, leaving a
        /// galaxy that holds no planets.
        /// </summary>
        public void Dismantle()
        {
            for ( int i = 0; i < this.Planets.Count; i++ )
                this.Planets[i].Dismantle( true );
            this.Planets.Clear();
        }

        /// <summary>
        /// Rebuilds, for every planet, a hop count to every other planet and a list of planet
        /// indices ordered by that count. The first pass fills both lists with one entry per
        /// planet. Because the lists are later indexed by PlanetIndex, each PlanetIndex must lie
        /// between 0 and the planet count minus 1.
        /// </summary>
        internal void RecomputePlanetDistances( ZenmevelSimContext Context )
        {
            //start off by having them all be at an unknown (-1) distance away
            for ( int i = 0; i < this.Planets.Count; i++ )
            {
                Planet planet = this.Planets[i];
                planet.NumberOfHopsToOtherPlanets.Clear();
                planet.PlanetIndicesSortedByHopCount.Clear();
                for ( int j = 0; j < this.Planets.Count; j++ )
                {
                    planet.NumberOfHopsToOtherPlanets.Add( -1 );
                    planet.PlanetIndicesSortedByHopCount.Add( this.Planets[j].PlanetIndex );
                }
            }

            //then loop through all planets
            for ( int i = 0; i < this.Planets.Count; i++ )
            {
                Planet planet = this.Planets[i];
                                
                //we then propagate outward from each planet, in a recursive fashion, building up a mapping of each planet distance from all other planets
                planet.DoForPlanetsWithinXHops( Context, -1, ( Planet otherPlanet, int Distance ) =>
                {
                    //we think we are N hops from the other planet
                    planet.NumberOfHopsToOtherPlanets[otherPlanet.PlanetIndex] = Distance;
                    return DelReturn.Continue;
                } );

                //sort by hop count
                planet.PlanetIndicesSortedByHopCount.Sort( ( int Left, int Right ) =>
                {
                    int leftCount = planet.NumberOfHopsToOtherPlanets[Left];
                    int rightCount = planet.NumberOfHopsToOtherPlanets[Right];
                    return leftCount.CompareTo( rightCount );
                } );
            }
        }

        internal void RecomputeDestinationPlanetIndexToWormholeMapping( ZenmevelSimContext Context )
        {
            for( int i = 0; i < this.Planets.Count; i++ )
            {
                Planet planet = this.Planets[i];
                planet.RecomputeDestinationPlanetIndexToWormholeMapping( Context );
            }
        }

        /// <summary>
        /// Returns true if the proposed point is closer to any planet than the sum of the two
        /// radii. The intra-system or inter-system radius is chosen for both planets by the flag.
        /// For example, with inter-system radii of 400 for a star and 32 for a normal planet, a
        /// normal planet proposed 430 units from a star is too close because 430 is less than 432.
        /// An empty galaxy returns false.
        /// </summary>
        public bool CheckForTooCloseToExistingNodes(ZenmevelPoint ProposedPoint, PlanetType ProposedType, bool IsForIntraSystemCheck)
        {
            int proposedRadius = IsForIntraSystemCheck ? ProposedType.GetData().IntraStellarRadius : ProposedType.GetData().InterStellarRadius;

            for(int i = 0; i < this.Planets.Count; i++)
            {
                Planet planet = this.Planets[i];
                int otherRadius = IsForIntraSystemCheck ? planet.TypeData.IntraStellarRadius : planet.TypeData.InterStellarRadius;
                int fullRadius = proposedRadius + otherRadius;
                int distance = Mat.ApproxDistanceBetweenPointsFast( ProposedPoint, planet.GalaxyLocation, fullRadius );
                if ( distance < fullRadius )
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Tests every link between planets against the proposed point, using only the proposed
        /// type's radius. It returns true on the first link that
        /// Mat.LineIntersectsRectangleContainingCircle reports as hit.
        /// </summary>
        public bool CheckForTooCloseToExistingLines(ZenmevelPoint ProposedPoint, PlanetType ProposedType, bool IsForIntraSystemCheck)
        {
            int proposedRadius = IsForIntraSystemCheck ? ProposedType.GetData().IntraStellarRadius : ProposedType.GetData().InterStellarRadius;

            for ( int i = 0; i < this.Planets.Count; i++ )
            {
                Planet planet = this.Planets[i];
                bool hadHit = false;
                planet.DoForLinkedNeighbors( ( Planet neighbor ) =>
                {
                    //it is easier to check it from the "other" end, even though it is the same link
                    if ( planet.PlanetIndex >= neighbor.PlanetIndex )
                        return DelReturn.Continue; 
                    
                    //now we actually do the check
                    if ( Mat.LineIntersectsRectangleContainingCircle( planet.GalaxyLocation, neighbor.GalaxyLocation, ProposedPoint, proposedRadius ) )
                    {
                        //it intersects, so stop out and return true
                        hadHit = true;
                        return DelReturn.Break;
                    }
                    return DelReturn.Continue; 
                } );
                if ( !hadHit )
                    continue;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Passing a planet for either end replaces that end's point with the planet's location and
        /// excludes that planet from the test. The segment is checked against each other planet's
        /// circle. Unless OnlyCheckAgainstNodesThemselves is set, it is also checked against that
        /// planet's links, with a tolerance of 20. Links that run to FromPlanet or ToPlanet are
        /// skipped, because they share an endpoint with the segment and would always touch it.
        /// </summary>
        public bool CheckForOverlapWithExistingLines( Planet FromPlanet, ZenmevelPoint FromPoint, Planet ToPlanet, ZenmevelPoint ToPoint, 
            bool OnlyCheckAgainstNodesThemselves, bool IsForIntraSystemCheck )
        {
            if ( FromPlanet != null )
                FromPoint = FromPlanet.GalaxyLocation;
            if ( ToPlanet != null )
                ToPoint = ToPlanet.GalaxyLocation;

            for ( int i = 0; i < this.Planets.Count; i++ )
            {
                Planet existingPlanet = this.Planets[i];
                if ( FromPlanet != null && existingPlanet == FromPlanet )
                    continue;
                if ( ToPlanet != null && existingPlanet == ToPlanet )
                    continue;

                int radius = IsForIntraSystemCheck ? existingPlanet.TypeData.IntraStellarRadius : existingPlanet.TypeData.InterStellarRadius;

                if ( Mat.LineIntersectsRectangleContainingCircle( FromPoint, ToPoint, existingPlanet.GalaxyLocation, radius ) )
                    return true;

                if ( !OnlyCheckAgainstNodesThemselves )
                {
                    //we need to check against all of the lines here too!
                    bool hit = false;
                    existingPlanet.DoForLinkedNeighbors( ( Planet neighbor ) =>
                    {
                        if ( neighbor == FromPlanet )
                            return DelReturn.Continue;
                        if ( neighbor == ToPlanet )
                            return DelReturn.Continue;
                        if ( Mat.LineSegmentIntersectsLineSegment( FromPoint, ToPoint, existingPlanet.GalaxyLocation, neighbor.GalaxyLocation, 20 ) )
                        {
                            hit = true;
                            return DelReturn.Break;
                        }
                        return DelReturn.Continue;
                    } );
                    if ( hit )
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Makes the first call populate the map. A galaxy with no planets stays unpopulated, so
        /// the method returns without updating anything.
        /// </summary>
        public void UpdateVisuals()
        {
            if ( !HasBeenPopulated )
                this.PopulateEntireGalaxyMapIfNotAlreadyPopulated();

            if ( !HasBeenPopulated )
                return;

            Planet currentPlanet = Engine_AIW2.Instance.NonSim_GetPlanetBeingCurrentlyViewed();

            float lineOfSight = GalaxyCamY;

            // Each threshold is a constant multiplied by a user setting. For example, a constant
            // of 100 with a setting of 1.5 hides side text once GalaxyCamY rises above 150.
            bool hideSideText = lineOfSight > ExternalConstants.Instance.galaxyplanet_hide_side_text_starts_at_y * GameSettings.Current.GetFloatBySetting( "GalaxyMapTextHidesAt" );
            bool hideSpecialEntities = lineOfSight > ExternalConstants.Instance.galaxyplanet_hide_special_entities_starts_at_y * GameSettings.Current.GetFloatBySetting( "GalaxyMapIconsHideAt" );

            for ( int i = 0; i < this.Planets.Count; i++ )
            {
                Planet planet = this.Planets[i];
                // Only the planet currently being viewed gets true as its first argument.
                planet.UpdateVisualObj( currentPlanet == planet, hideSideText, hideSpecialEntities);
            }
        }

        /// <summary>
        /// Does nothing until the map has been populated, then asks each planet to recalculate any
        /// ownership that is blank.
        /// </summary>
        public void RecalculateOwnerships()
        {
            if ( !HasBeenPopulated )
                return;

            for(int i = 0; i < this.Planets.Count; i++)
            {
                Planet planet = this.Planets[i];
                planet.RecalculateOwnershipsIfBlank();
            }
        }

        /// <summary>
        /// Static and shared: after this call, the next UpdateVisuals on any galaxy repopulates the
        /// map through the presentation layer.
        /// </summary>
        public static void ClearEntireGalaxyMap()
        {
            HasBeenPopulated = false;
            Engine_AIW2.Instance.PresentationLayer.OnClearEntireGalaxyMap();
        }

        public void PopulateEntireGalaxyMapIfNotAlreadyPopulated()
        {
            if ( HasBeenPopulated )
                return;
            // An empty galaxy leaves the flag false, so population is retried on a later call.
            if ( this.Planets.Count == 0 )
                return;
            

            // The flag is set before the presentation layer is called, so population is not
            // started a second time if it calls back into UpdateVisuals.
            HasBeenPopulated = true;
            Engine_AIW2.Instance.PresentationLayer.PopulateEntireGalaxyMap( this );
        }

        /// <summary>
        /// Returns the first matching planet in list order, or null when none matches.
        /// </summary>
        public Planet GetFirstPlanetOf(PlanetPopulationType populationType)
        {
            for(int i = 0; i < this.Planets.Count; i++)
            {
                Planet planet = this.Planets[i];
                if ( planet.PopulationType == populationType )
                    return planet;
            }
            return null;
        }
    }
}
