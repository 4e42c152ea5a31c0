using System.Collections;
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;

public partial class PlayerCtrl
{
    #region Throwing Items Rpc

    /// <summary>
    /// The owner has already thrown at the hit player; the server passes the throw to the clients.
    /// </summary>
    [ServerRpc]
    public void RequestToThrowItemServerRpc(int ID, Vector3 ThrowPosition, NetworkObjectReference TargetNetworkObjectReference, Bonus bonus = Bonus.None)
    {
        if (!NetworkManager.IsListening)
            return;

        ThrowItemClientRpc(ID, ThrowPosition, TargetNetworkObjectReference, bonus);
    }

    /// <summary>
    /// The owner has already thrown along Direction; the server passes the throw to the clients.
    /// </summary>
    [ServerRpc]
    public void RequestToThrowItemServerRpc(int ID, Vector3 ThrowPosition, Vector3 Direction, Bonus bonus = Bonus.None)
    {
        if (!NetworkManager.IsListening)
            return;

        ThrowItemClientRpc(ID, ThrowPosition, Direction, bonus);
    }

    [ClientRpc]
    private void ThrowItemClientRpc(int ID, Vector3 ThrowPosition, NetworkObjectReference TargetNetworkObjectReference, Bonus bonus = Bonus.None)
    {
        if (!NetworkManager.IsListening)
            return;

        if (!IsOwner)
            if (TargetNetworkObjectReference.TryGet(out NetworkObject _TargetNetworkObject))
                ThrowItem(ID, ThrowPosition, _TargetNetworkObject.transform, bonus);
    }

    [ClientRpc]
    private void ThrowItemClientRpc(int ID, Vector3 ThrowPosition, Vector3 Direction, Bonus bonus = Bonus.None)
    {
        if (!NetworkManager.IsListening)
            return;

        if (!IsOwner)
            ThrowItem(ID, ThrowPosition, Direction, bonus);
    }

    #endregion
}
