using System;
using IxsaTia;

namespace IxsaTia
{
    /// <summary>
    /// Mersenne Twister style generator whose state is 624 words kept in longs so that the 32-bit
    /// masks and shifts never hit the sign bit.
    /// </summary>
    public class MersenneTwister : RandomGenerator
    {
        private const int N = 624;
        private const int M = 397;

        //the following cannot be changed without breaking the algorithm, so don't change them!
        private const long MATRIX_A = 0x9908b0dfL;
        private const long UPPER_MASK = 0x80000000L;
        private const long LOWER_MASK = 0x7fffffffL;
        private const long TEMPERING_MASK_B = 0x9d2c5680L;
        private const long TEMPERING_MASK_C = 0xefc60000L;
        #region Tempering Functions
        private static long TEMPERING_SHIFT_U(long y) { return (y >> 11); }
        private static long TEMPERING_SHIFT_S(long y) { return (y << 7); }
        private static long TEMPERING_SHIFT_T(long y) { return (y << 15); }
        private static long TEMPERING_SHIFT_L(long y) { return (y >> 18); }
        #endregion

        #region Fields
        /// <summary>
        /// Each entry holds a value in 0..0xFFFFFFFF; every write masks or mixes only 32-bit
        /// values.
        /// </summary>
        private readonly long[] mt = new long[N]; /* the array for the state vector  */
        short mti; /* mti==N+1 means mt[N] is not initialized */
        /// <summary>
        /// Indexed by the low bit of y, so an odd y adds MATRIX_A without a branch.
        /// </summary>
        private static long[] mag01 = new long[] { 0L, MATRIX_A };
        #endregion

        public int GenerationCount = 0;

        public MersenneTwister(int seed)
        {
            ReinitializeWithSeed(seed);
        }

        public static bool CanLog = false;
        /// <summary>
        /// Initialization of the generator with a seed. Necessary for the correct operation of the generator.
        /// </summary>
        /// <param name="seed"></param>
        public override void ReinitializeWithSeed(long seed)
        {
            // Zero is mapped to 1 because an all-zero state would produce only zeros; negatives
            // are made positive so the same seed magnitude gives the same stream.
            if (seed == 0)
                seed = 1;
            else if (seed < 0)
                seed = -seed;

            mt[0] = seed & 0xFFFFFFFFL;
            // Leaves mti at N, so the first GenerateUInt call regenerates the whole state block
            // before tempering anything.
            for (mti = 1; mti < N; mti++)
            {
                // Each word is the previous one times 69069 kept to 32 bits, so mt[0] alone
                // determines the whole state.
                mt[mti] = ((69069 * mt[mti - 1]) & 0xFFFFFFFF);
            }
        }

        /// <summary>
        /// Gets the current seed.
        /// </summary>
        /// <returns></returns>
        public override long GetCurrentSeed()
        {
            // Only matches the seed passed in until the first regeneration overwrites mt[0].
            return mt[0];
        }

        /// <summary>
        /// Returns an unsigned int value between zero and 4294967295.
        /// </summary>
        /// <returns>Unsigned integer.</returns>
        protected long GenerateUInt()
        {
            long y;

            // Refill all N words at once when the block is used up; the three loops split the
            // index wrap-around so kk + M never runs past the array.
            if (mti >= N)
            {
                //'mag01[x]' is a mechanism for avoiding branching. The lowest bit of 'y' is equal to the value of 'x'. lowest bit of y is equal to 0 or 1.

                short kk;

                for (kk = 0; kk < N - M; kk++)
                {
                    y = (mt[kk] & UPPER_MASK) | (mt[kk + 1] & LOWER_MASK);
                    mt[kk] = mt[kk + M] ^ (y >> 1) ^ mag01[y & 0x1];
                }
                for (; kk < N - 1; kk++)
                {
                    y = (mt[kk] & UPPER_MASK) | (mt[kk + 1] & LOWER_MASK);
                    // kk + (M - N) equals kk + M - N, wrapping the index back to the start of the
                    // array.
                    mt[kk] = mt[kk + (M - N)] ^ (y >> 1) ^ mag01[y & 0x1];
                }
                y = (mt[N - 1] & UPPER_MASK) | (mt[0] & LOWER_MASK);
                mt[N - 1] = mt[M - 1] ^ (y >> 1) ^ mag01[y & 0x1];

                mti = 0;
            }

            // Tempering scrambles the raw state word; the masks keep the result within 32 bits.
            y = mt[mti++];
            y ^= TEMPERING_SHIFT_U(y);
            y ^= TEMPERING_SHIFT_S(y) & TEMPERING_MASK_B;
            y ^= TEMPERING_SHIFT_T(y) & TEMPERING_MASK_C;
            y ^= TEMPERING_SHIFT_L(y);

            // Counts draws of any kind, including the internal ones behind floats and bools.
            GenerationCount++;

            return y;
        }

