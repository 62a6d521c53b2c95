/*
 * Packs a string into a compact Base64 form and unpacks it again. Compress gzips the UTF-8 bytes
 * and puts the uncompressed byte count in front as a 4-byte integer. Decompress reads that count
 * first, so it knows how large an output buffer to allocate before inflating the rest.
 */
using System;
using System.IO;
using UnityEngine;
using System.IO.Compression;
using System.Text;

namespace IxsaTia
{
    public static class StringExtensions
    {
        public static string Compress( this string text )
        {
            byte[] buffer = Encoding.UTF8.GetBytes(text);
            var memoryStream = new MemoryStream();
            // Passing true leaves memoryStream open after the gzip stream is disposed. Disposing
            // it is what flushes the last compressed block and trailer, so the stream is read only
            // after this block ends.
            using ( var gZipStream = new GZipStream( memoryStream, CompressionMode.Compress, true ) )
            {
                gZipStream.Write( buffer, 0, buffer.Length );
            }

            // Rewinding is required because writing left the position at the end, where Read would
            // return nothing.
            memoryStream.Position = 0;

            var compressedData = new byte[memoryStream.Length];
            memoryStream.Read( compressedData, 0, compressedData.Length );

            var gZipBuffer = new byte[compressedData.Length + 4];
            Buffer.BlockCopy( compressedData, 0, gZipBuffer, 4, compressedData.Length );
            // The prefix counts bytes, not characters: "é" is one char but 2 UTF-8 bytes, so it
            // stores 2.
            Buffer.BlockCopy( BitConverter.GetBytes( buffer.Length ), 0, gZipBuffer, 0, 4 );
            return Convert.ToBase64String( gZipBuffer );
        }

        public static string Decompress( this string compressedText )
        {
            byte[] gZipBuffer = Convert.FromBase64String( compressedText );
            using ( var memoryStream = new MemoryStream() )
            {
                int dataLength = BitConverter.ToInt32(gZipBuffer, 0);
                memoryStream.Write( gZipBuffer, 4, gZipBuffer.Length - 4 );

                var buffer = new byte[dataLength];

                memoryStream.Position = 0;
                using ( var gZipStream = new GZipStream( memoryStream, CompressionMode.Decompress ) )
                {
                    int total = 0, read;
                    // Read may return fewer bytes than asked for. The loop continues until
                    // dataLength bytes arrive or the stream ends.
                    while ( total < buffer.Length && ( read = gZipStream.Read( buffer, total, buffer.Length - total ) ) > 0 )
                        total += read;
                }

                return Encoding.UTF8.GetString( buffer );
            }
        }
    }
}
