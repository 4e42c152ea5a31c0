// Stand-in for Unity Netcode's NetworkTransform (Netcode can't be had here): only what the scripts use.
// There is no other peer to copy the transform to; what remains is the rule of who may move it.
namespace Unity.Netcode.Components
{
    public class NetworkTransform : NetworkBehaviour
    {
        /// <summary>
        /// True: the server moves the object. False: its owner does.
        /// </summary>
        protected virtual bool OnIsServerAuthoritative()
        {
            return true;
        }

        /// <summary>
        /// Whether this process may move the object: the server when server-authoritative, else the
        /// owner.
        /// </summary>
        public bool CanCommitToTransform => OnIsServerAuthoritative() ? IsServer : IsOwner;
    }
}
