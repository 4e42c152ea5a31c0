// Helper for the Unity services stand-ins (Unity's online services can't be had here): completed tasks.
using System;
using System.Threading.Tasks;

namespace Unity.Services.Core
{
    /// <summary>
    /// The in-memory services answer at once: a result becomes a completed task, and an error a
    /// faulted one, so callers see it where they await, as with a real server's reply.
    /// </summary>
    internal static class ServiceTask
    {
        public static Task<T> Run<T>(Func<T> work)
        {
            try
            {
                return Task.FromResult(work());
            }
            catch (Exception e)
            {
                return Task.FromException<T>(e);
            }
        }

        public static Task Run(Action work)
        {
            try
            {
                work();
                return Task.CompletedTask;
            }
            catch (Exception e)
            {
                return Task.FromException(e);
            }
        }
    }
}
