/*
 * Stores one T per ResourceType in an array sized by ResourceType.Length and indexed by the enum's
 * integer value. Slots start at default(T), and out-of-range keys throw.
 */
using IxsaTia;
using UnityEngine;

namespace LanriMex
{
    public class ZenmevelEnumIndexedArray_ResourceType<T>
    {

        private readonly T[] internalArray = null;

        public ZenmevelEnumIndexedArray_ResourceType() {
            internalArray = new T[ (int)ResourceType.Length ];
        }

        public T this[ResourceType key] {
            get {
                return internalArray[(int)key];
            }
            set {
                internalArray[(int)key] = value;
            }
        }

    }

}
