// Stand-in for the game engine's API (see README): keeps values, does the math, renders nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags
    {
        None,
        HideInHierarchy
    }

    /// <summary>
    /// Base of every engine object. A destroyed object compares equal to null and converts to
    /// false, as in the engine. Destroy takes effect at the end of the current frame.
    /// </summary>
    public class Object
    {
        private static readonly List<Object> pendingDestroy = new List<Object>();

        internal bool Destroyed;

        public virtual string name { get; set; } = string.Empty;

        public HideFlags hideFlags { get; set; }

        public static implicit operator bool(Object o)
        {
            return (object)o != null && !o.Destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.Destroyed;
            bool bNull = (object)b == null || b.Destroyed;
            if (aNull || bNull)
                return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public override bool Equals(object other) { return other is Object o ? this == o : other == null && Destroyed; }
        public override int GetHashCode() { return base.GetHashCode(); }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Instantiate(original, null, false);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return Instantiate(original, parent, false);
        }

        /// <summary>
        /// Copies an object. A GameObject or Component is copied with its whole GameObject, its
        /// children and their components (fields copied shallowly, references into the copied
        /// tree re-pointed at the copies), then placed under parent.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
        {
            GameObject sourceGO = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceGO == null)
            {
                Object copy = original.CloneAsset();
                copy.Destroyed = false;
                copy.name = original.name + "(Clone)";
                return (T)copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject root = GameObject.CloneTree(sourceGO, map);
            root.name = sourceGO.name + "(Clone)";
            foreach (Object copy in map.Values)
                if (copy is MonoBehaviour)
                    Repoint(copy, map);
            Transform t = root.transform, src = sourceGO.transform;
            if (parent != null)
            {
                t.SetParent(parent, false);
                if (instantiateInWorldSpace)
                {
                    t.position = src.position;
                    t.rotation = src.rotation;
                }
            }
            else
            {
                t.localPosition = src.position;
                t.localRotation = src.rotation;
            }
            root.RefreshActivation();
            return (T)map[original];
        }

        /// <summary>Points the copy's fields (and its arrays and lists of objects) at the copies of what they referenced.</summary>
        private static void Repoint(Object copy, Dictionary<Object, Object> map)
        {
            for (Type type = copy.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = f.GetValue(copy);
                    if (value is Object o && map.TryGetValue(o, out Object mapped))
                        f.SetValue(copy, mapped);
                    else if (value is IList list && (f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType.IsGenericType ? f.FieldType.GetGenericArguments()[0] : null) is Type element && typeof(Object).IsAssignableFrom(element))
                    {
                        IList fresh = f.FieldType.IsArray ? (IList)((Array)list).Clone() : (IList)Activator.CreateInstance(f.FieldType, list);
                        for (int i = 0; i < fresh.Count; i++)
                            if (fresh[i] is Object item && map.TryGetValue(item, out Object mappedItem))
                                fresh[i] = mappedItem;
                        f.SetValue(copy, fresh);
                    }
                }
            }
        }

        /// <summary>A shallow copy; kinds holding their own tables copy those too.</summary>
        internal virtual Object CloneAsset()
        {
            return (Object)MemberwiseClone();
        }

        /// <summary>Marks obj for removal at the end of the frame (PlayerLoop.RunFrame).</summary>
        public static void Destroy(Object obj)
        {
            if (obj && !pendingDestroy.Contains(obj))
                pendingDestroy.Add(obj);
        }

        internal static void FlushDestroyed()
        {
            Object[] pending = pendingDestroy.ToArray();
            pendingDestroy.Clear();
            foreach (Object obj in pending)
                if (obj)
                    obj.DestroyNow();
        }

        internal virtual void DestroyNow()
        {
            Destroyed = true;
        }

        /// <summary>The first active component of type T in the scene.</summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in GameObject.Scene.ToArray())
            {
                if (!go.ActiveInHierarchy)
                    continue;
                if (go is T self)
                    return self;
                foreach (Component c in go.Components)
                    if (c is T found)
                        return found;
            }
            return null;
        }
    }
}
