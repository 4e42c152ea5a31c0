// Stand-in for UnityEngine.SceneManagement (Unity can't be had here): scenes are builders the host registers by name.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single
    }

    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static readonly List<string> queue = new List<string>();

        /// <summary>Raised with the scene's name after its builder has run (a handler's exception is logged).</summary>
        public static event Action<string> SceneLoaded;

        /// <summary>Host hook: the builder that creates the scene's objects (run inside Engine.Build) when it loads.</summary>
        public static void Register(string name, Action build) => builders[name] = build;

        /// <summary>Queued; carried out at the start of the next Engine.Step, which first destroys every object
        /// not kept by DontDestroyOnLoad.</summary>
        public static void LoadScene(string sceneName) => queue.Add(sceneName);

        internal static void LoadPending()
        {
            while (queue.Count > 0)
            {
                string name = queue[0];
                queue.RemoveAt(0);
                if (!builders.TryGetValue(name, out Action build))
                {
                    Debug.LogError("Scene '" + name + "' couldn't be loaded: no builder is registered under that name.");
                    continue;
                }
                Engine.UnloadScene();
                Engine.Guard(() => Engine.Build(build));
                foreach (Delegate handler in SceneLoaded?.GetInvocationList() ?? Array.Empty<Delegate>())
                {
                    Engine.Guard(() => ((Action<string>)handler)(name));
                }
            }
        }

        internal static void Reset() => queue.Clear();
    }
}
