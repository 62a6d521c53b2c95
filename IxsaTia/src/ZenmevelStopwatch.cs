using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace IxsaTia
{
    /// <summary>
    /// This class extends the functionality of a Stopwatch by allowing a storage of multiple samples.
    /// </summary>
    public class ZenmevelStopwatch
    {
        private readonly Stopwatch internalStopwatch = new Stopwatch();
        public readonly List<Sample> SampleHistory = new List<Sample>();
        /// <summary>
        /// True from BeginSample until EndSample. Sub-samples pause and resume the same stopwatch
        /// without changing this flag.
        /// </summary>
        private bool isInSample = false;

        public struct Sample
        {
            public DateTime Timestamp;
            public TimeSpan Elapsed;
        }

        /// <summary>
        /// Resets timer for new sample & Starts stopwatch.
        /// </summary>
        public void BeginSample()
        {
            // Beginning while a sample is open first records that sample, so two samples are never
            // merged.
            if (isInSample) EndSample();
            isInSample = true;
            internalStopwatch.Start();
        }

        /// <summary>
        /// Stops stopwatch & Records sample, appends to SampleHistory.
        /// </summary>
        public void EndSample()
        {
            if (!isInSample) return;
            isInSample = false;
            internalStopwatch.Stop();
            Sample sample;
            sample.Timestamp = DateTime.Now;
            sample.Elapsed = internalStopwatch.Elapsed;
            SampleHistory.Add(sample);
            // The stopwatch is reset after recording, so the next sample starts from zero.
            internalStopwatch.Reset();
        }
        
        /// <summary>
        /// Starts a sub-stopwatch, which wont delete the current sample.
        /// This should be used to record a part of the full sample.
        /// </summary>
        public void BeginSubSample()
        {
            // A sub-sample started with no sample open begins a new sample.
            if (!isInSample) BeginSample();
            internalStopwatch.Start();
        }

        /// <summary>
        /// Stops stopwatch & doesn't record sample, instead the time stays part of the current sample.
        /// This allows for breaking up of a full sample into parts.
        /// </summary>
        public void EndSubSample()
        {
            // This only pauses. Two stretches of 3 ms and 5 ms with a pause between them are
            // recorded as one 8 ms sample at EndSample.
            if (!isInSample) return;
            internalStopwatch.Stop();
        }
    }
}
