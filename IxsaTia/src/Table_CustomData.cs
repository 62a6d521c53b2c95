/*
 * Holds typed custom values read from a row's XML attributes, grouped by namespace.
 * ParseCustomDataIntoSet splits each custom attribute name into a type, a namespace and a key. It
 * then fetches or creates that namespace's CustomDataSet and stores the attribute's value under
 * the key in the set's lookup for that type. Readers later ask a CustomDataSet for a key through
 * the getter matching the type it was stored as. The debug methods walk every namespace and typed
 * lookup to dump keys and values into one string.
 */
using System.Text;

namespace IxsaTia
{
    internal class CustomDataLookup
    {
        public CustomDataLookup()
        {
        }

        private readonly ZenmevelSparseLookup<string, CustomDataSet> CustomData = new ZenmevelSparseLookup<string, CustomDataSet>();

        /// <summary>
        /// Returns the set for the namespace, creating and storing one the first time a namespace
        /// is asked for, so repeated calls with the same name return the same set.
        /// </summary>
        public CustomDataSet GetCustomData_Slow( string Namespace )
        {
            if ( CustomData[Namespace] == null )
                CustomData[Namespace] = new CustomDataSet( Namespace );
            return CustomData[Namespace];
        }

        public string Debug_GetAllKeysInAllNamespaces()
        {
            StringBuilder builder = new StringBuilder();
            // Output starts with the namespace count; each set then appends its own namespace
            // header and key=>value lines in lookup index order.
            int count = CustomData.GetPairCount();
            builder.Append( "Namespace Count:" + count );
            for( int i = 0; i < count; i++ )
            {
                CustomDataSet Set = CustomData.GetPairByIndex( i ).Value;
                Set.Debug_GetKeyList( builder );
            }
            return builder.ToString();
        }

