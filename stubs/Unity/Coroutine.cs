// Stand-in for the game engine's API (see README): keeps values, does the math, renders nothing.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    /// <summary>
    /// A running routine from StartCoroutine. It may yield null (next frame), WaitForSeconds,
    /// another IEnumerator (run nested until it ends) or a Coroutine (wait until it ends); any
    /// other value waits one frame.
    /// </summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private float resumeAt;
        private int steppedInFrame = -1;
        private Coroutine waitingFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            stack.Push(routine);
        }

        internal bool IsDone { get { return stack.Count == 0; } }

        internal void Stop() { stack.Clear(); }

        /// <summary>Runs the routine up to its next wait, if its current wait is over.</summary>
        internal void Step()
        {
            if (!Owner || !Owner.gameObject.activeInHierarchy)
            {
                Stop();
                return;
            }
            if (steppedInFrame == Time.frameCount || Time.time < resumeAt || (waitingFor != null && !waitingFor.IsDone))
                return;
            steppedInFrame = Time.frameCount;
            waitingFor = null;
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
                    Stop();
                    PlayerLoop.Report(e);
                    return;
                }
                if (!more)
                {
                    stack.Pop();
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                if (yielded is Coroutine other)
                {
                    if (other.IsDone)
                        continue;
                    waitingFor = other;
                }
                else if (yielded is WaitForSeconds wait)
                    resumeAt = Time.time + wait.m_Seconds;
                return;
            }
        }
    }
}
