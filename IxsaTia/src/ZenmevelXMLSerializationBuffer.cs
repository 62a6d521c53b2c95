/*
 * Builds an XML document as text in a character buffer. StartNewFile resets the buffer and writes
 * the declaration and an unclosed root start tag. Each Add method then appends one name="value"
 * attribute of that root element. FinishCurrentFile closes the start tag and adds the end tag, so
 * fields must be added between those two calls. List methods join their items with commas into a
 * single attribute value.
 */
using System;
using System.Collections.Generic;

namespace IxsaTia
{
    /// <summary>
    /// Originally intended for general use, but turned out to be pretty unusable:
    /// 
    /// Huge memory allocations, because no serious XML parser in .NET works outside
    /// of the main thread.
    /// </summary>
    public class ZenmevelXMLSerializationBuffer
    {
        private readonly ZenmevelCharacterBuffer Buffer = new ZenmevelCharacterBuffer();
        /// <summary>
        /// Scratch buffer for the list methods, cleared at the start of each call before the joined
        /// value is copied into the main buffer.
        /// </summary>
        private ZenmevelCharacterBuffer tempBuffer = new ZenmevelCharacterBuffer();

        public void StartNewFile()
        {
            Buffer.Clear();
            Buffer.Add( "<?xml version=\"1.0\" encoding=\"utf-8\"?>" );
            Buffer.Add( Environment.NewLine ).Add( "<root" );
        }
        public void FinishCurrentFile()
        {
            Buffer.Add( Environment.NewLine ).Add( ">" );
            Buffer.Add( Environment.NewLine ).Add( "</root>" );
        }

        public override string ToString()
        {
            return Buffer.ToString();
        }

        public void Add( string FieldName, string Item )
        {
            Helper_AddField( Buffer, FieldName, Item );
        }
        public void Add( string FieldName, bool Item )
        {
            Helper_AddField( Buffer, FieldName, ( Item ? "true" : "false" ) );
        }
        public void Add( string FieldName, int Item )
        {
            Helper_AddField( Buffer, FieldName, Item.ToString() );
        }
        public void Add( string FieldName, long Item )
        {
            Helper_AddField( Buffer, FieldName, Item.ToString() );
        }
        public void Add( string FieldName, float Item )
        {
            // float.ToString() uses the current culture's number format.
            Helper_AddField( Buffer, FieldName, Item.ToString() );
        }
        public void Add<T>( string FieldName, T Item )
            where T : ZenmevelDynamicTableRow, new()
        {
            // A null row is written as "None"; otherwise its InternalName is written.
            Helper_AddField( Buffer, FieldName, Item == null ? "None" : Item.InternalName );
        }

        public void AddList<T>( string FieldName, List<T> Items )
            where T : ZenmevelDynamicTableRow, new()
        {
            tempBuffer.Clear();
            for( int i = 0; i < Items.Count; i++ )
            {
                T Item = Items[i];
                // A comma is inserted only once the scratch buffer holds text, so rows named A and
                // B give "A,B" and an empty list gives an empty value.
                if( !tempBuffer.GetIsEmpty() )
                    tempBuffer.Add( "," );
                tempBuffer.Add( Item.InternalName );
            }
            Helper_AddField( Buffer, FieldName, tempBuffer.ToString() );
        }

        public void AddEnum<T>( string FieldName, T Item )
        {
            // Writes the member's name, not its numeric value.
            string result = Enum.GetName( typeof( T ), Item );
            Helper_AddField( Buffer, FieldName, result );
        }

        public void AddEnumList<T>( string FieldName, List<T> Items )
        {
            tempBuffer.Clear();
            for( int i = 0; i < Items.Count; i++ )
            {
                T Item = Items[i];
                string result = Enum.GetName( typeof( T ), Item );

                if( !tempBuffer.GetIsEmpty() )
                    tempBuffer.Add( "," );
                tempBuffer.Add( result );
            }
            Helper_AddField( Buffer, FieldName, tempBuffer.ToString() );
        }

        /// <summary>
        /// Each field starts on a new line with a tab, so the attributes appear indented inside the
        /// root start tag.
        /// </summary>
        private static void Helper_AddField( ZenmevelCharacterBuffer Buffer, string fieldName, string fieldValue )
        {
            // The value is escaped so that quotes, '<' and '&' in it still produce valid XML.
            Buffer.Add( Environment.NewLine ).Add( "\t" ).Add( fieldName ).Add( "=\"" ).Add( System.Security.SecurityElement.Escape( fieldValue ) ).Add( "\"" );
        }
    }
}
