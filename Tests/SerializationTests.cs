/*
 * Round-trip tests for the serializer. Each test fills a ZenmevelSerializationBuffer, turns it
 * into a ZenmevelDeserializationBuffer through ReaderFor, and asserts that reads in the same order
 * return the written values. AllModes and TypedModes supply the mode, and the typing flag where
 * the test takes one, to each theory. The last test instead drives the static temporary char
 * buffers and checks that their acquire and release calls pair up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using IxsaTia;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Writes with ZenmevelSerializationBuffer and reads back with ZenmevelDeserializationBuffer,
    /// in every mode, with and without type tags.
    /// </summary>
    public class SerializationTests
    {
        /// <summary>
        /// Yields six cases: each of the three modes once with EncodeTyping true and once with it
        /// false, in the parameter order Mode, EncodeTyping.
        /// </summary>
        public static IEnumerable<object[]> AllModes()
        {
            foreach( ZenmevelSerializationMode mode in new[] { ZenmevelSerializationMode.CharArray, ZenmevelSerializationMode.ByteArray, ZenmevelSerializationMode.PrivivoBinaryByteArray } )
            {
                yield return new object[] { mode, true };
                yield return new object[] { mode, false };
            }
        }

        /// <summary>
        /// Supplies only the mode; the test using it always builds its writer with typing on.
        /// </summary>
        public static IEnumerable<object[]> TypedModes()
        {
            yield return new object[] { ZenmevelSerializationMode.CharArray };
            yield return new object[] { ZenmevelSerializationMode.ByteArray };
            yield return new object[] { ZenmevelSerializationMode.PrivivoBinaryByteArray };
        }

        /// <summary>
        /// Char mode reads the writer's string; the byte modes read what WriteToStream writes.
        /// </summary>
        private static ZenmevelDeserializationBuffer ReaderFor( ZenmevelSerializationBuffer Writer )
        {
            // The reader takes the writer's own mode and typing flag, so both sides agree on the
            // format.
            ZenmevelDeserializationBuffer reader = new ZenmevelDeserializationBuffer( Writer.Mode, Writer.EncodeTyping );
            if( Writer.Mode == ZenmevelSerializationMode.CharArray )
            {
                // Both branches pass the same trailing arguments, so the two differ only in
                // whether the reader gets a string or a byte array.
                reader.ClearAndSwitchTo( Writer.ToString(), false, null, ShouldWriteToSerializationTester.No );
            }
            else
            {
                // MemoryStream.ToArray returns the whole contents whatever the stream position, so
                // the bytes need no rewinding before they are handed over.
                MemoryStream stream = new MemoryStream();
                Writer.WriteToStream( new BinaryWriter( stream ) );
                reader.ClearAndSwitchTo( stream.ToArray(), false, null, ShouldWriteToSerializationTester.No );
            }
            return reader;
        }

        [Theory]
        [MemberData( nameof( AllModes ) )]
        public void EveryKindOfValueComesBackAsWritten( ZenmevelSerializationMode Mode, bool EncodeTyping )
        {
            ZenmevelSerializationBuffer writer = new ZenmevelSerializationBuffer( Mode, EncodeTyping, false );
            writer.AddItem( 7 );
            writer.AddItem( -42 );
            writer.AddItem( 0 );
            writer.AddItem( int.MaxValue );
            writer.AddItem( int.MinValue );
            writer.AddItem( 1234567890123L );
            writer.AddItem( -5L );
            writer.AddItem( long.MaxValue );
            writer.AddItem( long.MinValue );
            writer.AddItem( "hello" );
            writer.AddItem( "a,b" );
            writer.AddItem( "\u00fc\u4e2d" );
            // A null string is written here, and the read at 95 expects string.Empty back, not
            // null.
            writer.AddItem( (string)null );
            writer.AddItem( true );
            // The reads expect raw values 1500 and -2250, so the negative whole part -2 with
            // fraction part 250 comes back as -2250 and not -1750.
            writer.AddItem( FInt.FromParts( 1, 500 ) );
            writer.AddItem( FInt.FromParts( -2, 250 ) );
            writer.AddItem( 1.25f );
            writer.AddItem( -0.5f );
            writer.AddItem( 99 );
            //zero values last: in char mode they are empty fields
            writer.AddItem( 0L );
            writer.AddItem( FInt.Zero );
            writer.AddItem( 0f );
            writer.AddItem( false );
            writer.AddItem( string.Empty );

            ZenmevelDeserializationBuffer reader = ReaderFor( writer );
            Assert.Equal( 7, reader.ReadInt32() );
            Assert.Equal( -42, reader.ReadInt32() );
            Assert.Equal( 0, reader.ReadInt32() );
            Assert.Equal( int.MaxValue, reader.ReadInt32() );
            Assert.Equal( int.MinValue, reader.ReadInt32() );
            Assert.Equal( 1234567890123L, reader.ReadInt64() );
            Assert.Equal( -5L, reader.ReadInt64() );
            Assert.Equal( long.MaxValue, reader.ReadInt64() );
            Assert.Equal( long.MinValue, reader.ReadInt64() );
            Assert.Equal( "hello", reader.ReadString() );
            Assert.Equal( "a,b", reader.ReadString() );
            Assert.Equal( "\u00fc\u4e2d", reader.ReadString() );
            Assert.Equal( string.Empty, reader.ReadString() );
            Assert.True( reader.ReadBool() );
            Assert.Equal( 1500L, reader.ReadFInt().RawValue );
            Assert.Equal( -2250L, reader.ReadFInt().RawValue );
            Assert.Equal( 1.25f, reader.ReadFloat() );
            Assert.Equal( -0.5f, reader.ReadFloat() );
            // The 99 sits between the non-zero values and the trailing zeros, so any misalignment
            // before it shows up as a wrong integer.
            Assert.Equal( 99, reader.ReadInt32() );
            Assert.Equal( 0L, reader.ReadInt64() );
            Assert.Equal( FInt.Zero, reader.ReadFInt() );
            Assert.Equal( 0f, reader.ReadFloat() );
            Assert.False( reader.ReadBool() );
            Assert.Equal( string.Empty, reader.ReadString() );
        }

        [Fact]
        public void BitPackedValuesEndingPastTheBuffersLastByteComeBackAsWritten()
        {
            //each value takes 41 bits, and the 100th starts in byte 507 of the first 512 and ends in byte 512
            ZenmevelSerializationBuffer writer = new ZenmevelSerializationBuffer( ZenmevelSerializationMode.PrivivoBinaryByteArray, false, false );
            // 200 values of 41 bits is 8200 bits, about 1025 bytes, so the writes run well past
            // the first 512-byte block.
            for( int i = 0; i < 200; i++ )
                writer.AddItem( int.MinValue );

            ZenmevelDeserializationBuffer reader = ReaderFor( writer );
            for( int i = 0; i < 200; i++ )
                Assert.Equal( int.MinValue, reader.ReadInt32() );
        }

        /// <summary>
        /// Reads its fields in the same order SerializeTo writes them, Number then Text; swapping
        /// either side would misread every later item.
        /// </summary>
        private class Entry : IZenmevelSerializable
        {
            public int Number;
            /// <summary>
            /// Starts as empty rather than null, matching what an empty written string reads back
            /// as.
            /// </summary>
            public string Text = string.Empty;

            public void SerializeTo( ZenmevelSerializationBuffer Buffer )
            {
                Buffer.AddItem( Number );
                Buffer.AddItem( Text );
            }

            public void DeserializeFrom( ZenmevelDeserializationBuffer Buffer )
            {
                Buffer.Fill( ref Number );
                Buffer.Fill( out Text );
            }
        }

        [Theory]
        [MemberData( nameof( AllModes ) )]
        public void FillListReplacesTheListWithTheWrittenItems( ZenmevelSerializationMode Mode, bool EncodeTyping )
        {
            ZenmevelSerializationBuffer writer = new ZenmevelSerializationBuffer( Mode, EncodeTyping, false );
            // The trailing 8 is read after FillList to prove the list read consumed exactly its
            // own items and left the stream aligned.
            writer.AddItem( new List<Entry> { new Entry { Number = 3, Text = "x" }, new Entry { Number = -1, Text = "" } } );
            writer.AddItem( 8 );

            // Seeded with one entry, Number 100; a final count of 2 rather than 3 shows that
            // FillList replaces the contents instead of appending.
            List<Entry> read = new List<Entry> { new Entry { Number = 100 } };
            ZenmevelDeserializationBuffer reader = ReaderFor( writer );
            reader.FillList( read );

            Assert.Equal( 2, read.Count );
            Assert.Equal( 3, read[0].Number );
            Assert.Equal( "x", read[0].Text );
            Assert.Equal( -1, read[1].Number );
            Assert.Equal( string.Empty, read[1].Text );
            Assert.Equal( 8, reader.ReadInt32() );
        }

        [Theory]
        [MemberData( nameof( TypedModes ) )]
        public void WithTypingAReadOfTheWrongTypeThrows( ZenmevelSerializationMode Mode )
        {
            // Typing is on and 5 is written as an Int32, so the Int64 and string reads below meet
            // a tag that does not match.
            ZenmevelSerializationBuffer writer = new ZenmevelSerializationBuffer( Mode, true, false );
            writer.AddItem( 5 );

            // Each assertion builds a fresh reader, so the first failed read cannot affect the
            // second. xUnit's Assert.Throws<Exception> passes only when the thrown type is exactly
            // Exception, not a subclass.
            Assert.Throws<Exception>( () => ReaderFor( writer ).ReadInt64() );
            Assert.Throws<Exception>( () => ReaderFor( writer ).ReadString() );
        }

        [Theory]
        [MemberData( nameof( AllModes ) )]
        public void ReadingPastTheEndThrows( ZenmevelSerializationMode Mode, bool EncodeTyping )
        {
            ZenmevelSerializationBuffer writer = new ZenmevelSerializationBuffer( Mode, EncodeTyping, false );
            writer.AddItem( 5 );
            ZenmevelDeserializationBuffer reader = ReaderFor( writer );
            // After the one written value has been read, any further read has nothing valid left
            // to return.
            Assert.Equal( 5, reader.ReadInt32() );

            //the bit-packed mode can only notice the end once the padding bits of its last byte are used up
            Assert.Throws<Exception>( () =>
            {
                // A throw on any of the 20 reads satisfies the assertion, which allows for modes
                // that fail on the first extra read.
                for( int i = 0; i < 20; i++ )
                    reader.ReadInt32();
            } );
        }

        [Fact]
        public void TheTemporaryCharBufferReadsTheTemporaryWritersTextAndIsHeldByOneCallerAtATime()
        {
            // The release sits in a finally block so the shared writer is freed even if a write
            // throws; otherwise later acquires would fail.
            ZenmevelSerializationBuffer writer = ZenmevelSerializationBuffer.AcquireTemporaryCharBuffer( false );
            string text;
            try
            {
                // AddItem returns the buffer, so calls can be chained.
                writer.AddItem( 12 ).AddItem( "name" ).AddItem( true );
                text = writer.ToString();
            }
            finally
            {
                ZenmevelSerializationBuffer.ReleaseTemporaryCharBuffer();
            }

            ZenmevelDeserializationBuffer reader = ZenmevelDeserializationBuffer.AcquireTemporaryCharBuffer( true, null );
            // The reader's current network flag and version are passed back in, instead of the
            // literal false and null that ReaderFor uses.
            reader.ClearAndSwitchTo( text, reader.IsNetworkInsteadOfDisk, reader.FromGameVersion, ShouldWriteToSerializationTester.No );
            Assert.Equal( 12, reader.ReadInt32() );
            Assert.Equal( "name", reader.ReadString() );
            Assert.True( reader.ReadBool() );

            //a second acquire while it is held throws and frees it for the next caller, as the writer's does
            Assert.Throws<Exception>( () => ZenmevelDeserializationBuffer.AcquireTemporaryCharBuffer( false, null ) );
            // Release throws here because the failed acquire above already freed the buffer.
            Assert.Throws<Exception>( () => ZenmevelDeserializationBuffer.ReleaseTemporaryCharBuffer() );
            // A fresh acquire now succeeds, and its release leaves the buffer free for other
            // tests.
            ZenmevelDeserializationBuffer.AcquireTemporaryCharBuffer( false, null );
            ZenmevelDeserializationBuffer.ReleaseTemporaryCharBuffer();
        }
    }
}
