using System.Collections.Generic;

namespace IxsaTia {
	/// <summary>
	/// Unlike BasicPool, this pool keeps no track of items on loan; only items handed back through
	/// ReturnToPool get reused.
	/// </summary>
	public class LoosePool<T> where T : BasicPoolable
	{
		private T original; //needed to duplicate
		private List<T> poolList;
		public LoosePool(T Original,int MinEntries,int InitializePoolTo)
		{
			poolList=new List<T>(InitializePoolTo); //The list of all the items available for reuse
			original = Original;
			//Add a few entries to get the thing started
			for(int i=0;i<MinEntries;i++) poolList.Add((T)original.DuplicateSelf());
		}
		public T GetOrAddEntry()
		{
			// Taking from the end avoids shifting the list. When empty, a new copy is made and is
			// not tracked.
			if ( poolList.Count > 0 ) {
				int lastIndex = poolList.Count - 1;
				T Item = poolList[ lastIndex ];
				poolList.RemoveAt( lastIndex );
				return Item;
			}

			T NewItem = (T)original.DuplicateSelf();
			return NewItem;
		}
		public void ReturnToPool(T item)
		{
			poolList.Add(item);
		}
	}
}
