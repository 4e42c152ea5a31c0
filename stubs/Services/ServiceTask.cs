// Helper for the Unity services stand-ins (Unity's online services can't be had here): completed tasks.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Unity.Services.Core
{
    /// <summary>
    /// The in-memory services answer at once: a result becomes a completed task, and an error a
    /// faulted one, so callers see it where they await, as with a real server's reply. While
    /// UnityServices.Offline is set, every call fails so.
    /// </summary>
    internal static class ServiceTask
    {
        public static Task<T> Run<T>(Func<T> work)
        {
            try
            {
                Reach();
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
                Reach();
                work();
                return Task.CompletedTask;
            }
            catch (Exception e)
            {
                return Task.FromException(e);
            }
        }

        static void Reach()
        {
            if (UnityServices.Offline)
            {
                throw new HttpRequestException("No network: the server can't be reached.");
            }
        }
    }
}
