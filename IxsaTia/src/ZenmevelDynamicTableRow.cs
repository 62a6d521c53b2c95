/*
 * One row of a dynamic table, holding its names, flags and raw XML element. A private
 * CustomDataLookup holds the row's typed custom attribute values by namespace and is reached
 * through the accessors at the bottom.
 */
using System.Collections.Generic;

namespace IxsaTia
{
    public class ZenmevelDynamicTableRow
    {
        private readonly CustomDataLookup CustomData = new CustomDataLookup();
        public int RowIndex;
        public string InternalName = string.Empty;
        public string DisplayName = string.Empty;
        public bool HasReadData;
        public bool IsDefault;
        public bool IsHidden;
        public Expansion ForExpansion;
        public float SortOrder = -1f;

        public ZenmevelXMLElement RawElement;

        public ZenmevelDynamicTableRow CopiedFrom;
        public bool WasCopiedViaDeprecation;

        public ZenmevelDynamicTableRow()
        {

        }

        public void SetName( string Name )
        {
            // Once a name is set, later calls are ignored, so the first name given to the row
            // stays.
            if ( !ZenmevelStrings.IsEmpty( InternalName ) )
                return; //we never want to set a name over the one that things were found with
            InternalName = Name;
        }

        public bool Matches( string InternalName )
        {
            return ZenmevelStrings.Equals( this.InternalName, InternalName );
        }
        public virtual string GetDisplayName()
        {
            if ( DisplayName.Length > 0 )
                return DisplayName;
            return InternalName;
        }

        public virtual string GetTooltipString()
        {
            return string.Empty;
        }

        public virtual void AddToChildXMLNodesNotToCopy( List<string > childTypesToNotCopy )
        {
            
        }
        public virtual void AddToChildXMLAttributesNotToCopy( List<string > childAttributesToNotCopy )
        {
            
        }

        /// <summary>
        /// Hands out the row's own lookup object, so parsing code can call ParseCustomDataIntoSet
        /// on it to fill this row's custom data.
        /// </summary>
        internal CustomDataLookup GetCustomDataLookup()
        {
            return CustomData;
        }

        /// <summary>
        /// Goes through GetCustomData_Slow, so asking about a namespace the row has no data for
        /// still creates and stores an empty set for it.
        /// </summary>
        public CustomDataSet GetCustomData_Slow( string Namespace )
        {
            return CustomData.GetCustomData_Slow( Namespace );
        }

        public string DebugCustomData_GetAllKeysInAllNamespaces()
        {
            return CustomData.Debug_GetAllKeysInAllNamespaces();
        }
    }
}
