using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.IO;

namespace IxsaTia
{
    /// <summary>
    /// Rather horrifying, but fairly quick utility to serialize to or from a string.
    /// Uses either a char array, or a byte array on the backend as internal storage.
    /// If it's a char array, then the final result is a string.  If it's a byte array,
    /// the final result is to be written to a file.  The latter is more space-efficient,
    /// but doesn't localize well and won't be human-readable.
    /// 
    /// Also supports encoding the type of data that was written in to the resulting
    /// string or bytes.  This isn't necessarily needed by many cases, but when doing a data encoding for
    /// a potentially different version of the program, it can definitely be handy.
    /// 
    /// Some of the methods in this class are going to be called many, many, many times
    /// per frame, and thus are performance critical.
    /// </summary>
    public class ZenmevelSerializationBuffer
    {
        /// <summary>
        /// Mode is fixed at construction; only the buffer matching it is allocated, so the other
        /// one stays null for the life of the instance.
        /// </summary>
        public readonly ZenmevelSerializationMode Mode;
        public readonly bool EncodeTyping;
        public bool IsNetworkInsteadOfDisk;
        private char[] charBuffer;
        private byte[] byteBuffer;
        /// <summary>
        /// In char mode this counts chars written; in both byte modes it counts bytes, and in the
        /// bit-packed mode it points at the byte currently being filled bit by bit.
        /// </summary>
        private int indexOfNextCharacterOrByte = 0;
        /// <summary>
        /// Only used by the bit-packed mode: the next bit to fill inside the byte at
        /// indexOfNextCharacterOrByte, always 0 to 7.
        /// </summary>
        private int currentBitOffset = 0;
        /// <summary>
        /// Entry n has only bit n set, so OR-ing it turns on that one bit; bits fill from the
        /// lowest bit of each byte upward.
        /// </summary>
        private static byte[] BitSettingMasks = new byte[] { 1, 2, 4, 8, 16, 32, 64, 128 };
        /// <summary>
        /// Each entry is the bitwise complement of the matching setting mask, so AND-ing it turns
        /// off just that bit.
        /// </summary>
        private static byte[] BitClearingMasks = new byte[] { 254, 253, 251, 247, 239, 223, 191, 127 };
        private const int MAX_CHARACTER_LENGTH_OF_32_BIT_INT = 16; //"-2147483648"
        private const int BITS_PER_BYTE = 8;
        private const int BYTES_PER_CHAR = 2;
        private const int BYTES_PER_INT32 = 4;
        private const int BYTES_PER_INT64 = 8;
        /// <summary>
        /// Holds the digits of one int in reverse order while they are produced, so they can be
        /// copied out the right way round. It is shared per instance, so one buffer must not be
        /// written from two threads.
        /// </summary>
        private char[] temporaryInt32ReadingArray = new char[MAX_CHARACTER_LENGTH_OF_32_BIT_INT];
        private const int MAX_CHARACTER_LENGTH_OF_64_BIT_INT = 32; //"-9223372036854775808"
        private char[] temporaryInt64ReadingArray = new char[MAX_CHARACTER_LENGTH_OF_64_BIT_INT];

        public ZenmevelCharacterBuffer debugBitBuffer = null;

        /// <summary>
        /// Meant to be used for serialization and deserialization
        /// that is only local-machine (so it won't persist across runs of the program.)
        /// However, this turns out to still be a relatively fast way to serialize
        /// data vs writing to cvars, for instance 
        /// (and it also turns out to be much faster to use this Buffer in reverse,
        /// for de-serializing the data this mode of buffer created, than the .NET equivalents.)
        /// </summary>
        private static readonly ZenmevelSerializationBuffer TemporaryCharBuffer
            = new ZenmevelSerializationBuffer( ZenmevelSerializationMode.CharArray, true, false );
        /// <summary>
        /// Guards the shared static instance: acquire sets it to false and release sets it back, so
        /// only one caller holds the buffer at a time.
        /// </summary>
        private static bool TemporaryCharBufferIsAvailable = true;
        /// <summary>
        /// Meant to be used for serialization and deserialization
        /// that is only local-machine (so it won't persist across runs of the program).
        /// The bit-packing implemented in ByteArray mode still turns out to be somewhat
        /// expensive in terms of CPU time, vs the Char mode, so local files still 
        /// use that mode.
        /// </summary>
        private static readonly ZenmevelSerializationBuffer TemporaryByteBuffer
            = new ZenmevelSerializationBuffer( ZenmevelSerializationMode.ByteArray, true, false );
        private static bool TemporaryByteBufferIsAvailable = true;

