/*
 * Frame-driven clock: Update must be called once per frame with that frame's delta. It adds the
 * delta to the running total and flips two blink flags, one every second and one every half
 * second.
 */
namespace IxsaTia
{
    public static class ZenmevelTime
    {
        public static bool IsOn_EverySecondToggle = false;
        public static bool IsOn_EveryHalfSecondToggle = false;
        private static float AccumulationFor_EverySecondToggle = 0f;
        private static float AccumulationFor_EveryHalfSecondToggle = 0f;
        public static float TimeSinceStartF = 0f;

        public static void Update( float DeltaTime )
        {
            TimeSinceStartF += DeltaTime;

            AccumulationFor_EverySecondToggle += DeltaTime;
            AccumulationFor_EveryHalfSecondToggle += DeltaTime;

            // Strict greater-than, and subtracting keeps the remainder. With deltas of 0.3 the
            // accumulator runs 0.3, 0.6, 0.9, 1.2; it flips at 1.2 and keeps 0.2. At most one flip
            // happens per call.
            if ( AccumulationFor_EverySecondToggle > 1 )
            {
                AccumulationFor_EverySecondToggle -= 1;
                IsOn_EverySecondToggle = !IsOn_EverySecondToggle;
            }
            if ( AccumulationFor_EveryHalfSecondToggle > 0.5f )
            {
                AccumulationFor_EveryHalfSecondToggle -= 0.5f;
                IsOn_EveryHalfSecondToggle = !IsOn_EveryHalfSecondToggle;
            }
        }
    }
}
