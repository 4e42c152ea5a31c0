// Stand-in for Unity Netcode's NetworkSceneManager (Netcode can't be had here): only what the scripts call.
// A networked load is an ordinary scene load that the host marks; when it has been built, the new
// scene's NetworkObjects are spawned and OnLoadEventCompleted is raised for every connected client.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Unity.Netcode
{
    public delegate void LoadEventCompletedHandler(string sceneName, LoadSceneMode loadSceneMode, List<ulong> clientsCompleted, List<ulong> clientsTimedOut);

    public class NetworkSceneManager
    {
        private readonly NetworkManager manager;
        private string pendingSceneName;
        private LoadSceneMode pendingMode;
        private bool listening;

        internal NetworkSceneManager(NetworkManager manager)
        {
            this.manager = manager;
        }

        /// <summary>
        /// Raised on the server once a networked load is done and its NetworkObjects are spawned.
        /// </summary>
        public event LoadEventCompletedHandler OnLoadEventCompleted;

        /// <summary>
        /// Loads a scene for every peer (only the server may).
        /// </summary>
        public void LoadScene(string sceneName, LoadSceneMode loadSceneMode)
        {
            if (!manager.IsServer)
            {
                Debug.LogWarning("Only the server can load a networked scene (" + sceneName + ").");
                return;
            }

            pendingSceneName = sceneName;
            pendingMode = loadSceneMode;
            if (!listening)
            {
                UnityEngine.SceneManagement.SceneManager.SceneLoaded += OnSceneLoaded;
                listening = true;
            }
            UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName);
        }

        internal void CancelPendingLoad()
        {
            if (listening)
            {
                UnityEngine.SceneManagement.SceneManager.SceneLoaded -= OnSceneLoaded;
                listening = false;
            }
            pendingSceneName = null;
        }

        private void OnSceneLoaded(string sceneName)
        {
            if (sceneName != pendingSceneName)
            {
                return;
            }

            LoadSceneMode mode = pendingMode;
            CancelPendingLoad();

            manager.SpawnSceneObjects();
            OnLoadEventCompleted?.Invoke(sceneName, mode, new List<ulong>(manager.ConnectedClientsIds), new List<ulong>());
        }
    }
}
