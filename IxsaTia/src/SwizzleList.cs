namespace IxsaTia {
	/// <summary> This provides a set of 2 lists that can be swapped back and forth as an active or inactive list, with a fixed capacity. This has active and inactive designations so that
	///  if you need to loop over the entire list but will be adding items to it because of side effects of your other per-item behaviors, you can use this. This is kind of a thread-safety thing,
	///  and also is useful for situations like iterating on mechs where an AI might want to add a target to itself, forcing a new iteration (which might harm itself or not, depending)
	///  because you might otherwise have to create a copy of a list so that we don't modify the collection in use.
	///  For that issue (thread safety) there are per-item methods that do each item as a single operation instead of requiring a delimited block that must be part of a singleton-like
	///  synchronized block. </summary>
	public class SwizzleList<ItemType> {
		#region Variables

		/// <summary> This name is mostly for debugging purposes </summary>
		public readonly string Name;

		/// <summary>
		/// Both arrays share MaxListLength; only the lengths are reset, and entries are never
		/// nulled.
		/// </summary>
		private readonly ItemType[] list1;
		private readonly ItemType[] list2;

		/// <summary> The max capacity for both sets of lists </summary>
		public readonly int MaxListLength = 0;
		/// <summary>
		/// One flag picks which array is active; every method branches on it, so the two arrays
		/// swap roles without any copying.
		/// </summary>
		private bool isList1Active = true;
		private int list1Length = 0;
		private int list2Length = 0;
		#endregion

		#region Constructors

		/// <summary> This provides a set of 2 lists that can be swapped back and forth as an active or inactive list,
		/// with a fixed capacity. This has active and inactive designations so that
		/// if you need to loop over the entire list but will be adding items to it because of side effects of your other per-item behaviors, you can use this.
		/// This is kind of a thread-safety thing, and also is useful for situations like iterating on mechs where an AI might want to add a target
		/// to itself, forcing a new iteration (which might harm itself or not, depending)
		/// because you might otherwise have to create a copy of a list so that we don't modify the collection in use. For that issue (thread safety)
		/// there are per-item methods that do each item as a single operation instead of requiring a delimited block that must be part of a singleton-like
		/// synchronized block. </summary>
		/// <param name="Name">This is mostly important for debugging in the future </param>
		/// <param name="FixedCapacity">Once you have stupidly high numbers of things being generated each turn, it can make sense to use fixed capacity LISTS in C#.
		/// They're much faster per item if you have like 10k extra items added.... And that might happen if ships are all killed in a massive wave and
		/// replaced all at once by an AI, eg.</param>
		public SwizzleList( string Name, int FixedCapacity ) {
			//Establish the capacities of the two lists
			list1 = new ItemType[ FixedCapacity ];
			list2 = new ItemType[ FixedCapacity ];
			MaxListLength = FixedCapacity;
			this.Name = Name;
		}
		#endregion

		#region Behavior

		/// <summary> This gets the list that is currently active </summary>
		public ItemType[] GetActiveList( out int ActiveListLength, bool ClearInactiveList ) {
			if ( isList1Active ) {
				// The inactive array is emptied only by resetting its length, and its old entries
				// stay until overwritten.
				if ( ClearInactiveList )
					list2Length = 0;
				ActiveListLength = list1Length;
				return list1;
			} else {
				if ( ClearInactiveList )
					list1Length = 0;
				ActiveListLength = list2Length;
				return list2;
			}
		}

		/// <summary> This adds an item to the list that is currently inactive </summary>
		public bool AddToInactiveList( ItemType item ) {
			if ( isList1Active ) {
				// When full the method returns false and leaves the list as it was.
				if ( list2Length >= MaxListLength ) {
					return false;
				}
				list2[ list2Length ] = item;
				list2Length++;
			} else {
				if ( list1Length >= MaxListLength ) {
					return false;
				}
				list1[ list1Length ] = item;
				list1Length++;
			}
			return true;
		}

		/// <summary> This adds an item to the list that is currently inactive, with no checks. This should ONLY be called by something that
		/// already checked for capacity </summary>
		public void AddToInactiveListNoChecks( ItemType item ) {
			if ( isList1Active ) {
				// Going past MaxListLength throws an index-out-of-range exception here.
				list2[ list2Length ] = item;
				list2Length++;
			} else {
				list1[ list1Length ] = item;
				list1Length++;
			}
		}

		public bool AddToActiveList( ItemType item ) {
			if ( isList1Active ) {
				if ( list1Length >= MaxListLength ) {
					return false;
				}
				list1[ list1Length ] = item;
				list1Length++;
			} else {
				if ( list2Length >= MaxListLength ) {
					return false;
				}
				list2[ list2Length ] = item;
				list2Length++;
			}
			return true;
		}

		/// <summary> This adds an item to the list that is currently active, with no checks. This should ONLY be called by something that
		/// already checked for capacity </summary>
		public void AddToActiveListNoChecks( ItemType item ) {
			if ( isList1Active ) {
				list1[ list1Length ] = item;
				list1Length++;
			} else {
				list2[ list2Length ] = item;
				list2Length++;
			}
		}


		/// <summary> This makes the currently inactive list active, and the currently active list inactive. It returns the newly active list. </summary>
		public ItemType[] SwitchActiveList( out int NewActiveListLength, bool ClearNewInactiveList ) {
			// The flag is flipped first, so "new inactive" means the list that was active before
			// this call.
			isList1Active = !isList1Active;
			if ( isList1Active ) {
				if ( ClearNewInactiveList )
					list2Length = 0;
				NewActiveListLength = list1Length;
				return list1;
			} else {
				if ( ClearNewInactiveList )
					list1Length = 0;
				NewActiveListLength = list2Length;
				return list2;
			}
		}

		/// <summary> Swaps out the lists, no return value </summary>
		public void SwitchActiveList( bool ClearNewInactiveList ) {
			// The flag is flipped first, so the list cleared is the one that was active before the
			// call.
			isList1Active = !isList1Active;
			if ( ClearNewInactiveList ) {
				if ( isList1Active )
					list2Length = 0;
				else
					list1Length = 0;
			}
		}

		/// <summary> This allows you to clear either the active or inactive list, and will set its length to 0. Note that this might result in
		/// some memory leaks if ItemType is not a primitive. </summary>
		public void Clear( bool ClearActive, bool ClearInactive ) {
			// Only lengths are reset; the references kept in the arrays stay until they are
			// overwritten.
			if ( isList1Active ) {
				if ( ClearActive )
					list1Length = 0;
				if ( ClearInactive )
					list2Length = 0;
			} else {
				if ( ClearActive )
					list2Length = 0;
				if ( ClearInactive )
					list1Length = 0;
			}
		}
		#endregion
	}
}
