using IxsaTia;
using System;
using System.Collections.Generic;

namespace IxsaTia {
	/// <summary>
	/// A bag of items with weights. A draw picks each entry with probability equal to its count
	/// divided by totalCount.
	/// </summary>
	public class ZenmevelRandomDrawBag<T> {
		#region Variables

		//No serialization on a generic, really. Or, at least, not straightforward serialization
		private readonly List<RefPair<T, int>> internalList = new List<RefPair<T, int>>();

		//Allow the use of decrement instead of remove-style
		public bool UseDecrementStyleOfRemoval;

		/// <summary>
		/// This is the sum of the counts of all entries and must stay in step with internalList, or
		/// draws drift off.
		/// </summary>
		private int totalCount = 0;
		#endregion

		#region Constructors

		public ZenmevelRandomDrawBag() {
		}

		public static ZenmevelRandomDrawBag<T> Create() {
			ZenmevelRandomDrawBag<T> result = new ZenmevelRandomDrawBag<T>();
			return result;
		}
		#endregion
		#region Behavior

		/// <summary> Add the item to the collection with that count </summary>
		public void AddItem( T Item, int Count ) {
			//Make sure it's valid
			if ( Count <= 0 )
				return;

			//Check to see if it's already in the set first
			int TestIndex = GetIndexOfItem( Item );

			//If it's already there, just add to the count
			if ( TestIndex >= 0 )
				internalList[ TestIndex ].RightItem += Count;
			//if not, add it
			else
				internalList.Add( RefPair<T, int>.Create( Item, Count ) );

			//add to count
			totalCount += Count;
		}

		/// <summary> Gets the internal list size</summary>
		public int InternalListSize => internalList.Count;

		/// <summary> Gets the item at the index specified </summary>
		public T GetInternalListItemAtIndex( int Index ) => internalList[ Index ].LeftItem;

		/// <summary> Gets the item at the index specified </summary>
		public RefPair<T, int> GetInternalListItemPairAtIndex( int Index ) => internalList[ Index ];

		/// <summary> Copies the input bag to this one </summary>
		public void CopyFrom( ZenmevelRandomDrawBag<T> OtherBag ) {
			//Make sure we're clear
			Clear();

			//Now add these together
			for ( int i = 0; i < OtherBag.internalList.Count; i++ )
				internalList.Add( RefPair<T, int>.Create( OtherBag.internalList[ i ].LeftItem, OtherBag.internalList[ i ].RightItem ) );

			// The pairs are copied as new RefPair objects, so changing counts in one bag does not
			// touch the other.
			totalCount = OtherBag.totalCount;
		}

		/// <summary> Adds all the input bag's items to this bag </summary>
		public void AddAllFromOtherToThis( ZenmevelRandomDrawBag<T> OtherBag ) {
			//Now add these together
			//Loop over all
			for ( int i = 0; i < OtherBag.internalList.Count; i++ )
				//Add it to this one
				AddItem( OtherBag.internalList[ i ].LeftItem, OtherBag.internalList[ i ].RightItem );
		}

		/// <summary> Pick a random item and do not remove it from the collection</summary>
		public T PickRandomItemAndReplace( RandomGenerator RandomToUse ) {
			//Test empty
			if ( internalList.Count == 0 || totalCount == 0 )
				return default( T );

			//Pick the item
			int Which = RandomToUse.NextWithInclusiveUpperBound( 1, totalCount );
			for ( int i = 0; i < internalList.Count; i++ ) {
				//Get the item
				RefPair<T, int> Pair = internalList[ i ];

				//Remove it from  the test
				Which -= Pair.RightItem;

				//Return if less than or equal tozero
				if ( Which <= 0 )
					return Pair.LeftItem;
			}

			ZenmevelDebugging.ZenmevelDebugLog( "ZenmevelRandomDrawBag.PickRandomItemAndReplace did not pick an item, returning default value", Verbosity.DoNotShow );

			//Might have an issue
			return default( T );
		}

