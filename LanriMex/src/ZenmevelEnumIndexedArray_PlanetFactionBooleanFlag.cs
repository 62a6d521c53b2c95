using IxsaTia;

namespace LanriMex
{
	/// <summary>
	/// Quick and dirty in-memory array.  For a faster one that you can serialize, use ZenmevelEnumIndexedArray.
	/// </summary>
	public class ZenmevelEnumIndexedArray_PlanetFactionBooleanFlag<T>
	{
		private readonly T[] internalArray = null;
		public ZenmevelEnumIndexedArray_PlanetFactionBooleanFlag()
		{
			internalArray = new T[(int)PlanetFactionBooleanFlag.Length];
		}
		public T this[PlanetFactionBooleanFlag key]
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
