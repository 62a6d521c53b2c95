using System;
using UnityEngine;


namespace IxsaTia
{
    /// <summary>
    /// Reusable text builder: Clear only resets the length and keeps the array, so the same
    /// instance can be refilled without new allocations.
    /// </summary>
    public class ZenmevelCharacterBuffer
    {
		private char[] buffer;
		private int indexOfNextCharacter;
        /// <summary>
        /// The amount of space reserved to hold a 32 bit integer as a string
        /// </summary>
		private const int MAX_CHARACTER_LENGTH_OF_32_BIT_INT = 16;
        /// <summary>
        /// The amount of space reserved to hold a 64 bit integer as a string
        /// </summary>
		private const int MAX_CHARACTER_LENGTH_OF_64_BIT_INT = 32;


        public ZenmevelCharacterBuffer()
            : this( 512 )
        {
        }

        public ZenmevelCharacterBuffer( int InitialCapacity )
        {
            this.buffer = new char[InitialCapacity];
            this.indexOfNextCharacter = 0;
        }

        #region AddInts
        private char[] temporaryIntReadingArray = new char[MAX_CHARACTER_LENGTH_OF_32_BIT_INT];
        public ZenmevelCharacterBuffer Add( int Item )
        {
            // Reserves the worst-case width before writing any digits, so neither the sign nor the
            // digit loop needs its own capacity check.
            if ( indexOfNextCharacter + MAX_CHARACTER_LENGTH_OF_32_BIT_INT >= buffer.Length )
                ResizeForAdditionalLength( MAX_CHARACTER_LENGTH_OF_32_BIT_INT );

            if ( Item == 0 )
            {
                this.buffer[this.indexOfNextCharacter++] = '0';
            }
            else
            {
                if ( Item < 0 )
                {
                    this.buffer[this.indexOfNextCharacter++] = '-';
                    // Digits are produced least significant first into the scratch array, then
                    // copied out in reverse; for example 307 is gathered as 7, 0, 3 and written as
                    // "307".
                    Item = -Item;
                }

                int singleDigitIndex = 0;
                while ( Item > 0 )
                {
                    char toAdd;
                    // A switch on the remainder maps each digit to a character without calling
                    // ToString, which would allocate a string.
                    switch ( Item % 10 )
                    {
                        case 0: toAdd = '0'; break;
                        case 1: toAdd = '1'; break;
                        case 2: toAdd = '2'; break;
                        case 3: toAdd = '3'; break;
                        case 4: toAdd = '4'; break;
                        case 5: toAdd = '5'; break;
                        case 6: toAdd = '6'; break;
                        case 7: toAdd = '7'; break;
                        case 8: toAdd = '8'; break;
                        case 9: toAdd = '9'; break;
                        //this should be impossible... but just in case
                        default: toAdd = '0'; break;
                    }
                    temporaryIntReadingArray[singleDigitIndex++] = toAdd;
                    Item /= 10;
                }

                //iterate through our array backwards, to do the string appending
                for ( int i = ( singleDigitIndex - 1 ); i >= 0; i-- )
                {
                    this.buffer[this.indexOfNextCharacter++] = temporaryIntReadingArray[i];
                }
            }
            return this;
        }
        #endregion

        #region AddLongInts
        /// <summary>
        /// The scratch arrays are per instance, so two buffers formatting numbers at once do not
        /// share digit storage.
        /// </summary>
        private char[] temporaryInt64ReadingArray = new char[MAX_CHARACTER_LENGTH_OF_64_BIT_INT];
        public ZenmevelCharacterBuffer Add( long Item )
        {
            if ( indexOfNextCharacter + MAX_CHARACTER_LENGTH_OF_64_BIT_INT >= buffer.Length )
                ResizeForAdditionalLength( MAX_CHARACTER_LENGTH_OF_64_BIT_INT );

            if ( Item == 0 )
            {
                this.buffer[this.indexOfNextCharacter++] = '0';
            }
            else
            {
                if ( Item < 0 )
                {
                    this.buffer[this.indexOfNextCharacter++] = '-';
                    Item = -Item;
                }

                int singleDigitIndex = 0;
                while ( Item > 0 )
                {
                    long Remaining = Item % 10;
                    char toAdd;
                    switch ( Remaining )
                    {
                        case 0: toAdd = '0'; break;
                        case 1: toAdd = '1'; break;
                        case 2: toAdd = '2'; break;
                        case 3: toAdd = '3'; break;
                        case 4: toAdd = '4'; break;
                        case 5: toAdd = '5'; break;
                        case 6: toAdd = '6'; break;
                        case 7: toAdd = '7'; break;
                        case 8: toAdd = '8'; break;
                        case 9: toAdd = '9'; break;
                        //this should be impossible... but just in case
                        default: toAdd = '0'; break;
                    }
                    temporaryInt64ReadingArray[singleDigitIndex++] = toAdd;
                    Item /= 10;
                }

                //iterate through our array backwards, to do the string appending
                for ( int i = ( singleDigitIndex - 1 ); i >= 0; i-- )
                {
                    this.buffer[this.indexOfNextCharacter++] = temporaryInt64ReadingArray[i];
                }
            }
            return this;
        }
        #endregion

