namespace IxsaTia
{
    /// <summary>
    /// Text builder with two halves: the write half is filled during an update, and the read half
    /// keeps what the last update wrote. When an update writes exactly the same characters as the
    /// one before, the string handed out last time is handed out again, so text that rarely
    /// changes costs no new string each update.
    /// </summary>
    public class ZenmevelDoubleCharacterBuffer
    {
        private ZenmevelCharacterBuffer writeHalf = new ZenmevelCharacterBuffer();
        private ZenmevelCharacterBuffer readHalf = new ZenmevelCharacterBuffer();
        /// <summary>
        /// The string made from the read half; starts empty, matching the empty read half.
        /// </summary>
        private string readString = string.Empty;

        public ZenmevelDoubleCharacterBuffer Add( string Text )
        {
            writeHalf.Add( Text );
            return this;
        }
        /// <summary>
        /// Wraps the text in a rich-text colour tag, e.g. ("Hack", "8092ff") writes
        /// "&lt;color=#8092ff&gt;Hack&lt;/color&gt;". ColorHex has no leading '#'; an empty
        /// ColorHex writes the text alone, so no broken tag appears.
        /// </summary>
        public ZenmevelDoubleCharacterBuffer Add( string Text, string ColorHex )
        {
            if ( ColorHex.Length == 0 )
                return Add( Text );
            writeHalf.Add( "<color=#" ).Add( ColorHex ).Add( '>' ).Add( Text ).Add( "</color>" );
            return this;
        }

        /// <summary>
        /// Empties the write half, so writing starts from nothing even if the text written since
        /// the last GetStringAndResetForNextUpdate was never collected. Calling it twice is harmless.
        /// </summary>
        public void EnsureResetForNextUpdate()
        {
            writeHalf.Clear();
        }

        /// <summary>
        /// Returns what was written since the last reset, then swaps the halves so that text
        /// becomes the read half and the write half starts empty for the next update.
        /// </summary>
        public string GetStringAndResetForNextUpdate()
        {
            if ( !GetWriteHalfMatchesReadHalf() )
                readString = writeHalf.ToString();

            ZenmevelCharacterBuffer swap = readHalf;
            readHalf = writeHalf;
            writeHalf = swap;
            writeHalf.Clear();

            return readString;
        }

        private bool GetWriteHalfMatchesReadHalf()
        {
            int length = writeHalf.GetLength();
            if ( length != readHalf.GetLength() )
                return false;
            char[] written = writeHalf.GetInternalBuffer();
            char[] read = readHalf.GetInternalBuffer();
            for ( int i = 0; i < length; i++ )
            {
                if ( written[i] != read[i] )
                    return false;
            }
            return true;
        }
    }
}
