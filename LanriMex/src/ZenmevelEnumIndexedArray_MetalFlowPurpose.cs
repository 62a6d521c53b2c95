/*
 * Fixed-size array indexed by MetalFlowPurpose, with one slot per value below XXX_MAX.
 */
using IxsaTia;


namespace LanriMex
{
  public class ZenmevelEnumIndexedArray_MetalFlowPurpose<T>
  {
    private readonly T[] internalArray = null;

    public ZenmevelEnumIndexedArray_MetalFlowPurpose()
    {
      // Slots start at default(T). Keys are cast to int, so XXX_MAX or a negative key falls
      // outside the array.
      this.internalArray = new T[(int)MetalFlowPurpose.XXX_MAX];
    }

    public T this[MetalFlowPurpose key ]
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
