/*
 * Times named profiling samples. Each name maps to a stopwatch and an optional child set, forming
 * a tree. GetSamplesAsString walks that tree depth-first into one shared character buffer. Each
 * printed name is followed by its children, prefixed with one asterisk per depth level. Only names
 * present in SamplesEncounteredSinceLastClear and above a millisecond threshold are printed. When
 * asked, the walk also resets the stopwatches and clears the encountered list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace IxsaTia
{
    /// <summary>
    /// A sparse lookup of profiling stopwatches by sample name, each optionally with a nested set for deeper levels.
    /// </summary>
    public class ZenmevelProfilingStopwatchSet
    {
        /// <summary>
        /// Start resumes without resetting, so elapsed time accumulates over every start/stop pair.
        /// The start count supplies the divisor for the average column.
        /// </summary>
        public class ZenmevelProfilingStopwatch
        {
            private readonly Stopwatch internalStopwatch = new Stopwatch();
            public int TimesStartedSinceReset = 0;
            public void Reset()
            {
                internalStopwatch.Reset();
                TimesStartedSinceReset = 0;
            }
            public void Start()
            {
                internalStopwatch.Start();
                TimesStartedSinceReset++;
            }
            public void Stop()
            {
                internalStopwatch.Stop();
            }
            public long ElapsedTicks { get { return internalStopwatch.ElapsedTicks; } }
            public long ElapsedMilliseconds { get { return internalStopwatch.ElapsedMilliseconds; } }
        }

        /// <summary>
        /// For each sample name, LeftItem is its stopwatch and RightItem a nested set or null.
        /// </summary>
        public readonly ZenmevelSparseLookup<string, RefPair<ZenmevelProfilingStopwatch, ZenmevelProfilingStopwatchSet>> Samples
            = ZenmevelSparseLookup<string, RefPair<ZenmevelProfilingStopwatch, ZenmevelProfilingStopwatchSet>>.Create();

        protected string CurrentSample = string.Empty;
        protected readonly List<string> SamplesEncounteredSinceLastClear = new List<string>();
        private readonly bool LogInUnityToo = true;

        protected ZenmevelProfilingStopwatchSet()
        {
        }
        /// <summary>
        /// Construction goes through this factory because the constructor is protected.
        /// </summary>
        public static ZenmevelProfilingStopwatchSet Create()
        {
            return new ZenmevelProfilingStopwatchSet();
        }
        public void StartRecordingAgainstSample( string SampleName )
        {
            if ( !Engine_Universal.DebugOutputOn )
                Engine_Universal.GameSpecificEngine.ShowErrorMessage( "PROFILING ON: " + SampleName );

            if ( LogInUnityToo )
            {
            }
        }

        public void StopRecordingAgainstCurrentSample( string SampleName )
        {
            if ( LogInUnityToo )
            {
            }
        }

        /// <summary>
        /// A single buffer is shared by every instance. Nested sets write into the buffer passed
        /// down to them.
        /// </summary>
        protected static readonly ZenmevelCharacterBuffer tempBuffer = new ZenmevelCharacterBuffer();

        /// <summary>
        /// The shared buffer is cleared before and after use, so no earlier text leaks into the
        /// returned report.
        /// </summary>
        public string GetSamplesAsString( bool SortByMagnitudeDescending, int OmitIfFewerThanThisManyMilliseconds, bool ClearSamples )
        {
            tempBuffer.Clear();
            GetSamplesAsString_Inner( tempBuffer, SortByMagnitudeDescending, OmitIfFewerThanThisManyMilliseconds, ClearSamples, 0 );
            string buffer = tempBuffer.ToString();
            tempBuffer.Clear();
            return buffer;
        }
        private void GetSamplesAsString_Inner( ZenmevelCharacterBuffer Buffer, bool SortByMagnitudeDescending, int OmitIfFewerThanThisManyMilliseconds, bool ClearSamples, int Depth )
        {
            if ( SortByMagnitudeDescending )
            {
                Samples.Sort( 
                    (ZenmevelSparseLookupPair<string, RefPair<ZenmevelProfilingStopwatch, ZenmevelProfilingStopwatchSet>> Left,
                     ZenmevelSparseLookupPair<string, RefPair<ZenmevelProfilingStopwatch, ZenmevelProfilingStopwatchSet>> Right)=>
                    {
                        // Comparing Right to Left gives descending order. A sample with 30 ticks
                        // sorts before one with 10.
                        return Right.Value.LeftItem.ElapsedTicks.CompareTo( Left.Value.LeftItem.ElapsedTicks );
                    } );
            }
            else
            {
                Samples.Sort(
                    (ZenmevelSparseLookupPair<string, RefPair<ZenmevelProfilingStopwatch, ZenmevelProfilingStopwatchSet>> Left,
                     ZenmevelSparseLookupPair<string, RefPair<ZenmevelProfilingStopwatch, ZenmevelProfilingStopwatchSet>> Right) =>
                     {
                         // Names missing from the encountered list get index -1 and sort first,
                         // but the check below omits them.
                         return SamplesEncounteredSinceLastClear.IndexOf( Left.Key ).CompareTo( SamplesEncounteredSinceLastClear.IndexOf( Right.Key ) );
                     } );
            }

            for ( int i = 0; i < Samples.GetPairCount(); i++ )
            {
                ZenmevelSparseLookupPair<string, RefPair<ZenmevelProfilingStopwatch, ZenmevelProfilingStopwatchSet>> pair = Samples.GetPairByIndex( i );
                // A pair is printed only if its total milliseconds meet the threshold and its name
                // was encountered since the last clear.
                if ( pair.Value.LeftItem.ElapsedMilliseconds >= OmitIfFewerThanThisManyMilliseconds
                    && SamplesEncounteredSinceLastClear.Contains( pair.Key ) )
                {
                    // At depth 2 the line starts with "** ", and top-level lines have no prefix.
                    for ( int j = 0; j < Depth; j++ )
                        Buffer.Add( "*" );
                    if ( Depth > 0 )
                        Buffer.Add( " " );
                    Buffer.Add( pair.Key );
                    Buffer.Add( '\t' );
                    Buffer.Add( pair.Value.LeftItem.ElapsedMilliseconds.ToString() );
                    Buffer.Add( '\t' );
                    Buffer.Add( pair.Value.LeftItem.TimesStartedSinceReset );
                    Buffer.Add( '\t' );
                    // Columns are name, total ms, start count and average ms per start, rounded to
                    // a whole number. For example, 25 ms over 4 starts gives "6".
                    Buffer.Add( ( ( (double)pair.Value.LeftItem.ElapsedMilliseconds ) / ( (double)pair.Value.LeftItem.TimesStartedSinceReset ) ).ToString( "0" ) );
                    Buffer.Add( Environment.NewLine );
                    // A child set is visited, and so reset, only when its parent line was printed.
                    if ( pair.Value.RightItem != null )
                        pair.Value.RightItem.GetSamplesAsString_Inner( Buffer, SortByMagnitudeDescending, OmitIfFewerThanThisManyMilliseconds, ClearSamples, Depth + 1 );
                }
                // Every pair is reset when clearing is requested, whether or not it was printed.
                if ( ClearSamples )
                    pair.Value.LeftItem.Reset();
            }
            if ( ClearSamples )
                SamplesEncounteredSinceLastClear.Clear();
        }
        /// <summary>
        /// Resets every stopwatch in the tree without producing any output.
        /// </summary>
        public void DiscardSamples()
        {
            for ( int i = 0; i < Samples.GetPairCount(); i++ )
            {
                ZenmevelSparseLookupPair<string, RefPair<ZenmevelProfilingStopwatch, ZenmevelProfilingStopwatchSet>> pair = Samples.GetPairByIndex( i );
                if ( pair.Value.RightItem != null )
                    pair.Value.RightItem.DiscardSamples();
                pair.Value.LeftItem.Reset();
                SamplesEncounteredSinceLastClear.Clear();
            }
        }
    }
}
