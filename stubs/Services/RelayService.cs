// Stand-in for Unity.Services.Relay's RelayService (Unity's online services can't be had here): only what the scripts call.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Unity.Services.Core;
using Unity.Services.Relay.Models;

namespace Unity.Services.Relay
{
    public static class RelayService
    {
        public static RelayServiceInstance Instance { get; } = new RelayServiceInstance();

        /// <summary>Host hook: every allocation and join code is dropped.</summary>
        public static void Reset()
        {
            Instance.Clear();
        }
    }

    /// <summary>
    /// The relay server, in memory, at this machine's loopback. An unknown allocation or join code
    /// is an ArgumentException.
    /// </summary>
    public class RelayServiceInstance
    {
        const string Loopback = "127.0.0.1";
        const int Port = 9000;
        const string CodeLetters = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
        const int CodeLength = 6;

        readonly Dictionary<Guid, Allocation> allocations = new Dictionary<Guid, Allocation>();
        readonly Dictionary<Guid, string> codeByAllocation = new Dictionary<Guid, string>();
        readonly Dictionary<string, Allocation> allocationByCode = new Dictionary<string, Allocation>();
        readonly Random random = new Random();

        internal RelayServiceInstance()
        {
        }

        /// <summary>Makes a host allocation for up to maxConnections clients.</summary>
        public Task<Allocation> CreateAllocationAsync(int maxConnections)
        {
            return ServiceTask.Run(() =>
            {
                if (maxConnections < 1)
                {
                    throw new ArgumentOutOfRangeException(nameof(maxConnections), "An allocation needs room for at least one connection.");
                }
                // Every allocation here gets loopback and a fixed port, with random bytes for its
                // key and connection data, whereas the real service hands back a real relay
                // server's address and data.
                var allocation = new Allocation(Guid.NewGuid(), RandomBytes(64), RandomBytes(16), new RelayServer(Loopback, Port));
                allocations.Add(allocation.AllocationId, allocation);
                return allocation;
            });
        }

        /// <summary>The join code of that allocation (made on the first call, the same one after).</summary>
        public Task<string> GetJoinCodeAsync(Guid allocationId)
        {
            return ServiceTask.Run(() =>
            {
                if (!allocations.TryGetValue(allocationId, out Allocation allocation))
                {
                    throw new ArgumentException($"No relay allocation has the id {allocationId}.", nameof(allocationId));
                }
                if (!codeByAllocation.TryGetValue(allocationId, out string code))
                {
                    code = NewCode();
                    codeByAllocation.Add(allocationId, code);
                    allocationByCode.Add(code, allocation);
                }
                return code;
            });
        }

        /// <summary>A client's allocation joined to the host allocation behind that code.</summary>
        public Task<JoinAllocation> JoinAllocationAsync(string joinCode)
        {
            return ServiceTask.Run(() =>
            {
                if (joinCode == null || !allocationByCode.TryGetValue(joinCode, out Allocation host))
                {
                    // The real Relay service reports an unknown join code as a
                    // RelayServiceException, not an ArgumentException.
                    throw new ArgumentException($"No relay allocation has the join code '{joinCode}'.", nameof(joinCode));
                }
                return new JoinAllocation(Guid.NewGuid(), RandomBytes(64), RandomBytes(16), (byte[])host.ConnectionData.Clone(), host.RelayServer);
            });
        }

        internal void Clear()
        {
            allocations.Clear();
            codeByAllocation.Clear();
            allocationByCode.Clear();
        }

        byte[] RandomBytes(int count)
        {
            var bytes = new byte[count];
            random.NextBytes(bytes);
            return bytes;
        }

        string NewCode()
        {
            while (true)
            {
                var letters = new char[CodeLength];
                for (int i = 0; i < letters.Length; i++)
                {
                    letters[i] = CodeLetters[random.Next(CodeLetters.Length)];
                }
                string code = new string(letters);
                if (!allocationByCode.ContainsKey(code))
                {
                    return code;
                }
            }
        }
    }
}
