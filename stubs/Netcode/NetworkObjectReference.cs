// Stand-in for Unity Netcode's NetworkObjectReference (Netcode can't be had here): only what the scripts call.
// It holds the id of a spawned NetworkObject and finds it again in the host's registry.
using System;

namespace Unity.Netcode
{
    public struct NetworkObjectReference
    {
        private readonly ulong networkObjectId;

        public NetworkObjectReference(NetworkObject networkObject)
        {
            if (networkObject == null)
            {
                throw new ArgumentNullException(nameof(networkObject));
            }
            if (!networkObject.IsSpawned)
            {
                throw new ArgumentException(networkObject.name + " is not spawned, so no reference can be made to it.", nameof(networkObject));
            }

            networkObjectId = networkObject.NetworkObjectId;
        }

        /// <summary>
        /// Finds the referenced object if it is still spawned.
        /// </summary>
        public bool TryGet(out NetworkObject networkObject)
        {
            networkObject = null;
            NetworkManager manager = NetworkManager.Singleton;
            return networkObjectId != 0 && manager != null && manager.TryGetSpawned(networkObjectId, out networkObject);
        }

        public static implicit operator NetworkObjectReference(NetworkObject networkObject)
        {
            return new NetworkObjectReference(networkObject);
        }
    }
}
