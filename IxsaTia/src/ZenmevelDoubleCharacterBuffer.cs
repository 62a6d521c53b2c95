namespace IxsaTia
{
    /// <summary>
    /// Text builder for text written anew each update. When an update writes exactly the same
    /// characters as the one before, the string handed out last time is handed out again, so text
    /// that rarely changes costs no new string each update.
    /// </summary>
    public class ZenmevelDoubleCharacterBuffer
    {
        private readonly ZenmevelCharacterBuffer buffer = new ZenmevelCharacterBuffer();
        /// <summary>
        /// The string handed out last; starts empty, as if an empty update came before.
        /// </summary>
        private string readString = string.Empty;

        public ZenmevelDoubleCharacterBuffer Add( string Text )
        {
            buffer.Add( Text );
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
            buffer.Add( "<color=#" ).Add( ColorHex ).Add( '>' ).Add( Text ).Add( "</color>" );
            return this;
        }

        /// <summary>
        /// Empties the buffer, so writing starts from nothing even if the text written since
        /// the last GetStringAndResetForNextUpdate was never collected. Calling it twice is harmless.
        /// </summary>
        public void EnsureResetForNextUpdate()
        {
            buffer.Clear();
        }

        /// <summary>
        /// Returns what was written since the last reset, then empties the buffer for the next
        /// update.
        /// </summary>
        public string GetStringAndResetForNextUpdate()
        {
            // Same length and same ending means the same text.
            if ( buffer.GetLength() != readString.Length || !buffer.EndsWith( readString ) )
                readString = buffer.ToString();
            buffer.Clear();
            return readString;
        }
    }
}
