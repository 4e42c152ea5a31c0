// Stand-in for Unity Netcode's RPC attributes and RPC parameters (Netcode can't be had here).
// This process is the host and there is no other, so an RPC is a plain method: calling it runs it
// here, and the attributes and parameters only describe what a network would do with the call.
using System;
using System.Collections.Generic;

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
    /// Which clients a ClientRpc is meant for (plain data; nothing is sent).
    /// </summary>
    public struct ClientRpcSendParams
    {
        public IReadOnlyList<ulong> TargetClientIds;
    }

    /// <summary>
    /// The parameters of a ClientRpc call (plain data; nothing is sent).
    /// </summary>
    public struct ClientRpcParams
    {
        public ClientRpcSendParams Send;
    }
}
