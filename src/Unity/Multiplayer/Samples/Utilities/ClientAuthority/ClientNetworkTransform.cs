using Unity.Netcode.Components;
using UnityEngine;

namespace Unity.Multiplayer.Samples.Utilities.ClientAuthority
{
    /// <summary>
    /// Used for syncing a transform with client side changes pushed to server
    /// </summary>
    [DisallowMultipleComponent]
    public class ClientNetworkTransform : NetworkTransform
    {
        /// <inheritdoc/>
        protected override bool OnIsServerAuthoritative()
        {
            // False makes the owning client, not the server, authoritative over this transform.
            return false;
        }
    }
}
