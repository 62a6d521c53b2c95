// Stand-in for the game engine's API (see README): keeps values, does the math, renders nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        /// <summary>Every live GameObject of the scene, oldest first (bundle assets are not in it).</summary>
        internal static readonly List<GameObject> Scene = new List<GameObject>();

        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_InScene;
        private bool m_ActiveSelf = true;
        private Transform m_Transform;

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
            m_Transform = transform;
            transform.m_GameObject = this;
            m_Components.Add(transform);
            m_InScene = true;
            Scene.Add(this);
        }

        public Transform transform { get { return m_Transform; } }
        public int layer { get; set; }
        public bool isStatic { get; set; }
        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool activeInHierarchy { get { return m_InScene && ActiveChain; } }
        public GameObject gameObject { get { return this; } }

        internal bool ActiveChain
        {
            get { return m_ActiveSelf && (m_Transform.parent == null || m_Transform.parent.gameObject.ActiveChain); }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value)
                return;
            m_ActiveSelf = value;
            RefreshActivation();
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>Adds the component (and any it requires); Awake and OnEnable run once the object is active.</summary>
        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.m_Type0) == null)
                    AddComponent(req.m_Type0);
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            RefreshActivation();
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
                if (c is T found)
                    return found;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (type.IsInstanceOfType(c))
                    return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in m_Components)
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

        public T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; t != null; t = t.parent)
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
            foreach (Component c in go.m_Components)
            {
                if (c is T found)
                {
                    list.Add(found);
                    if (firstOnly)
                        return;
                }
            }
            foreach (Transform child in go.m_Transform.m_Children)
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
            if (m_Destroyed)
                return;
            bool active = activeInHierarchy;
            foreach (Component c in m_Components.ToArray())
                if (c is MonoBehaviour mb && !c.m_Destroyed)
                    mb.RefreshState(active);
            foreach (Transform child in m_Transform.m_Children.ToArray())
                child.gameObject.RefreshActivation();
        }

        internal static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            Transform t = (Transform)source.m_Transform.CloneAsset();
            t.m_Parent = null;
            t.m_Children = new List<Transform>();
            var copy = new GameObject(source.name, t)
            {
                layer = source.layer,
                isStatic = source.isStatic,
                hideFlags = source.hideFlags,
                m_ActiveSelf = source.m_ActiveSelf
            };
            map[source] = copy;
            map[source.m_Transform] = t;
            foreach (Component c in source.m_Components)
            {
                if (c is Transform)
                    continue;
                Component cc = (Component)c.CloneAsset();
                cc.m_GameObject = copy;
                cc.OnCloned();
                copy.m_Components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.m_Transform.m_Children)
                CloneTree(child.gameObject, map).m_Transform.Attach(t);
            return copy;
        }

        /// <summary>Takes a new object out of the scene, to serve as an asset (a bundle placeholder).</summary>
        internal GameObject MakeAsset()
        {
            m_InScene = false;
            Scene.Remove(this);
            return this;
        }

        internal override void DestroyNow()
        {
            if (m_Destroyed)
                return;
            foreach (Transform child in m_Transform.m_Children.ToArray())
                child.gameObject.DestroyNow();
            foreach (Component c in m_Components.ToArray())
                if (c is MonoBehaviour mb)
                    mb.RefreshState(false);
            m_Transform.Attach(null);
            Scene.Remove(this);
            m_InScene = false;
            foreach (Component c in m_Components.ToArray())
                c.DestroyNow();
            base.DestroyNow();
        }
    }
}
