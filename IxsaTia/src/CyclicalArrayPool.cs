using System;
using System.Collections.Generic;

namespace IxsaTia {
	/// <summary>
	/// This class provides a pool of arrays for dumping temp numbers into during things like PathFinding.
	/// These are basically little segmented bytestreams, in that you can read and write from them at will, with decent cache access.
	/// </summary>
	public class CyclicalArrayPool<T> {
		/// <summary>
		/// A queue of values written in chunks. Reads are by whole chunk, and every chunk is kept
		/// for reuse after Reset.
		/// </summary>
		private int MaxSizePerArray;
		private List<T[]> poolList = new List<T[]>(); //All the arrays available to us
		private int readPoolNumber = -1; //The current pool we're reading from
		private T[] writePoolArray; //The current pool we're writing to
		private int writePoolNumber = 0; //The current pool index we're writing to
		private int writeInteriorIndex = 0; //The current write index within that pool

		public CyclicalArrayPool( int MaxSizePerArray ) {
			this.MaxSizePerArray = MaxSizePerArray;

			//Start with one
			poolList.Add( new T[ this.MaxSizePerArray ] );

			// The chunks survive a Reset; only the read and write positions return to the start,
			// and old data stays until it is overwritten.
			Reset();
		}

		public void Reset() {
			//Start the read at -1 because it's incremented immediately
			//THIS IS A BAD IDEA IF YOU HAVEN'T WRITTEN ANYTHING TO THE POOL, AS READING WILL THEN INCREMENT TO AN OUT OF BOUNDS INDEX
			readPoolNumber = -1;
			writePoolNumber = 0;
			writeInteriorIndex = 0;
			writePoolArray = poolList[ 0 ];
		}

		/// <summary> Adds an element to the end of the stream </summary>
		public void Add( T element ) {
			//First, check to see if we need to go to new pool
			if ( writeInteriorIndex >= MaxSizePerArray ) {
				writeInteriorIndex = 0; //Reset to the first
				writePoolNumber++;      //Go to the next pool
				//Do we need to add a pool?
				while ( writePoolNumber >= poolList.Count )
					poolList.Add( new T[ MaxSizePerArray ] );

				//Set the pool
				writePoolArray = poolList[ writePoolNumber ];
			}

			writePoolArray[ writeInteriorIndex ] = element;
			writeInteriorIndex++;
		}

		/// <summary> Reads the next array, and returns the length of it, or -1 if there's nothing more </summary>
		public T[] ReadNextArray( out int InternalArrayLength ) {
			//First increase pool
			readPoolNumber++;

			//Check to see if we're out of the poolz
			if ( readPoolNumber > writePoolNumber ) {
				InternalArrayLength = 0;
				return null;
			} else {
				//Check to see if it's full or not
				if ( readPoolNumber == writePoolNumber ) {
					//It's the last one, so we should return only all the valid entries
					InternalArrayLength = writeInteriorIndex;
				} else {
					//They're all valid, so return everything
					InternalArrayLength = MaxSizePerArray;
				}
				return poolList[ readPoolNumber ];
			}
		}
	}
}
