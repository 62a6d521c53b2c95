/*
 * Stores one T per SerializationGate in an array sized by SerializationGate.Length and indexed by
 * the enum's integer value. GameVersionExtensionMethods uses three of these as per-gate caches.
 */
using IxsaTia;
using UnityEngine;


namespace LanriMex
{
    public class ZenmevelEnumIndexedArray_SerializationGate<T>
    {

        private readonly T[] internalArray = null;

        public ZenmevelEnumIndexedArray_SerializationGate() {
            internalArray = new T[(int)SerializationGate.Length];
        }

        public T this[SerializationGate key] {
            get {
                return internalArray[(int)key];
            }
            set {
                internalArray[(int)key] = value;
            }
        }

    }

}
