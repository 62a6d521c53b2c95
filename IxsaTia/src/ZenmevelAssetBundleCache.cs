/*
 * Loads assets from one opened Unity AssetBundle by their path inside it and caches the results in
 * one dictionary per asset kind, keyed by that path. Each public Load method picks a dictionary
 * and whether to cache a hidden instantiated copy or the bundle's own object. It then calls
 * InternalLoad, which answers from the cache or loads from the bundle, trying fixed fallback paths
 * when the asset is missing. Failures are recorded on the ZenmevelAssetBundlePath, which
 * ZenmevelAssetBundleManager checks before fetching this cache for that path again.
 */
using System;
using System.Collections.Generic;
using IxsaTia;
using UnityEngine;

namespace IxsaTia
{
    public class ZenmevelAssetBundleCache
    {
        public string BundlePath;
        private AssetBundle Bundle;

        /// <summary>
        /// Static, so it counts copies made through Object.Instantiate by every cache instance;
        /// nothing here ever lowers it.
        /// </summary>
        public static int InstantiatedObjects = 0;

        /// <summary>
        /// Every dictionary is keyed by PathInBundle only, so different kinds of asset at the same
        /// path sit in different dictionaries without clashing.
        /// </summary>
        private Dictionary<string, Material> cachedMaterials = new Dictionary<string, Material>();
        private Dictionary<string, Sprite> cachedUnitySprites = new Dictionary<string, Sprite>();
        private Dictionary<string, Texture2D> cachedTextures = new Dictionary<string, Texture2D>();
        private Dictionary<string, Mesh> cachedMeshes = new Dictionary<string, Mesh>();
        private Dictionary<string, GameObject> cachedObjects = new Dictionary<string, GameObject>();
        private Dictionary<string, ScriptableObject> cachedScriptableObjects = new Dictionary<string, ScriptableObject>();
        private Dictionary<string, Component> cachedComponents = new Dictionary<string, Component>();
        private Dictionary<string, AudioClip> cachedSoundAudioClips = new Dictionary<string, AudioClip>();
        private Dictionary<string, AudioClip> cachedMusicAudioClips = new Dictionary<string, AudioClip>();

        public ZenmevelAssetBundleCache( string BundlePathToCache, AssetBundle BundleToCache )
        {
            BundlePath = BundlePathToCache;
            Bundle = BundleToCache;
        }

        /// <summary>
        /// Once a key is in the cache, later calls return the stored entry without touching the
        /// bundle again, including a stored null.
        /// </summary>
        private T InternalLoad<T>( ZenmevelAssetBundlePath Path, Dictionary<string, T> cache, bool cacheCopyAndNotDirectObject ) where T : UnityEngine.Object
        {
            if ( ZenmevelStrings.IsEmpty( Path.PathInBundle ) )
                throw new Exception("Blank pathInBundle passed to bundle '" + BundlePath + "'!" );
            string key = Path.PathInBundle;
            if ( cache.ContainsKey( key ) )
            {
                T precheck = cache[key];
                // A cached null means an earlier load failed, so the path object passed now is
                // marked failed too, even if it is a different instance from the one that failed
                // first.
                if ( precheck == null )
                    Path.HasEverFailedToFind = true;
                return precheck;
            }

            T FinalContent = Bundle.LoadAsset<T>( key );
            if ( !FinalContent )
            {
                ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Failed to load " + typeof( T ).Name + " '" + Path.PathInBundle + "' from bundle '" + Path.BundleName + "'", Verbosity.ShowAsInfo );
                // On a miss, the same type is requested from two fixed fallback paths in this
                // bundle, in order. The miss is logged even when a fallback succeeds, and the
                // fallback is then cached under the requested key.
                FinalContent = Bundle.LoadAsset<T>( "assets/_finalgamemeshes/fleetships/fighter/fighter.prefab" );
                if ( !FinalContent ) //if this isn't here, let's try the 
                    FinalContent = Bundle.LoadAsset<T>( "assets/arcenui/text/basictext.prefab" );
                // When all three loads fail, null is returned and the path is marked failed, which
                // makes the manager return null for it without searching again.
                if ( !FinalContent )
                {
                    cachedMaterials[key] = null;
                    Path.HasEverFailedToFind = true;
                    return null;
                }
            }

            T finalReference;
            if ( cacheCopyAndNotDirectObject )
            {
                // The copy is parented under the manager's inactive, hidden InvisibleParentT and
                // given the source's name, so it lacks Unity's "(Clone)" suffix. One copy is made
                // per key and shared by every later caller.
                finalReference = UnityEngine.Object.Instantiate(FinalContent, ZenmevelAssetBundleManager.InvisibleParentT);
                finalReference.name = FinalContent.name;
                InstantiatedObjects++;
            }
            else
                finalReference = FinalContent;
            cache[key] = finalReference;
            return finalReference;
        }

