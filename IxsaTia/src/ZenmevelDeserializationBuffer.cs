using System;
using System.Collections.Generic;

namespace IxsaTia
{
    /// <summary>
    /// Reads back what ZenmevelSerializationBuffer writes, in the same three modes and with the
    /// same EncodeTyping choice; both must match the writer's, and the reads must come in the
    /// order of the writes, since the data holds no field names.
    /// 
    /// The char mode reads a string (what the writer's ToString gives); the two byte modes read
    /// the bytes the writer holds. Reading past the end of the data, a missing delimiter or, with
    /// EncodeTyping, a type tag other than the one the read expects all throw, and callers catch
    /// that around a whole object (PlayerProfile.LoadFromDisk, WorldSetup's map config).
    /// 
    /// In char mode an empty field means zero, false or an empty string, because the writer
    /// writes nothing for those; so an empty string reads as all zeros, and a read never returns
    /// a null string.
    /// </summary>
    public class ZenmevelDeserializationBuffer
    {
        /// <summary>
        /// Fixed at construction, like the writer's; only the source matching it is ever set.
        /// </summary>
        public readonly ZenmevelSerializationMode Mode;
        public readonly bool EncodeTyping;
        public bool IsNetworkInsteadOfDisk;
        /// <summary>
        /// The version of the program that wrote the data, so callers can pick the layout they
        /// read. It may be null when the data carries its own version (as a profile does).
        /// </summary>
        public GameVersion FromGameVersion;
        private string charSource = string.Empty;
        private byte[] byteSource = new byte[0];
        /// <summary>
        /// In char mode this counts chars read; in both byte modes it counts bytes, and in the
        /// bit-packed mode it points at the byte currently being read bit by bit.
        /// </summary>
        private int indexOfNextCharacterOrByte = 0;
        /// <summary>
        /// Only used by the bit-packed mode: the next bit to read inside the byte at
        /// indexOfNextCharacterOrByte, lowest first, as the writer fills them.
        /// </summary>
        private int currentBitOffset = 0;
        private const int BITS_PER_BYTE = 8;
        private const int BYTES_PER_CHAR = 2;
        private const int BYTES_PER_INT32 = 4;
        private const int BYTES_PER_INT64 = 8;

        /// <summary>
        /// The reading side of ZenmevelSerializationBuffer's temporary char buffer: char mode with
        /// typing, one holder at a time.
        /// </summary>
        private static readonly ZenmevelDeserializationBuffer TemporaryCharBuffer
            = new ZenmevelDeserializationBuffer( ZenmevelSerializationMode.CharArray, true );
        private static bool TemporaryCharBufferIsAvailable = true;

        /// <summary>
        /// Starts empty; hand it data with ClearAndSwitchTo.
        /// </summary>
        public ZenmevelDeserializationBuffer( ZenmevelSerializationMode Mode, bool EncodeTyping )
        {
            this.Mode = Mode;
            this.EncodeTyping = EncodeTyping;
        }

        /// <summary>
        /// Char mode only: Data is the text the writer's ToString gave.
        /// </summary>
        public ZenmevelDeserializationBuffer( string Data, ZenmevelSerializationMode Mode, bool EncodeTyping, bool IsNetworkInsteadOfDisk, GameVersion FromGameVersion )
            : this( Mode, EncodeTyping )
        {
            ClearAndSwitchTo( Data, IsNetworkInsteadOfDisk, FromGameVersion, ShouldWriteToSerializationTester.No );
        }

        /// <summary>
        /// Char mode only. Starts reading Data from its beginning. ShouldWrite is taken to match
        /// the writer's Clear; the serialization tester only logs writes, so it changes nothing
        /// here.
        /// </summary>
        public void ClearAndSwitchTo( string Data, bool IsNetworkInsteadOfDisk, GameVersion FromGameVersion, ShouldWriteToSerializationTester ShouldWrite )
        {
            if( Mode != ZenmevelSerializationMode.CharArray )
                throw new Exception( "Tried to read a string with a ZenmevelDeserializationBuffer of mode " + Mode + ", which reads bytes.  Pass the bytes instead." );
            charSource = Data;
            SwitchCommon( IsNetworkInsteadOfDisk, FromGameVersion );
        }