        /// <summary>
        /// Slow version used for serialization and deserialization of
        /// persistent data.  Only use during cutscenes or menus.
        /// </summary>
        public ZenmevelSerializationBuffer( ZenmevelSerializationMode Mode, bool EncodeTyping, bool IsNetworkInsteadOfDisk )
        {
            this.Mode = Mode;
            this.EncodeTyping = EncodeTyping;
            this.IsNetworkInsteadOfDisk = IsNetworkInsteadOfDisk;
            // The starting capacity of 512 grows by doubling in ResizeForAdditionalLength when
            // needed.
            switch( Mode )
            {
                case ZenmevelSerializationMode.CharArray:
                    charBuffer = new char[ 512 ];
                    break;
                case ZenmevelSerializationMode.ByteArray:
                case ZenmevelSerializationMode.PrivivoBinaryByteArray:
                    byteBuffer = new byte[ 512 ];
                    break;
            }

            CheckSerializationTester();
        }

        private void CheckSerializationTester()
        {
        }

        /// <summary>
        /// Will add a 1-bit char delimiter in the string, and then the item; use
        /// with GetByte when deserializing.  Don't forget!
        /// </summary>
        public ZenmevelSerializationBuffer AddItem( byte Item )
        {
            // In char mode this writes a comma only if something is already in the buffer, so the
            // first item gets no leading comma.
            CheckForAddingDelimiter();
            if( ZenmevelSerializationTester.IsActive ) ZenmevelSerializationTester.Writer.AppendLine( "byte:" + Item ); return InternalAdd( Item );
        }
        /// <summary>
        /// Will add a 1-bit char delimiter in the string, and then the item; use
        /// with GetInt when deserializing.  Don't forget!
        /// </summary>
        public ZenmevelSerializationBuffer AddItem( int Item )
        {
            CheckForAddingDelimiter();
            if( ZenmevelSerializationTester.IsActive ) ZenmevelSerializationTester.Writer.AppendLine( "Int32:" + Item ); return InternalAdd( Item );
        }
        /// <summary>
        /// Will add a 1-bit char delimiter in the string, and then the item; use
        /// with GetLong when deserializing.  Don't forget!
        /// </summary>
        public ZenmevelSerializationBuffer AddItem( long Item )
        {
            CheckForAddingDelimiter();
            if( ZenmevelSerializationTester.IsActive ) ZenmevelSerializationTester.Writer.AppendLine( "Int64:" + Item ); return InternalAdd( Item );
        }
        /// <summary>
        /// Will add a 1-bit char delimiter in the string, and then the item; use
        /// with GetLong when deserializing.  Don't forget!
        /// </summary>
        public ZenmevelSerializationBuffer AddItem( FInt Item )
        {
            CheckForAddingDelimiter();
            if( ZenmevelSerializationTester.IsActive ) ZenmevelSerializationTester.Writer.AppendLine( "FInt:" + Item ); return InternalAdd( Item.RawValue );
        }
        /// <summary>
        /// Will add the item and then a 1-bit char delimiter in the string; use
        /// with GetBool when deserializing.  Don't forget!
        /// </summary>
        public ZenmevelSerializationBuffer AddItem( bool Item )
        {
            CheckForAddingDelimiter();
            if( ZenmevelSerializationTester.IsActive ) ZenmevelSerializationTester.Writer.AppendLine( "bool:" + Item ); return InternalAdd( Item );
        }
        /// <summary>
        /// Will add a 1-bit char delimiter in the string, and then the item; use
        /// with GetFloat when deserializing.  Don't forget!
        /// </summary>
        public ZenmevelSerializationBuffer AddItem( float Item )
        {
            // The float is converted to fixed point before anything else, so the stored value is
            // FInt.RawValue and not the float's own bits.
            FInt itemInt = FInt.CreateFromDoubleNonSim( Item ); CheckForAddingDelimiter();
            if( ZenmevelSerializationTester.IsActive ) ZenmevelSerializationTester.Writer.AppendLine( "float:" + itemInt.RawValue ); return InternalAdd( itemInt.RawValue );
        }
        /// <summary>
        /// Will add a 1-bit char delimiter in the string, and then the item; use
        /// with GetChar when deserializing.  Don't forget!
        /// </summary>
        public ZenmevelSerializationBuffer AddItem( char Item )
        {
            CheckForAddingDelimiter();
            if( ZenmevelSerializationTester.IsActive ) ZenmevelSerializationTester.Writer.AppendLine( "char:" + Item ); return InternalAdd( Item );
        }
        /// <summary>
        /// Will add a 1-bit char delimiter in the string, and then the item; use
        /// with GetString when deserializing.  Don't forget!
        /// </summary>
        public ZenmevelSerializationBuffer AddItem( string Item )
        {
            CheckForAddingDelimiter();
            if( ZenmevelSerializationTester.IsActive ) ZenmevelSerializationTester.Writer.AppendLine( "string:" + Item ); return InternalAdd( Item );
        }
        /// <summary>
        /// Will add the item directly, using the SerializeTo method of the type as necessary;
        /// use with GetDynamic when deserializing.  Don't forget!
        /// </summary>
        public ZenmevelSerializationBuffer AddItem<T>( T Item )
            where T : IZenmevelSerializable
        {
            // No delimiter is added here; SerializeTo is expected to call AddItem for each of its
            // own fields, and those calls add the delimiters.
            if( ZenmevelSerializationTester.IsActive ) ZenmevelSerializationTester.Writer.AppendLine( "dynamic:" + typeof( T ) );
            Item.SerializeTo( this );
            return this;
        }
        /// <summary>
        /// Will add a list of items using the SerializeTo method of the type as necessary;
        /// use with GetDynamic when deserializing.  Don't forget!
        /// </summary>
        public ZenmevelSerializationBuffer AddItem<T>( List<T> Item )
            where T : IZenmevelSerializable
        {
            if( ZenmevelSerializationTester.IsActive ) ZenmevelSerializationTester.Writer.AppendLine( "dynamic list:" + typeof( T ) + " " + Item.Count );
            // The count is written first so that a reader knows how many items follow.
            AddItem( Item.Count );
            for( int i = 0; i < Item.Count; i++ )
                Item[i].SerializeTo( this );
            return this;
        }

