// Stand-in for Unity Netcode's NetworkVariable and its permissions (Netcode can't be had here).
// This process is the only peer, so the value is simply held here; the permissions are taken but
// neither kept nor enforced.
namespace Unity.Netcode
{
    public enum NetworkVariableReadPermission
    {
        Everyone
    }

    public enum NetworkVariableWritePermission
    {
        Server,
        Owner
    }

    /// <summary>
    /// A value shared by all peers.
    /// </summary>
    public class NetworkVariable<T>
    {
        public NetworkVariable(T value = default,
            NetworkVariableReadPermission readPerm = NetworkVariableReadPermission.Everyone,
            NetworkVariableWritePermission writePerm = NetworkVariableWritePermission.Server)
        {
            Value = value;
        }

        public T Value { get; set; }
    }
}
