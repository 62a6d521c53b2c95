namespace IxsaTia
{
    public class ZenmevelEnumIndexedArray_PerformanceSegment<T>
    {
        private readonly T[] internalArray = null;
        /// <summary>
        /// This will put an instance of T at each of the possible values of IxsaTia.PerformanceSegment for you to read or write at will by that enum value.
        /// </summary>
        public ZenmevelEnumIndexedArray_PerformanceSegment()
        {
            // Fixed at 31 slots; any PerformanceSegment value of 31 or more, or below zero, throws
            // IndexOutOfRangeException.
            internalArray = new T[(int)PerformanceSegment.Length];
        }

        public T this[PerformanceSegment key]
        {
            get
            {
                return internalArray[(int)key];
            }
            set
            {
                internalArray[(int)key] = value;
            }
        }
    }
}