        private void CheckForAddingDelimiter()
        {
            // An index of zero means the buffer is empty, and nothing is written before the first
            // item.
            if( indexOfNextCharacterOrByte > 0 ) //for sentinal on front end
            {
                switch( Mode )
                {
                    case ZenmevelSerializationMode.CharArray:
                        InternalAdd( ',' );
                        break;
                    case ZenmevelSerializationMode.ByteArray:
                    case ZenmevelSerializationMode.PrivivoBinaryByteArray:
                        //we use bits separately in this mode
                        break;
                }
            }
        }

        private ZenmevelSerializationBuffer InternalAdd( ZenmevelSerializationFieldType FieldType )
        {
            // With typing off, no tag is written at all, so a reader must also know not to expect
            // tags.
            if( !EncodeTyping )
                return this;

            switch( Mode )
            {
                case ZenmevelSerializationMode.CharArray:
                    switch( FieldType )
                    {
                        case ZenmevelSerializationFieldType.Bool:
                            InternalAdd( 'b' );
                            break;
                        case ZenmevelSerializationFieldType.Char:
                            InternalAdd( 'c' );
                            break;
                        case ZenmevelSerializationFieldType.Float:
                            InternalAdd( 'f' );
                            break;
                        case ZenmevelSerializationFieldType.Int32:
                            InternalAdd( 'i' );
                            break;
                        case ZenmevelSerializationFieldType.Int64:
                            InternalAdd( 'I' );
                            break;
                        case ZenmevelSerializationFieldType.String:
                            InternalAdd( 's' );
                            break;
                        default:
                            //do nothing
                            break;
                    }
                    break;
                case ZenmevelSerializationMode.ByteArray:
                    // Only one byte is added, so growing by one is enough.
                    if( ( indexOfNextCharacterOrByte + 1 ) >= byteBuffer.Length )
                        ResizeForAdditionalLength( 1 );
                    {
                        byte subItem = (byte)FieldType;
                        byteBuffer[indexOfNextCharacterOrByte++] = subItem;
                    }
                    break;
                case ZenmevelSerializationMode.PrivivoBinaryByteArray:
                    {
                        byte subItem = (byte)FieldType;
                        // WriteBits packs this value like any other number, so the tag uses a
                        // variable number of bits and not a fixed byte.
                        WriteBits( subItem, 1 ); //1 byte data type enum
                    }
                    break;
            }
            return this;
        }

        private ZenmevelSerializationBuffer InternalAdd( byte Item )
        {
            // Bytes are stored as full ints, so a reader gets them back with the same code used
            // for ints.
            return InternalAdd( (int)Item ); //it's fine to just write a full int here, prevents exploding permutations
        }

