// Stand-in for Unity Netcode's NetworkVariable and its permissions (Netcode can't be had here).
// This process is the only peer, so the value is simply held here; the permissions are taken but
// neither kept nor enforced, since the host also runs the RPCs meant for the other clients.
using System;
using System.Collections.Generic;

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
    /// A value shared by all peers. Setting a different value raises OnValueChanged(previous, current).
    /// </summary>
    public class NetworkVariable<T>
    {
        private T value;

        public Action<T, T> OnValueChanged;

        public NetworkVariable(T value = default,
            NetworkVariableReadPermission readPerm = NetworkVariableReadPermission.Everyone,
            NetworkVariableWritePermission writePerm = NetworkVariableWritePermission.Server)
        {
            this.value = value;
        }

        public T Value
        {
            get => value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(this.value, value))
                {
                    return;
                }

                T previous = this.value;
                this.value = value;
                OnValueChanged?.Invoke(previous, value);
            }
        }
    }
}