        /// <summary>
        /// Byte modes only. Starts reading Data from its beginning: the bytes of
        /// ZenmevelSerializationBuffer.WriteToStream, or in the bit-packed mode the first
        /// GetInternalOccupiedBytes of its internal buffer.
        /// </summary>
        public void ClearAndSwitchTo( byte[] Data, bool IsNetworkInsteadOfDisk, GameVersion FromGameVersion, ShouldWriteToSerializationTester ShouldWrite )
        {
            if( Mode == ZenmevelSerializationMode.CharArray )
                throw new Exception( "Tried to read bytes with a ZenmevelDeserializationBuffer of mode " + Mode + ", which reads a string.  Pass the string instead." );
            byteSource = Data;
            SwitchCommon( IsNetworkInsteadOfDisk, FromGameVersion );
        }

        private void SwitchCommon( bool IsNetworkInsteadOfDisk, GameVersion FromGameVersion )
        {
            indexOfNextCharacterOrByte = 0;
            currentBitOffset = 0;
            this.IsNetworkInsteadOfDisk = IsNetworkInsteadOfDisk;
            this.FromGameVersion = FromGameVersion;
        }

        #region Public reads
        public int ReadInt32()
        {
            ReadDelimiterIfNeeded();
            return InternalReadInt32();
        }

        public long ReadInt64()
        {
            ReadDelimiterIfNeeded();
            return InternalReadInt64();
        }

        public bool ReadBool()
        {
            ReadDelimiterIfNeeded();
            return InternalReadBool();
        }

        /// <summary>
        /// Never null: the writer stores null and empty alike, and both read as string.Empty.
        /// </summary>
        public string ReadString()
        {
            ReadDelimiterIfNeeded();
            return InternalReadString();
        }

        /// <summary>
        /// The writer stores an FInt as its raw value in an Int64 field.
        /// </summary>
        public FInt ReadFInt()
        {
            ReadDelimiterIfNeeded();
            return FInt.FromRaw( InternalReadInt64() );
        }

        /// <summary>
        /// The writer turns a float into an FInt first and stores its raw value in an Int64 field
        /// (not a Float one), so only three decimal places come back.
        /// </summary>
        public float ReadFloat()
        {
            ReadDelimiterIfNeeded();
            return FInt.FromRaw( InternalReadInt64() ).ToFloatNonSim();
        }

        public void Fill( ref int Item )
        {
            Item = ReadInt32();
        }

        public void Fill( out string Item )
        {
            Item = ReadString();
        }

        /// <summary>
        /// Reads what the writer's AddItem(List) wrote: the count, then each item through its own
        /// DeserializeFrom. The list is emptied first, so it ends up holding just what was written.
        /// </summary>
        public void FillList<T>( List<T> Items )
            where T : IZenmevelSerializable, new()
        {
            int count = ReadInt32();
            Items.Clear();
            for( int i = 0; i < count; i++ )
            {
                T item = new T();
                item.DeserializeFrom( this );
                Items.Add( item );
            }
        }
        #endregion

        #region Internal reads, mirroring the writer's InternalAdd
        /// <summary>
        /// Mirrors CheckForAddingDelimiter: in char mode every item but the first is preceded by
        /// a comma, and "first" means nothing has been consumed yet, just as the writer tests
        /// whether anything has been written.
        /// </summary>
        private void ReadDelimiterIfNeeded()
        {
            if( Mode != ZenmevelSerializationMode.CharArray || indexOfNextCharacterOrByte <= 0 )
                return;
            if( indexOfNextCharacterOrByte >= charSource.Length )
                ThrowPastEnd();
            if( charSource[indexOfNextCharacterOrByte] != ',' )
                throw new Exception( "ZenmevelDeserializationBuffer expected ',' at position " + indexOfNextCharacterOrByte + " but found '" + charSource[indexOfNextCharacterOrByte] + "'; the reads do not match the writes." );
            indexOfNextCharacterOrByte++;
        }

