/*
 * Wraps the TextMeshPro sub-texts of an element. Each SubText checks its inspector references and
 * creates a wrapper bound to the parent element, and SubTextGroup initializes an array of them in
 * order and gives checked indexed access.
 */
using UnityEngine;
using TMPro;

namespace IxsaTia
{
    [System.Serializable]
    public class SubText
    {
        public TextMeshProUGUI ReferenceText;
        public GameObject Obj;
        public string Tooltip = string.Empty;

        private bool hasLoggedNull = false;
        public ZenmevelUIWrapperedTMProText Text;
        /// <summary>
        /// Returns false when either reference is missing; hasLoggedNull makes repeated failed
        /// calls log only once.
        /// </summary>
        public bool Init( ZenmevelUI_Element Parent, int Index )
        {
            if ( ReferenceText == null )
            {
                if ( !hasLoggedNull )
                    ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Null Text! " + Parent.ElementName + " subText " + Index, Verbosity.DoNotShow );
                hasLoggedNull = true;
                return false;
            }
            if ( Obj == null )
            {
                if ( !hasLoggedNull )
                    ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Null Obj! " + Parent.ElementName + " subText " + Index, Verbosity.DoNotShow );
                hasLoggedNull = true;
                return false;
            }

            Text = ZenmevelUIWrapperedTMProText.Create( ReferenceText, Parent );


            return true;
        }
        public void SetupForPrefabOnly()
        {
        }
    }
    public class SubTextGroup
    {
        private SubText[] array;
        private ZenmevelUI_Element parent;

        public SubTextGroup( ZenmevelUI_Element Parent )
        {
            this.parent = Parent;
        }
        /// <summary>
        /// Stops at the first SubText that fails, leaving later ones without a Text wrapper. A null
        /// array passes Init, but the indexer and IndexOf read array.Length and so need an array.
        /// </summary>
        public bool Init( SubText[] Array )
        {
            this.array = Array;
            if ( array != null )
            {
                for ( int i = 0; i < array.Length; i++ )
                {
                    if ( !array[i].Init( parent, i ) )
                        return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Throws IndexOutOfRangeException with the element name, so a bad index points to its
        /// element.
        /// </summary>
        public SubText this[int index]
        {
            get
            {
                if ( index < 0 )
                    throw new System.IndexOutOfRangeException( "Index was less than zero: " + index + " on element: " + parent.ElementName );

                if ( index >= array.Length )
                    throw new System.IndexOutOfRangeException( "Index was " + index + ", but SubText array length is only " + array.Length + " on element: " + parent.ElementName );

                return array[index];
            }
        }
        /// <summary>
        /// Matches by reference and returns -1 when the SubText is not found.
        /// </summary>
        public int IndexOf( SubText text )
        {
            for ( int i = 0; i < array.Length; i++ )
                if ( text == array[i] )
                    return i;
            return -1;
        }
    }
}