		/// <summary> Pick a random item and remove from the collection </summary>
		public T PickRandomItemAndDoNotReplace( RandomGenerator RandomToUse ) {
			//Test empty
			if ( internalList.Count == 0 || totalCount == 0 )
				return default( T );

			//Pick the item
			int Which = RandomToUse.NextWithInclusiveUpperBound( 1, totalCount );
			for ( int i = 0; i < internalList.Count; i++ ) {
				//Get the item
				RefPair<T, int> Pair = internalList[ i ];

				//Remove it from  the test
				Which -= Pair.RightItem;

				//Return if less than or equal tozero
				if ( Which > 0 )
					continue;

				T Item = Pair.LeftItem;

				//Remove
				//Check decrement
				if ( UseDecrementStyleOfRemoval ) {
					//Decrement
					Pair.RightItem--;
					totalCount--;

					//Test remove
					if ( Pair.RightItem <= 0 )
						internalList.RemoveAt( i );
				//Remove style
				} else {
					//Lower the total count
					totalCount -= Pair.RightItem;
					internalList.RemoveAt( i );
				}

				//Return the item
				return Item;
			}

			ZenmevelDebugging.ZenmevelDebugLog( "ZenmevelRandomDrawBag.PickRandomItemAndDoNotReplace did not pick an item, returning default value", Verbosity.DoNotShow );

			//Might have an issue
			return default( T );
		}

		/// <summary> Clears the bag </summary>
		public void Clear() {
			internalList.Clear();
			totalCount = 0;
		}

		/// <summary> Checks whether we have items in the bag </summary>
		public bool GetHasItems() => totalCount > 0;

		/// <summary> Gets the index of the item in the internal list, or -1 if it is not there </summary>
		public int GetIndexOfItem( T Item ) {
			//slow, could be quicker with dict
			//Loop the items
			for ( int i = 0; i < internalList.Count; i++ )
				//Check item
				if ( internalList[ i ].LeftItem.Equals( Item ) )
					return i;

			//return failure
			return -1;
		}

		/// <summary> Gets the item at the index in the internal list, or the default value if the index is out of bounds </summary>
		public T GetItemByIndex( int Index ) {
			//Check bounds
			if ( Index < 0 || Index >= internalList.Count )
				return default( T );

			//return it
			return internalList[ Index ].LeftItem;
		}

		/// <summary> Gets whether we have this item in the list </summary>
		public bool GetHasItem( T Item ) {
			//slow, could be quicker with dict
			//Loop the items
			for ( int i = 0; i < internalList.Count; i++ )
				//Check item
				if ( internalList[ i ].LeftItem.Equals( Item ) )
					return true;

			//return failure
			return false;
		}

		/// <summary>
		/// Because AddItem merges repeats, this normally finds at most one matching entry.
		/// </summary>
		public int GetTotalCountOfItemInListHasItem( T Item ) {
			//slow, could be quicker with dict
			//Loop the items
			int total = 0;
			RefPair<T, int> pair;
			for ( int i = 0; i < internalList.Count; i++ ) {
				pair = internalList[ i ];
				//Check item
				if ( pair.LeftItem.Equals( Item ) )
					total += pair.RightItem;
			}

			//return the total
			return total;
		}

		/// <summary> Removes any items that match the inbound item from the collection </summary>
		public void RemoveAnyItemsMatching( T Item ) {
			if ( Item == null ) {
				return;
			}
			int i = 0;
			try {
				for ( i = 0; i < internalList.Count; i++ ) {
					if ( internalList[ i ].LeftItem.Equals( Item ) ) {
						//Subtract the count from the whole before removing the entry
						totalCount -= internalList[ i ].RightItem;

						// i-- steps back after RemoveAt so the element that moved into slot i is
						// checked next.
						internalList.RemoveAt( i-- );
					}
				}
			} catch ( System.Threading.ThreadAbortException ) {
			} catch ( Exception e ) {
				ZenmevelDebugging.ZenmevelDebugLog( "Error in RemoveAnyItemsMatching, i=" + i + ", count=" + internalList.Count + "\n\n" + e, Verbosity.ShowAsError );
			}
		}
		#endregion
	}
}
