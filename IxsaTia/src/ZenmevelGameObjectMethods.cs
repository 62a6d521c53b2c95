/*
 * Helpers for walking a GameObject hierarchy. They offer a post-order traversal that hands every
 * descendant to a processor, a builder for the path of parent names, and a layer resolver that
 * falls back to a source object's layer.
 */
using System;
using UnityEngine;

namespace IxsaTia
{
    public static class ZenmevelGameObjectMethods
    {
        public static void TraverseChildren(GameObject[] GOs, ref bool HasMadeChanges, GameObjectProcessor Processor)
        {
            for (int i = 0; i < GOs.Length; i++)
                TraverseChildren(GOs[i], ref HasMadeChanges, Processor);
        }
        //should traverse from the bottom first
        public static void TraverseChildren(GameObject GO, ref bool HasMadeChanges, GameObjectProcessor Processor)
        {
            // Depth-first and post-order: a child's descendants are processed before the child,
            // and GO itself is never passed to Processor. HasMadeChanges is shared by reference
            // through every call, so any processor call can set it.
            int childCount = GO.transform.childCount;
            GameObject childGO;
            for (int i = 0; i < childCount; i++)
            {
                childGO = GO.transform.GetChild(i).gameObject;

                TraverseChildren(childGO, ref HasMadeChanges, Processor);

                Processor.Invoke(childGO, ref HasMadeChanges);
            }
        }

        /// <summary>
        /// Checks whether the parent hierarchy path of the object contains the given text; partial matches count too.
        /// </summary>
        public static bool IsInParentPath(GameObject GO, string Path)
        {
            // The object's own name is not part of the path, and partial names match: with parents
            // Root/Panel, "Pan" gives true.
            return GetParentPathInHierarchyForObject(GO).Contains(Path);
        }
        /// <summary>
        /// Builds the path of all parents of the object, from the root down, each name followed by '/'.
        /// </summary>
        public static string GetParentPathInHierarchyForObject( GameObject GO)
        {
            // Example: a Button under Root/Panel gives "Root/Panel/"; a root object gives an empty
            // string.
            string path = "";
            Transform trans = GO.transform;

            while (trans.parent != null)
            {
                path = trans.parent.name + "/" + path;
                trans = trans.parent;
            }

            return path;
        }

        public static int GetLayerFromStringOrSourceObject(string LayerName, GameObject SourceObject)
        {
            int layerID = 0;
            if (LayerName != null && LayerName.Length > 0)
            {
                // NameToLayer gives -1 for an unknown name; then the source object's layer is
                // used, or 0 when there is no source object.
                layerID = LayerMask.NameToLayer(LayerName);
                if (layerID < 0 || layerID > 31)
                {
                    if (SourceObject != null)
                    {
                        layerID = SourceObject.layer;
                        ZenmevelDebugging.ZenmevelDebugLogSingleLine("Invalid layer name '" + LayerName + "' requested by " + SourceObject.name, Verbosity.ShowAsError);
                    }
                    else
                        ZenmevelDebugging.ZenmevelDebugLogSingleLine("Invalid layer name '" + LayerName + "' requested.", Verbosity.ShowAsError);
                }
            }
            else if (SourceObject != null)
                layerID = SourceObject.layer;
            // Returns 0 when neither a valid name nor a source object is given.
            return layerID;
        }
    }
}
