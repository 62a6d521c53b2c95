/*
 * A TextWriter that collects written text and forwards each completed line to the debug log. Each
 * line gets a "From NatUtility:" prefix and carries no stack trace.
 */
using System;
using System.IO;
using System.Text;
using System.IO.Compression;

namespace IxsaTia
{
    public class ZenmevelTextWriter : TextWriter
    {

        public override System.Text.Encoding Encoding
        {
            get { return System.Text.Encoding.UTF8; }
        }

        private readonly ZenmevelCharacterBuffer buffer = new ZenmevelCharacterBuffer();

        public override void Write( string value )
        {
            buffer.Add( value );
            CheckForEndOfLine();
        }

        /// <summary>
        /// The base TextWriter routes its other write overloads through Write(char) unless they are
        /// overridden, so they end up here.
        /// </summary>
        public override void Write( char value )
        {
            buffer.Add( value );
            CheckForEndOfLine();
        }

        private void CheckForEndOfLine()
        {
            // Text is forwarded only when the buffer ends with NewLine. A partial line stays
            // buffered until one does.
            if ( buffer.EndsWith( NewLine ) )
            {
                string toDisplay = "From NatUtility:" + buffer.ToString();
                ZenmevelDebugging.ZenmevelDebugLogSingleLine( toDisplay, Verbosity.DoNotShow );
                buffer.Clear();
            }
        }
    }

}
