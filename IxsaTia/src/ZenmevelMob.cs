using System;
using IxsaTia;

namespace IxsaTia {
		/// <summary>
    /// This is a white-box hash-mapping class, focused on the intersection of CPU performance and GC interactions
    ///   You ABSOLUTELY NEED TO CAREFULLY CONSIDER the GC and CPU effect of this class before using it, Unity's default .net implementation allows garbage collection and technically should have better performance:
    ///  https://github.com/Unity-Technologies/mono/blob/unity-5.6/mcs/class/corlib/System.Collections.Generic/Dictionary.cs#L19
    /// </summary>
    /// <remarks>This is an arrayified hash lookup designed to eliminate any extra GC overhead from being added, BUT it is at the cost of
    ///  not backing the nodes of the chains with objects, which would likely have fewer total repeated indirect lookups.
    ///  This is much, much faster for nearly every use we've thrown at it for any game (including PM), but if you have extreme memory concerns happening,
    ///  as PM often does, you can call Pack() once at the end of any frame where you've removed things from the collection,
    ///  and that will compress it around the remaining items
    ///  If you have an item with a custom hashcode (list of a few int indices) please EXPLICITLY plugin that hashcode, do not trust the default
    ///  object hash code. Also please watch out for adding the same item multiple times, watch out for changing what items hash to over the life
    ///  of a mob... it's best to add / remove / clear in a batch instead of doing it halfway through an iteration over the mob.
    /// </remarks>
        public class ZenmevelMob<T> where T : class {
            /// <summary>
            /// The initial length of every internal array, and the floor Pack() will not shrink
            /// below.
            /// </summary>
            private const int STARTING_SIZE = 10;
            public T[] Items;//This is public because of GC stuff, but PLEASE don't use it from outside the class, better bad things happen from a crash than really bad but not broken things happen from items not being where they expect. NominalCount is the real count of items in this collection
            /// <summary>
            /// Zero is also a valid hash, so an empty slot is told apart by a null in Items, never
            /// by a zero here.
            /// </summary>
            private int[] ItemHashes; //The hashcode for each item. Zero if unfilled linked-list spot
            /// <summary>
            /// Indexed by (hash &amp; 0x7FFFFFFF) % length; -1 means an empty chain. This array
            /// always has the same length as Items.
            /// </summary>
            private int[] ChainStarts;//The index into our array for the first item in our chain for a given linked list of hash chains (because we have to deal with collisions)
            /// <summary>
            /// A slot serves either as a link in a hash chain or, once freed, as a link in the
            /// free-slot list; never both at once.
            /// </summary>
            private int[] ItemSuccessorIndices;//The index of the next element in the subchain of a given linked list of hash chains (because we have to deal with collisions; -1 indicates no successor)

            /// <summary>
            /// This is the head of the free-slot list that Remove builds through
            /// ItemSuccessorIndices.
            /// </summary>
            private int IndexForNextAddedItem = -1; //The index that you can put the next Item into the array to live at. -1 indicates we need a resize before you can do so.
            /// <summary>
            /// Slots at or above this index have never been filled since the last rebuild, so loops
            /// stop here and not at Items.Length.
            /// </summary>
            public int UsedCapacity; //represents how full our underlying array is. Items after this index are unallocated
            public int NominalCount; //represents how many real items we have. If this equals UsedCapacity, then we have no deleted items (all slots are full)
            private bool HasChangedSinceLastPack;//if this is false, we know we don't ahve to pack again.

            public ZenmevelMob() : this(STARTING_SIZE) {
            }

            public ZenmevelMob( int size ) {
                InitializeArrays( size );
            }

            /// <summary>
            /// This is called to 1) allocate our core underlying arrays and 2) To copy any values out of the old item array into the new arrays
            /// </summary>
            private void InitializeArrays( int size ) {
                // Live items are packed to the front in their old order, so the holes and the free
                // list are dropped.
                T[] newContentArray = new T[ size ];
                int[] newHashes = new int[ size ];
                //Test whether we need to copy anything out of the old values into the new arrays:
                int indexInContentArray = 0;
                if ( Items != null ) {
                    //If we're in here then we're re-populating our arrays from some old indices in some old arrays
                    for ( int oldIndex = 0; oldIndex < UsedCapacity; oldIndex++ ) {
                        T oldElement = Items[ oldIndex ];
                        if ( oldElement == null )
                            continue; //We have no need to put this in

                        // This throws only when size is smaller than the number of live items,
                        // which the shown callers avoid.
                        if ( indexInContentArray >= size )
                            throw new Exception( "Error: ZenmevelMob.InitializeContentArrays() called with size " + size + " but found too many non-null elements in the source array" );

                        // The stored hash is reused, so items are never asked for GetHashCode
                        // again while being moved.
                        int oldHash = ItemHashes[ oldIndex ];

                        newContentArray[ indexInContentArray ] = oldElement;
                        newHashes[ indexInContentArray ] = oldHash;

                        indexInContentArray++;
                    }
                }
                Items = newContentArray;
                ItemHashes = newHashes;
                UsedCapacity = indexInContentArray;
                NominalCount = indexInContentArray;

                // Chains are left empty here; ResizeInternalArray relinks them afterward. The
                // constructor needs none because it has no items.
                ChainStarts = new int[ size ];
                ItemSuccessorIndices = new int[ size ];

                for ( int i = 0; i < size; i++ ) {
                    ChainStarts[ i ] = -1;
                    ItemSuccessorIndices[ i ] = -1;
                }

                // Holes are gone after compaction, so the free list starts out empty.
                IndexForNextAddedItem = -1;
            }