        /// <summary>
        /// Char mode: true when the current field holds nothing, which the writer does for zero,
        /// false and empty strings (tag included).
        /// </summary>
        private bool GetIsCharFieldEmpty()
        {
            return indexOfNextCharacterOrByte >= charSource.Length || charSource[indexOfNextCharacterOrByte] == ',';
        }

        private void ReadTypeMarker( ZenmevelSerializationFieldType Expected )
        {
            if( !EncodeTyping )
                return;

            switch( Mode )
            {
                case ZenmevelSerializationMode.CharArray:
                    {
                        char expectedChar;
                        switch( Expected )
                        {
                            case ZenmevelSerializationFieldType.Bool: expectedChar = 'b'; break;
                            case ZenmevelSerializationFieldType.Char: expectedChar = 'c'; break;
                            case ZenmevelSerializationFieldType.Float: expectedChar = 'f'; break;
                            case ZenmevelSerializationFieldType.Int32: expectedChar = 'i'; break;
                            case ZenmevelSerializationFieldType.Int64: expectedChar = 'I'; break;
                            case ZenmevelSerializationFieldType.String: expectedChar = 's'; break;
                            default: return;
                        }
                        if( indexOfNextCharacterOrByte >= charSource.Length )
                            ThrowPastEnd();
                        char found = charSource[indexOfNextCharacterOrByte++];
                        if( found != expectedChar )
                            ThrowTypeMismatch( Expected, "'" + found + "'" );
                    }
                    break;
                case ZenmevelSerializationMode.ByteArray:
                    {
                        byte found = ReadByte();
                        if( found != (byte)Expected )
                            ThrowTypeMismatch( Expected, found.ToString() );
                    }
                    break;
                case ZenmevelSerializationMode.PrivivoBinaryByteArray:
                    {
                        long found = ReadBits();
                        if( found != (long)Expected )
                            ThrowTypeMismatch( Expected, found.ToString() );
                    }
                    break;
            }
        }

        private int InternalReadInt32()
        {
            switch( Mode )
            {
                case ZenmevelSerializationMode.CharArray:
                    {
                        if( GetIsCharFieldEmpty() )
                            return 0;
                        ReadTypeMarker( ZenmevelSerializationFieldType.Int32 );
                        bool isNegative;
                        int digitCount;
                        long magnitude = ReadCharDigits( out isNegative, out digitCount );
                        if( digitCount == 0 )
                            ThrowMalformed( "Int32" );
                        if( !isNegative )
                            return (int)magnitude;
                        //the writer cannot negate int.MinValue and writes it as "-0"; a real zero is written as nothing
                        if( magnitude == 0 )
                            return int.MinValue;
                        return (int)-magnitude;
                    }
                case ZenmevelSerializationMode.ByteArray:
                    ReadTypeMarker( ZenmevelSerializationFieldType.Int32 );
                    return (int)ReadBigEndian( BYTES_PER_INT32 );
                case ZenmevelSerializationMode.PrivivoBinaryByteArray:
                    ReadTypeMarker( ZenmevelSerializationFieldType.Int32 );
                    return (int)ReadBits();
            }
            return 0;
        }

        private long InternalReadInt64()
        {
            switch( Mode )
            {
                case ZenmevelSerializationMode.CharArray:
                    {
                        if( GetIsCharFieldEmpty() )
                            return 0;
                        ReadTypeMarker( ZenmevelSerializationFieldType.Int64 );
                        bool isNegative;
                        int digitCount;
                        long magnitude = ReadCharDigits( out isNegative, out digitCount );
                        if( isNegative )
                        {
                            //the writer cannot negate long.MinValue and writes it as a bare "-"
                            if( digitCount == 0 )
                                return long.MinValue;
                            return -magnitude;
                        }
                        if( digitCount == 0 )
                            ThrowMalformed( "Int64" );
                        return magnitude;
                    }
                case ZenmevelSerializationMode.ByteArray:
                    ReadTypeMarker( ZenmevelSerializationFieldType.Int64 );
                    return ReadBigEndian( BYTES_PER_INT64 );
                case ZenmevelSerializationMode.PrivivoBinaryByteArray:
                    ReadTypeMarker( ZenmevelSerializationFieldType.Int64 );
                    return ReadBits();
            }
            return 0;
        }

