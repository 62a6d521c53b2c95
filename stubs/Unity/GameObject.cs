// Stand-in for the game engine's API (see README): keeps values, does the math, renders nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        /// <summary>Every live GameObject of the scene, oldest first (bundle assets are not in it).</summary>
        internal static readonly List<GameObject> Scene = new List<GameObject>();

        internal readonly List<Component> Components = new List<Component>();
        internal bool InScene;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, new Transform())
        {
        }

        public GameObject(string name, params Type[] components) : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform())
        {
            foreach (Type t in components)
                if (!typeof(Transform).IsAssignableFrom(t))
                    AddComponent(t);
        }

        private GameObject(string name, Transform transform)
        {
            this.name = name;
            this.transform = transform;
            transform.gameObject = this;
            Components.Add(transform);
            InScene = true;
            Scene.Add(this);
        }

        public Transform transform { get; private set; }
        /// <summary>
        /// Keeps any int in this stub. Unity accepts only layers 0 to 31 and logs an error for any
        /// other value.
        /// </summary>
        public int layer { get; set; }
        public bool isStatic { get; set; }
        public bool activeSelf { get; private set; } = true;
        internal bool ActiveInHierarchy { get { return InScene && ActiveChain; } }

        internal bool ActiveChain
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.ActiveChain); }
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value)
                return;
            activeSelf = value;
            RefreshActivation();
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>Adds the component (and any it requires); Awake and OnEnable run once the object is active.</summary>
        internal Component AddComponent(Type componentType)
        {
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.RequiredType) == null)
                    AddComponent(req.RequiredType);
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.gameObject = this;
            Components.Add(c);
            RefreshActivation();
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in Components)
                if (c is T found)
                    return found;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in Components)
                if (type.IsInstanceOfType(c))
                    return c;
            return null;
        }

        internal T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in Components)
                if (c is T found)
                    list.Add(found);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list, true);
            return list.Count > 0 ? list[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list, false);
            return list.ToArray();
        }

        internal T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (!t.gameObject.ActiveChain)
                    continue;
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                    return found;
            }
            return default(T);
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> list, bool firstOnly)
        {
            if (!includeInactive && !go.ActiveChain)
                return;
            foreach (Component c in go.Components)
            {
                if (c is T found)
                {
                    list.Add(found);
                    if (firstOnly)
                        return;
                }
            }
            foreach (Transform child in go.transform.Children)
            {
                Collect(child.gameObject, includeInactive, list, firstOnly);
                if (firstOnly && list.Count > 0)
                    return;
            }
        }

        /// <summary>
        /// Runs Awake and OnEnable on the behaviours of this object and its children that have
        /// become active, and OnDisable on those that have stopped being active.
        /// </summary>
        internal void RefreshActivation()
        {
            if (Destroyed)
                return;
            bool active = ActiveInHierarchy;
            foreach (Component c in Components.ToArray())
                if (c is MonoBehaviour mb && !c.Destroyed)
                    mb.RefreshState(active);
            foreach (Transform child in transform.Children.ToArray())
                child.gameObject.RefreshActivation();
        }

        internal static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            Transform t = (Transform)source.transform.CloneAsset();
            var copy = new GameObject(source.name, t)
            {
                layer = source.layer,
                isStatic = source.isStatic,
                hideFlags = source.hideFlags,
                activeSelf = source.activeSelf
            };
            map[source] = copy;
            map[source.transform] = t;
            foreach (Component c in source.Components)
            {
                if (c is Transform)
                    continue;
                Component cc = (Component)c.CloneAsset();
                cc.gameObject = copy;
                cc.OnCloned();
                copy.Components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.Children)
                CloneTree(child.gameObject, map).transform.Attach(t);
            return copy;
        }

        /// <summary>Takes a new object out of the scene, to serve as an asset (a bundle placeholder).</summary>
        internal GameObject MakeAsset()
        {
            InScene = false;
            Scene.Remove(this);
            return this;
        }

        internal override void DestroyNow()
        {
            if (Destroyed)
                return;
            foreach (Transform child in transform.Children.ToArray())
                child.gameObject.DestroyNow();
            foreach (Component c in Components.ToArray())
                if (c is MonoBehaviour mb)
                    mb.RefreshState(false);
            transform.Attach(null);
            Scene.Remove(this);
            InScene = false;
            foreach (Component c in Components.ToArray())
                c.DestroyNow();
            base.DestroyNow();
        }
    }
}