        private ZenmevelSerializationBuffer InternalAdd( int Item )
        {
            // In char mode a zero int writes nothing after the delimiter, not even its type tag,
            // so an empty field between two commas means zero.
            if( Item == 0 && Mode == ZenmevelSerializationMode.CharArray )
                return this;

            InternalAdd( ZenmevelSerializationFieldType.Int32 );

            switch( Mode )
            {
                case ZenmevelSerializationMode.CharArray:
                    // Growing by the longest possible number of digits before writing means the
                    // digit loop below never has to check the capacity.
                    if( ( indexOfNextCharacterOrByte + MAX_CHARACTER_LENGTH_OF_32_BIT_INT ) >= charBuffer.Length )
                        ResizeForAdditionalLength( MAX_CHARACTER_LENGTH_OF_32_BIT_INT );

                    //I specifically did not implement manual negative encoding on the front-
                    //increases encoded size substantially typically, due to need for delimiter
                    //between entries
                    if( Item == 0 )
                    {
                        charBuffer[indexOfNextCharacterOrByte++] = '0';
                    }
                    else
                    {
                        if( Item < 0 )
                        {
                            charBuffer[indexOfNextCharacterOrByte++] = '-';
                            Item = -Item;
                        }

                        // Negating int.MinValue overflows and stays negative, so that one value is
                        // written as "-0".
                        if( Item < 0 ) //this is a max negative int, and if we flipped it, we're now overflown.  just write a 0!
                        {
                            charBuffer[indexOfNextCharacterOrByte++] = '0';
                            break;
                        }

                        // For example, 305 is written into the temporary array as '5','0','3' and
                        // then copied out in reverse as "305".
                        int charsWritten = 0;
                        while( Item > 0 )
                        {
                            char toWrite;
                            switch( Item % 10 )
                            {
                                case 0: toWrite = '0'; break;
                                case 1: toWrite = '1'; break;
                                case 2: toWrite = '2'; break;
                                case 3: toWrite = '3'; break;
                                case 4: toWrite = '4'; break;
                                case 5: toWrite = '5'; break;
                                case 6: toWrite = '6'; break;
                                case 7: toWrite = '7'; break;
                                case 8: toWrite = '8'; break;
                                case 9: toWrite = '9'; break;
                                default: toWrite = '0'; break;
                            }
                            temporaryInt32ReadingArray[charsWritten++] = toWrite;
                            Item /= 10;
                        }

                        //flip them back around
                        for( int i = charsWritten - 1; i >= 0; i-- )
                        {
                            charBuffer[indexOfNextCharacterOrByte++] = temporaryInt32ReadingArray[i];
                        }
                    }
                    break;
                case ZenmevelSerializationMode.ByteArray:
                    {
                        int bytesToAdd = BYTES_PER_INT32;
                        if( ( indexOfNextCharacterOrByte + bytesToAdd ) >= byteBuffer.Length )
                            ResizeForAdditionalLength( bytesToAdd );

                        // This writes big-endian: the shift takes the values 24, 16, 8 and 0, so
                        // the most significant byte goes first.
                        int shift = bytesToAdd * 8;
                        while( shift > 0 ) //note this is IntLength*8 due to bit shifting instead of byte shifting
                        {
                            shift -= 8; //note this is done up here due to how the shifting works in the next line
                            byte subItem = (byte)( ( Item >> shift ) & 0xFF );//this should isolate 8 bits at a time in order
                            byteBuffer[indexOfNextCharacterOrByte++] = subItem;
                        }
                    }
                    break;
                case ZenmevelSerializationMode.PrivivoBinaryByteArray:
                    WriteBits( Item, BYTES_PER_INT32 );
                    break;
            }
            return this;
        }

        private ZenmevelSerializationBuffer InternalAdd( long Item )
        {
            // As with ints, a zero long in char mode writes nothing at all.
            if( Item == 0 && Mode == ZenmevelSerializationMode.CharArray )
                return this;

            InternalAdd( ZenmevelSerializationFieldType.Int64 );

            switch( Mode )
            {
                case ZenmevelSerializationMode.CharArray:
                    if( ( indexOfNextCharacterOrByte + MAX_CHARACTER_LENGTH_OF_64_BIT_INT ) >= charBuffer.Length )
                        ResizeForAdditionalLength( MAX_CHARACTER_LENGTH_OF_64_BIT_INT );

                    //I specifically did not implement manual negative encoding on the front-
                    //increases encoded size substantially typically, due to need for delimiter
                    //between entries
                    if( Item == 0 )
                    {
                        charBuffer[indexOfNextCharacterOrByte++] = '0';
                    }
                    else
                    {
                        if( Item < 0 )
                        {
                            charBuffer[indexOfNextCharacterOrByte++] = '-';
                            // Negating long.MinValue overflows and stays negative, so the loop
                            // below does not run and only "-" is written.
                            Item = -Item;
                        }

                        int charsWritten = 0;
                        while( Item > 0 )
                        {
                            char toWrite;
                            switch( Item % 10 )
                            {
                                case 0: toWrite = '0'; break;
                                case 1: toWrite = '1'; break;
                                case 2: toWrite = '2'; break;
                                case 3: toWrite = '3'; break;
                                case 4: toWrite = '4'; break;
                                case 5: toWrite = '5'; break;
                                case 6: toWrite = '6'; break;
                                case 7: toWrite = '7'; break;
                                case 8: toWrite = '8'; break;
                                case 9: toWrite = '9'; break;
                                default: toWrite = '0'; break;
                            }
                            temporaryInt64ReadingArray[charsWritten++] = toWrite;
                            Item /= 10;
                        }

                        //flip them back around
                        for( int i = charsWritten - 1; i >= 0; i-- )
                        {
                            charBuffer[indexOfNextCharacterOrByte++] = temporaryInt64ReadingArray[i];
                        }
                    }
                    break;
                case ZenmevelSerializationMode.ByteArray:
                    {
                        int bytesToAdd = BYTES_PER_INT64;
                        if( ( indexOfNextCharacterOrByte + bytesToAdd ) >= byteBuffer.Length )
                            ResizeForAdditionalLength( bytesToAdd );

                        int shift = bytesToAdd * 8;
                        while( shift > 0 ) //note this is IntLength*8 due to bit shifting instead of byte shifting
                        {
                            shift -= 8; //note this is done up here due to how the shifting works in the next line
                            byte subItem = (byte)( ( Item >> shift ) & 0xFF );//this should isolate 8 bits at a time in order
                            byteBuffer[indexOfNextCharacterOrByte++] = subItem;
                        }
                    }
                    break;
                case ZenmevelSerializationMode.PrivivoBinaryByteArray:
                    WriteBits( Item, BYTES_PER_INT64 );
                    break;
            }
            return this;
        }

