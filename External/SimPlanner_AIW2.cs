using System.Collections.Generic;
using IxsaTia;
using LanriMex;

namespace Zenmevel.AIW2.External
{
    /// <summary>
    /// The rules' planning layer: it runs the sim steps that Engine_AIW2.ProcessSimStep asks for.
    /// Each sim frame passes the commands through the network layer (here the local one, as this
    /// machine is both server and client), executes those stamped for the frame, steps the world,
    /// and then plans the next frame: each weapon's target list and each shot's next move.
    /// </summary>
    public class SimPlanner_AIW2 : SimPlanner
    {
        private readonly List<Pair<GameEntity_Squad, float>> workingScoredTargets = new List<Pair<GameEntity_Squad, float>>();

        /// <summary>
        /// A new or loaded game gets a fresh local network layer; the world keeps the rest of the
        /// per-game state.
        /// </summary>
        public override void ReinitializeDuringStartOrLoad()
        {
            Engine_AIW2.Network = new Networking_Local();
        }

        /// <summary>
        /// Real time, scaled by the chosen frame frequency, is stored up until it covers a sim
        /// frame; then at most one frame runs. Frames run while paused as well (commands such as
        /// the unpause still execute), but game time stands still then.
        /// </summary>
        public override void DoActualSimStep( ref bool stalledWaitingOnConnections, ref bool mayUpdateVisuals )
        {
            World_AIW2 world = World_AIW2.Instance;
            float secondsPerFrame = world.SimulationProfile.SecondsPerFrameNonSim;
            world.OnClient_SecondsStoredUpForNextFrame += Engine_Universal.GameDeltaTime * world.GetCurrentFrameFrequencyMulitplier();
            if ( world.OnClient_SecondsStoredUpForNextFrame < secondsPerFrame )
                return;
            world.OnClient_SecondsStoredUpForNextFrame -= secondsPerFrame;
            // A long hitch does not make the sim race to catch up.
            if ( world.OnClient_SecondsStoredUpForNextFrame > secondsPerFrame )
                world.OnClient_SecondsStoredUpForNextFrame = secondsPerFrame;
            this.RunOneFrame( ref stalledWaitingOnConnections, ref mayUpdateVisuals );
        }

        /// <summary>
        /// One sim frame: the client's batch to the server, the server's batch back, then the frame
        /// itself if the server has authorized it.
        /// </summary>
        public void RunOneFrame( ref bool stalledWaitingOnConnections, ref bool mayUpdateVisuals )
        {
            World_AIW2 world = World_AIW2.Instance;
            world.OnClient_SendClientBatchToServer();
            world.OnServer_CheckForSendingServerBatchMessageToClients();
            if ( world.CurrentFrameNumber >= world.AuthorizedToExecuteThroughFrameNumber )
            {
                stalledWaitingOnConnections = true;
                return;
            }

            ZenmevelSimContext context = Engine_AIW2.Instance.MainThreadContext;
            world.CurrentFrameNumber++;
            // Seeded from the map seed and the frame, so the same game and orders give the same
            // world, after a save and load as well.
            context.QualityRandom.ReinitializeWithSeed( World.Instance.MapRandomSeed + world.CurrentFrameNumber );
            world.OnClient_ExecuteGameCommandsReceivedFromServer( context );
            world.CopyShortTermFramePlanningDataIntoSim( context );
            world.DoWorldStepLogic_FromSimBGThread( context );
            this.DoShortTermPlanning();

            // The server's own record of the frame, which the client's next batch is checked
            // against, as are the client's snapshots that came before the server had one.
            if ( world.CurrentFrameNumber >= world.FrameToSendNextSync )
                world.OnServer_MySyncInfo.Add( SyncInformation.Create() );
            world.OnServer_CheckBackloggedSyncInfo();
            Engine_AIW2.Instance.CurrentSimFrameVisualOnly++;
            mayUpdateVisuals = true;
        }

        #region Short-term planning
        /// <summary>
        /// Plans the next frame on every planet: each weapon's targets, best first, and each shot's
        /// move towards its target. A planet worked out only one frame in ten moves its shots ten
        /// frames' worth when its turn comes.
        /// </summary>
        private void DoShortTermPlanning()
        {
            FInt frameSeconds = World_AIW2.Instance.SimulationProfile.SecondsPerFrameSim_GlobalOnly_NotForPlanetsOrCombat;
            List<Planet> planets = World_AIW2.Instance.Galaxies[0].Planets;
            for ( int p = 0; p < planets.Count; p++ )
            {
                Planet planet = planets[p];
                FInt deltaTime = planet.BattleStatus == PlanetBattleStatus.Tier1_PlayerLookingAtMe ? frameSeconds : frameSeconds * 10;
                planet.DoForEntities( delegate ( GameEntity_Squad squad )
                {
                    for ( int i = 0; i < squad.Systems.Count; i++ )
                        this.PlanTargets( squad.Systems[i] );
                    return DelReturn.Continue;
                } );
                planet.DoForEntities( delegate ( GameEntity_Shot shot )
                {
                    PlanShotMove( shot, deltaTime );
                    return DelReturn.Continue;
                } );
            }
        }

