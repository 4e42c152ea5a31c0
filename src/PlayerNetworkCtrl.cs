/*
 * Syncs a player's position and rotation over Netcode. The owner writes its transform into an
 * owner-writable network variable every frame. Every other instance eases its own transform toward
 * the latest value. The rotation is sent as full Euler angles.
 */
using Unity.Netcode;
using UnityEngine;
using Unity.Netcode.Transports.UTP;
using UnityEngine.UI;
using Unity.Services.Lobbies;
using Unity.Services.Relay;
using Unity.Services.Authentication;
using Unity.Services.Core;
using Unity.Services.Lobbies.Models;
using Unity.Services.Relay.Models;
using static PlayerNetworkCtrl;

public class PlayerNetworkCtrl : NetworkBehaviour
{
    private NetworkVariable<PlayerNetData> playerNetData = new NetworkVariable<PlayerNetData>(
        readPerm: NetworkVariableReadPermission.Everyone,
        writePerm: NetworkVariableWritePermission.Owner);

    private void Update()
    {
        if (IsOwner)
        {
            playerNetData.Value = new PlayerNetData
            {
                Position = transform.position,
                Rotation = transform.rotation,
            };
        }
        else
        {
            // The factor is deltaTime times 50. At 60 fps it is about 0.83, which closes most of
            // the gap each frame. At 50 fps or below it reaches 1, and because Lerp clamps, the
            // transform snaps to the target.
            transform.position = Vector3.Lerp(transform.position, playerNetData.Value.Position, Time.deltaTime * 50f);
            transform.rotation = Quaternion.Lerp(transform.rotation, playerNetData.Value.Rotation, Time.deltaTime * 50f);
        }
    }

    private struct PlayerNetData : INetworkSerializable
    {
        private Vector3 position;
        private Vector3 rotationEuler;

        internal Vector3 Position
        {
            get => position;
            set => position = value;
        }

        internal Quaternion Rotation
        {
            get => Quaternion.Euler(rotationEuler);
            // The rotation is stored as Euler angles. Reading it back gives the same orientation,
            // but the individual angles may differ from those that were set.
            set => rotationEuler = value.eulerAngles;
        }

        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T : IReaderWriter
        {
            // The same method both writes and reads, so the field order here sets the layout sent
            // over the network.
            serializer.SerializeValue(ref position);
            serializer.SerializeValue(ref rotationEuler);
        }
    }
}