        /// <summary>
        /// This does not write a type tag. Public char adds and raw string characters both come
        /// through here.
        /// </summary>
        private ZenmevelSerializationBuffer InternalAdd( char Item )
        {
            switch( Mode )
            {
                case ZenmevelSerializationMode.CharArray:
                    if( ( indexOfNextCharacterOrByte + 1 ) >= charBuffer.Length )
                        ResizeForAdditionalLength( 1 );
                    charBuffer[indexOfNextCharacterOrByte++] = Item;
                    break;
                case ZenmevelSerializationMode.ByteArray:
                    {
                        int bytesToAdd = BYTES_PER_CHAR;
                        if( ( indexOfNextCharacterOrByte + bytesToAdd ) >= byteBuffer.Length )
                            ResizeForAdditionalLength( bytesToAdd );

                        int shift = bytesToAdd * 8;
                        while( shift > 0 ) //note this is IntLength*8 due to bit shifting instead of byte shifting
                        {
                            shift -= 8; //note this is done up here due to how the shifting works in the next line
                            byte subItem = (byte)( ( Item >> shift ) & 0xFF );//this should isolate 8 bits at a time in order
                            byteBuffer[indexOfNextCharacterOrByte++] = subItem;
                        }
                    }
                    break;
                case ZenmevelSerializationMode.PrivivoBinaryByteArray:
                    WriteBits( Item, BYTES_PER_CHAR );
                    break;
            }
            return this;
        }

        private ZenmevelSerializationBuffer InternalAdd( bool Item )
        {
            // A false bool in char mode writes nothing, so an empty field means false, and a true
            // value is written as "b1" when typing is on, or just "1".
            if( !Item && Mode == ZenmevelSerializationMode.CharArray )
                return this;

            InternalAdd( ZenmevelSerializationFieldType.Bool );

            switch( Mode )
            {
                case ZenmevelSerializationMode.CharArray:
                    InternalAdd( Item ? '1' : '0' );
                    break;
                case ZenmevelSerializationMode.ByteArray:
                    if( ( indexOfNextCharacterOrByte + 1 ) >= byteBuffer.Length )
                        ResizeForAdditionalLength( 1 );
                    {
                        byte subItem = (byte)( Item ? 1 : 0 );
                        byteBuffer[indexOfNextCharacterOrByte++] = subItem;
                    }
                    break;
                case ZenmevelSerializationMode.PrivivoBinaryByteArray:
                    if( ( indexOfNextCharacterOrByte + 1 ) >= byteBuffer.Length )
                        ResizeForAdditionalLength( 1 );
                    // In the bit-packed mode a bool takes a single bit.
                    WriteBit( Item );
                    break;
            }
            return this;
        }

        private ZenmevelSerializationBuffer InternalAdd( string Item )
        {
            // In char mode a null string and an empty string both write nothing; in the byte modes
            // they write a type tag and a length of zero, so a reader cannot tell null from empty.
            if( ( Item == null || Item.Length <= 0 ) && Mode == ZenmevelSerializationMode.CharArray )
                return this;

            InternalAdd( ZenmevelSerializationFieldType.String );

            if( Item == null || Item.Length <= 0 )
                return InternalAdd( (int)0 );

            int length = Item.Length;
            InternalAdd( length );
            // In char mode this adds a comma between the length and the text, so "abc" is written
            // as 3,abc.
            CheckForAddingDelimiter();
            return AddRaw( Item );
        }

