/*
 * Defines the space background table. Each row carries a material loaded from a bundle path, a
 * weight, and flags for where the background may appear. As each row is read, NodeProcessor fills
 * the fields and loads the material outside unit-test mode. It then files the row into weighted
 * draw bags: the galaxy map bag if flagged, otherwise the main game bag, and also the modal menu
 * bag when that flag is set. Before each add, any existing copy of the row is removed from that
 * bag, so re-reading a row replaces its weight and does not duplicate it.
 */
using UnityEngine;
using IxsaTia;

namespace LanriMex
{
    public class SpaceboxDefinition : IxsaTia.ZenmevelDynamicTableRow
    {
        public int Weight;
        public Material SpaceBGMat;
        public IxsaTia.ZenmevelAssetBundlePath VisualsFilename = new ZenmevelAssetBundlePath();
        public bool IsForGalaxyMap = false;
        public bool IsForModalMenuAsWell = false;
        public bool UsesTraditionalSkybox = false;

        public SpaceboxDefinition() : base()
        {
            VisualsFilename.BundleName = "aiw2_nebula_mats";
        }
    }

    public class SpaceboxDefinitionTable : IxsaTia.ZenmevelDynamicTable<SpaceboxDefinition>
    {
        //the public way to access this table is like so: SpaceboxDefinitionTable.Instance.GetRowByName( "foo" );
        public static readonly SpaceboxDefinitionTable Instance = new SpaceboxDefinitionTable();

        /// <summary>
        /// A single read adds a row to this bag or to GrabBagGalaxyMap, not both, because the two
        /// adds sit in an if/else; GrabBagModalMenu is filled separately.
        /// </summary>
        public readonly ZenmevelRandomDrawBag<SpaceboxDefinition> GrabBagMainGame = new ZenmevelRandomDrawBag<SpaceboxDefinition>();
        public readonly ZenmevelRandomDrawBag<SpaceboxDefinition> GrabBagGalaxyMap = new ZenmevelRandomDrawBag<SpaceboxDefinition>();
        public readonly ZenmevelRandomDrawBag<SpaceboxDefinition> GrabBagModalMenu = new ZenmevelRandomDrawBag<SpaceboxDefinition>();

        public SpaceboxDefinitionTable() : base("SpaceboxDefinition", ZenmevelDynamicTableType.Default, true, false)
        {
        }

        public override void DoPreInitializationLogic()
        {
            this.MinGameVersion_Major_ToComplainAboutDeserializationIssues = 0;
            this.MinGameVersion_Minor_ToComplainAboutDeserializationIssues = 300;
        }

        public override DelReturn NodeProcessor( ZenmevelXMLElement Data, SpaceboxDefinition TypeDataObject )
        {

            Data.Fill("visuals_bundle", ref TypeDataObject.VisualsFilename.BundleName, false);
            Data.Fill("visuals", ref TypeDataObject.VisualsFilename.PathInBundle, !ZenmevelXML.ReadingPartialRecord );
            // Weight is required for full records and becomes the row's weight in every bag it
            // joins below.
            Data.Fill("weight", ref TypeDataObject.Weight, !ZenmevelXML.ReadingPartialRecord );
            Data.Fill("for_galxy_map", ref TypeDataObject.IsForGalaxyMap, false);
            Data.Fill("for_modal_menu_as_well", ref TypeDataObject.IsForModalMenuAsWell, false);
            Data.Fill("uses_traditional_skybox", ref TypeDataObject.UsesTraditionalSkybox, false);

            if (!Engine_Universal.InUnitTestMode)
            {
                // A failed load is logged only at DoNotShow verbosity, and the row is still added
                // to its bags.
                TypeDataObject.SpaceBGMat = ZenmevelAssetBundleManager.LoadMaterialFromBundle(TypeDataObject.VisualsFilename);
                if (!TypeDataObject.SpaceBGMat)
                    ZenmevelDebugging.ZenmevelDebugLogSingleLine("Could not load visuals for nebula material definition from resources path: '" + TypeDataObject.VisualsFilename.PathInBundle + "' in bundle '" + TypeDataObject.VisualsFilename.BundleName + "'", Verbosity.DoNotShow);
            }

            if ( TypeDataObject.IsForGalaxyMap )
            {
                GrabBagGalaxyMap.RemoveAnyItemsMatching(TypeDataObject);
                GrabBagGalaxyMap.AddItem(TypeDataObject, TypeDataObject.Weight);
            }
            else
            {
                GrabBagMainGame.RemoveAnyItemsMatching(TypeDataObject);
                GrabBagMainGame.AddItem(TypeDataObject, TypeDataObject.Weight);
            }
            if ( TypeDataObject.IsForModalMenuAsWell )
            {
                GrabBagModalMenu.RemoveAnyItemsMatching(TypeDataObject);
                GrabBagModalMenu.AddItem(TypeDataObject, TypeDataObject.Weight);
            }

            return DelReturn.Continue;
        }

    }
}
