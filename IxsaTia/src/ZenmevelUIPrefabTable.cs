/*
 * Loads UI prefab rows. For each row it reads the prefab's bundle location, an optional child
 * prefab location and flags, and loads the prefab GameObject from its bundle. Unless the row is
 * flagged unusual, it moves the prefab's RectTransform to the origin and wires its
 * ZenmevelUI_Element, including the child prefab's element when one is declared, before calling
 * SetupForPrefabOnly. Failures at each stage are logged as errors with the row's XML, and loading
 * continues. Every row is registered in PrefabObjectsByName by internal name, even when its prefab
 * failed to load.
 */
using System.Collections.Generic;
using UnityEngine;

namespace IxsaTia {
    public class ZenmevelUIPrefabTable : ZenmevelDynamicTable<ZenmevelUIPrefab> {
        public static readonly ZenmevelUIPrefabTable Instance = new ZenmevelUIPrefabTable();
        /// <summary>
        /// Keyed by internal name; assignment by indexer lets a later row with the same name
        /// replace an earlier one.
        /// </summary>
        public static Dictionary<string, ZenmevelUIPrefab> PrefabObjectsByName = new Dictionary<string, ZenmevelUIPrefab>();

        public ZenmevelUIPrefabTable() : base( "UIPrefab", ZenmevelDynamicTableType.XMLDirectory, true, false ) {
        }

        public override DelReturn NodeProcessor(ZenmevelXMLElement Data, ZenmevelUIPrefab TypeDataObject) {
            Data.Fill("prefab_bundle", ref TypeDataObject.UIPrefabFilename.BundleName, !ZenmevelXML.ReadingPartialRecord);
            Data.Fill("prefab_filename", ref TypeDataObject.UIPrefabFilename.PathInBundle, !ZenmevelXML.ReadingPartialRecord );
            Data.Fill( "has_child_prefab", ref TypeDataObject.HasChildPrefab, false );
            // The child bundle and file name are demanded only when has_child_prefab is true, so
            // that flag must be read first.
            Data.Fill( "child_prefab_bundle", ref TypeDataObject.UIChildPrefabFilename.BundleName, TypeDataObject.HasChildPrefab );
            Data.Fill( "child_prefab_filename", ref TypeDataObject.UIChildPrefabFilename.PathInBundle, TypeDataObject.HasChildPrefab );
            Data.Fill( "is_unusual_prefab", ref TypeDataObject.IsUnusualPrefab, false );
            TypeDataObject.PrefabObject = ZenmevelAssetBundleManager.LoadGameObjectFromBundle( TypeDataObject.UIPrefabFilename );
            // Unity's bool test is false for a null or destroyed object; on failure, the row still
            // reaches the registration at the end with no prefab.
            if ( !TypeDataObject.PrefabObject ) {
                ZenmevelDebugging.ZenmevelDebugLog( "Could not find prefab object '" + 
                                             TypeDataObject.UIPrefabFilename.PathInBundle + "' in bundle '" + 
                                             TypeDataObject.UIPrefabFilename.BundleName + "'. XML:\n\n" + 
                                             Data.OuterXml, 
                                            Verbosity.ShowAsError );
            } else if (!TypeDataObject.IsUnusualPrefab) {
                //Force the main RectTransform to be at zero zero so unity doesn't get upset about it
                RectTransform t = TypeDataObject.PrefabObject.GetComponentInChildren<RectTransform>( true );
                // GetComponentInChildren checks the object itself before its children and includes
                // inactive ones, so this is the root's RectTransform when it has one; its world
                // position is set to the origin.
                t.position = Mat.V3_Zero;

                // Only the outermost object is checked; an element on a child object does not
                // count.
                ZenmevelUI_Element e = TypeDataObject.PrefabObject.GetComponent<ZenmevelUI_Element>();
                if (!e) {
                    ZenmevelDebugging.ZenmevelDebugLog("No ZenmevelUI_Element on outermost GameObject of prefab object '" +
                        TypeDataObject.UIPrefabFilename.PathInBundle + "' in bundle '" +
                        TypeDataObject.UIPrefabFilename.BundleName + "'. XML:\n\n" +
                        Data.OuterXml,
                        Verbosity.ShowAsError);
                } else {
                    // A missing child prefab or child element is logged, but SetupForPrefabOnly
                    // below still runs, with no child reference set.
                    if (TypeDataObject.HasChildPrefab) {
                        GameObject childGO = ZenmevelAssetBundleManager.LoadGameObjectFromBundle(TypeDataObject.UIChildPrefabFilename);
                        if (!childGO) {
                            ZenmevelDebugging.ZenmevelDebugLog("Could not find child prefab object '" +
                                TypeDataObject.UIChildPrefabFilename.PathInBundle + "' in bundle '" +
                                TypeDataObject.UIChildPrefabFilename.BundleName + "'. XML:\n\n" +
                                Data.OuterXml,
                                Verbosity.ShowAsError);
                        } else {
                            ZenmevelUI_Element childE = childGO.GetComponent<ZenmevelUI_Element>();
                            if (!childE) {
                                ZenmevelDebugging.ZenmevelDebugLog("No ZenmevelUI_Element on outermost GameObject of child prefab object '" +
                                    TypeDataObject.UIChildPrefabFilename.PathInBundle + "' in bundle '" +
                                    TypeDataObject.UIChildPrefabFilename.BundleName + "'. XML:\n\n" +
                                    Data.OuterXml,
                                    Verbosity.ShowAsError);
                            } else {
                                // Both the row and the parent element hold the child's element.
                                TypeDataObject.PrefabChild = childE;
                                e.ReferenceChildPrefab = childE;
                            }
                        }
                    }
                    // Called after the child wiring, so the element already holds
                    // ReferenceChildPrefab when a child was found.
                    e.SetupForPrefabOnly();
                }
            }
            // Reached on every path, including failed loads, so a lookup by name can return a row
            // whose prefab is missing.
            PrefabObjectsByName[TypeDataObject.InternalName] = TypeDataObject;
            return DelReturn.Continue;
        }
    }
}
