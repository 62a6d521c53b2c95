// Stand-in for the game engine's API (see README): keeps values, does the math, renders nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// The engine player's frame, for the host and tests to drive. RunFrame advances Time, calls
    /// Start (once, before a behaviour's first Update), Update, then steps the coroutines, then
    /// LateUpdate and OnGUI, on every enabled MonoBehaviour of an active GameObject, removes what
    /// Destroy marked, and rolls Input over to the next frame. An exception thrown by a script is
    /// printed and kept in Exceptions, and the frame goes on, as in the engine.
    /// </summary>
    public static class PlayerLoop
    {
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();

        /// <summary>Exceptions thrown by scripts and coroutines, oldest first.</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>Runs one frame that lasts deltaTime seconds.</summary>
        public static void RunFrame(float deltaTime)
        {
            Time.Advance(deltaTime);
            List<MonoBehaviour> behaviours = ActiveBehaviours();
            foreach (MonoBehaviour b in behaviours)
            {
                if (!b.Started && b.IsActiveAndEnabled)
                {
                    b.Started = true;
                    b.SendStart();
                }
            }
            foreach (MonoBehaviour b in behaviours)
                if (b.Started && b.IsActiveAndEnabled)
                    b.SendUpdate();
            foreach (Coroutine co in Coroutines.ToArray())
                co.Step();
            Coroutines.RemoveAll(co => co.IsDone);
            foreach (MonoBehaviour b in behaviours)
                if (b.Started && b.IsActiveAndEnabled)
                    b.SendLateUpdate();
            foreach (MonoBehaviour b in behaviours)
                if (b.Started && b.IsActiveAndEnabled)
                    b.SendOnGUI();
            Object.FlushDestroyed();
            Input.EndFrame();
        }

        /// <summary>Calls OnApplicationQuit on every MonoBehaviour of the scene, as the engine does when the player quits.</summary>
        public static void Quit()
        {
            foreach (GameObject go in GameObject.Scene.ToArray())
                foreach (Component c in go.Components.ToArray())
                    if (c is MonoBehaviour b)
                        b.SendOnApplicationQuit();
        }

        internal static void Report(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }

        private static List<MonoBehaviour> ActiveBehaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in GameObject.Scene)
                if (go.ActiveInHierarchy)
                    foreach (Component c in go.Components)
                        if (c is MonoBehaviour b)
                            list.Add(b);
            return list;
        }
    }
}
