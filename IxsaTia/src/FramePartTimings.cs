/*
 * Collects named timings and counters for the parts of a frame. A timing is measured against the
 * shared Engine_Universal.FramePartTimingsStopwatch between StartRememberFrame and
 * FinishRemembering, which build both a last-frame and a cumulative tick total. CopyCountsToOther
 * folds each count's new value into the long-term totals of this instance and of another
 * FramePartTimings. Each entry is held in a name dictionary for lookup and in a list for iteration
 * and sorting, and both hold the same object.
 */
using System.Collections.Generic;

namespace IxsaTia
{
    public class FramePartTimings
    {
        private Dictionary<string, Timing> timingDict = new Dictionary<string, Timing>();
        private List<Timing> timingList = new List<Timing>();

        private Dictionary<string, Count> countDict = new Dictionary<string, Count>();
        private List<Count> countList = new List<Count>();


        public int FrameTimingsLoops = 0;

        /// <summary>
        /// When the name already exists, the stored timing is returned unchanged and the Type
        /// argument is ignored.
        /// </summary>
        public Timing GetOrAddTiming( TimingType Type, string TimingName )
        {
            if ( !timingDict.ContainsKey( TimingName ) )
            {
                Timing toReturn = new Timing();
                toReturn.Name = TimingName;
                toReturn.Type = Type;
                timingDict[toReturn.Name] = toReturn;
                timingList.Add( toReturn );
                return toReturn;
            }
            else
                return timingDict[TimingName];
        }

        /// <summary>
        /// Returns the existing count for a known name; otherwise creates one, stores it in both
        /// the dictionary and the list, and returns it.
        /// </summary>
        public Count GetOrAddCount( string CountName )
        {
            if ( !countDict.ContainsKey( CountName ) )
            {
                Count toReturn = new Count();
                toReturn.Name = CountName;
                countDict[toReturn.Name] = toReturn;
                countList.Add( toReturn );
                return toReturn;
            }
            else
                return countDict[CountName];
        }

        public class Timing
        {
            public string Name;
            public long CumulativeTicks = 0;
            public long LastFrameTicks = 0;
            public TimingType Type = TimingType.MainSimThreadEntry;
            private long timingBeingRememberedForFrame = 0;

            /// <summary>
            /// Must be called before FinishRemembering on the same timing, because the finish step
            /// subtracts the tick value saved here.
            /// </summary>
            public void StartRememberFrame()
            {
                timingBeingRememberedForFrame = Engine_Universal.FramePartTimingsStopwatch.ElapsedTicks;
            }
            public void FinishRemembering()
            {
                // For example, a start at 1000 ticks and a finish at 1250 gives LastFrameTicks
                // 250, which is then added to CumulativeTicks.
                LastFrameTicks = Engine_Universal.FramePartTimingsStopwatch.ElapsedTicks - timingBeingRememberedForFrame;
                CumulativeTicks += LastFrameTicks;
            }
            public void Reset()
            {
                CumulativeTicks = 0;
                LastFrameTicks = 0;
            }
        }
        public class Count
        {
            public string Name;
            public int NewCount = 0;
            public long LongTermCumulativeCount = 0;

            public void CopyCountsToOther( FramePartTimings Other )
            {
                Count countToCopyTo = null;
                if ( Other.countDict.TryGetValue( this.Name, out countToCopyTo ) )
                {
                    // With NewCount 3, this total and the matching count in Other each grow by 3;
                    // if Other has no count of that name, neither total grows, yet NewCount is
                    // still zeroed below.
                    LongTermCumulativeCount += NewCount;
                    countToCopyTo.LongTermCumulativeCount += NewCount;
                }
                NewCount = 0;
            }
        }

        /// <summary>
        /// Counts are left untouched; only the loop counter and every timing's tick totals are
        /// cleared.
        /// </summary>
        public void Reset()
        {
            FrameTimingsLoops = 0;
            for ( int i = 0; i < timingList.Count; i++ )
            {
                timingList[i].Reset();
            }
        }

        public void CopyCountsToOther( FramePartTimings Other )
        {
            for ( int i = 0; i < countList.Count; i++ )
            {
                countList[i].CopyCountsToOther( Other );
            }
        }

        /// <summary>
        /// Sorts the internal list in place, largest CumulativeTicks first, and returns that same
        /// list rather than a copy.
        /// </summary>
        public List<Timing> SortAndGetTimingList()
        {
            timingList.Sort( delegate ( Timing left, Timing right )
            {
                return right.CumulativeTicks.CompareTo( left.CumulativeTicks );
            } );
            return timingList;
        }
        public List<Count> SortAndGetCountList()
        {
            countList.Sort( delegate ( Count left, Count right )
            {
                return left.Name.CompareTo( right.Name );
            } );
            return countList;
        }

        public enum TimingType
        {
            MainNonSimThreadEntry,
            MainNonSimThreadNormal,
            MainSimThreadEntry,
            MainSimThreadNormal,
            ShortTermBackgroundThreadEntry,
            ShortTermBackgroundThreadSubItem,
            BackgroundSimThreadEntry,
            BackgroundSimThreadSubItem,

            /// <summary>
            /// Other names the game core uses: the frame update, the sim step it drives, and the
            /// parts of the world step run on the background sim thread.
            /// </summary>
            WholeStep = MainNonSimThreadEntry,
            /// <summary>
            /// These aliases share their targets' underlying values, so they compare equal to those
            /// members.
            /// </summary>
            SimStep = MainSimThreadEntry,
            Simulation = BackgroundSimThreadSubItem,
        }
    }
}