        /// <summary>
        /// Every hostile squad the weapon may shoot, by importance: the target type's priority, plus
        /// the weapon's added target evaluator, less a share for distance (a gravity well's radius
        /// costs one point). Ties go to the lower ID, so the order never depends on list layout.
        /// </summary>
        private void PlanTargets( EntitySystem System )
        {
            if ( System.TypeData.Category != EntitySystemCategory.Weapon )
                return;
            System.targetPriorityList.Clear();
            GameEntity_Squad attacker = System.ParentEntity;
            if ( attacker.SecondsSpentAsRemains >= 0 )
                return;
            this.workingScoredTargets.Clear();
            float gravwell = ExternalConstants.Instance.DistanceScale_GravwellRadius;
            attacker.PlanetFaction.DoForRelatedFactions( FactionRelationship.FactionsIAmHostileTowards, delegate ( PlanetFaction enemy )
            {
                enemy.Entities.DoForEntities( delegate ( GameEntity_Squad target )
                {
                    if ( !attacker.PlanetFaction.GetDoesTargetPassBasicEligibilityTests( target, true ) || !System.GetCanHitAssumingItIsEnemy( target, true )
                        || !System.GetIsTargetValid( target ) || target.GetDamageForbiddenToThisTargetByTargetingRules( attacker.PlanetFaction, true ) )
                        return DelReturn.Continue;
                    float score = target.TypeData.PriorityAsAITarget.ImportanceMetric - attacker.WorldLocation.GetDistanceTo( target.WorldLocation, false ) / gravwell;
                    if ( System.TypeData.TargetEvaluator != null && System.TypeData.TargetEvaluator.Implementation != null )
                        score += System.TypeData.TargetEvaluator.Implementation.CalculateNormalizedAdditionToCoreImportance( attacker, System, target, attacker.PlanetFaction.Faction.Type == FactionType.AI );
                    this.workingScoredTargets.Add( Pair<GameEntity_Squad, float>.Create( target, score ) );
                    return DelReturn.Continue;
                } );
                return DelReturn.Continue;
            } );
            this.workingScoredTargets.Sort( delegate ( Pair<GameEntity_Squad, float> Left, Pair<GameEntity_Squad, float> Right )
            {
                int result = Right.RightItem.CompareTo( Left.RightItem );
                return result != 0 ? result : Left.LeftItem.PrimaryKeyID.CompareTo( Right.LeftItem.PrimaryKeyID );
            } );
            for ( int i = 0; i < this.workingScoredTargets.Count; i++ )
                System.targetPriorityList.Add( LazyLoadSquadWrapper.Create( this.workingScoredTargets[i].LeftItem ) );
        }

        /// <summary>
        /// A shot flies at its speed towards its target; it touches the target when the move would
        /// reach the target's edge. A shot whose target is gone ends where the target first was.
        /// </summary>
        private static void PlanShotMove( GameEntity_Shot Shot, FInt DeltaTime )
        {
            GameEntity_Squad target = Shot.Target.GetSquad();
            ZenmevelPoint destination = target != null ? target.WorldLocation : Shot.TargetInitialLocation;
            int reach = target != null ? target.DataForMark.Radius + target.CalculatedCurrentShieldRadius : 0;
            int distance = Shot.WorldLocation.GetDistanceTo( destination, false );
            int moveDistance = ( DeltaTime * Shot.CalculateSpeed() ).IntValue;
            Shot.FramePlan_Move_TouchedTarget = moveDistance + reach >= distance || destination == ZenmevelPoint.ZeroZeroPoint;
            Shot.FramePlan_DoMove = moveDistance > 0 && distance > 0 && destination != ZenmevelPoint.ZeroZeroPoint;
            if ( Shot.FramePlan_DoMove )
                Shot.FramePlan_Move_NextMovePoint = moveDistance >= distance ? destination : Shot.WorldLocation.GetPointTowardsOther( destination, moveDistance, distance );
        }
        #endregion

        /// <summary>
        /// Goes into the world's message log at the current game second, with the related entity's
        /// planet, place and faction, and so among the notifications shown; it is logged at once,
        /// as every machine runs the same step. It is also shown to the local player among the
        /// game's local messages, and written to the debug log.
        /// </summary>
        public override void QueueLogMessageCommand( string Message, string SFXItemInternalName, GameEntity_Squad RelatedEntity, ZenmevelSimContext Context )
        {
            MessageLogEntry entry = World.Instance.MessageLog.Log( Message );
            if ( RelatedEntity != null )
            {
                MessageLogEntryGameSpecificData data = (MessageLogEntryGameSpecificData)entry.GameSpecificData;
                data.RelatedPlanetIndex = RelatedEntity.Planet.PlanetIndex;
                data.RelatedPoint = RelatedEntity.WorldLocation;
                data.RelatedFactionIndex = RelatedEntity.PlanetFaction.Faction.FactionIndex;
                data.RelatedEntityID = RelatedEntity.PrimaryKeyID;
            }
            NotificationNonSim.BuildListsForDisplay();
            SFXItemTable.TryPlayItemByName_GUIOnly( SFXItemInternalName );
            ZenmevelDebugging.ZenmevelDebugLogSingleLine( Message, Verbosity.DoNotShow );
            Engine_Universal.AddLocalMessage( Message, ColorMath.White );
        }
    }
}
