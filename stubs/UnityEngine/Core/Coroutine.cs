// Stand-in for UnityEngine's Coroutine and WaitForSeconds (Unity can't be had here).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Waits this many seconds of game time.</summary>
    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    /// <summary>A running routine, advanced once a frame by the loop when its wait is over. A yielded
    /// WaitForSeconds waits that long; anything else waits one frame.</summary>
    public sealed class Coroutine
    {
        internal static readonly List<Coroutine> running = new List<Coroutine>();

        internal readonly string methodName;
        private readonly MonoBehaviour owner;
        private readonly IEnumerator routine;
        private double resumeAt;
        private int lastFrame;
        private bool done;

        private Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            this.methodName = methodName;
            this.routine = routine;
            lastFrame = Time.frameCount;
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine(owner, routine, methodName);
            running.Add(coroutine);
            coroutine.Advance();
            return coroutine;
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            running.FindAll(c => ReferenceEquals(c.owner, owner) && match(c)).ForEach(c => c.done = true);
        }

        /// <summary>The loop's coroutine phase: resumes every routine whose wait is over, at most once a frame.</summary>
        internal static void RunAll()
        {
            for (int i = 0; i < running.Count; i++)
            {
                Coroutine c = running[i];
                if (c.done || c.lastFrame >= Time.frameCount)
                {
                    continue;
                }
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)
                {
                    c.done = true;
                }
                else if (c.resumeAt <= Time.Now + 1e-6)
                {
                    c.lastFrame = Time.frameCount;
                    c.Advance();
                }
            }
            running.RemoveAll(c => c.done);
        }

        private void Advance()
        {
            try
            {
                done = !routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                done = true;
            }
            resumeAt = !done && routine.Current is WaitForSeconds wait ? Time.Now + wait.seconds : 0;
        }
    }
}
