// Stand-in for Unity Netcode's NetworkObject (Netcode can't be had here): only what the scripts call.
// Spawning registers the object with the listening host's NetworkManager and calls OnNetworkSpawn on
// the NetworkBehaviours it carries. The spawn state is read back from that registry, so a clone made
// by Instantiate from a spawned object is not itself spawned.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Unity.Netcode
{
    public class NetworkObject : MonoBehaviour
    {
        /// <summary>
        /// The manager that spawned this object; IsSpawned asks its registry.
        /// </summary>
        private NetworkManager spawnManager;

        public ulong NetworkObjectId { get; private set; }

        /// <summary>
        /// The client that owns this object; the server (0) unless spawned as a client's player.
        /// </summary>
        public ulong OwnerClientId { get; private set; }

        public bool IsSpawned => spawnManager != null && spawnManager.IsRegistered(this);

        /// <summary>
        /// True in the process of the client that owns the spawned object.
        /// </summary>
        public bool IsOwner => IsSpawned && spawnManager.IsClient && OwnerClientId == spawnManager.LocalClientId;

        /// <summary>
        /// True for an object that was in its scene and spawned with it (kept on shutdown).
        /// </summary>
        internal bool IsSceneObject { get; private set; }

        /// <summary>
        /// Spawns the object owned by the server. A root object spawned with destroyWithScene false
        /// outlives scene loads.
        /// </summary>
        public void Spawn(bool destroyWithScene = false)
        {
            SpawnBy(NetworkManager.Singleton, NetworkManager.ServerClientId, false, destroyWithScene, false);
        }

        /// <summary>
        /// Spawns the object as the player object of the given client, who owns it.
        /// </summary>
        public void SpawnAsPlayerObject(ulong clientId, bool destroyWithScene = false)
        {
            SpawnBy(NetworkManager.Singleton, clientId, true, destroyWithScene, false);
        }

        /// <summary>
        /// Takes the object off the network; by default its GameObject is destroyed too.
        /// </summary>
        public void Despawn(bool destroy = true)
        {
            if (!IsSpawned)
            {
                return;
            }

            spawnManager.Unregister(this);
            if (destroy)
            {
                Destroy(gameObject);
            }
        }

        internal void SpawnBy(NetworkManager manager, ulong ownerClientId, bool playerObject, bool destroyWithScene, bool sceneObject)
        {
            if (manager == null || !manager.IsServer)
            {
                throw new InvalidOperationException("Only a listening server or host can spawn " + name + ".");
            }
            if (IsSpawned)
            {
                throw new InvalidOperationException(name + " is already spawned.");
            }

            spawnManager = manager;
            OwnerClientId = ownerClientId;
            IsSceneObject = sceneObject;
            NetworkObjectId = manager.Register(this, playerObject);

            if (!destroyWithScene && transform.parent == null)
            {
                DontDestroyOnLoad(gameObject);
            }

            foreach (NetworkBehaviour behaviour in GetNetworkBehaviours())
            {
                behaviour.OnNetworkSpawn();
            }
        }

        /// <summary>
        /// The NetworkBehaviours on this object and on its children that have no NetworkObject of
        /// their own.
        /// </summary>
        private List<NetworkBehaviour> GetNetworkBehaviours()
        {
            List<NetworkBehaviour> behaviours = new List<NetworkBehaviour>();
            foreach (NetworkBehaviour behaviour in gameObject.GetComponentsInChildren<NetworkBehaviour>())
            {
                if (ReferenceEquals(behaviour.NetworkObject, this))
                {
                    behaviours.Add(behaviour);
                }
            }
            return behaviours;
        }
    }
}
