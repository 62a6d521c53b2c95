using System;
using IxsaTia;
using System.Collections.Generic;

namespace IxsaTia {
	/// <summary>
	/// This pairs a Dictionary for key lookup with a List that keeps insertion order and allows
	/// access by index. Both hold the same pair objects.
	/// </summary>
	public class ZenmevelSparseLookup<K, T> {
		#region Variables and Properties

		//No serialization on a generic, really. Or, at least, not straightforward serialization
		//The dictionary this uses
		private readonly Dictionary<K, ZenmevelSparseLookupPair<K, T>> internalCollection = null;
		//The list, for counting and such
		private readonly List<ZenmevelSparseLookupPair<K, T>> internalList = null;
		#endregion

		#region Constructors
		public ZenmevelSparseLookup() : this( 0 ) {
		}

		public ZenmevelSparseLookup( int Capacity ) {
			//Build the initial list
			if ( Capacity > 0 ) {
				internalCollection = new Dictionary<K, ZenmevelSparseLookupPair<K, T>>( Capacity );
				internalList = new List<ZenmevelSparseLookupPair<K, T>>( Capacity );
			} else {
				internalCollection = new Dictionary<K, ZenmevelSparseLookupPair<K, T>>();
				internalList = new List<ZenmevelSparseLookupPair<K, T>>();
			}
		}

		public static ZenmevelSparseLookup<K, T> Create() {
			ZenmevelSparseLookup<K, T> result = new ZenmevelSparseLookup<K, T>( 0 );
			return result;
		}

		public static ZenmevelSparseLookup<K, T> Create( int Capacity ) {
			ZenmevelSparseLookup<K, T> result = new ZenmevelSparseLookup<K, T>( Capacity );
			return result;
		}
		#endregion

		#region Behavior

		/// <summary> Add the key-item pair. Check first to make sure the key is not in use already ( HasItem ) </summary>
		public void AddPair( K Key, T Item ) {
			//Check to see if it's already in the set first
			ZenmevelSparseLookupPair<K, T> pair;
			// For an existing key the shared pair is changed in place, so the list order and count
			// stay as they were.
			if ( internalCollection.ContainsKey( Key ) ) {
				pair = internalCollection[ Key ];
				pair.Value = Item;
			} else {
				pair = new ZenmevelSparseLookupPair<K, T>();
				pair.Key = Key;
				pair.Value = Item;
				internalCollection[ Key ] = pair;
				internalList.Add( pair );
			}
		}

		/// <summary> Gets the Item for the given key </summary>
		public T GetItemForKey( K Key ) {
			//Check to see if it's already there
			if ( !internalCollection.ContainsKey( Key ) )
				return default( T );

			return internalCollection[ Key ].Value;
		}

		/// <summary> Gets whether we have this key in the lookup </summary>
		public bool GetHasKey( K Key ) => internalCollection.ContainsKey( Key );

		/// <summary> Gets the number of pairs we hold </summary>
		public int GetPairCount() => internalCollection.Count;

		/// <summary>
		/// The index follows insertion order, or whatever order Sort last gave.
		/// </summary>
		public ZenmevelSparseLookupPair<K, T> GetPairByIndex( int Index ) {
			//Get the key-value
			return internalList[ Index ];
		}

		/// <summary> Clears out the collection, or better yet replace it with a new one. Note it does not clear to NULL </summary>
		public void Clear() {
			internalCollection.Clear();
			internalList.Clear();
		}

		/// <summary> Removes the Item from the dictionary. If it's not there, no behavior occurs </summary>
		public void RemovePairByKey( K Key ) {
			//Remove it from the collection first
			internalCollection.Remove( Key );

			//Then go through the list and remove it
			for ( int i = 0; i < internalList.Count; i++ )
				//Remove the item
				if ( internalList[ i ].Key.Equals( Key ) ) {
					internalList.RemoveAt( i );
					return;
				}
		}

		/// <summary> Sets the item for the given key - adds it if needbe </summary>
		public void SetItemForKey( K Key, T Item ) {
			//Add if needbe
			if ( !internalCollection.ContainsKey( Key ) )
				AddPair( Key, Item );

			// This runs even after AddPair and sets the same value twice, which is harmless.
			internalCollection[ Key ].Value = Item;
		}

		/// <summary> Sorts the internal list of pairs with the given comparison </summary>
		public void Sort( Comparison<ZenmevelSparseLookupPair<K, T>> Comparer ) {
			// Only the list is reordered; key lookups are unaffected.
			internalList.Sort( Comparer );
		}
		#endregion


		public T this[ K key ] {
			get => GetItemForKey( key );
			set => SetItemForKey( key, value );
		}

		public bool GetHasAnyKeys() => internalList.Count > 0;
	}

	public class ZenmevelSparseLookupPair<K, T> {
		public K Key;
		public T Value;
	}
}
