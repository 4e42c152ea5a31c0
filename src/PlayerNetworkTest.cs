/*
 * Syncs a player's position and heading over Netcode. The owner writes its transform into an
 * owner-writable network variable every frame. Other instances ease toward the latest value. Only
 * the rotation around the vertical axis is sent.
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
using static PlayerNetworkTest;

public class PlayerNetworkTest : NetworkBehaviour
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
            // At 30 fps the factor is 1.5, which Lerp clamps to 1, so the transform jumps straight
            // to the target. At 120 fps the factor is about 0.42.
            transform.position = Vector3.Lerp(transform.position, playerNetData.Value.Position, Time.deltaTime * 50f);
            transform.rotation = Quaternion.Lerp(transform.rotation, playerNetData.Value.Rotation, Time.deltaTime * 50f);
        }
    }
    private struct PlayerNetData : INetworkSerializable
    {
        private Vector3 position;
        /// <summary>
        /// A single yaw angle replaces a full rotation, so fewer bytes are sent each update.
        /// </summary>
        private float rotationAngle;

        internal Vector3 Position
        {
            get => position;
            set => position = value;
        }

        internal Quaternion Rotation
        {
            get => Quaternion.Euler(0, rotationAngle, 0);
            // Pitch and roll are dropped. A rotation of (10, 90, 5) is sent and rebuilt as (0, 90,
            // 0).
            set => rotationAngle = value.eulerAngles.y;
        }

        public void NetworkSerialize<T>(BufferSerializer<T> serializer) where T: IReaderWriter
        {
            serializer.SerializeValue(ref position);
            // The field order must match on the writing and reading sides. Because one method does
            // both, the two sides always agree.
            serializer.SerializeValue(ref rotationAngle);
        }
    }
}
