/*
 * Stores one T per FactionStance in an array sized by FactionStance.Max and indexed by the enum's
 * integer value. Slots start at default(T), and out-of-range keys throw.
 */
using IxsaTia;
using UnityEngine;

namespace LanriMex
{
    public class ZenmevelEnumIndexedArray_FactionStance<T>
    {

        private readonly T[] internalArray = null;

        public ZenmevelEnumIndexedArray_FactionStance() {
            internalArray = new T[ (int)FactionStance.Max ];
        }

        public T this[FactionStance key] {
            get {
                return internalArray[(int)key];
            }
            set {
                internalArray[(int)key] = value;
            }
        }

    }

}
