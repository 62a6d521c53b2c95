/*
 * Loads sound buses and sound items from XML tables and links them together. Each SFXBus row is
 * registered by name and takes its distance, blend and doppler settings. It then gets
 * MaxVoiceCount copies of the prefab registered under its name in
 * ZenmevelMixerAndBuses.SourcesByName, each wrapped in a BusAudioSource that copies the bus
 * settings onto its AudioSource. SFXItem rows only record a bus name, a bundle path and a fallback
 * name. LoadFinalSFXStuff later resolves these against BusesByName and the asset bundles, so buses
 * must already be loaded when it runs, and sounds are then found by name through ItemsByName.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = System.Object;

namespace IxsaTia
{
    /// <summary>
    /// One sound channel. Its fields come from XML, and its voices are copies of the prefab
    /// registered under the same name in ZenmevelMixerAndBuses.SourcesByName.
    /// </summary>
    public class SFXBus : ZenmevelDynamicTableRow 
    {
        /// <summary>
        /// One entry per voice; stays null when the bus has no usable prefab, because NodeProcessor
        /// returns before allocating it.
        /// </summary>
        public BusAudioSource[] SourceList;
        public int MaxVoiceCount;
        /// <summary>
        /// Every voice of every bus is instantiated under this one transform while bus rows are
        /// processed.
        /// </summary>
        public static Transform BusParent;

        /// <summary>
        /// These defaults stand when the XML omits the optional fields, and BusAudioSource copies
        /// them onto each voice's AudioSource.
        /// </summary>
        public float MinDistance = 500;
        public float MaxDistance = 8000;
        public float SpatialBlend = 0f;
        public float DopplerLevel = 0f;
    }
    public class SFXBusTable : ZenmevelDynamicTable<SFXBus>
    {
        public static readonly SFXBusTable Instance = new SFXBusTable();
        //given that these are prefabs, there shouldn't be any need for dynamic expansion loading
        public static Dictionary<string, SFXBus> BusesByName = new Dictionary<string, SFXBus>();
        public SFXBusTable() : base("SFXBus", ZenmevelDynamicTableType.XMLDirectory, true, false) {}
        public override DelReturn NodeProcessor(ZenmevelXMLElement Data, SFXBus TypeDataObject)
        {
            // The bus is registered before any check, so a bus whose prefab is missing can still
            // be found by name but keeps a null SourceList.
            BusesByName[TypeDataObject.InternalName] = TypeDataObject;
            // Voice count is required on a full record and optional on a partial one; the other
            // four fields are always optional and keep their defaults.
            Data.Fill("max_voice_count", ref TypeDataObject.MaxVoiceCount, !ZenmevelXML.ReadingPartialRecord);            
            Data.Fill("min_distance", ref TypeDataObject.MinDistance, false);
            Data.Fill("max_distance", ref TypeDataObject.MaxDistance, false);
            Data.Fill("spatial_blend", ref TypeDataObject.SpatialBlend, false);
            Data.Fill("doppler_level", ref TypeDataObject.DopplerLevel, false);

            if (!ZenmevelMixerAndBuses.SourcesByName.ContainsKey(TypeDataObject.InternalName))
            {
                ZenmevelDebugging.ZenmevelDebugLog("No entry in ZenmevelMixerAndBuses.SourcesByName for '"+TypeDataObject.InternalName+"'!",Verbosity.ShowAsError);
                return DelReturn.Continue;
            }
            ZenmevelMixerAndBuses.BusedSource SourceInfo = ZenmevelMixerAndBuses.SourcesByName[TypeDataObject.InternalName];
            if (!SourceInfo.Source)
            {
                ZenmevelDebugging.ZenmevelDebugLog("Null audiosource prefab for SFXBus '"+TypeDataObject.InternalName+"' from original BusedSource!",Verbosity.ShowAsError);
                return DelReturn.Continue;
            }
            // One slot per voice; a count of zero gives an empty array and no instances.
            TypeDataObject.SourceList = new BusAudioSource[TypeDataObject.MaxVoiceCount];

            for (int i = 0; i < TypeDataObject.MaxVoiceCount; i++)
            {
                // Each copy is reset to local identity position, rotation and scale and numbered
                // from 1, so MaxVoiceCount 3 on bus 'UI' gives children 'UI 1', 'UI 2' and 'UI 3'.
                GameObject ThisGO = GameObject.Instantiate(SourceInfo.Source.gameObject, SFXBus.BusParent);
                ThisGO.transform.SetDefaultTRS();
                ThisGO.name = TypeDataObject.InternalName + " " + (i + 1);
                TypeDataObject.SourceList[i] = new BusAudioSource(ThisGO, TypeDataObject);
            }
            return DelReturn.Continue;
        }
    }

    public class BusAudioSource
    {
        private const float MIN_TIME_BETWEEN_SOURCE_CHECKS = .2f; //how many seconds between IsPlaying checks
        public Transform SourceT;
        public AudioSource Source;
        public float lastTimeCheckedIfValid = 0f;
        /// <summary>
        /// On a null object or a missing AudioSource the constructor logs and returns early,
        /// leaving Source null and the bus settings unapplied.
        /// </summary>
        public BusAudioSource(GameObject SourceO, SFXBus ParentBus)
        {
            if (!SourceO) { ZenmevelDebugging.ZenmevelDebugLog("Null SourceO in BusAudioSource!",Verbosity.ShowAsError);return; }
            SourceT = SourceO.transform;
            Source = SourceO.GetComponent<AudioSource>();
            if (!Source) { ZenmevelDebugging.ZenmevelDebugLog("No AudioSource component found on object in BusAudioSource!", Verbosity.ShowAsError); return; }
            Source.minDistance = ParentBus.MinDistance;
            Source.maxDistance = ParentBus.MaxDistance;
            Source.spatialBlend = ParentBus.SpatialBlend;
            Source.dopplerLevel = ParentBus.DopplerLevel;
        }
        /// <summary>
        /// When CurrentTime is positive and less than MIN_TIME_BETWEEN_SOURCE_CHECKS after
        /// lastTimeCheckedIfValid, the voice reports busy without querying the source. Example:
        /// last check at 5.0, asked at 5.1 gives false; asked at 5.3 gives whether the source is
        /// not playing. A CurrentTime of zero or below skips this throttle.
        /// </summary>
        public bool GetIsAvailableToPlay(float CurrentTime)
        {
            if (CurrentTime > 0 && CurrentTime - lastTimeCheckedIfValid < MIN_TIME_BETWEEN_SOURCE_CHECKS) return false;
            return !Source.isPlaying;
        }
    }

    public class SFXItem : ZenmevelDynamicTableRow 
    {
        public ZenmevelSFXItemBase Item;
        public string BusName;
        public SFXBus Bus;
        public ZenmevelAssetBundlePath Filename = new ZenmevelAssetBundlePath();
        public string FallbackItemName;
        public SFXItem FallbackItem; //this is only filled in once we're done loading
    }
    public class SFXItemTable : ZenmevelDynamicTable<SFXItem>
    {
        public static readonly SFXItemTable Instance = new SFXItemTable();
        //given that these are prefabs, there shouldn't be any need for dynamic expansion loading
        public static Dictionary<string, ZenmevelSFXItemBase> ItemsByName = new Dictionary<string, ZenmevelSFXItemBase>();
        public SFXItemTable() : base("SFXItem", ZenmevelDynamicTableType.XMLDirectory, true, false) { }
        /// <summary>
        /// Only copies fields; bus lookup, asset loading and fallback linking wait for
        /// LoadFinalSFXStuff, so rows may name buses and fallbacks defined anywhere.
        /// </summary>
        public override DelReturn NodeProcessor(ZenmevelXMLElement Data, SFXItem TypeDataObject)
        {
            Data.Fill("bus", ref TypeDataObject.BusName, !ZenmevelXML.ReadingPartialRecord);
            Data.Fill("bundle_name", ref TypeDataObject.Filename.BundleName, !ZenmevelXML.ReadingPartialRecord);
            Data.Fill("filename", ref TypeDataObject.Filename.PathInBundle, !ZenmevelXML.ReadingPartialRecord);
            Data.Fill("fallback", ref TypeDataObject.FallbackItemName, false);
            return DelReturn.Continue;
        }
        /// <summary>
        /// Coroutine run after all item rows are read, yielding a progress stage on rows 0, 10, 20
        /// and so on. For each row it resolves the bus and loads the component from its bundle. It
        /// then initializes the component with that bus, which is null when the bus name is
        /// unknown.
        /// </summary>
        public IEnumerator LoadFinalSFXStuff()
        {
            for ( int i = 0; i < Rows.Count; i++ )
            {
                SFXItem item = Rows[i];
                if (i%10==0) yield return Engine_Universal.WriteNextInitStage("Prepare Explosions and Crackles",i, Rows.Count);

                SFXBus Bus = null;
                if (!SFXBusTable.BusesByName.ContainsKey(item.BusName))
                    ZenmevelDebugging.ZenmevelDebugLog("Could not load SFXBus '"+item.BusName+"' for SFXItem '"+item.InternalName+"'", Verbosity.ShowAsError);
                else
                    Bus = SFXBusTable.BusesByName[item.BusName];

                item.Bus = Bus;

                item.Item = ZenmevelAssetBundleManager.LoadComponentFromBundle<ZenmevelSFXItemBase>(item.Filename);
                if (item.Item == null)
                    ZenmevelDebugging.ZenmevelDebugLog("Could not load ZenmevelSFXItemBase '" + item.InternalName + "' from '" + item.Filename.BundleName + "' bundle, filename '" + item.Filename.PathInBundle+"'", Verbosity.ShowAsError);
                else
                    item.Item.Initialize(item.Bus, item.InternalName);

                // Registered even when loading failed, so the name then maps to null and
                // GetItemByName returns null for it without logging.
                ItemsByName[item.InternalName] = item.Item;

                if ( item.FallbackItemName != null && item.FallbackItemName.Length > 0 )
                {
                    // The lookup covers every row already read, so a fallback may name a row later
                    // in the list; the row itself, not its loaded component, is handed to the
                    // component.
                    item.FallbackItem = GetRowByName(item.FallbackItemName, false);
                    if ( item.FallbackItem == null )
                        ZenmevelDebugging.ZenmevelDebugLog("No SFXItem with name '" + item.FallbackItemName + "' available as fallback for '" + item.InternalName + "'", Verbosity.ShowAsError);
                    else
                    {
                        if ( item.Item != null )
                            item.Item.FallbackItem = item.FallbackItem;
                    }
                }
            }
        }
        public override void DoPostInitializationLogic()
        {

        }
        /// <summary>
        /// Logs and returns null for an unknown name.
        /// </summary>
        public static ZenmevelSFXItemBase GetItemByName(string Name)
        {
            if (!ItemsByName.ContainsKey(Name))
            {
                ZenmevelDebugging.ZenmevelDebugLog("No ZenmevelSFXItemBase with name '"+Name+ "'", Verbosity.ShowAsError);
                return null;
            }
            return ItemsByName[Name];
        }
        /// <summary>
        /// Plays a random variant at the zero vector, passing Time.time as the current time.
        /// </summary>
        public static void TryPlayItemByName_GUIOnly(string Name)
        {
            if ( Name == null || Name.Length == 0 ) return; //in this case, we want to deliberately play nothing
            if ( !ItemsByName.ContainsKey(Name))
            {
                ZenmevelDebugging.ZenmevelDebugLog("No ZenmevelSFXItemBase with name '" + Name + "'", Verbosity.ShowAsError);
                return;
            }
            ItemsByName[Name].TryToPlayRandom(Mat.V3_Zero, UnityEngine.Time.time);
        }
    }
} 