        /// <summary>
        /// This adds the raw string passed without bothering to mark data types, adding length, or
        /// anything else.  If you want to prefix the lengths for later when de-serializing, you need
        /// to do that yourself.  Mostly used by the other InternalAdd's when adding things like chars,
        /// which have a definite known length.  Use Get methods with the same order as originally serialized.
        /// </summary>
        public ZenmevelSerializationBuffer AddRaw( string RawString )
        {
            // RawString must not be null. No length or type tag is written, so the reader has to
            // know how many characters to read.
            int length = RawString.Length;

            switch( Mode )
            {
                case ZenmevelSerializationMode.CharArray:
                    {
                        int charactersToAdd = length;
                        // Capacity is checked once for the whole string, so the copy loop below
                        // writes with no further checks.
                        if( ( indexOfNextCharacterOrByte + charactersToAdd ) >= charBuffer.Length )
                            ResizeForAdditionalLength( charactersToAdd );

                        int strIndex = 0;
                        while( strIndex < length )
                            charBuffer[indexOfNextCharacterOrByte++] = RawString[strIndex++];
                    }
                    break;
                case ZenmevelSerializationMode.ByteArray:
                    {
                        //in byte mode, since there isn't a byte array equivalent of string, we turn it all into individual chars instead.  Still very fast raw char writes; just not supporting the .NET string format
                        int bytesToAdd = length * BYTES_PER_CHAR;
                        if( ( indexOfNextCharacterOrByte + bytesToAdd ) >= byteBuffer.Length )
                            ResizeForAdditionalLength( bytesToAdd );

                        int strIndex = 0;
                        while( strIndex < length )
                        {
                            //add each character's bytes, just like it's a char array add
                            char theChar = RawString[strIndex++];

                            int shift = BYTES_PER_CHAR * 8;
                            while( shift > 0 ) //note this is IntLength*8 due to bit shifting instead of byte shifting
                            {
                                shift -= 8; //note this is done up here due to how the shifting works in the next line
                                byte subItem = (byte)( ( theChar >> shift ) & 0xFF );//this should isolate 8 bits at a time in order
                                byteBuffer[indexOfNextCharacterOrByte++] = subItem;
                            }
                        }
                    }
                    break;
                case ZenmevelSerializationMode.PrivivoBinaryByteArray:
                    {
                        // This grows by two bytes per char, which covers the worst case because a
                        // packed char never takes more bits than its plain two bytes.
                        int bytesToAdd = length * BYTES_PER_CHAR;
                        if( ( indexOfNextCharacterOrByte + bytesToAdd ) >= byteBuffer.Length )
                            ResizeForAdditionalLength( bytesToAdd );

                        int strIndex = 0;
                        while( strIndex < length )
                        {
                            //add each character's bytes, just like it's a char array add
                            char theChar = RawString[strIndex++];
                            WriteBits( theChar, BYTES_PER_CHAR );
                        }
                    }
                    break;
            }
            return this;
        }

        /// <summary>
        /// The caller must already have made sure byteBuffer has room at
        /// indexOfNextCharacterOrByte. The bit is set or cleared explicitly, so bytes left over
        /// from an earlier use of a cleared buffer are overwritten and do not leak into the output.
        /// </summary>
        private void WriteBit( bool Item )
        {
            if( debugBitBuffer != null )
                debugBitBuffer.Add( Item ? "1" : "0" );

            //currentBitOffset is the bit within the byte we're working on.  The bytes are going in order; the bits we use and clear are per-byte.
            byte existingValue = byteBuffer[indexOfNextCharacterOrByte];
            if( Item )
                existingValue |= BitSettingMasks[currentBitOffset];
            else
                existingValue &= BitClearingMasks[currentBitOffset];

            byteBuffer[indexOfNextCharacterOrByte] = existingValue;
            currentBitOffset++;
            if( currentBitOffset >= BITS_PER_BYTE )
            {
                indexOfNextCharacterOrByte++;
                currentBitOffset = 0;
            }
        }
        /// <summary>
        /// Encoding: a single 0 bit for zero. Otherwise a 1 bit, then a sign bit, then a 7-bit
        /// length n (lowest bit first), then the n low bits of the absolute value, lowest first.
        /// For example, 5 becomes 1,0, then 3 as 1100000, then 101, which is 12 bits in all.
        /// </summary>
        private void WriteBits( long Item, int byteCount )
        {
            // The header bits and the bit offset can take the value's bytes one byte past
            // byteCount, so room is checked for byteCount + 2 bytes from the current one.
            if( ( indexOfNextCharacterOrByte + byteCount + 1 ) >= byteBuffer.Length )
                ResizeForAdditionalLength( byteCount + 1 );

            if( Item == 0 ) //just 1 bit
            {
                WriteBit( false ); //indicates zero
            }
            else
            {
                WriteBit( true );
                if( Item > 0 )
                {
                    WriteBit( false ); //indicates positive
                }
                else
                {
                    WriteBit( true ); //indicates negative
                    // For long.MinValue the negated value stays negative. Its top bit is bit 63,
                    // so topBit becomes 64, and 64 still fits in the 7-bit length.
                    Item = -Item; //flip it positive so we can work with it in all below
                }

                //we're going to, every time we write, pack the writing down so long as we can to be efficient in the terms of our needs.  For many things, we only
                //need one or two bytes out of the 4 or 8 we normally write
                int bitCount = byteCount * BITS_PER_BYTE;
                int topBit = 0;
                // Only the low byteCount*8 bits are scanned, so for a 32-bit value any higher bits
                // are never written.
                for( int shift = bitCount - 1; shift >= 0; shift-- ) //if we have a four byte int, it'll have 32 bits
                    if( ( Item & ( ( (long)1 ) << shift ) ) != 0 )
                    {
                        topBit = shift + 1; //this is now topBit is where we can cut it!  if it's a 1, we write nothing; if only the highest bit is set, we write 1 bit!
                        break;
                    }
                //7 bits are enough to hold the bit count of anything up to a long
                for( int i = 0; i < 7; i++ )
                {
                    int numberThingToCheck = ( 1 << i );
                    WriteBit( ( topBit & numberThingToCheck ) != 0 );
                }

                for( int i = 0; i < topBit; i++ ) //if we have an int, it'll have 32 bits
                {
                    long numberThingToCheck = ( ( (long)1 ) << i );
                    WriteBit( ( Item & numberThingToCheck ) != 0 );
                }
            }
        }

