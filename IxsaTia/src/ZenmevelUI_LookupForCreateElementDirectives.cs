/*
 * Maps directive identifiers to directives with two parallel arrays that share each index. Lookups
 * scan linearly and use Equals on the identifier. Add appends and doubles both arrays when they
 * are full. There is no removal, so a directive stays at its index for the life of the lookup, and
 * the index-based reads rely on that.
 */
namespace IxsaTia
{
    public class ZenmevelUI_LookupForCreateElementDirectives
    {
        /// <summary>
        /// Capacity goes 2, 4, 8 and so on. The third Add grows both arrays to 4 and copies 2
        /// entries.
        /// </summary>
        private int currentCapacity = STARTING_CAPACITY;
        private const int STARTING_CAPACITY = 2;

        private int currentCount;
        private ZenmevelUI_IdentifierForCreateElementDirective[]
            keyArray = new ZenmevelUI_IdentifierForCreateElementDirective[STARTING_CAPACITY];
        private ZenmevelUI_CreateElementDirective[] directiveArray = new ZenmevelUI_CreateElementDirective[STARTING_CAPACITY];

        public int Count => currentCount;

        /// <summary>
        /// Index is meant to be below Count. Slots from Count up to capacity hold null.
        /// </summary>
        public ZenmevelUI_CreateElementDirective this[int Index] => directiveArray[Index];

        /// <summary>
        /// The scan covers the whole key array, unused slots included. Those slots hold default
        /// identifiers, which fail the prefabName comparison when the searched key has a prefab
        /// name. It returns null when nothing matches.
        /// </summary>
        public ZenmevelUI_CreateElementDirective GetDirectiveByKey( ZenmevelUI_IdentifierForCreateElementDirective key )
        {
            for ( int i = 0; i < keyArray.Length; i++ )
            {
                ZenmevelUI_IdentifierForCreateElementDirective checkKey = keyArray[i];
                if ( !key.Equals( checkKey ) ) continue;
                return directiveArray[i];
            }

            return null;
        }

        /// <summary>
        /// Duplicates are not checked here. Callers look a key up first and add it only when the
        /// lookup returns null.
        /// </summary>
        public void Add( ZenmevelUI_IdentifierForCreateElementDirective key, ZenmevelUI_CreateElementDirective directive )
        {
            if ( currentCount == currentCapacity )
            { //then we need to make it 2x and transfer things over
                int newSize = currentCapacity << 1; //we want 2x the size every time
                ZenmevelUI_IdentifierForCreateElementDirective[]
                    newKeyArray = new ZenmevelUI_IdentifierForCreateElementDirective[newSize];
                ZenmevelUI_CreateElementDirective[] newDirectiveArray = new ZenmevelUI_CreateElementDirective[newSize];
                for ( int i = 0; i < currentCapacity; i++ )
                {
                    newKeyArray[i] = keyArray[i];
                    newDirectiveArray[i] = directiveArray[i];
                }

                keyArray = newKeyArray;
                directiveArray = newDirectiveArray;

                currentCapacity = newSize;
            }

            keyArray[currentCount] = key;
            directiveArray[currentCount] = directive;
            currentCount++;
        }
    }
}
