// Stand-in for Unity Netcode's UnityTransport (Netcode can't be had here): only what the scripts call.
// Nothing is sent; the transport keeps the relay data set on it so the host and tests can read it.
using UnityEngine;

namespace Unity.Netcode.Transports.UTP
{
    public class UnityTransport : MonoBehaviour
    {
        public string RelayAddress { get; private set; }
        public ushort RelayPort { get; private set; }
        public byte[] AllocationId { get; private set; }
        public byte[] Key { get; private set; }
        public byte[] ConnectionData { get; private set; }

        /// <summary>
        /// The host's connection data, set for a client only (null for a host).
        /// </summary>
        public byte[] HostConnectionData { get; private set; }

        public bool IsSecure { get; private set; }

        /// <summary>
        /// True once relay data is set: the host or client goes through the relay.
        /// </summary>
        public bool UsesRelay { get; private set; }

        /// <summary>
        /// Relay data for a host: its own allocation.
        /// </summary>
        public void SetHostRelayData(string ipAddress, ushort port, byte[] allocationId, byte[] key, byte[] connectionData, bool isSecure = false)
        {
            SetRelayData(ipAddress, port, allocationId, key, connectionData, null, isSecure);
        }

        /// <summary>
        /// Relay data for a client: its allocation and the host's connection data.
        /// </summary>
        public void SetClientRelayData(string ipAddress, ushort port, byte[] allocationId, byte[] key, byte[] connectionData, byte[] hostConnectionData, bool isSecure = false)
        {
            SetRelayData(ipAddress, port, allocationId, key, connectionData, hostConnectionData, isSecure);
        }

        private void SetRelayData(string ipAddress, ushort port, byte[] allocationId, byte[] key, byte[] connectionData, byte[] hostConnectionData, bool isSecure)
        {
            RelayAddress = ipAddress;
            RelayPort = port;
            AllocationId = allocationId;
            Key = key;
            ConnectionData = connectionData;
            HostConnectionData = hostConnectionData;
            IsSecure = isSecure;
            UsesRelay = true;
        }
    }
}
