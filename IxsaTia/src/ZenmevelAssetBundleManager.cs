using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;


namespace IxsaTia
{
    /// <summary>
    /// Opens bundle files on demand and routes each typed load to that bundle's cache; every load
    /// returns null rather than throwing on a missing bundle or asset.
    /// </summary>
    public static class ZenmevelAssetBundleManager
    {
        public static string BundleDirectoryPerPlatform = string.Empty;
        public static string BundleDirectoryGlobal = string.Empty;

        private static Dictionary<string, ZenmevelAssetBundleCache> Bundles = new Dictionary<string, ZenmevelAssetBundleCache>();

        public static GameObject InvisibleParent = null;
        public static Transform InvisibleParentT = null;

        /// <summary>
        /// A missing file is cached as null so later requests for the same bundle fail at once
        /// without touching the disk again.
        /// </summary>
        private static ZenmevelAssetBundleCache LoadOrRetrieveBundle( string Filename )
        {
            if ( Bundles.ContainsKey( Filename ) )
                return Bundles[Filename];

            // The global directory wins over the per-platform one when both hold the file; the
            // directory strings must end with a separator because they are joined by plain
            // concatenation.
            string FilePath = BundleDirectoryGlobal + Filename;
            if (!File.Exists(FilePath))
            {
                FilePath = BundleDirectoryPerPlatform + Filename;
                if (!File.Exists(FilePath))
                {
                    ZenmevelDebugging.ZenmevelDebugLogSingleLine("Could not find asset bundle '" + FilePath + "' at location: '" + FilePath +
                                                           "' or '" + BundleDirectoryGlobal + Filename + "'",
                        Verbosity.ShowAsError);
                    Bundles[Filename] = null;
                    return null;
                }
            }

            // Created lazily on the first real bundle load; being inactive keeps instantiated
            // copies under it from running or rendering.
            if ( InvisibleParent == null )
            {
                InvisibleParent = new GameObject();
                InvisibleParent.SetActive( false );
                InvisibleParent.name = "InvisiblePrefabParent";
                InvisibleParent.hideFlags = HideFlags.HideInHierarchy;
                // Raised capacity avoids repeated hierarchy growth as many cached copies are
                // parented here.
                InvisibleParent.transform.hierarchyCapacity = 40000;
                InvisibleParentT = InvisibleParent.transform;
            }
            
            AssetBundle Bundle = AssetBundle.LoadFromFile( FilePath );

            ZenmevelAssetBundleCache Cache = new ZenmevelAssetBundleCache(Filename, Bundle);

            Bundles[Filename] = Cache;

            return Cache;
        }

        private static ZenmevelAssetBundleCache InternalFetchBundleForIndividualLoad( ZenmevelAssetBundlePath Path )
        {
            if (Engine_Universal.InUnitTestMode)
                return null; //never load anything when in unit test mode, since nothing will be happening anyway, and this prevents
            //possible errors in unit tests from exploding everything
            if (Path.HasEverFailedToFind)
                return null; //if we have never found anything, never bother trying to load it. This very much does limit hotswap loads, but
            //keeps us sane in terms of perpetually repeatedly trying to find something that just won't be there
            //first time out none will have ever failed to find, so we'll always load even if something isn't there
            //there is no benefit to retrying it, except in hotswap situations

            //IF WE PASS ALL OF THE ABOVE, THEN GO AND ACTUALLY TRY TO LOAD THE THING
            ZenmevelAssetBundleCache Bundle = LoadOrRetrieveBundle( Path.BundleName );
            // Flagging the path means every later load through it returns null early without
            // looking up the bundle again.
            if ( Bundle == null )
                Path.HasEverFailedToFind = true; 
            return Bundle;
        }

        /// <summary>
        /// String overload has no path object to flag, so a missing bundle only relies on the null
        /// cached in LoadOrRetrieveBundle.
        /// </summary>
        private static ZenmevelAssetBundleCache InternalFetchBundleForIndividualLoad( string BundleName )
        {
            if (Engine_Universal.InUnitTestMode)
                return null; //never load anything when in unit test mode, since nothing will be happening anyway, and this prevents
            //possible errors in unit tests from exploding everything

            //IF WE PASS ALL OF THE ABOVE, THEN GO AND ACTUALLY TRY TO LOAD THE THING
            ZenmevelAssetBundleCache Bundle = LoadOrRetrieveBundle( BundleName );
            return Bundle;
        }

        public static Material LoadMaterialFromBundle( ZenmevelAssetBundlePath Path )
        {
            ZenmevelAssetBundleCache Bundle = InternalFetchBundleForIndividualLoad( Path );
            if ( Bundle == null )
                return null;
            return Bundle.LoadMaterialFromCache( Path );
        }

        public static Texture2D LoadTextureFromBundle( ZenmevelAssetBundlePath Path )
        {
            ZenmevelAssetBundleCache Bundle = InternalFetchBundleForIndividualLoad( Path );
            if ( Bundle == null )
                return null;
            return Bundle.LoadTextureFromCache( Path );
        }


        public static Mesh LoadMeshFromBundle( ZenmevelAssetBundlePath Path )
        {
            ZenmevelAssetBundleCache Bundle = InternalFetchBundleForIndividualLoad( Path );
            if ( Bundle == null )
                return null;
            return Bundle.LoadMeshFromCache( Path );
        }