        private void ResizeForAdditionalLength( int NeedsToAccomodateThisMuchMore )
        {
            int multiply = 1;
            int length;
            switch( Mode )
            {
                case ZenmevelSerializationMode.CharArray:
                    length = charBuffer.Length;
                    break;
                case ZenmevelSerializationMode.ByteArray:
                case ZenmevelSerializationMode.PrivivoBinaryByteArray:
                    length = byteBuffer.Length;
                    break;
                default:
                    length = 0; //shouldn't ever happen
                    break;
            }

            // The buffer doubles until it is strictly larger than what is needed. For example,
            // with 512 slots, index 500 and 20 more needed, 520 is at least 1024 >> 1? No: the
            // loop tries 512 << 1 = 1024, which is enough, so the new size is 1024.
            while( ( indexOfNextCharacterOrByte + NeedsToAccomodateThisMuchMore ) >=
                ( length << multiply ) )
            {
                multiply++;
            }

            // When multiply starts at 1, the buffer always at least doubles, even if a smaller
            // increase would be enough.
            ResizeTo( length << multiply );
        }

        private void ResizeTo( int NewSize )
        {
            switch( Mode )
            {
                case ZenmevelSerializationMode.CharArray:
                    char[] newCharBuf = new char[NewSize];
                    // All old slots are copied, not just the used ones, so bits already filled in
                    // the partly written byte of the bit-packed mode are kept.
                    for( int i = 0; i < charBuffer.Length; i++ )
                        newCharBuf[i] = charBuffer[i];
                    charBuffer = newCharBuf;
                    break;
                case ZenmevelSerializationMode.ByteArray:
                case ZenmevelSerializationMode.PrivivoBinaryByteArray:
                    byte[] newByteBuf = new byte[NewSize];
                    for( int i = 0; i < byteBuffer.Length; i++ )
                        newByteBuf[i] = byteBuffer[i];
                    byteBuffer = newByteBuf;
                    break;
            }
        }

        public override string ToString()
        {
            switch( Mode )
            {
                case ZenmevelSerializationMode.CharArray:
                    // Only the occupied part of the buffer is returned; anything left over from
                    // before a Clear is not included.
                    return new string( charBuffer, 0, indexOfNextCharacterOrByte );
                case ZenmevelSerializationMode.ByteArray:
                case ZenmevelSerializationMode.PrivivoBinaryByteArray:
                    throw new Exception( "Tried to call ToString() on ZenmevelSerializationBuffer of mode " + Mode + ", which will sometimes have magical failures in unicode.  Call WriteToStream() instead." );
            }
            //shouldn't ever happen
            return null;
        }

