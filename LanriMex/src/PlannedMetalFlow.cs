using System.Collections.Generic;
using System.Linq;
using IxsaTia;

namespace LanriMex
{
  /// <summary>
  /// Metal-flow plan drawn from one of two pools, so UI previews and the real game never share
  /// instances.
  /// </summary>
  public class PlannedMetalFlow : ITimeBasedPoolable<PlannedMetalFlow>
  {
    private static readonly TimeBasedPool<PlannedMetalFlow> Pool_ForUI = new TimeBasedPool<PlannedMetalFlow>( 1, 10000, new PlannedMetalFlow() );
    private static readonly TimeBasedPool<PlannedMetalFlow> Pool_ForRealGame = new TimeBasedPool<PlannedMetalFlow>( 1, 10000, new PlannedMetalFlow() );
    public static bool Debug_LogCreationTypes = false;
    public static Dictionary<string, int> CreationTypeCounts = new Dictionary<string,int>();
    public static long NumberOfFailedCreationAttempts_ForRealGame = 0L;
    public static long NumberOfFailedCreationAttempts_ForUI = 0L;
    public GameEntity_Squad FromEntity;
    public MetalFlowPurpose Purpose;
    public FInt RequestedFlow;
    public readonly List<GameEntity_Squad> SquadRecipients = new List<GameEntity_Squad>();
    public readonly List<Fleet.Membership> FleetMemberRecipients = new List<Fleet.Membership>();
    public FInt MetalActuallySpent;
    public int NumUnits_ForUIOnly = 0;
    private bool internalIsInUseNow = false;
    private PlannedMetalFlow()
    {
    }
    public PlannedMetalFlow CreateNewForPool()
    {
      return new PlannedMetalFlow();
    }
    public static void ProcessSecond()
    {
      Pool_ForUI.ProcessSecond();
      Pool_ForRealGame.ProcessSecond();
    }
    #region Statistics for debug display UI
    /// <summary>
    /// This is the actual number of PlannedMetalFlow instances created for the pool.
    /// It takes into account the reduced second cycle in the pool which prevents lots of garbage collection at the cost of a longer-term overuse of RAM.
    /// </summary>
    public static int NumberRawCreated_ForUI
    {
      get
      {
        return Pool_ForUI.NumberRawCreated;
      }
    }
    /// <summary>
    /// This is the total number of times creation has been requested from the pool, and the pool has had to give a new one.
    /// </summary>
    public static long NumberCreatedOrPoolRequested_ForUI
    {
      get
      {
        return Pool_ForUI.NumberCreatedOrPoolRequested;
      }
    }
    /// <summary>
    /// This is the actual number of PlannedMetalFlow instances created for the pool.
    /// It takes into account the reduced second cycle in the pool which prevents lots of garbage collection at the cost of a longer-term overuse of RAM.
    /// </summary>
    public static int NumberRawCreated_ForRealGame
    {
      get
      {
        return Pool_ForRealGame.NumberRawCreated;
      }
    }
    /// <summary>
    /// This is the total number of times creation has been requested from the pool, and the pool has had to give a new one.
    /// </summary>
    public static long NumberCreatedOrPoolRequested_ForRealGame
    {
      get
      {
        return Pool_ForRealGame.NumberCreatedOrPoolRequested;
      }
    }
    #endregion
    /// <summary>
    /// The pool may return null; up to 10 more tries are made and each one is counted as a failed
    /// attempt. Null is returned only if all of them fail.
    /// </summary>
    public static PlannedMetalFlow Create( bool CreateForUIInsteadOfRealGame, GameEntity_Squad FromEntity, MetalFlowPurpose Purpose, string CreationType )
    {
      TimeBasedPool<PlannedMetalFlow> ActivePool = CreateForUIInsteadOfRealGame ? Pool_ForUI : Pool_ForRealGame;
      bool justCreated;
      PlannedMetalFlow result = ActivePool.GetFromPoolOrCreate( out justCreated );
      if ( Debug_LogCreationTypes && justCreated )
      {
        if ( !CreationTypeCounts.ContainsKey( CreationType ) )
          CreationTypeCounts[CreationType] = 1;
        else
          CreationTypeCounts[CreationType] += 1;
      }
      
      if ( result == null )
      {
        for ( int i = 0; i < 10; i++ )
        {
          result = ActivePool.GetFromPoolOrCreate( out justCreated );
          if ( CreateForUIInsteadOfRealGame )
            NumberOfFailedCreationAttempts_ForUI++;
          else
            NumberOfFailedCreationAttempts_ForRealGame++;
          if ( Debug_LogCreationTypes && justCreated )
          {
            if ( !CreationTypeCounts.ContainsKey( CreationType ) )
              CreationTypeCounts[CreationType] = 1;
            else
              CreationTypeCounts[CreationType] += 1;
          }
          if ( result != null )
            break;
        }
        if ( result == null )
        {
          ZenmevelDebugging.ZenmevelDebugLog( "Error!  PlannedMetalFlow from pool was already null!", Verbosity.ShowAsError );
          return null;
        }
      }
      // Being handed an instance already marked in use means it was given out twice; this is
      // logged but the instance is still used.
      if ( result.internalIsInUseNow )
        ZenmevelDebugging.ZenmevelDebugLog( "Error!  PlannedMetalFlow from pool was already internalIsInUseNow", Verbosity.ShowAsError );
      result.internalIsInUseNow = true;
      result.FromEntity = FromEntity;
      result.Purpose = Purpose;
      result.MetalActuallySpent = FInt.Zero;
      return result;
    }
    /// <summary>
    /// Must be called with the same UI or real-game flag used in Create, or the instance goes back
    /// to the wrong pool. A second return is ignored.
    /// </summary>
    public void ReturnToPool( bool ReturnForUIInsteadOfRealGame )
    {
      TimeBasedPool<PlannedMetalFlow> ActivePool = ReturnForUIInsteadOfRealGame ? Pool_ForUI : Pool_ForRealGame;
      if ( !this.internalIsInUseNow )
        return;
      this.internalIsInUseNow = false;
      this.FromEntity = null;
      this.Purpose = MetalFlowPurpose.None;
      this.RequestedFlow = FInt.Zero;
      this.SquadRecipients.Clear();
      this.FleetMemberRecipients.Clear();
      this.MetalActuallySpent = FInt.Zero;
      // Reset to 1, not to the field's starting value of 0, and Create does not reset it again.
      this.NumUnits_ForUIOnly = 1;
      ActivePool.ReturnToPool( this );
    }

    /// <summary>
    /// Recipient lists are copied item by item into the new instance's own lists, so changing
    /// either list later does not affect the other.
    /// </summary>
    public PlannedMetalFlow CreateCopy( bool CreateForUIInsteadOfRealGame, string CreationType )
    {
      PlannedMetalFlow result = PlannedMetalFlow.Create( CreateForUIInsteadOfRealGame, this.FromEntity, this.Purpose, CreationType );
      result.RequestedFlow = this.RequestedFlow;
      if ( this.SquadRecipients.Count > 0 )
        result.SquadRecipients.AddRange( this.SquadRecipients );
      if ( this.FleetMemberRecipients.Count > 0 )
        result.FleetMemberRecipients.AddRange( this.FleetMemberRecipients );
      result.MetalActuallySpent = this.MetalActuallySpent;
      result.NumUnits_ForUIOnly = this.NumUnits_ForUIOnly;
      return result;
    }
  }
}
