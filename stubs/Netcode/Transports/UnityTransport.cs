// Stand-in for Unity Netcode's UnityTransport (Netcode can't be had here): only what the scripts call.
// Nothing is sent; the transport keeps the connection data set on it so the host and tests can read it.
using UnityEngine;

namespace Unity.Netcode.Transports.UTP
{
    public class UnityTransport : MonoBehaviour
    {
        public byte[] ConnectionData { get; private set; }

        /// <summary>
        /// The host's connection data, set for a client only (null for a host).
        /// </summary>
        public byte[] HostConnectionData { get; private set; }

        /// <summary>
        /// Relay data for a host: its own allocation.
        /// </summary>
        public void SetHostRelayData(string ipAddress, ushort port, byte[] allocationId, byte[] key, byte[] connectionData)
        {
            SetRelayData(connectionData, null);
        }

        /// <summary>
        /// Relay data for a client: its allocation and the host's connection data.
        /// </summary>
        public void SetClientRelayData(string ipAddress, ushort port, byte[] allocationId, byte[] key, byte[] connectionData, byte[] hostConnectionData)
        {
            SetRelayData(connectionData, hostConnectionData);
        }

        private void SetRelayData(byte[] connectionData, byte[] hostConnectionData)
        {
            ConnectionData = connectionData;
            HostConnectionData = hostConnectionData;
        }
    }
}
