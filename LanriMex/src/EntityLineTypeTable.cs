/*
 * Loads EntityLineType rows from XML. For each row it fills the kind and asset path, loads the
 * prototype object and its poolable component outside unit-test mode, and then indexes the row by
 * its hardcoded kind. The first row loaded also creates the static CorePool that every line type
 * shares. A small array class indexed by enum provides the by-kind lookup.
 */
using System;
using IxsaTia;
using UnityEngine;

namespace LanriMex
{
    /// <summary>
    /// This is for defining and keeping track of entity lines - those are used for visuals to connect an attacking ship and the target point of its attack
    /// </summary>
    public class EntityLineTypeTable : ZenmevelDynamicTable<EntityLineType>
    {
        public static readonly EntityLineTypeTable Instance = new EntityLineTypeTable();
        /// <summary>
        /// Rows are looked up by hardcoded kind through this array. Slots for kinds that no row has
        /// claimed stay null.
        /// </summary>
        public ZenmevelEnumIndexedArray_EntityLineHardcodedType<EntityLineType> RowsByHardcodedType = new ZenmevelEnumIndexedArray_EntityLineHardcodedType<EntityLineType>();
        public EntityLineTypeTable() : base( "EntityLineType", ZenmevelDynamicTableType.GameLogic, true, false ) { }
        public override DelReturn NodeProcessor( ZenmevelXMLElement Data, EntityLineType TypeDataObject )
        {
            Data.FillEnum<EntityLineHardcodedType>( "hardcoded_type", ref TypeDataObject.HardcodedType, !ZenmevelXML.ReadingPartialRecord );
            Data.Fill( "visuals", ref TypeDataObject.VisualsFilename.PathInBundle, !ZenmevelXML.ReadingPartialRecord );
            Data.Fill( "visuals_bundle", ref TypeDataObject.VisualsFilename.BundleName, false );

            // Exceptions from asset loading are caught and logged, so one bad asset does not stop
            // this row or later rows from being processed.
            if ( !Engine_Universal.InUnitTestMode ) // can't load assets when unit testing
            {
                try
                {
                    DoActualLoading_IncludingUnwrappedUnityStuff( TypeDataObject );
                }
                catch ( Exception exc )
                {
                    ZenmevelDebugging.ZenmevelDebugLog( "Could not create EntityLineType pool for '" + TypeDataObject.InternalName + "' with filename " + TypeDataObject.VisualsFilename.BundleName + "." + TypeDataObject.VisualsFilename.PathInBundle + "\n" + exc, Verbosity.DoNotShow );
                }
            }

            // Rows marked None are left out of the index. When two rows share a kind, the one
            // processed later overwrites the earlier one.
            if ( TypeDataObject.HardcodedType != EntityLineHardcodedType.None )
                RowsByHardcodedType[ TypeDataObject.HardcodedType ] = TypeDataObject;

            return DelReturn.Continue;
        }

        private static void DoActualLoading_IncludingUnwrappedUnityStuff( EntityLineType TypeDataObject )
        {
            // Only the first row to load creates the pool, and it uses that row's visuals path.
            // Later rows reuse the same pool whatever their own path is.
            if ( EntityLineType.CorePool == null )
                EntityLineType.CorePool = new ZenmevelGameObjectResourcePool( TypeDataObject.VisualsFilename, ZenmevelGameObjectResourcePool.ParentType.LineShipToShip, (GameEntityTypeData)null, 1000, "AnyLineShipToShip" );

            TypeDataObject.PrototypeObject = ZenmevelAssetBundleManager.LoadGameObjectFromBundle( TypeDataObject.VisualsFilename );
            // This uses UnityEngine.Object's boolean conversion, so a missing or destroyed object
            // counts as a failed load.
            if ( !TypeDataObject.PrototypeObject )
                ZenmevelDebugging.ZenmevelDebugLog( "PrototypeObject failed to load for '" + TypeDataObject.InternalName + "'", Verbosity.ShowAsError );
            else
            {
                TypeDataObject.CorePoolableObject = TypeDataObject.PrototypeObject.GetComponent<IZenmevelGameObjectResourcePoolable>();

                // Preprocessing runs once on the prototype only. If the prototype lacks the
                // component, CorePoolableObject stays null and the problem is logged without being
                // shown.
                if ( TypeDataObject.CorePoolableObject != null )
                    TypeDataObject.CorePoolableObject.DoPrototypeOnlyPreprocessing( null );
                else
                {
                    ZenmevelDebugging.ZenmevelDebugLog( "No IZenmevelGameObjectResourcePoolable found on object named '" + TypeDataObject.PrototypeObject.name + "' from filename " + ( TypeDataObject.VisualsFilename == null ? "(NotApplicable)" : ( TypeDataObject.VisualsFilename.BundleName + "." + TypeDataObject.VisualsFilename.PathInBundle ) ), Verbosity.DoNotShow );
                }
            }
        }
    }

    /// <summary>
    /// A fixed array of 8 slots indexed by the integer value of the enum key.
    /// </summary>
    public class ZenmevelEnumIndexedArray_EntityLineHardcodedType<T>
    {
        private readonly T[] internalArray = null;

        public ZenmevelEnumIndexedArray_EntityLineHardcodedType()
            : base()
        {
            this.internalArray = new T[8];
        }

        public T this[ EntityLineHardcodedType key ]
        {
            // A key whose integer value falls outside 0 to 7 throws IndexOutOfRangeException on
            // both get and set.
            get { return internalArray[ (int)key ]; }
            set { internalArray[ (int)key ] = value; }
        }

    }
}
