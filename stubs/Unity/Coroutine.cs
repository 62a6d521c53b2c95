// Stand-in for the game engine's API (see README): keeps values, does the math, renders nothing.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A running routine from StartCoroutine. A yielded IEnumerator runs nested until it ends; any
    /// other value waits one frame.
    /// </summary>
    internal sealed class Coroutine
    {
        private readonly MonoBehaviour owner;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private int steppedInFrame = -1;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal bool IsDone { get { return stack.Count == 0; } }

        /// <summary>Runs the routine up to its next wait, once a frame, while its owner is active.</summary>
        internal void Step()
        {
            if (!owner || !owner.gameObject.ActiveInHierarchy)
            {
                stack.Clear();
                return;
            }
            if (steppedInFrame == Time.FrameCount)
                return;
            steppedInFrame = Time.FrameCount;
            while (stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (System.Exception e)
                {
                    stack.Clear();
                    PlayerLoop.Report(e);
                    return;
                }
                if (!more)
                {
                    stack.Pop();
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                return;
            }
        }
    }
}