            public void Add( T item ) {
                if ( item == null )
                    throw new Exception( "Cannot add null to ZenmevelMob!" );

                //Get the hash for this inbound object
                int hash = item.GetHashCode();

                //find how many spots are in the chains for hash collisions
                int ourHashIndex = ( hash & 0x7FFFFFFF ) % ChainStarts.Length;
                // This is the slot the item will go into, not the index of an existing item.
                int existingItemIndex; //The index we will put the item at
                int successorIndex = ChainStarts[ ourHashIndex ];
                // The duplicate check compares by reference, so two equal but distinct objects
                // both go in.
                for ( int i = successorIndex; i >= 0; i = ItemSuccessorIndices[ i ] ) {
                    if ( ItemHashes[ i ] == hash && Items[ i ] == item )
                        return; //Why waste CPU adding duplicates
                }

                //If we don't already have this item, we should add it
                if ( IndexForNextAddedItem < 0 ) { //There were no holes we could put it in, so either we have to grow, or we put it at the end
                    // This point is reached only when there are no holes, so UsedCapacity ==
                    // Length means the arrays are really full. Example: length 10 becomes the
                    // lowest prime at or above 20.
                    if ( UsedCapacity == Items.Length ) {//We don't have space to put it in!
                        // The resize compacts the live items, so UsedCapacity afterward equals
                        // NominalCount. The bucket is recomputed because the modulus changed.
                        ResizeInternalArray( Engine_Universal.GetLowestPrimeGreaterThanOrEqualTo( Items.Length << 1 ) );
                        //hash might have changed, so...
                        ourHashIndex = ( hash & 0x7FFFFFFF ) % ChainStarts.Length;
                    }
                    // The new slot is appended after the last used one, so UsedCapacity grows by
                    // one.
                    existingItemIndex = UsedCapacity;
                    UsedCapacity++;
                } else { //We found a hole we can put it in, and our index value tells us where!
                    // A hole is reused by popping it off the free list; its successor link is the
                    // next hole.
                    existingItemIndex = IndexForNextAddedItem;

                    //use its successor to update our lastIndexUsedForInternalArrays pointer, so we know where
                    //to grab from when we need the next lastIndexUsedForInternalArrays item
                    IndexForNextAddedItem = ItemSuccessorIndices[ existingItemIndex ];
                }

                //Add!
                Items[ existingItemIndex ] = item;
                ItemHashes[ existingItemIndex ] = hash;
                // The new item is pushed to the front of its chain, so the order within a chain
                // runs newest first.
                ItemSuccessorIndices[ existingItemIndex ] = ChainStarts[ ourHashIndex ];
                ChainStarts[ ourHashIndex ] = existingItemIndex;

                NominalCount++;
                HasChangedSinceLastPack = true;
            }

            /// <summary>
            /// Creates a new array the desired size, and copies items to it, while clearing any hash chains, etc
            /// </summary>
            private void ResizeInternalArray( int expandedLength ) {
                //okay, we have the old array stuff persisting while we populate the new, then drop it at the end
                InitializeArrays( expandedLength );

                //Now we run through each non-null item in our old array list and add it back to the new one
                for ( int i = 0; i < UsedCapacity; i++ ) {
                    if ( Items[ i ] == null )
                        continue;

                    // Only the bucket changes with the new length; the stored full hash is still
                    // used for equality checks.
                    int hash = ( ItemHashes[ i ] & 0x7FFFFFFF ) % expandedLength; //compute the new hash based on the new size of the arrays that we're sticking this into
                    // Relinking starts from chain heads that InitializeArrays reset to -1.
                    int currentIndex = ChainStarts[ hash ];
                    ItemSuccessorIndices[ i ] = currentIndex;
                    ChainStarts[ hash ] = i;
                }
            }

