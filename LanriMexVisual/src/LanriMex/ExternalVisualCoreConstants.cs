using IxsaTia;
using UnityEngine;

namespace LanriMex
{
    /// <summary>
    /// Singleton holding the location of the sound root prefab. Once every data file is read, it
    /// builds the sound root from that prefab.
    /// </summary>
    public class ExternalVisualCoreConstants : ZenmevelAbstractExternalData
    {
        public static readonly ExternalVisualCoreConstants Instance = new ExternalVisualCoreConstants();

        #region ZenmevelExternalData implementation
        private ExternalVisualCoreConstants() { }
        protected override string FolderName { get { return "ExternalVisualCoreConstants"; } }
        //this might be called multiple times, once for each file in the FolderName
        protected override void ProcessSingleFileContents( ZenmevelXMLElement root )
        {
            // Each file may set these fields. A later file overwrites an earlier one, and a
            // partial record may leave a field unchanged.
            root.Fill( "zenmevel_sound_root_bundle_name", ref this.ZenmevelSoundRootFilename.BundleName, ZenmevelXML.ReadingPartialRecord );
            root.Fill( "zenmevel_sound_root_filename", ref this.ZenmevelSoundRootFilename.PathInBundle, ZenmevelXML.ReadingPartialRecord );
        }

        //this will be called after all the individual files are loaded
        protected override void PostProcessAfterAllFiles()
        {
            this.ZenmevelSoundRootObjectPrefab = ZenmevelAssetBundleManager.LoadGameObjectFromBundle_Direct( this.ZenmevelSoundRootFilename );
            // If loading fails, only a hidden log entry is written and InitializeRoot is never
            // called, so the sound root stays uninitialised.
            if ( !this.ZenmevelSoundRootObjectPrefab )
            {
                ZenmevelDebugging.ZenmevelDebugLog( "Could not load ZenmevelSoundRootObjectPrefab from '" + this.ZenmevelSoundRootFilename.BundleName + "' bundle, filename '" + this.ZenmevelSoundRootFilename.PathInBundle + "'", Verbosity.DoNotShow );
                return;
            }
            // The instance is parented under the mixer's ParentTransform and must carry a
            // ZenmevelMixerAndBuses component for InitializeRoot to receive it.
            GameObject newObject = GameObject.Instantiate( this.ZenmevelSoundRootObjectPrefab, ZenmevelMixerAndBuses.ParentTransform );
            ZenmevelMixerAndBuses objReference = newObject.GetComponent<ZenmevelMixerAndBuses>();
            ZenmevelMixerAndBuses.InitializeRoot( objReference );
        }
        #endregion

        public GameObject ZenmevelSoundRootObjectPrefab;
        public ZenmevelAssetBundlePath ZenmevelSoundRootFilename = new ZenmevelAssetBundlePath();
    }
}
