/*
 * Defines the planet visuals table. Each row holds a bundle path, a flag that excludes it from
 * random seeding, and an object pool built from that path. When a row is read from XML,
 * NodeProcessor fills these fields and builds the pool outside unit-test mode. It then adds the
 * row to RandomlySeedableRows or removes it, so the list follows the flag even when a row is read
 * again; DoPreInitializationLogic empties the list before a load.
 */
using System.Collections.Generic;
using UnityEngine;
using IxsaTia;

namespace LanriMex
{
    public class PlanetDefinition : IxsaTia.ZenmevelDynamicTableRow
    {
        public IxsaTia.ZenmevelAssetBundlePath VisualsFilename = new ZenmevelAssetBundlePath();
        public bool DoNotRandomlySeed;
        public ZenmevelGameObjectResourcePool OneWayPool_PlanetObject = null;

        public PlanetDefinition() : base()
        {
            // This default bundle name stays unless the visuals_bundle attribute overrides it.
            VisualsFilename.BundleName = "aiw2_planets";
        }
    }

    public class PlanetDefinitionTable : IxsaTia.ZenmevelDynamicTable<PlanetDefinition>
    {
        //the public way to access this table is like so: PlanetDefinitionTable.Instance.GetRowByName( "urth" );
        public static readonly PlanetDefinitionTable Instance = new PlanetDefinitionTable();

        /// <summary>
        /// Each row appears here at most once; the list is emptied before a load and updated as
        /// each row is processed.
        /// </summary>
        public readonly List<PlanetDefinition> RandomlySeedableRows = new List<PlanetDefinition>();

        public PlanetDefinitionTable() : base("PlanetDefinition", ZenmevelDynamicTableType.Default, true, false)
        {
        }

        public override void DoPreInitializationLogic()
        {
            RandomlySeedableRows.Clear();
        }

        public override DelReturn NodeProcessor(ZenmevelXMLElement Data, PlanetDefinition TypeDataObject)
        {
            
            // The path is required for a full record but not when a partial record is being read.
            Data.Fill("visuals", ref TypeDataObject.VisualsFilename.PathInBundle, !ZenmevelXML.ReadingPartialRecord);
            Data.Fill("visuals_bundle", ref TypeDataObject.VisualsFilename.BundleName, false);
            Data.Fill("do_not_randomly_seed", ref TypeDataObject.DoNotRandomlySeed, false);

            if (!Engine_Universal.InUnitTestMode)
            {
                // An empty path skips pool creation, so the pool keeps its earlier value (null for
                // a new row) and the first message below is logged.
                if (TypeDataObject.VisualsFilename.PathInBundle.Length > 0)
                    TypeDataObject.OneWayPool_PlanetObject = Engine_AIW2.Instance.PresentationLayer.GetOrCreateGenericObjectPool(TypeDataObject.VisualsFilename, ZenmevelGameObjectResourcePool.ParentType.Planet, null, 2);
                if (TypeDataObject.OneWayPool_PlanetObject == null)
                    ZenmevelDebugging.ZenmevelDebugLogSingleLine("No planet visuals specified at resources path: '" + TypeDataObject.VisualsFilename.PathInBundle + "' in bundle '" + TypeDataObject.VisualsFilename.BundleName + "'", Verbosity.DoNotShow);
                else if (TypeDataObject.OneWayPool_PlanetObject.GetIsPrototypeNull())
                    ZenmevelDebugging.ZenmevelDebugLogSingleLine("Could not load planet visuals specified at resources path: '" + TypeDataObject.VisualsFilename.PathInBundle + "' in bundle '" + TypeDataObject.VisualsFilename.BundleName + "'", Verbosity.DoNotShow);
            }

            // The Contains check keeps a re-read row from being added twice, and Remove drops a
            // row whose flag has been turned on since it was added.
            if (!TypeDataObject.DoNotRandomlySeed)
            {
                if (!RandomlySeedableRows.Contains(TypeDataObject))
                    RandomlySeedableRows.Add(TypeDataObject);
            }
            else
                RandomlySeedableRows.Remove(TypeDataObject);

            return DelReturn.Continue;
        }
    }
}
