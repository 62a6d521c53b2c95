/*
 * Stores one T per EntityBehaviorType in a fixed array of eight slots indexed by the enum's
 * integer value. Slots start at default(T), and any value outside 0 to 7 throws.
 */
using IxsaTia;

namespace LanriMex
{
    public class ZenmevelEnumIndexedArray_EntityBehaviorType<T>
    {

        private readonly T[] internalArray = null;

        public ZenmevelEnumIndexedArray_EntityBehaviorType() {
            internalArray = new T[8];
        }

        public T this[EntityBehaviorType key] {
            get {
                return internalArray[(int)key];
            }
            set {
                internalArray[(int)key] = value;
            }
        }

    }

}
