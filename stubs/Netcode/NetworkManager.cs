// Stand-in for Unity Netcode's NetworkManager (Netcode can't be had here): only what the scripts call,
// plus the host hooks AddRemoteClient and (the real member) DisconnectClient.
// This process is the host and there is no other: StartHost makes it the server and client 0,
// remote clients are simulated by AddRemoteClient, and nothing is ever sent.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Unity.Netcode
{
    /// <summary>
    /// The settings a scene fills in on its NetworkManager.
    /// </summary>
    public class NetworkConfig
    {
        /// <summary>
        /// When set, an instance is spawned as the player object of each client that connects
        /// (the host's own client included).
        /// </summary>
        public GameObject PlayerPrefab;
    }

    /// <summary>
    /// A connected client as the server sees it.
    /// </summary>
    public class NetworkClient
    {
        public NetworkObject PlayerObject { get; internal set; }
    }

    public class NetworkManager : MonoBehaviour
    {
        /// <summary>
        /// The client id of the server (and of the host's own client).
        /// </summary>
        public const ulong ServerClientId = 0;

        public static NetworkManager Singleton { get; private set; }

        public NetworkConfig NetworkConfig = new NetworkConfig();

        private readonly Dictionary<ulong, NetworkClient> connectedClients = new Dictionary<ulong, NetworkClient>();
        private readonly List<ulong> connectedClientsIds = new List<ulong>();
        private readonly Dictionary<ulong, NetworkObject> spawnedObjects = new Dictionary<ulong, NetworkObject>();
        private readonly List<PendingDisconnect> pendingDisconnects = new List<PendingDisconnect>();
        private ulong nextClientId = 1;
        private ulong nextNetworkObjectId = 1;
        private NetworkSceneManager sceneManager;

        private class PendingDisconnect
        {
            public ulong ClientId;
            public bool Due;
        }

        public event Action<ulong> OnClientConnectedCallback;
        public event Action<ulong> OnClientDisconnectCallback;

        public bool IsServer { get; private set; }
        public bool IsClient { get; private set; }
        public bool IsHost => IsServer && IsClient;
        public bool IsListening { get; private set; }
        public ulong LocalClientId { get; private set; }

        /// <summary>
        /// The connected clients by id (only the server knows them).
        /// </summary>
        public IReadOnlyDictionary<ulong, NetworkClient> ConnectedClients => connectedClients;

        /// <summary>
        /// The ids of the connected clients, in the order they connected (a copy).
        /// </summary>
        public IReadOnlyList<ulong> ConnectedClientsIds => new List<ulong>(connectedClientsIds);

        public NetworkSceneManager SceneManager => sceneManager ??= new NetworkSceneManager(this);

        private void Awake()
        {
            Singleton = this;
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// Starts this process as server and client 0: spawns the scene's NetworkObjects, then the
        /// host's player object if a player prefab is set, then raises OnClientConnectedCallback(0).
        /// </summary>
        public bool StartHost()
        {
            if (IsListening)
            {
                Debug.LogWarning("NetworkManager is already listening; StartHost ignored.");
                return false;
            }

            IsServer = true;
            IsClient = true;
            IsListening = true;
            LocalClientId = ServerClientId;

            AddClient(ServerClientId);
            SpawnSceneObjects();
            SpawnPlayerObject(ServerClientId);
            OnClientConnectedCallback?.Invoke(ServerClientId);
            return true;
        }

        /// <summary>
        /// Starts this process as a client. No server exists in this process, so it never connects
        /// and nothing else happens.
        /// </summary>
        public bool StartClient()
        {
            if (IsListening)
            {
                Debug.LogWarning("NetworkManager is already listening; StartClient ignored.");
                return false;
            }

            IsClient = true;
            IsListening = true;
            return true;
        }

        /// <summary>
        /// Stops the session: spawned objects are despawned (those spawned at runtime are destroyed,
        /// those placed in their scene are kept), clients and pending work are cleared.
        /// </summary>
        public void Shutdown()
        {
            foreach (NetworkObject networkObject in new List<NetworkObject>(spawnedObjects.Values))
            {
                if (networkObject != null)
                {
                    networkObject.Despawn(!networkObject.IsSceneObject);
                }
            }

            spawnedObjects.Clear();
            connectedClients.Clear();
            connectedClientsIds.Clear();
            pendingDisconnects.Clear();
            sceneManager?.CancelPendingLoad();

            IsServer = false;
            IsClient = false;
            IsListening = false;
            LocalClientId = ServerClientId;
            nextClientId = 1;
        }

        /// <summary>
        /// Disconnects a remote client. OnClientDisconnectCallback is raised in a later frame, while
        /// the client is still in ConnectedClients; after it the client is removed and the objects
        /// it owns are despawned.
        /// </summary>
        public void DisconnectClient(ulong clientId)
        {
            if (!IsServer)
            {
                Debug.LogWarning("Only the server can disconnect a client.");
                return;
            }
            if (clientId == LocalClientId)
            {
                Debug.LogWarning("The host's own client can't be disconnected; Shutdown stops the host.");
                return;
            }
            if (!connectedClients.ContainsKey(clientId) || pendingDisconnects.Exists(pending => pending.ClientId == clientId))
            {
                return;
            }

            pendingDisconnects.Add(new PendingDisconnect { ClientId = clientId });
        }

        /// <summary>
        /// Host hook: a fake remote client connects. It gets the next client id and is added to
        /// ConnectedClients, its player object is spawned if a player prefab is set, then
        /// OnClientConnectedCallback is raised. Returns the new client's id.
        /// </summary>
        public ulong AddRemoteClient()
        {
            if (!IsServer)
            {
                throw new InvalidOperationException("Only a listening host can take a remote client.");
            }

            ulong clientId = nextClientId++;
            AddClient(clientId);
            SpawnPlayerObject(clientId);
            OnClientConnectedCallback?.Invoke(clientId);
            return clientId;
        }

        /// <summary>
        /// Raises the disconnects that became due in an earlier frame.
        /// </summary>
        private void Update()
        {
            List<PendingDisconnect> due = pendingDisconnects.FindAll(pending => pending.Due);
            pendingDisconnects.RemoveAll(pending => pending.Due);

            foreach (ulong clientId in due.ConvertAll(pending => pending.ClientId))
            {
                if (!IsServer || !connectedClients.ContainsKey(clientId))
                {
                    continue;
                }

                try
                {
                    OnClientDisconnectCallback?.Invoke(clientId);
                }
                finally
                {
                    RemoveClient(clientId);
                }
            }
        }

        /// <summary>
        /// A disconnect asked for in this frame becomes due for the next frame's Update.
        /// </summary>
        private void LateUpdate()
        {
            foreach (PendingDisconnect pending in pendingDisconnects)
            {
                pending.Due = true;
            }
        }

        internal void SpawnSceneObjects()
        {
            foreach (NetworkObject networkObject in FindObjectsOfType<NetworkObject>())
            {
                if (networkObject != null && !networkObject.IsSpawned)
                {
                    networkObject.SpawnBy(this, ServerClientId, false, true, true);
                }
            }
        }

        internal ulong Register(NetworkObject networkObject, bool playerObject)
        {
            ulong id = nextNetworkObjectId++;
            spawnedObjects[id] = networkObject;

            if (playerObject && connectedClients.TryGetValue(networkObject.OwnerClientId, out NetworkClient client))
            {
                client.PlayerObject = networkObject;
            }
            return id;
        }

        internal void Unregister(NetworkObject networkObject)
        {
            spawnedObjects.Remove(networkObject.NetworkObjectId);

            foreach (NetworkClient client in connectedClients.Values)
            {
                if (ReferenceEquals(client.PlayerObject, networkObject))
                {
                    client.PlayerObject = null;
                }
            }
        }

        /// <summary>
        /// Whether the object is spawned here; a destroyed object no longer is.
        /// </summary>
        internal bool IsRegistered(NetworkObject networkObject)
        {
            return networkObject != null
                && spawnedObjects.TryGetValue(networkObject.NetworkObjectId, out NetworkObject spawned)
                && ReferenceEquals(spawned, networkObject);
        }

        internal bool TryGetSpawned(ulong networkObjectId, out NetworkObject networkObject)
        {
            if (spawnedObjects.TryGetValue(networkObjectId, out networkObject) && networkObject != null)
            {
                return true;
            }

            networkObject = null;
            return false;
        }

        private void AddClient(ulong clientId)
        {
            connectedClients[clientId] = new NetworkClient();
            connectedClientsIds.Add(clientId);
        }

        private void RemoveClient(ulong clientId)
        {
            if (!connectedClients.Remove(clientId))
            {
                return;
            }
            connectedClientsIds.Remove(clientId);

            foreach (NetworkObject networkObject in new List<NetworkObject>(spawnedObjects.Values))
            {
                if (networkObject != null && networkObject.OwnerClientId == clientId)
                {
                    networkObject.Despawn();
                }
            }
        }

        private void SpawnPlayerObject(ulong clientId)
        {
            GameObject prefab = NetworkConfig.PlayerPrefab;
            if (prefab != null)
            {
                Instantiate(prefab).GetComponent<NetworkObject>().SpawnBy(this, clientId, true, false, false);
            }
        }
    }
}
