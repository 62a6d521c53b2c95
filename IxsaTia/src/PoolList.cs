using IxsaTia;
using System;

namespace IxsaTia {
	/// <summary> This is a pool list. It is a fixed array used as a circular buffer. </summary>
	public class PoolList<ItemType> where ItemType : class {

		#region Variables And Properties

		/// <summary>
		/// One slot is always left empty, so a buffer of N slots holds at most N-1 items. That way
		/// head == tail can only mean empty.
		/// </summary>
		private ItemType[] internalArray;

		//NO SHARED MEMORY
		//WHEN A GETANDREMOVE ACCIDENTALLY OCCURS ON A
		//PARALLEL THREAD BACKGROUND-LOCKED for
		//A FOREACH, Null pointer exceptions get thrown.
		private int maximumValidIndex;
		/// <summary>
		/// This is the read position; it is only moved by GetAndRemoveItem.
		/// </summary>
		private int indexOfFirstValidItem;
		/// <summary>
		/// This is the write position; it is only moved by AddItem.
		/// </summary>
		private int indexToPutNextItem;

		//These are to reduce allocations per loop
		private int AddItem_firstValidItemIndexAtBeginningOfMethodCall;
		private int GetAndRemoveItem_indexToPutNextItemAtBeginningOfMethodCall;
		private ItemType GetAndRemoveItem_result;

		#endregion

		#region Constructors

		/// <summary> This is a pool list. It is a fixed array used as a circular buffer. </summary>
		public PoolList( int maximumSize ) {
			// Since one slot stays empty, a size of 2 is the least that can hold any item at all.
			if ( maximumSize < 2 )
				maximumSize = 2;
			internalArray = new ItemType[ maximumSize ];
			maximumValidIndex = maximumSize - 1;

			indexOfFirstValidItem = 0;
			indexToPutNextItem = 0;
		}
		#endregion


		#region Behaviors
		/// <summary> This is currently only to be called from a single thread. If the pool is full, the item will simply never get added,
		/// that is to say, item are simply dropped on the floor when there's no space to add them. This is used because something like
		/// natives would otherwise have to regularly check the entire collection. </summary>
		public void AddItem( ItemType item ) {
			// The read index is captured once, so the full check uses a single snapshot.
			AddItem_firstValidItemIndexAtBeginningOfMethodCall = indexOfFirstValidItem;

			//check to see if we have space. The equals check is for off-by-one for the end. This wouldn't
			//handle the case where our buffer is completely empty and head resting at the end
			if ( indexToPutNextItem == AddItem_firstValidItemIndexAtBeginningOfMethodCall - 1 ||
				 ( indexToPutNextItem == maximumValidIndex && AddItem_firstValidItemIndexAtBeginningOfMethodCall == 0 ) ) {
				//do nothing here, because there's nothing to do at all.
			} else {
				// When full, the item is silently dropped, and the caller is not told.
				internalArray[ indexToPutNextItem ] = item;
				if ( indexToPutNextItem == maximumValidIndex ) {
					indexToPutNextItem = 0;
				} else {
					indexToPutNextItem++;
				}
			}
		}

		/// <summary> This is currently only to be called from a single thread. If the pool is empty, it will return the 0 equivalent for the type.
		/// Null for object types, 0 for numbers. </summary>
		public ItemType GetAndRemoveItem() {
			GetAndRemoveItem_indexToPutNextItemAtBeginningOfMethodCall = indexToPutNextItem;

			//check to see if we are empty. The equals check is for off-by-one for the end. This wouldn't
			//handle the case where our buffer is completely empty and head resting at the end
			if ( GetAndRemoveItem_indexToPutNextItemAtBeginningOfMethodCall == indexOfFirstValidItem ) {
				//Buffer is empty, do nothing.

			} else {
				// The slot is not cleared, so the buffer still refers to the taken item until that
				// slot is overwritten.
				GetAndRemoveItem_result = internalArray[ indexOfFirstValidItem ];
				if ( indexOfFirstValidItem == maximumValidIndex ) {
					indexOfFirstValidItem = 0;
				} else {
					indexOfFirstValidItem++;
				}
				return GetAndRemoveItem_result;
			}
			return default( ItemType );
		}

		#endregion

		public int Debug_PoolItemCount {
			get {
				if ( indexOfFirstValidItem == indexToPutNextItem )
					return 0;
				if ( indexOfFirstValidItem < indexToPutNextItem )
					return indexToPutNextItem - indexOfFirstValidItem;
				// This handles the wrapped case. Example: size 4, read 3, write 1 gives 4 - 3 + 1
				// = 2 items.
				return maximumValidIndex + 1 - indexOfFirstValidItem + indexToPutNextItem;
			}
		}


	}
}