        public void WriteToStream( string Filename )
        {
            // FileMode.Create truncates any existing file with this name.
            using( FileStream fs = new FileStream( Filename, FileMode.Create, FileAccess.Write ) )
            {
                using( BinaryWriter bw = new BinaryWriter( fs ) )
                {
                    WriteToStream( bw );
                }
            }
        }
        public void WriteToStream( BinaryWriter ByteWriter )
        {
            switch( Mode )
            {
                case ZenmevelSerializationMode.CharArray:
                    throw new Exception( "Tried to call WriteToStream() on ZenmevelSerializationBuffer of mode " + Mode + ", which is not supported functionality.  Call ToString() instead." );
                case ZenmevelSerializationMode.ByteArray:
                case ZenmevelSerializationMode.PrivivoBinaryByteArray:
                    // In the bit-packed mode this includes the partly filled last byte.
                    ByteWriter.Write( byteBuffer, 0, GetInternalOccupiedBytes() ); //this has to be an INT for this to be the proper overload
                    break;
            }
        }
        /// <summary>
        /// Only the write position is reset, and the storage is not zeroed. The buffer keeps its
        /// grown capacity, and later writes overwrite the old contents.
        /// </summary>
        public void Clear( bool IsNetworkInsteadOfDisk, ShouldWriteToSerializationTester ShouldWrite )
        {
            indexOfNextCharacterOrByte = 0;
            currentBitOffset = 0;
            this.IsNetworkInsteadOfDisk = IsNetworkInsteadOfDisk;

            if( ShouldWrite == ShouldWriteToSerializationTester.Yes )
                CheckSerializationTester();
        }
        public bool GetIsEmpty()
        {
            return ( indexOfNextCharacterOrByte == 0 && currentBitOffset == 0 );
        }
        public int GetInternalOccupiedBytes()
        {
            switch( Mode )
            {
                case ZenmevelSerializationMode.CharArray:
                    return indexOfNextCharacterOrByte * BYTES_PER_CHAR;
                case ZenmevelSerializationMode.ByteArray:
                    return indexOfNextCharacterOrByte;
                case ZenmevelSerializationMode.PrivivoBinaryByteArray:
                    // A partly filled byte counts as one whole byte.
                    return indexOfNextCharacterOrByte + ( currentBitOffset > 0 ? 1 : 0 );
            }
            return 0;
        }

        /// <summary>
        /// This returns the live storage array, including slots that hold no data yet; later writes
        /// and resizes change it or replace it.
        /// </summary>
        public byte[] DebugOnly_GetInternalBuffer_BinaryOnly()
        {
            return byteBuffer;
        }

        public static ZenmevelSerializationBuffer AcquireTemporaryCharBuffer( bool IsNetworkInsteadOfDisk )
        {
            // A second acquire both releases the buffer and throws, so the caller that should have
            // released it leaves the buffer free for the next user.
            if( !TemporaryCharBufferIsAvailable )
            {
                ReleaseTemporaryCharBuffer(); //for the next guy
                throw new Exception( "ZenmevelSerializationBuffer.AcquireTemporaryCharBuffer() called twice since last call to ReleaseTemporaryCharBuffer (if any)! Calling code needs to use a different instance." );
            }
            TemporaryCharBufferIsAvailable = false; //so we can't get confused about lifespan
            // The flag is set on every acquire, because release resets it to false.
            TemporaryCharBuffer.IsNetworkInsteadOfDisk = IsNetworkInsteadOfDisk;
            return TemporaryCharBuffer;
        }
        public static void ReleaseTemporaryCharBuffer()
        {
            if( TemporaryCharBufferIsAvailable )
                throw new Exception( "ZenmevelSerializationBuffer.ReleaseTemporaryCharBuffer() called twice since last call to AcquireTemporaryCharBuffer (or called before AcquireTemporaryCharBuffer was ever called)!" );
            TemporaryCharBufferIsAvailable = true;
            // Clear passes No, so releasing never touches the tester log.
            TemporaryCharBuffer.Clear( false, ShouldWriteToSerializationTester.No );
        }

        public static ZenmevelSerializationBuffer AcquireTemporaryByteBuffer( bool IsNetworkInsteadOfDisk )
        {
            if( !TemporaryByteBufferIsAvailable )
            {
                ReleaseTemporaryByteBuffer(); //for the next guy
                throw new Exception( "ZenmevelSerializationBuffer.AcquireTemporaryByteBuffer() called twice since last call to ReleaseTemporaryByteBuffer (if any)! Calling code needs to use a different instance." );
            }
            TemporaryByteBufferIsAvailable = false; //so we can't get confused about lifespan
            TemporaryByteBuffer.IsNetworkInsteadOfDisk = IsNetworkInsteadOfDisk;
            return TemporaryByteBuffer;
        }
        public static void ReleaseTemporaryByteBuffer()
        {
            if( TemporaryByteBufferIsAvailable )
                throw new Exception( "ZenmevelSerializationBuffer.ReleaseTemporaryByteBuffer() called twice since last call to AcquireTemporaryByteBuffer (or called before AcquireTemporaryByteBuffer was ever called)!" );
            TemporaryByteBufferIsAvailable = true;
            TemporaryByteBuffer.Clear( false, ShouldWriteToSerializationTester.No );
        }
    }
}
