// Stand-in for the game engine's API (see README): keeps values, does the math, renders nothing.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Calls its listeners in the order they were added.</summary>
    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { listeners.RemoveAll(l => l == call); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> l in listeners.ToArray())
                l(arg0);
        }
    }
}
