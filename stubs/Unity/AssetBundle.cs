// Stand-in for the game engine's API (see README): keeps values, does the math, renders nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// The game ships no art, so a bundle file is a placeholder: a text file whose lines name the
    /// components a prefab carries, "<asset>: <type>, <type>", with "<asset>/<child>: <type>" for a
    /// child object (lines starting with # are comments). A line "<asset> layer: <index>" sets the
    /// prefab's layer, and "<asset> <field>: <value>, <value>" gives an array field of a listed
    /// component its values: numbers, or blank assets by name (a mesh, or the clip of an entry that
    /// holds one, as a sound item's clips do). LoadAsset gives a blank placeholder named
    /// after the asset, the same one each time the same name is asked for: a GameObject kept out of
    /// the scene like an asset, with the components its bundle lists (or the component asked for),
    /// or else a new object of the type asked for. The assets a listed component refers to are
    /// blank too: its empty array fields get empty arrays, its empty asset fields new blank assets.
    /// Its serialized references to components point into the placeholder: a component field gets
    /// the listed component of that type on its object or a child, and an array of entries that
    /// pair a name with a component gets one entry per child carrying that component, named after
    /// the child.
    /// </summary>
    public sealed class AssetBundle : Object
    {
        private readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        private readonly Dictionary<string, string[]> componentsByAsset = new Dictionary<string, string[]>();

        public static AssetBundle LoadFromFile(string path)
        {
            AssetBundle bundle = new AssetBundle { name = path };
            foreach (string line in System.IO.File.Exists(path) ? System.IO.File.ReadAllLines(path) : new string[0])
            {
                int colon = line.IndexOf(':');
                if (colon > 0 && !line.StartsWith("#"))
                    bundle.componentsByAsset[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            }
            return bundle;
        }

        private GameObject MakePrefab(string AssetName, string ShortName)
        {
            GameObject prefab = NewPlaceholder(ShortName, AssetName);
            List<Component> listed = new List<Component>();
            foreach (KeyValuePair<string, string[]> entry in componentsByAsset)
            {
                GameObject target = prefab;
                if (entry.Key.StartsWith(AssetName + "/"))
                {
                    target = NewPlaceholder(entry.Key.Substring(AssetName.Length + 1), entry.Key);
                    target.transform.SetParent(prefab.transform, false);
                }
                else if (entry.Key != AssetName)
                    continue;
                foreach (string typeName in entry.Value)
                {
                    Type type = FindType(typeName.Trim());
                    if (type != typeof(RectTransform))
                        listed.Add(target.AddComponent(type));
                }
            }
            foreach (KeyValuePair<string, string[]> entry in componentsByAsset)
                if (entry.Key.StartsWith(AssetName + " "))
                    SetMember(prefab, entry.Key.Substring(AssetName.Length + 1), entry.Value);
            // Filled once every listed component is on the placeholder, so they can refer to one another.
            foreach (Component component in listed)
                FillBlankReferences(component);
            return prefab;
        }

        /// <summary>An object whose line lists RectTransform gets it as its transform, as interface objects have.</summary>
        private GameObject NewPlaceholder(string Name, string Key)
        {
            bool isRect = componentsByAsset.TryGetValue(Key, out string[] types) && Array.Exists(types, t => t.Trim() == typeof(RectTransform).FullName);
            return (isRect ? new GameObject(Name, typeof(RectTransform)) : new GameObject(Name)).MakeAsset();
        }

        private static Type FindType(string FullName)
        {
            foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType(FullName);
                if (type != null)
                    return type;
            }
            throw new InvalidOperationException("No component type " + FullName);
        }

        private static void FillBlankReferences(Component Listed)
        {
            foreach (System.Reflection.FieldInfo field in Listed.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
            {
                Type type = field.FieldType;
                if (field.GetValue(Listed) != null)
                    continue;
                bool serialized = field.IsPublic || field.IsDefined(typeof(SerializeField), false);
                if (type.IsArray)
                    field.SetValue(Listed, serialized ? EntriesPerChild(Listed, type.GetElementType()) : Array.CreateInstance(type.GetElementType(), 0));
                else if (typeof(Component).IsAssignableFrom(type) && serialized)
                    field.SetValue(Listed, FindInChildren(Listed.transform, type));
                else if (typeof(Object).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject) && !type.IsAbstract)
                    field.SetValue(Listed, Activator.CreateInstance(type, true));
            }
        }

        private static void SetMember(GameObject Prefab, string Member, string[] Values)
        {
            if (Member == "layer")
            {
                Prefab.layer = int.Parse(Values[0]);
                return;
            }
            foreach (Component component in Prefab.GetComponents<Component>())
            {
                System.Reflection.FieldInfo field = component.GetType().GetField(Member);
                if (field == null)
                    continue;
                Type elementType = field.FieldType.GetElementType();
                Array array = Array.CreateInstance(elementType, Values.Length);
                for (int i = 0; i < Values.Length; i++)
                    array.SetValue(FromText(Values[i].Trim(), elementType), i);
                field.SetValue(component, array);
            }
        }

        /// <summary>A number, a blank asset of that name, or an entry whose asset field holds one.</summary>
        private static object FromText(string Text, Type ValueType)
        {
            if (ValueType.IsPrimitive)
                return Convert.ChangeType(Text, ValueType, System.Globalization.CultureInfo.InvariantCulture);
            if (typeof(Object).IsAssignableFrom(ValueType))
            {
                Object asset = (Object)Activator.CreateInstance(ValueType, true);
                asset.name = Text;
                return asset;
            }
            object entry = Activator.CreateInstance(ValueType);
            System.Reflection.FieldInfo assetField = Array.Find(ValueType.GetFields(), f => typeof(Object).IsAssignableFrom(f.FieldType));
            assetField.SetValue(entry, FromText(Text, assetField.FieldType));
            return entry;
        }

        private static Component FindInChildren(Transform Parent, Type ComponentType)
        {
            Component found = Parent.GetComponent(ComponentType);
            for (int i = 0; found == null && i < Parent.childCount; i++)
                found = Parent.GetChild(i).GetComponent(ComponentType);
            return found;
        }

        /// <summary>
        /// For entries of a serializable class with a string field and a component field: one per
        /// child carrying that component, the string set to the child's name. Else an empty array.
        /// </summary>
        private static Array EntriesPerChild(Component Listed, Type EntryType)
        {
            var entries = new List<object>();
            System.Reflection.FieldInfo[] fields = EntryType.GetFields();
            System.Reflection.FieldInfo nameField = Array.Find(fields, f => f.FieldType == typeof(string));
            System.Reflection.FieldInfo componentField = Array.Find(fields, f => typeof(Component).IsAssignableFrom(f.FieldType));
            if (EntryType.IsSerializable && !typeof(Object).IsAssignableFrom(EntryType) && nameField != null && componentField != null)
                for (int i = 0; i < Listed.transform.childCount; i++)
                {
                    Transform child = Listed.transform.GetChild(i);
                    Component component = child.GetComponent(componentField.FieldType);
                    if (component == null)
                        continue;
                    object entry = Activator.CreateInstance(EntryType);
                    nameField.SetValue(entry, child.name);
                    componentField.SetValue(entry, component);
                    entries.Add(entry);
                }
            Array array = Array.CreateInstance(EntryType, entries.Count);
            for (int i = 0; i < entries.Count; i++)
                array.SetValue(entries[i], i);
            return array;
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            if (!assets.TryGetValue(name, out Object asset) || !asset)
            {
                string shortName = System.IO.Path.GetFileNameWithoutExtension(name);
                if (typeof(T).IsAbstract)
                    return null;
                if (typeof(T) == typeof(GameObject) || typeof(T) == typeof(Object))
                    asset = MakePrefab(name, shortName);
                else if (typeof(Component).IsAssignableFrom(typeof(T)))
                {
                    GameObject prefab = MakePrefab(name, shortName);
                    asset = prefab.GetComponent(typeof(T)) ?? prefab.AddComponent(typeof(T));
                }
                else
                    asset = (Object)Activator.CreateInstance(typeof(T), true);
                asset.name = shortName;
                assets[name] = asset;
            }
            return asset as T;
        }
    }
}