		#region AddFloats
		public ZenmevelCharacterBuffer Add( float Item )
        {
            return Add( Item, 4 );
        }
        /// <summary>
        /// Only four decimal places are supported; any other count throws.
        /// </summary>
        private ZenmevelCharacterBuffer Add( float Item, int NumberOfPlacesAfterTheDecimal )
        {
            float FloorToInt;
            int IntMainPart;
            int AdditionalZerosNeeded = 0;
            int LesserInt;
            switch ( NumberOfPlacesAfterTheDecimal )
            {
			    case 4:
                    if ( Item < 0 )
                    {
                        Add( '-' );
                        Item = -Item;
                    }
                    // The sign is written first, so Floor works on a non-negative value; -1.25
                    // becomes "-" with whole part 1 and fraction 0.25.
                    FloorToInt = Mathf.Floor( Item );
					IntMainPart = Mathf.RoundToInt( FloorToInt );
                    float Remaining = (Item - FloorToInt);
                    LesserInt = Mathf.RoundToInt( Remaining * (float)10000 );
                    if ( LesserInt >= 10000 )
                    {
                        IntMainPart++;
                        LesserInt -= 10000;
                    }
                    // Each threshold the rounded LesserInt falls below adds a leading zero, because
                    // LesserInt drops them; for example 3.05 has fraction 0.05, giving one zero
                    // and LesserInt 500, so "3.0500".
                    if ( LesserInt < 1000 ) AdditionalZerosNeeded++;
                    if ( LesserInt < 100 ) AdditionalZerosNeeded++;
                    if ( LesserInt < 10 ) AdditionalZerosNeeded++;
                    break;
                default:
                    throw new Exception( "ZenmevelCharacterBuffer.Add(float,NumberOfPlacesAfterTheDecimal) called with NumberOfPlacesAfterTheDecimal != 4 or 2; if you want numbers other than 4 or 2 supported, add the support ;)" );
            }
            Add( IntMainPart ).Add( '.' );
            for ( int i = 0; i < AdditionalZerosNeeded; i++ )
                Add( '0' );
            Add( LesserInt );
            return this;
        }
        #endregion

        #region AddStrings
        /// <summary>
        /// A null string appends nothing, the same as an empty one.
        /// </summary>
        public ZenmevelCharacterBuffer Add( string Item )
        {
            if ( Item == null )
                Item = string.Empty;

            int itemLength = Item.Length;
            if ( indexOfNextCharacter + itemLength >= buffer.Length )
                ResizeForAdditionalLength( itemLength );

            for ( int i = 0; i < itemLength; i++ )
            {
                this.buffer[this.indexOfNextCharacter++] = Item[i];
            }
            return this;
        }
        #endregion

        #region AddChars
        public ZenmevelCharacterBuffer Add( char Item )
        {
            // The check uses >=, so at least one spare slot always remains after a write.
            if ( indexOfNextCharacter+1 >= buffer.Length )
                ResizeForAdditionalLength( 1 );

            this.buffer[this.indexOfNextCharacter++] = Item;
            return this;
        }
        #endregion

        #region AddBools
        public ZenmevelCharacterBuffer Add( bool Item )
        {
            return Add( Item ? '1' : '0' );
        }
        #endregion

