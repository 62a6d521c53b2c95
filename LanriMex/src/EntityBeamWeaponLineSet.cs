/*
 * Holds a pooled, reusable bundle of beam visuals: a line type, one origin point and any number of
 * target points, plus a time to live. Callers get instances through Create and give them back with
 * ReturnToPool. An in-use flag guards both ends: Create logs when the pool hands out an object
 * that is still marked in use, and ReturnToPool ignores a second return.
 */
using System.Collections.Generic;
using IxsaTia;

namespace LanriMex
{
    public class EntityBeamWeaponLineSet : ITimeBasedPoolable<EntityBeamWeaponLineSet>
    {
        #region Public
        
        public EntityLineType TypeData;
        public ZenmevelPoint OriginPoint;
        public readonly List<ZenmevelPoint> TargetPoints = new List<ZenmevelPoint>();
        
        private static readonly TimeBasedPool<EntityBeamWeaponLineSet> Pool = new TimeBasedPool<EntityBeamWeaponLineSet>( 1, 10000, new EntityBeamWeaponLineSet() );
        public const float DEFAULT_TIME_TO_LIVE = 0.7f;
        public float TimeToLive = DEFAULT_TIME_TO_LIVE;

        #region No Need To Edit
        /// <summary>
        /// The constructor is private, so outside code must go through Create. The static Pool also
        /// uses this constructor to make its prototype.
        /// </summary>
        private EntityBeamWeaponLineSet() { }
        public EntityBeamWeaponLineSet CreateNewForPool()
        {
            return new EntityBeamWeaponLineSet();
        }
        public static void ProcessSecond()
        {
            Pool.ProcessSecond();
        }
        public static int NumberRawCreated
        {
            get { return Pool.NumberRawCreated; }
        }
        public static long NumberCreatedOrPoolRequested
        {
            get { return Pool.NumberCreatedOrPoolRequested; }
        }

        /// <summary>
        /// An object that is already in use is logged but still returned and marked in use again,
        /// so the log line is the only sign of a double hand-out.
        /// </summary>
        public static EntityBeamWeaponLineSet Create()
        {
            EntityBeamWeaponLineSet toReturn = EntityBeamWeaponLineSet.Pool.GetFromPoolOrCreate();
            if ( toReturn.internalIsInUseNow )
                ZenmevelDebugging.ZenmevelDebugLog( "Error!  EntityBeamWeaponLineSet from pool was already internalIsInUseNow", Verbosity.DoNotShow );
            toReturn.internalIsInUseNow = true;

            return toReturn;
        }
        public void ReturnToPool()
        {
            // An early exit on an object that is not in use stops a double return from putting the
            // same object into the pool twice.
            if ( !internalIsInUseNow ) return;
            internalIsInUseNow = false;

            // Every field goes back to its default so the next Create gets a blank set. For
            // example, TargetPoints starts empty and TimeToLive starts at 0.7 again.
            TypeData = null;
            OriginPoint = ZenmevelPoint.ZeroZeroPoint;
            TargetPoints.Clear();
            TimeToLive = DEFAULT_TIME_TO_LIVE;

            Pool.ReturnToPool( this );
        }
        private bool internalIsInUseNow = false;
        #endregion

        #endregion
    }
}
