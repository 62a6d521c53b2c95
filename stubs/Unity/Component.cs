// Stand-in for the game engine's API (see README): keeps values, does the math, renders nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject?.transform; } }

        public override string name
        {
            get { return gameObject != null ? gameObject.name : base.name; }
            set
            {
                if (gameObject != null)
                    gameObject.name = value;
                else
                    base.name = value;
            }
        }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        internal Component GetComponent(Type type) { return gameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }

        /// <summary>Called on a fresh copy made by Instantiate, after gameObject is set.</summary>
        internal virtual void OnCloned()
        {
        }
    }

    public class Behaviour : Component
    {
        private bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value)
                    return;
                isEnabled = value;
                if (this is MonoBehaviour mb && gameObject != null)
                    mb.RefreshState(gameObject.ActiveInHierarchy);
            }
        }

        internal bool IsActiveAndEnabled { get { return isEnabled && gameObject != null && gameObject.ActiveInHierarchy; } }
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

        private bool awoken;
        internal bool Started;
        private bool onEnableCalled;

        /// <summary>
        /// Returns nothing in this stub, while Unity's StartCoroutine returns the Coroutine it
        /// started. As in Unity, the routine runs to its first yield at once. On an inactive
        /// object, Coroutine.Step here drops the routine silently, whereas Unity refuses to start
        /// it and logs an error.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine(this, routine);
            PlayerLoop.Coroutines.Add(co);
            co.Step();
        }

        internal override void OnCloned()
        {
            awoken = false;
            Started = false;
            onEnableCalled = false;
        }

        /// <summary>Brings Awake/OnEnable/OnDisable up to date with whether the object is active.</summary>
        internal void RefreshState(bool objectActive)
        {
            if (objectActive && !awoken)
            {
                awoken = true;
                Send(Get().Awake);
            }
            bool shouldBeEnabled = objectActive && enabled && !Destroyed;
            if (shouldBeEnabled && !onEnableCalled)
            {
                onEnableCalled = true;
                Send(Get().OnEnable);
            }
            else if (!shouldBeEnabled && onEnableCalled)
            {
                onEnableCalled = false;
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
