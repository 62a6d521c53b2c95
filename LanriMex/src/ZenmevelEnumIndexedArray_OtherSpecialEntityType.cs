/*
 * Fixed array with one slot per OtherSpecialEntityType value, sized by its Length member. Unset
 * slots hold default(T), and out-of-range keys throw.
 */
using IxsaTia;
using UnityEngine;

namespace LanriMex
{
	public class ZenmevelEnumIndexedArray_OtherSpecialEntityType<T>
	{
		private readonly T[] internalArray = null;

		public ZenmevelEnumIndexedArray_OtherSpecialEntityType()
		{
			internalArray = new T[(int)OtherSpecialEntityType.Length];
		}

		public T this[OtherSpecialEntityType key]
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
