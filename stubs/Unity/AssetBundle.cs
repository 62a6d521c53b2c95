// Stand-in for the game engine's API (see README): keeps values, does the math, renders nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// The game ships no bundles, so every bundle is empty art: LoadFromFile gives a bundle for any
    /// path, and LoadAsset gives a blank placeholder named after the asset, the same one each time
    /// the same name is asked for: a GameObject with only its Transform (or with the component
    /// asked for), kept out of the scene like an asset, or else a new object of the type asked for.
    /// </summary>
    public sealed class AssetBundle : Object
    {
        private readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static AssetBundle LoadFromFile(string path)
        {
            return new AssetBundle { name = path };
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            if (!assets.TryGetValue(name, out Object asset) || !asset)
            {
                string shortName = System.IO.Path.GetFileNameWithoutExtension(name);
                if (typeof(T).IsAbstract)
                    return null;
                if (typeof(T) == typeof(GameObject) || typeof(T) == typeof(Object))
                    asset = new GameObject(shortName).MakeAsset();
                else if (typeof(Component).IsAssignableFrom(typeof(T)))
                    asset = new GameObject(shortName).MakeAsset().AddComponent(typeof(T));
                else
                    asset = (Object)Activator.CreateInstance(typeof(T), true);
                asset.name = shortName;
                assets[name] = asset;
            }
            return asset as T;
        }
    }
}
