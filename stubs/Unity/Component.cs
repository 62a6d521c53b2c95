// Stand-in for the game engine's API (see README): keeps values, does the math, renders nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return m_GameObject?.transform; } }

        public override string name
        {
            get { return m_GameObject != null ? m_GameObject.name : base.name; }
            set
            {
                if (m_GameObject != null)
                    m_GameObject.name = value;
                else
                    base.name = value;
            }
        }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }

        /// <summary>Called on a fresh copy made by Instantiate, after gameObject is set.</summary>
        internal virtual void OnCloned()
        {
        }

        internal override void DestroyNow()
        {
            if (m_Destroyed)
                return;
            if (this is Transform && !m_GameObject.m_Destroyed && m_GameObject.m_InScene)
            {
                Debug.LogError("Can't destroy Transform component of '" + name + "'.");
                return;
            }
            if (this is MonoBehaviour mb)
                mb.RefreshState(false);
            m_GameObject?.m_Components.Remove(this);
            base.DestroyNow();
        }
    }

    public class Behaviour : Component
    {
        private bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                    return;
                m_Enabled = value;
                if (this is MonoBehaviour mb && m_GameObject != null)
                    mb.RefreshState(m_GameObject.activeInHierarchy);
            }
        }

        public bool isActiveAndEnabled { get { return m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy; } }
    }

    /// <summary>
    /// Base of the game's scripts. The engine's messages (Awake, OnEnable, Start, Update,
    /// LateUpdate, OnGUI, OnDisable, OnApplicationQuit) are found by name, public or private,
    /// without parameters, and called by GameObject activation and by PlayerLoop.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        private sealed class Messages
        {
            public MethodInfo Awake, OnEnable, OnDisable, Start, Update, LateUpdate, OnGUI, OnApplicationQuit;
        }

        private static readonly Dictionary<Type, Messages> messageCache = new Dictionary<Type, Messages>();

        internal bool m_Awoken;
        internal bool m_Started;
        private bool m_OnEnableCalled;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine(this, routine);
            PlayerLoop.Coroutines.Add(co);
            co.Step();
            return co;
        }

        internal override void OnCloned()
        {
            m_Awoken = false;
            m_Started = false;
            m_OnEnableCalled = false;
        }

        /// <summary>Brings Awake/OnEnable/OnDisable up to date with whether the object is active.</summary>
        internal void RefreshState(bool objectActive)
        {
            if (objectActive && !m_Awoken)
            {
                m_Awoken = true;
                Send(Get().Awake);
            }
            bool shouldBeEnabled = objectActive && enabled && !m_Destroyed;
            if (shouldBeEnabled && !m_OnEnableCalled)
            {
                m_OnEnableCalled = true;
                Send(Get().OnEnable);
            }
            else if (!shouldBeEnabled && m_OnEnableCalled)
            {
                m_OnEnableCalled = false;
                Send(Get().OnDisable);
            }
        }

        internal void SendStart() { Send(Get().Start); }
        internal void SendUpdate() { Send(Get().Update); }
        internal void SendLateUpdate() { Send(Get().LateUpdate); }
        internal void SendOnGUI() { Send(Get().OnGUI); }
        internal void SendOnApplicationQuit() { Send(Get().OnApplicationQuit); }

        private void Send(MethodInfo method)
        {
            if (method == null)
                return;
            try
            {
                method.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                PlayerLoop.Report(e.InnerException ?? e);
            }
        }

        private Messages Get()
        {
            Type type = GetType();
            if (!messageCache.TryGetValue(type, out Messages m))
            {
                m = new Messages
                {
                    Awake = Find(type, "Awake"),
                    OnEnable = Find(type, "OnEnable"),
                    OnDisable = Find(type, "OnDisable"),
                    Start = Find(type, "Start"),
                    Update = Find(type, "Update"),
                    LateUpdate = Find(type, "LateUpdate"),
                    OnGUI = Find(type, "OnGUI"),
                    OnApplicationQuit = Find(type, "OnApplicationQuit")
                };
                messageCache[type] = m;
            }
            return m;
        }

        private static MethodInfo Find(Type type, string name)
        {
            for (; type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            {
                MethodInfo method = type.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method != null)
                    return method;
            }
            return null;
        }
    }

    public class ScriptableObject : Object
    {
    }
}
