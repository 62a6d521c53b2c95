using IxsaTia;
using System.Collections.Generic;

namespace IxsaTia {
	/// <summary>
	/// Items are handed out in a fixed order and all come back together with Clear; none can be
	/// returned one at a time.
	/// </summary>
	public class BasicPool<T> where T : BasicPoolable {
		private T original; //needed to duplicate
		private List<T> poolList=new List<T>(); //The list of all the items we have created
		private List<T> inUseList = new List<T>(); //The list of all the items in use
		private int currentIndex = -1; //The index of the last added pool item

		public BasicPool( T Original, int MinEntries ) {
			original = Original;
			//Add a few entries to get the thing started
			for ( int i = 0; i < MinEntries; i++ )
				GetOrAddEntry();
		}

		public void Clear() {
			//Clear all the objects
			for ( int i = 0; i < inUseList.Count; i++ ) {
				inUseList[ i ].Clear();
			}
			// Earlier items are reused from index 0 onward, so references taken before Clear will
			// be handed out again.
			currentIndex = -1; //set us back so the next entry is the first index
			//Clear the lists
			inUseList.Clear();
		}

		public List<T> GetInUseList() => inUseList;

		public int GetInUseCount() => inUseList.Count;

		/// <summary> Gets the next item out of the pool  based on how many times you've called Clear()</summary>
		public T GetOrAddEntry() {
			//tick up the index
			currentIndex++;
			T Item;
			//Check to see if it's in the list
			if ( currentIndex < poolList.Count ) {
				Item = poolList[ currentIndex ];

				//Add it to the in use list
				inUseList.Add( Item );
				return Item;
			}

			//if we're here, we need to add a new entry
			Item = (T)original.DuplicateSelf();
			poolList.Add( Item );
			inUseList.Add( Item );

			return Item;
		}
	}
}
