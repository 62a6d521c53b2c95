namespace IxsaTia
{
    /// <summary>
    /// The enum value is cast straight to an index into a four-slot array, so FourDirection values
    /// must stay within 0 to 3.
    /// </summary>
    public class ZenmevelEnumIndexedArray_FourDirection<T>
    {
        private readonly T[] internalArray = null;
        /// <summary>
        /// This will put an instance of T at each of the possible values of IxsaTia.FourDirection for you to read or write at will by that enum value.
        /// </summary>
        public ZenmevelEnumIndexedArray_FourDirection()
        {
            internalArray = new T[(int)FourDirection.Length];
        }

        public T this[FourDirection key]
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
