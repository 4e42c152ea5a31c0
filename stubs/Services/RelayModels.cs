// Stand-in for Unity.Services.Relay.Models (Unity's online services can't be had here): only what the scripts call.
using System;

namespace Unity.Services.Relay.Models
{
    /// <summary>The relay server's endpoint: this machine's loopback.</summary>
    public class RelayServer
    {
        internal RelayServer(string ipV4, int port)
        {
            IpV4 = ipV4;
            Port = port;
        }

        public string IpV4 { get; }
        public int Port { get; }
    }

    /// <summary>A host's place on the relay.</summary>
    public class Allocation
    {
        internal Allocation(Guid allocationId, byte[] key, byte[] connectionData, RelayServer relayServer)
        {
            AllocationId = allocationId;
            Key = key;
            ConnectionData = connectionData;
            RelayServer = relayServer;
        }

        public Guid AllocationId { get; }
        public byte[] AllocationIdBytes
        {
            get { return AllocationId.ToByteArray(); }
        }
        public byte[] Key { get; }
        public byte[] ConnectionData { get; }
        public RelayServer RelayServer { get; }
    }

    /// <summary>A joining client's place on the relay, with the connection data of the host it joins.</summary>
    public class JoinAllocation : Allocation
    {
        internal JoinAllocation(Guid allocationId, byte[] key, byte[] connectionData, byte[] hostConnectionData, RelayServer relayServer)
            : base(allocationId, key, connectionData, relayServer)
        {
            HostConnectionData = hostConnectionData;
        }

        public byte[] HostConnectionData { get; }
    }
}