        /// <summary> If we are using custom attributes, and they are parseable according to our rules, then we need to
        /// parse them and store the lookup information away as appropriate. This really only works for attributes typed
        /// inside the <Row> tag. Everything else does not properly conform to the custom data lookup rules.</summary>
        public void ParseCustomDataIntoSet(ZenmevelXMLElement rowNode)
        {
            System.Collections.Generic.List<string> customAttributesInNode = rowNode.GetCustomAttributeNames();
            if (customAttributesInNode != null)
            {
                //it is actually very simple to check for these as we iterate the big list. We only need to look for attributes with these prefixes:
                //Custom_bool_<table>_<internalname>_<identifier>_can contain more underscores in the identifier
                //Custom_int_<table>_<internalname>_<identifier>
                //Custom_float_<table>_<internalname>_<identifier>
                //Custom_string_<table>_<internalname>_<identifier>
                //Custom_FInt_<table>_<internalname>_<identifier>
                for (int i = 0; i < customAttributesInNode.Count; i++)
                {
                    string att = customAttributesInNode[i];
                    // Example: "Custom_int_Ships_hull_max" splits into Custom, int, Ships, hull,
                    // max, giving type "int", namespace "Ships" and key "hull_max". The first
                    // chunk is not checked.
                    string[] chunks = att.Split('_');
                    // Fewer than four chunks leaves no room for type, namespace and key, so the
                    // attribute is logged and skipped.
                    if (chunks.Length < 4)
                    {
                        ZenmevelXML.Log("improperly formatted custom attribute '" + att + "'");
                        continue;
                    }
                    string type = chunks[1];
                    string namespaceHere = chunks[2];
                    string internalName = chunks[3];
                    // Chunks past the fourth are rejoined with underscores, so the key may itself
                    // contain underscores while the namespace may not.
                    for (int i2 = 4; i2 < chunks.Length; i2++)
                        internalName += "_" + chunks[i2]; //these can have underscores inside them for identifiers
                    // The namespace set is fetched or created before the type is checked, so an
                    // attribute with an unrecognised type still creates an empty set for its
                    // namespace.
                    CustomDataSet dataSet = this.GetCustomData_Slow(namespaceHere);
                    // Type matching is case-sensitive, so "FInt" must be written exactly that way;
                    // any other type name matches no case and the attribute is dropped without a
                    // log.
                    switch (type)
                    {
                        case "bool":
                            dataSet.Set(internalName, rowNode.GetBool(att));
                            break;
                        case "int":
                            dataSet.Set(internalName, rowNode.GetInt32(att));
                            break;
                        case "float":
                            dataSet.Set(internalName, rowNode.GetFloat(att));
                            break;
                        case "FInt":
                            dataSet.Set(internalName, rowNode.GetFInt(att));
                            break;
                        case "string":
                            dataSet.Set(internalName, rowNode.GetString(att));
                            break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Stores values for one namespace in five separate lookups, one per value type, so the same
    /// key can hold a bool and an int at once without clashing.
    /// </summary>
    public class CustomDataSet
    {
        private string Namespace;
        public CustomDataSet( string Namespace )
        {
            this.Namespace = Namespace;
        }

        /// <summary>
        /// Each Set overload writes into one of these by key and the matching getter reads from the
        /// same one, so a value is only found through the getter of the type it was stored as.
        /// </summary>
        private readonly ZenmevelSparseLookup<string, bool> _DoNotReferenceDirectly_BoolSettings = new ZenmevelSparseLookup<string, bool>();
        private readonly ZenmevelSparseLookup<string, int> _DoNotReferenceDirectly_IntSettings = new ZenmevelSparseLookup<string, int>();
        private readonly ZenmevelSparseLookup<string, float> _DoNotReferenceDirectly_FloatSettings = new ZenmevelSparseLookup<string, float>();
        private readonly ZenmevelSparseLookup<string, FInt> _DoNotReferenceDirectly_FIntSettings = new ZenmevelSparseLookup<string, FInt>();
        private readonly ZenmevelSparseLookup<string, string> _DoNotReferenceDirectly_StringSettings = new ZenmevelSparseLookup<string, string>();

        /// <summary>
        /// Overload resolution on the value's static type picks which lookup receives the key.
        /// </summary>
        internal void Set( string Key, bool Value )
        {
            _DoNotReferenceDirectly_BoolSettings[Key] = Value;
        }
        internal void Set( string Key, int Value )
        {
            _DoNotReferenceDirectly_IntSettings[Key] = Value;
        }
        internal void Set( string Key, float Value )
        {
            _DoNotReferenceDirectly_FloatSettings[Key] = Value;
        }
        internal void Set( string Key, FInt Value )
        {
            _DoNotReferenceDirectly_FIntSettings[Key] = Value;
        }
        internal void Set( string Key, string Value )
        {
            _DoNotReferenceDirectly_StringSettings[Key] = Value;
        }
        public bool GetBool_Slow( string Key )
        {
            return _DoNotReferenceDirectly_BoolSettings[Key];
        }
        public int GetInt_Slow( string Key )
        {
            return _DoNotReferenceDirectly_IntSettings[Key];
        }
        public float GetFloat_Slow( string Key )
        {
            return _DoNotReferenceDirectly_FloatSettings[Key];
        }
        public FInt GetFInt_Slow( string Key )
        {
            return _DoNotReferenceDirectly_FIntSettings[Key];
        }
        public string GetString_Slow( string Key )
        {
            return _DoNotReferenceDirectly_StringSettings[Key];
        }

        /// <summary>
        /// Appends a namespace header, then the keys of the bool, int, float, FInt and string
        /// lookups in that order, with no marker telling which type a line came from.
        /// </summary>
        internal void Debug_GetKeyList( StringBuilder builder )
        {
            builder.Append( "\nKeys for namespace:" ).Append( Namespace );
            Helper_DebugGetKeyList( _DoNotReferenceDirectly_BoolSettings, builder );
            Helper_DebugGetKeyList( _DoNotReferenceDirectly_IntSettings, builder );
            Helper_DebugGetKeyList( _DoNotReferenceDirectly_FloatSettings, builder );
            Helper_DebugGetKeyList( _DoNotReferenceDirectly_FIntSettings, builder );
            Helper_DebugGetKeyList( _DoNotReferenceDirectly_StringSettings, builder );
        }

        private void Helper_DebugGetKeyList<T>( ZenmevelSparseLookup<string, T> lookup, StringBuilder builder )
        {
            int max = lookup.GetPairCount();
            for ( int i = 0; i < max; i++ )
            {
                ZenmevelSparseLookupPair<string, T> pair = lookup.GetPairByIndex( i );
                // Each pair becomes one line "key=>value", using StringBuilder.Append's text form
                // of the value.
                builder.Append( "\n" ).Append( pair.Key ).Append( "=>" ).Append( pair.Value );
            }
        }
    }
}
