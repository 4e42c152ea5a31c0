// Stand-in for Unity's UnitySynchronizationContext (Unity can't be had here): async continuations run inside Engine.Step.
using System.Collections.Concurrent;
using System.Threading;

namespace UnityEngine
{
    internal sealed class LoopSynchronizationContext : SynchronizationContext
    {
        private readonly ConcurrentQueue<(SendOrPostCallback callback, object state)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();

        public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));

        /// <summary>Runs what was posted before this call; an exception (as thrown from an async void) is logged.</summary>
        internal void RunPending()
        {
            for (int n = queue.Count; n > 0 && queue.TryDequeue(out (SendOrPostCallback callback, object state) item); n--)
            {
                Engine.Guard(() => item.callback(item.state));
            }
        }
    }
}