        /// <summary>
        /// Same flow as the path-based overload, but it never reads or sets HasEverFailedToFind and
        /// tries only the first fallback path.
        /// </summary>
        private T InternalLoad<T>( string BundleName, string PathInBundle, Dictionary<string, T> cache, bool cacheCopyAndNotDirectObject ) where T : UnityEngine.Object
        {
            if ( ZenmevelStrings.IsEmpty( PathInBundle ) )
                throw new Exception( "Blank pathInBundle passed to bundle '" + BundlePath + "'!" );
            string key = PathInBundle;
            if ( cache.ContainsKey( key ) )
            {
                T precheck = cache[key];
                return precheck;
            }

            T FinalContent = Bundle.LoadAsset<T>( key );
            if ( !FinalContent )
            {
                ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Failed to load " + typeof( T ).Name + " '" + PathInBundle + "' from bundle '" + BundleName + "'", Verbosity.ShowAsInfo );
                FinalContent = Bundle.LoadAsset<T>( "assets/_finalgamemeshes/fleetships/fighter/fighter.prefab" );
                if ( !FinalContent )
                {
                    cachedMaterials[key] = null;
                    return null;
                }
            }

            T finalReference;
            if ( cacheCopyAndNotDirectObject )
            {
                finalReference = UnityEngine.Object.Instantiate( FinalContent, ZenmevelAssetBundleManager.InvisibleParentT );
                finalReference.name = FinalContent.name;
                InstantiatedObjects++;
            }
            else
                finalReference = FinalContent;
            cache[key] = finalReference;
            return finalReference;
        }

        public T LoadComponentFromCache<T>( ZenmevelAssetBundlePath Path ) where T : Component
        {
            string key = Path.PathInBundle;
            // Components are cached separately from their GameObjects under the same path key, so
            // a later call skips GetComponent entirely.
            if ( cachedComponents.ContainsKey( key ) )
            {
                Component precheck = cachedComponents[key];
                if ( precheck == null )
                    Path.HasEverFailedToFind = true;
                return (T)precheck;
            }

            // The component comes from whatever GameObject cachedObjects holds for this path.
            GameObject LoadedGameObject = InternalLoad( Path, cachedObjects, true );
            if ( LoadedGameObject == null )
                return null;

            // If the GameObject has no T, the null result is cached and returned, and the path is
            // marked failed on the next call through the check above.
            T result = LoadedGameObject.GetComponent<T>();
            
            cachedComponents[key] = result;
            return result;
        }

        public Material LoadMaterialFromCache( ZenmevelAssetBundlePath Path )
        {
            return InternalLoad( Path, cachedMaterials, true );
        }

        public Texture2D LoadTextureFromCache( ZenmevelAssetBundlePath Path )
        {
            return InternalLoad( Path, cachedTextures, false );
        }

        public Mesh LoadMeshFromCache( ZenmevelAssetBundlePath Path )
        {
            return InternalLoad( Path, cachedMeshes, false );
        }

        public GameObject LoadGameObjectFromCache( ZenmevelAssetBundlePath Path )
        {
            return InternalLoad( Path, cachedObjects, true );
        }
        /// <summary>
        /// Shares the cachedObjects dictionary with LoadGameObjectFromCache, so whichever of the
        /// two first loads a path decides whether that key holds the hidden copy or the bundle's
        /// own object.
        /// </summary>
        public GameObject LoadGameObjectFromCache_Direct( ZenmevelAssetBundlePath Path )
        {
            return InternalLoad( Path, cachedObjects, false );
        }

        public AudioClip LoadSoundAudioClipFromCache( ZenmevelAssetBundlePath Path, bool CacheCopyAndNotOriginal )
        {
            return InternalLoad( Path, cachedSoundAudioClips, CacheCopyAndNotOriginal );
        }

        public AudioClip LoadMusicAudioClipFromCache( ZenmevelAssetBundlePath Path )
        {
            return InternalLoad( Path, cachedMusicAudioClips, false );
        }

        public ScriptableObject LoadScriptableObjectFromCache( ZenmevelAssetBundlePath Path )
        {
            return InternalLoad( Path, cachedScriptableObjects, true );
        }

        public Sprite LoadUnitySpriteFromCache( ZenmevelAssetBundlePath Path )
        {
            return InternalLoad( Path, cachedUnitySprites, true );
        }

        public Sprite LoadUnitySpriteFromCache( string BundleName, string PathInBundle )
        {
            return InternalLoad( BundleName, PathInBundle, cachedUnitySprites, true );
        }
    }
}