            public bool Contains( T item ) {
                if ( item == null )
                    return false;

                //Get the hash for this inbound object
                int hash = item.GetHashCode();

                //find how many spots are in the chains for hash collisions
                int ourHashIndex = ( hash & 0x7FFFFFFF ) % ChainStarts.Length;
                int successorIndex = ChainStarts[ ourHashIndex ];
                for ( int i = successorIndex; i >= 0; i = ItemSuccessorIndices[ i ] )
                    if ( ItemHashes[ i ] == hash && Items[ i ] == item )
                        return true;

                return false;
            }

            public void Remove( T item ) {
                if ( item == null )
                    return;

                int hash = item.GetHashCode();

                int ourHashIndex = ( hash & 0x7FFFFFFF ) % ChainStarts.Length;
                int firstIndex = ChainStarts[ ourHashIndex ];
                int prevIndexInChain = -1;
                // prevIndexInChain follows the walk so the found link can be spliced out in O(1).
                for ( int i = firstIndex; i >= 0; i = ItemSuccessorIndices[ i ] ) {
                    if ( ItemHashes[ i ] == hash && Items[ i ] == item ) { //Found it!
                        //We need to clear this spot out and update our hole chains!

                        //Clear out the chained entries
                        if ( prevIndexInChain < 0 )
                            ChainStarts[ ourHashIndex ] = ItemSuccessorIndices[ i ]; //first item in chain means we update chainstarts
                        else
                            ItemSuccessorIndices[ prevIndexInChain ] = ItemSuccessorIndices[ i ]; //not first item in chain means we skip backwards

                        //Clear out the spot
                        Items[ i ] = null;
                        ItemHashes[ i ] = 0;

                        //Put this entry into the holes linked list, to the first hole
                        ItemSuccessorIndices[ i ] = IndexForNextAddedItem;
                        // The freed slot becomes the new head of the free list, so the next Add
                        // fills the most recently removed slot first.
                        IndexForNextAddedItem = i;

                        //Update our nominal count
                        NominalCount--;
                        HasChangedSinceLastPack = true;
                        return;

                    }
                    prevIndexInChain = i;
                } //otherwise, we didn't find it, and thus don't remove anything
            }

            public void Clear() {
                // When nothing was ever used there is nothing to reset, and
                // HasChangedSinceLastPack keeps its value.
                if ( UsedCapacity <= 0 )
                    return;

                Array.Clear( Items, 0, UsedCapacity );
                Array.Clear( ItemHashes, 0, UsedCapacity );
                // Every link is reset, not just those below UsedCapacity, since chain heads are
                // spread over the whole length.
                for ( int i = 0; i < ItemSuccessorIndices.Length; i++ ) {
                    ItemSuccessorIndices[ i ] = -1;
                    ChainStarts[ i ] = -1;
                }

                UsedCapacity = 0;
                NominalCount = 0;
                IndexForNextAddedItem = -1;
                HasChangedSinceLastPack = false;
            }

            /// <summary>
            /// This will attempt to rebuild the mob so that it takes up the smallest possible array for the count of non-null items that are in it.
            /// This defragments any holes in the array that are left over from add/removes.
            /// This will never shrink us past our starting size, just in case your 10 item collection wants to be 1 after a Clear().
            /// Call this each frame after your add/removes are complete to clean it up. It will return null if we didn't actually do anything, and the change in array
            /// length, which is typically negative. Doing a Clear() and then a Add() of a bunch of items is recommended instead of calling this before that, btw.
            /// </summary>
            public int? Pack() {
                // The flag is cleared before the size checks, so an early return still marks the
                // mob as packed.
                if ( !HasChangedSinceLastPack )
                    return null;

                HasChangedSinceLastPack = false;

                if ( Items.Length <= STARTING_SIZE )
                    return null; //no need to reduce
                // Above 1000 live items the mob is never shrunk, whatever its size.
                if ( NominalCount > 1000 )
                    return null; //Don't let the cost of the pack method be what slows you down. This should work for at least 1000 items surely...
                //If they have 40 items, go to 80 so they get room for one more if they want it, but don't reach
                //above that until they actually add more than that.
                int newIncrementalSize = Engine_Universal.GetLowestPrimeGreaterThanOrEqualTo( NominalCount << 1 );
                if ( newIncrementalSize < STARTING_SIZE )
                    newIncrementalSize = STARTING_SIZE;

                //If this would give us the same size, stop now
                if ( newIncrementalSize >= Items.Length )
                    return null;

                int oldSize = Items.Length;
                ResizeInternalArray( newIncrementalSize );
                // After compaction the live items fill indices 0..NominalCount-1.
                UsedCapacity = NominalCount; //This is the number we should have by this point in a defragged array...
                int lengthDifference = Items.Length - oldSize;

                return lengthDifference;
            }
        }
}
