// Stand-in for Unity Netcode's NetworkBehaviour (Netcode can't be had here): only what the scripts call.
// The roles come from the NetworkManager of this process; ownership from the NetworkObject on this
// object or its nearest parent.
using UnityEngine;

namespace Unity.Netcode
{
    public abstract class NetworkBehaviour : MonoBehaviour
    {
        public NetworkManager NetworkManager => Unity.Netcode.NetworkManager.Singleton;

        public NetworkObject NetworkObject => gameObject.GetComponentInParent<NetworkObject>();

        public bool IsServer => NetworkManager != null && NetworkManager.IsServer;

        public bool IsClient => NetworkManager != null && NetworkManager.IsClient;

        public bool IsHost => NetworkManager != null && NetworkManager.IsHost;

        public bool IsOwner => NetworkObject != null && NetworkObject.IsOwner;

        public ulong OwnerClientId
        {
            get
            {
                NetworkObject networkObject = NetworkObject;
                return networkObject != null ? networkObject.OwnerClientId : Unity.Netcode.NetworkManager.ServerClientId;
            }
        }

        /// <summary>
        /// Called when the NetworkObject this behaviour belongs to is spawned.
        /// </summary>
        public virtual void OnNetworkSpawn()
        {
        }
    }
}