        /// <summary>
        /// Returns a value from 0 to int.maxValue
        /// </summary>
        /// <returns></returns>
        public override int Next()
        {
            return Next(int.MaxValue);
        }
        /// <summary>
        /// Returns a value from 0 to maxvalue - 1
        /// </summary>
        /// <returns></returns>
        public override int Next(int maxValue)
        {
            // Covers a range of one or zero values, and avoids dividing by zero in the modulo
            // below.
            if (maxValue == 1 || maxValue == 0)
                return 0;

            var adjustedMaxValue = maxValue;
            var isNegative = false;
            // A negative bound gives a result from -(|max|-1) to 0.
            if (maxValue < 0)
            {
                adjustedMaxValue = -maxValue;
                isNegative = true;
            }

            // The value is at most 0xFFFFFFFF, so the remainder fits in an int whenever
            // adjustedMaxValue is positive.
            var r = (int)(GenerateUInt() % adjustedMaxValue);
            if (isNegative)
                r = -r;

            return r;
        }

        public override int Next(int minValue, int maxValue)
        {
            // An empty or inverted range returns minValue rather than throwing.
            if (maxValue <= minValue)
            {
                return minValue;
            }
            else
            {
                return Next(maxValue - minValue) + minValue;
            }
        }
        /// <summary>
        /// Both inclusive variants add 1 to the upper bound, so maxValue must stay below
        /// int.MaxValue to avoid overflow.
        /// </summary>
        public override int NextInclus(int minValue, int maxValue)
        {
            return Next(minValue, maxValue + 1);
        }
        public override int NextWithInclusiveUpperBound(int minValue, int maxValue)
        {
            return Next(minValue, maxValue + 1);
        }
        public override bool NextBool()
        {
            return Next(0, 2) == 1;
        }

        /// <summary>
        /// Returns a value from 0 to MaxValue
        /// </summary>
        /// <param name="MaxValue"></param>
        /// <returns></returns>
        public override float NextFloat(float MaxValue)
        {
            if (MaxValue < 0)
            {
                throw new ArgumentOutOfRangeException();
            }

            const float BaseFloatDivisor = 10000;

            // Example: a raw value of 123456789 becomes 12345.6789, and modulo 10 gives about
            // 5.68; MaxValue of 0 gives NaN.
            return ((float)GenerateUInt() / BaseFloatDivisor) % MaxValue;
        }
        /// <summary>
        /// Returns a value from 0 between the specified minimum value to the specified maximum (exclusive)
        /// </summary>
        /// <param name="MaxValue"></param>
        /// <returns></returns>
        public override float NextFloat(float MinValue, float MaxValue)
        {
            //NOTE the exception.  We should not throw exceptions in this game, and we should not use floats for non-graphical purposes.  Their behavior is not predictable.
            //We really do need to use them here, just for unity interop, but still.
            if (MaxValue <= MinValue)
            {
                return MinValue;
            }
            else
            {
                // Result lies in [MinValue, MaxValue) up to float rounding.
                return NextFloat(MaxValue - MinValue) + MinValue;
            }
        }
        /// <summary>
        /// Returns a value from 0 to MaxValue
        /// </summary>
        /// <param name="MaxValue"></param>
        /// <returns></returns>
        public double NextDouble(double MaxValue)
        {
            if (MaxValue < 0)
            {
                throw new ArgumentOutOfRangeException();
            }

            const float BaseFloatDivisor = 10000;

            // The divisor is a float constant, but the division here is done in double.
            return (GenerateUInt() / BaseFloatDivisor) % MaxValue;
        }
        /// <summary>
        /// Returns a value from 0 between the specified minimum value to the specified maximum (exclusive)
        /// </summary>
        /// <param name="MaxValue"></param>
        /// <returns></returns>
        public double NextDouble(double MinValue, double MaxValue)
        {
            //NOTE the exception.  We should not throw exceptions in this game, and we should not use floats for non-graphical purposes.  Their behavior is not predictable.
            //We really do need to use them here, just for unity interop, but still.
            if (MaxValue <= MinValue)
            {
                return MinValue;
            }
            else
            {
                return NextDouble(MaxValue - MinValue) + MinValue;
            }
        }
    }
}
