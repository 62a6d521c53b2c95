/*
 * Abstract contract for seeded pseudo-random sources; the weighted clip bag and the sound items
 * take a RandomGenerator and call its integer, inclusive-range, boolean and float draws without
 * knowing the implementation.
 */
namespace IxsaTia
{
    public abstract class RandomGenerator
    {
        public abstract int Next();
        public abstract int Next(int maxValue);
        public abstract int Next(int minValue, int maxValue);
        public abstract int NextInclus(int minValue, int maxValue);
        public abstract int NextWithInclusiveUpperBound(int minValue, int maxValue);

        public abstract bool NextBool();

        public abstract void ReinitializeWithSeed(long seed);
        public abstract float NextFloat(float MaxValue);
        public abstract float NextFloat(float MinValue, float MaxValue);
        public abstract long GetCurrentSeed();
    }
}
