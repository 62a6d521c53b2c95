using IxsaTia;

namespace LanriMex
{
	/// <summary>
	/// Quick and dirty in-memory array.  For a faster one that you can serialize, use ZenmevelEnumIndexedArray.
	/// </summary>
	public class ZenmevelEnumIndexedArray_FactionType<T>
	{
		private readonly T[] internalArray = null;
		public ZenmevelEnumIndexedArray_FactionType()
		{
			internalArray = new T[(int)FactionType.Length];
		}
		public T this[FactionType key]
		{
			get
			{
				return this.internalArray[(int)key];
			}
			set
			{
				this.internalArray[(int)key] = value;
			}
		}
	}
}