        public static T LoadComponentFromBundle<T>( ZenmevelAssetBundlePath Path ) where T : Component
        {
            ZenmevelAssetBundleCache Bundle = InternalFetchBundleForIndividualLoad( Path );
            if ( Bundle == null )
                return null;
            return Bundle.LoadComponentFromCache<T>( Path );
        }

        public static GameObject LoadGameObjectFromBundle( ZenmevelAssetBundlePath Path )
        {
            // GameObject, direct and scriptable object loads catch and log exceptions, including
            // the blank path exception, and return null; the other typed loads let them propagate.
            try
            {
                ZenmevelAssetBundleCache Bundle = InternalFetchBundleForIndividualLoad( Path );
                if ( Bundle == null )
                    return null;
                return Bundle.LoadGameObjectFromCache( Path );
            }
            catch( Exception e )
            {
                ZenmevelDebugging.ZenmevelDebugLog( "Error load bundle item " + Path.BundleName + ":" + Path.PathInBundle + "\n" + e, Verbosity.ShowAsError );
                return null;
            }
        }

        ///<summary> Returns an actual direct reference to something in an AssetBundle, and will NEVER be destroyed. Due to Unity's
        /// rules, this direct reference must then be instantiated to use, therefore the return of actual uses will not
        /// be the same as the direct reference. You need to ensure (even more so than with the normal call) that whatever
        /// you do to instantiate this thing does not screw up its properties in a way that would break .Instantiate(), such
        /// as re-parenting it to a temporary thing or similar. Generally you will want .Instantiate as the immediate next thing
        /// you do with this direct reference, unless you have specific plans which follow those principles.</summary>
        public static GameObject LoadGameObjectFromBundle_Direct(ZenmevelAssetBundlePath Path)
        {
            try
            {
                ZenmevelAssetBundleCache Bundle = InternalFetchBundleForIndividualLoad(Path);
                if (Bundle == null)
                    return null;
                return Bundle.LoadGameObjectFromCache_Direct(Path);
            }
            catch (Exception e)
            {
                ZenmevelDebugging.ZenmevelDebugLog("Error load bundle item " + Path.BundleName + ":" + Path.PathInBundle + "\n" + e, Verbosity.ShowAsError);
                return null;
            }
        }

        public static ScriptableObject LoadScriptableObjectFromBundle(ZenmevelAssetBundlePath Path)
        {
            try
            {
                ZenmevelAssetBundleCache Bundle = InternalFetchBundleForIndividualLoad(Path);
                if (Bundle == null)
                    return null;
                return Bundle.LoadScriptableObjectFromCache(Path);
            }
            catch (Exception e)
            {
                ZenmevelDebugging.ZenmevelDebugLog("Error load bundle item " + Path.BundleName + ":" + Path.PathInBundle + "\n" + e, Verbosity.ShowAsError);
                return null;
            }
        }

        /// <summary>
        /// Use this only if you are 100% sure this is a frequently used sound, such as a weapon fire or something
        /// For things that only occur once, like a cutscene line or a tutorial voice instruction, use LoadVoiceSoundAudioClipFromBundle
        /// </summary>
        public static AudioClip LoadFrequentSoundAudioClipFromBundle( ZenmevelAssetBundlePath Path )
        {
            ZenmevelAssetBundleCache Bundle = InternalFetchBundleForIndividualLoad( Path );
            if ( Bundle == null )
                return null;
            return Bundle.LoadSoundAudioClipFromCache( Path, true );
        }

        /// <summary>
        /// Returns the direct reference from the bundle rather than an instantiated copy. Meant for sounds that are
        /// played rarely, such as a voice line, or a sound clip meant to be looped.
        /// </summary>
        public static AudioClip LoadVoiceSoundAudioClipFromBundle( ZenmevelAssetBundlePath Path )
        {
            ZenmevelAssetBundleCache Bundle = InternalFetchBundleForIndividualLoad( Path );
            if ( Bundle == null )
                return null;
            return Bundle.LoadSoundAudioClipFromCache( Path, false );
        }
        public static AudioClip LoadMusicAudioClipFromBundle(ZenmevelAssetBundlePath Path)
        {
            ZenmevelAssetBundleCache Bundle = InternalFetchBundleForIndividualLoad(Path);
            if (Bundle == null)
                return null;
            return Bundle.LoadMusicAudioClipFromCache(Path);
        }

        public static Sprite LoadUnitySpriteFromBundle( ZenmevelAssetBundlePath Path )
        {
            ZenmevelAssetBundleCache Bundle = InternalFetchBundleForIndividualLoad( Path );
            if ( Bundle == null )
                return null;
            return Bundle.LoadUnitySpriteFromCache( Path );
        }

        /// <summary>
        /// Bundle names the bundle file and is also passed through for the failure log.
        /// </summary>
        public static Sprite LoadUnitySpriteFromBundle( string Bundle, string PathInBundle )
        {
            ZenmevelAssetBundleCache Bundler = InternalFetchBundleForIndividualLoad(Bundle);
            if ( Bundler == null )
                return null;       
            return Bundler.LoadUnitySpriteFromCache( Bundle, PathInBundle );
        }
    }
}
