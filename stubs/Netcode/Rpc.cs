// Stand-in for Unity Netcode's RPC attributes and RPC parameters (Netcode can't be had here).
// This process is the host and there is no other, so an RPC is a plain method: calling it runs it
// here. Only a ClientRpc given ClientRpcParams runs where its targets include this process's client:
// the build step in CodeGen/ puts that check (TargetsLocalClient) at its start, as Netcode's own does.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Unity.Netcode
{
    /// <summary>
    /// Marks a method that clients ask the server to run. RequireOwnership: only the object's owner
    /// may call it (true by default).
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ServerRpcAttribute : Attribute
    {
        public bool RequireOwnership { get; set; } = true;
    }

    /// <summary>
    /// Marks a method that the server runs on the clients.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class ClientRpcAttribute : Attribute
    {
    }

    /// <summary>
    /// Which clients a ClientRpc is meant for (nothing is sent).
    /// </summary>
    public struct ClientRpcSendParams
    {
        public IReadOnlyList<ulong> TargetClientIds;
    }

    /// <summary>
    /// The parameters of a ClientRpc call (nothing is sent).
    /// </summary>
    public struct ClientRpcParams
    {
        public ClientRpcSendParams Send;

        /// <summary>
        /// Whether this process's client is among the targets; every client is when none are named.
        /// </summary>
        public bool TargetsLocalClient => Send.TargetClientIds == null
            || (NetworkManager.Singleton != null && Send.TargetClientIds.Contains(NetworkManager.Singleton.LocalClientId));
    }
}
