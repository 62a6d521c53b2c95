/*
 * Fixed array with one slot per SpecialEntityType value, sized by Length. Reads return default(T)
 * until set, and out-of-range keys throw.
 */
using IxsaTia;
using UnityEngine;

namespace LanriMex
{
	public class ZenmevelEnumIndexedArray_SpecialEntityType<T>
	{
		private readonly T[] internalArray = null;

		public ZenmevelEnumIndexedArray_SpecialEntityType()
		{
			internalArray = new T[(int)SpecialEntityType.Length];
		}

		public T this[SpecialEntityType key]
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