        private bool InternalReadBool()
        {
            switch( Mode )
            {
                case ZenmevelSerializationMode.CharArray:
                    if( GetIsCharFieldEmpty() )
                        return false;
                    ReadTypeMarker( ZenmevelSerializationFieldType.Bool );
                    if( indexOfNextCharacterOrByte >= charSource.Length )
                        ThrowPastEnd();
                    return charSource[indexOfNextCharacterOrByte++] == '1';
                case ZenmevelSerializationMode.ByteArray:
                    ReadTypeMarker( ZenmevelSerializationFieldType.Bool );
                    return ReadByte() != 0;
                case ZenmevelSerializationMode.PrivivoBinaryByteArray:
                    ReadTypeMarker( ZenmevelSerializationFieldType.Bool );
                    return ReadBit();
            }
            return false;
        }

        /// <summary>
        /// The writer's layout is: String tag, then the length as a full Int32 item (its own tag
        /// included), then in char mode a comma, then the characters with no tags.
        /// </summary>
        private string InternalReadString()
        {
            if( Mode == ZenmevelSerializationMode.CharArray && GetIsCharFieldEmpty() )
                return string.Empty;
            ReadTypeMarker( ZenmevelSerializationFieldType.String );
            int length = InternalReadInt32();
            if( length <= 0 )
                return string.Empty;
            ReadDelimiterIfNeeded();
            return ReadRawChars( length );
        }

        private string ReadRawChars( int Length )
        {
            switch( Mode )
            {
                case ZenmevelSerializationMode.CharArray:
                    {
                        if( indexOfNextCharacterOrByte + Length > charSource.Length )
                            ThrowPastEnd();
                        string result = charSource.Substring( indexOfNextCharacterOrByte, Length );
                        indexOfNextCharacterOrByte += Length;
                        return result;
                    }
                case ZenmevelSerializationMode.ByteArray:
                    {
                        char[] chars = new char[Length];
                        for( int i = 0; i < Length; i++ )
                            chars[i] = (char)ReadBigEndian( BYTES_PER_CHAR );
                        return new string( chars );
                    }
                case ZenmevelSerializationMode.PrivivoBinaryByteArray:
                    {
                        char[] chars = new char[Length];
                        for( int i = 0; i < Length; i++ )
                            chars[i] = (char)ReadBits();
                        return new string( chars );
                    }
            }
            return string.Empty;
        }

        /// <summary>
        /// Char mode: an optional '-', then decimal digits up to the next comma or the end.
        /// </summary>
        private long ReadCharDigits( out bool IsNegative, out int DigitCount )
        {
            IsNegative = false;
            DigitCount = 0;
            if( indexOfNextCharacterOrByte < charSource.Length && charSource[indexOfNextCharacterOrByte] == '-' )
            {
                IsNegative = true;
                indexOfNextCharacterOrByte++;
            }
            long magnitude = 0;
            while( indexOfNextCharacterOrByte < charSource.Length && charSource[indexOfNextCharacterOrByte] != ',' )
            {
                char digit = charSource[indexOfNextCharacterOrByte];
                if( digit < '0' || digit > '9' )
                    throw new Exception( "ZenmevelDeserializationBuffer found '" + digit + "' at position " + indexOfNextCharacterOrByte + " inside a number; the reads do not match the writes." );
                magnitude = magnitude * 10 + ( digit - '0' );
                indexOfNextCharacterOrByte++;
                DigitCount++;
            }
            return magnitude;
        }

        private byte ReadByte()
        {
            if( indexOfNextCharacterOrByte >= byteSource.Length )
                ThrowPastEnd();
            return byteSource[indexOfNextCharacterOrByte++];
        }

