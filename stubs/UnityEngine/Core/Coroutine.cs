// Stand-in for UnityEngine's Coroutine, YieldInstruction and WaitForSeconds (Unity can't be had here).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    /// <summary>Waits this many seconds of game time.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    /// <summary>A running routine, advanced once a frame by the loop when its wait is over. A yielded IEnumerator
    /// runs nested; a yielded Coroutine is waited for; null or anything else waits one frame.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal static readonly List<Coroutine> running = new List<Coroutine>();

        internal readonly string methodName;
        private readonly MonoBehaviour owner;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private double resumeAt;
        private Coroutine waitingFor;
        private int lastFrame;
        private bool done;

        private Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            this.methodName = methodName;
            stack.Push(routine);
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
                else if (c.resumeAt <= Time.Now + 1e-6 && (c.waitingFor == null || c.waitingFor.done))
                {
                    c.lastFrame = Time.frameCount;
                    c.Advance();
                }
            }
            running.RemoveAll(c => c.done);
        }

        private void Advance()
        {
            resumeAt = 0;
            waitingFor = null;
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    done = true;
                    return;
                }
                if (!moved)
                {
                    stack.Pop();
                    done = stack.Count == 0;
                }
                else if (top.Current is IEnumerator nested)
                {
                    stack.Push(nested);
                }
                else
                {
                    resumeAt = top.Current is WaitForSeconds wait ? Time.Now + wait.seconds : 0;
                    waitingFor = top.Current as Coroutine;
                    return;
                }
            }
        }
    }
}