        #region Prepend
        /// <summary>
        /// Unlike Add, a null string here throws when its length is read, and nothing is returned
        /// for chaining.
        /// </summary>
        public void Prepend( string Item )
        {
			int itemLength = Item.Length;
			if ( indexOfNextCharacter+itemLength >= buffer.Length )
				ResizeForAdditionalLength( itemLength );

			//first we have to shift everything forward, until we have enough space open
			for ( int i = indexOfNextCharacter-1; i >= 0; i-- )
			{
				buffer[i + itemLength] = buffer[i];
			}
			indexOfNextCharacter += itemLength;
			//now we can add the characters in, all the way at the start
			for ( int i = 0; i < itemLength; i++ )
			{
				buffer[i] = Item[i];
			}
		}
        #endregion


        /// <summary>
        /// Doubles the length as many times as needed, so a 512-slot buffer asked for 600 more
        /// characters while holding 500 grows to 2048.
        /// </summary>
        private void ResizeForAdditionalLength( int NeedsToAccomodateThisMuchMore )
        {
            int sizeExpansionMultiplier = 1;
            while ( indexOfNextCharacter + NeedsToAccomodateThisMuchMore >= buffer.Length << sizeExpansionMultiplier ) 
                sizeExpansionMultiplier++;
            ResizeTo( buffer.Length << sizeExpansionMultiplier );
        }
        /// <summary>
        /// Only the old contents are copied; the new slots past them start as '\0'.
        /// </summary>
        private void ResizeTo( int NewSize )
        {
            char[] newBuffer = new char[NewSize];
            for ( int i = 0; i < buffer.Length; i++ )
                newBuffer[i] = buffer[i];
            buffer = newBuffer;
        }



        /// <summary>
        /// This creates a string based off of what has been put into this buffer.
        /// You cannot access the internal buffer directly, since it's a resizeable character array.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return new string( this.buffer, 0, this.indexOfNextCharacter );
        }
        public void Clear()
        {
			indexOfNextCharacter = 0;
        }
        public bool GetIsEmpty()
        {
            return indexOfNextCharacter == 0;
        }
        /// <summary>
        /// This returns the length of our string, in character count
        /// </summary>
        /// <returns></returns>
        public int GetLength()
        {
            return indexOfNextCharacter;
        }
        /// <summary>
        /// If you really need direct access to the internal character buffer that we use,
        /// this will let you have it. Just don't modify it in a silly way, because
        /// the string length could then be wrong.
        /// </summary>
        /// <returns></returns>
        public char[] GetInternalBuffer()
        {
            return buffer;
        }

        /// <summary>
        /// This determines whether or not the end of our string already matches the input.
        /// </summary>
        /// <param name="newLine"></param>
        /// <returns></returns>
        public bool EndsWith(string newLine)
        {
            // An empty string gives a starting point equal to the length and always matches.
            int startingPoint = indexOfNextCharacter - newLine.Length;
            if ( startingPoint < 0 )
                return false;
            for ( int i = 0; i < newLine.Length; i++ )
            {
                char matchIt = newLine[i];
                char inBufferAlready = buffer[startingPoint + i];
                if ( matchIt != inBufferAlready )
                    return false;
            }
            return true;
        }

        #region Temporary Buffer Handling
        /// <summary>
        /// A single shared instance with a plain static flag; acquire and release are not
        /// synchronised between threads.
        /// </summary>
        private static readonly ZenmevelCharacterBuffer temporaryBuffer = new ZenmevelCharacterBuffer();
        private static bool temporaryBufferIsAvailable = true;
        public static ZenmevelCharacterBuffer AcquireTemporaryCharBuffer()
        {
            // A second acquire releases the buffer before throwing, so the holder from the first
            // acquire loses it and its contents are cleared.
            if ( !temporaryBufferIsAvailable )
            {
                ReleaseTemporaryCharBuffer();
                throw new Exception( "ZenmevelCharacterBuffer.AcquireTemporaryCharBuffer() called twice since last call to ReleaseTemporaryCharBuffer (if any)! Calling code needs to use a different instance." );
            }
            temporaryBufferIsAvailable = false;
            return temporaryBuffer;
        }

        public static void ReleaseTemporaryCharBuffer()
        {
            if ( temporaryBufferIsAvailable )
                throw new Exception( "ZenmevelCharacterBuffer.ReleaseTemporaryCharBuffer() called twice since last call to AcquireTemporaryCharBuffer (or called before AcquireTemporaryCharBuffer was ever called)!" );
            temporaryBufferIsAvailable = true;
            // Release clears the buffer, so any text still needed must be copied out, for example
            // with ToString, before releasing.
            temporaryBuffer.Clear();
        }

        #endregion
    }
}