        /// <summary>
        /// ByteArray mode: the writer puts the most significant byte first.
        /// </summary>
        private long ReadBigEndian( int ByteCount )
        {
            if( indexOfNextCharacterOrByte + ByteCount > byteSource.Length )
                ThrowPastEnd();
            long result = 0;
            for( int i = 0; i < ByteCount; i++ )
                result = ( result << BITS_PER_BYTE ) | byteSource[indexOfNextCharacterOrByte++];
            if( ByteCount == BYTES_PER_INT32 )
                return (int)result; //restores the sign of a negative Int32
            return result;
        }

        private bool ReadBit()
        {
            if( indexOfNextCharacterOrByte >= byteSource.Length )
                ThrowPastEnd();
            bool result = ( byteSource[indexOfNextCharacterOrByte] & ( 1 << currentBitOffset ) ) != 0;
            currentBitOffset++;
            if( currentBitOffset >= BITS_PER_BYTE )
            {
                indexOfNextCharacterOrByte++;
                currentBitOffset = 0;
            }
            return result;
        }

        /// <summary>
        /// Mirrors WriteBits: a 0 bit for zero; otherwise a 1 bit, a sign bit (1 for negative), a
        /// 7-bit length n lowest bit first, then the n low bits of the absolute value lowest
        /// first. long.MinValue comes back as itself, since its 64 bits negate to themselves.
        /// </summary>
        private long ReadBits()
        {
            if( !ReadBit() )
                return 0;
            bool isNegative = ReadBit();
            int topBit = 0;
            for( int i = 0; i < 7; i++ )
                if( ReadBit() )
                    topBit |= 1 << i;
            long magnitude = 0;
            for( int i = 0; i < topBit; i++ )
                if( ReadBit() )
                    magnitude |= ( (long)1 ) << i;
            return isNegative ? -magnitude : magnitude;
        }

        private void ThrowPastEnd()
        {
            throw new Exception( "ZenmevelDeserializationBuffer of mode " + Mode + " tried to read past the end of its data (at position " + indexOfNextCharacterOrByte + "); the reads do not match the writes, or the data was cut short." );
        }

        private void ThrowTypeMismatch( ZenmevelSerializationFieldType Expected, string Found )
        {
            throw new Exception( "ZenmevelDeserializationBuffer of mode " + Mode + " expected a " + Expected + " type tag but found " + Found + " (before position " + indexOfNextCharacterOrByte + "); the reads do not match the writes." );
        }

        private void ThrowMalformed( string What )
        {
            throw new Exception( "ZenmevelDeserializationBuffer found a " + What + " with no digits before position " + indexOfNextCharacterOrByte + "; the reads do not match the writes." );
        }
        #endregion

        #region Temporary buffer
        /// <summary>
        /// Hands out the shared char-mode reader, ready for ClearAndSwitchTo; it throws if it is
        /// already out, after freeing it for the next caller, as the writer's does.
        /// </summary>
        public static ZenmevelDeserializationBuffer AcquireTemporaryCharBuffer( bool IsNetworkInsteadOfDisk, GameVersion FromGameVersion )
        {
            if( !TemporaryCharBufferIsAvailable )
            {
                ReleaseTemporaryCharBuffer(); //for the next guy
                throw new Exception( "ZenmevelDeserializationBuffer.AcquireTemporaryCharBuffer() called twice since last call to ReleaseTemporaryCharBuffer (if any)! Calling code needs to use a different instance." );
            }
            TemporaryCharBufferIsAvailable = false;
            TemporaryCharBuffer.ClearAndSwitchTo( string.Empty, IsNetworkInsteadOfDisk, FromGameVersion, ShouldWriteToSerializationTester.No );
            return TemporaryCharBuffer;
        }

        public static void ReleaseTemporaryCharBuffer()
        {
            if( TemporaryCharBufferIsAvailable )
                throw new Exception( "ZenmevelDeserializationBuffer.ReleaseTemporaryCharBuffer() called twice since last call to AcquireTemporaryCharBuffer (or called before AcquireTemporaryCharBuffer was ever called)!" );
            TemporaryCharBufferIsAvailable = true;
            TemporaryCharBuffer.ClearAndSwitchTo( string.Empty, false, null, ShouldWriteToSerializationTester.No );
        }
        #endregion
    }
}
