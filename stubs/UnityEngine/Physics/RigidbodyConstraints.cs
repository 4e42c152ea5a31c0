// Stand-in for UnityEngine's RigidbodyConstraints (Unity can't be had here): the flags the scripts and the physics stand-in use.
using System;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 1 << 1,
        FreezePositionY = 1 << 2,
        FreezePositionZ = 1 << 3,
        FreezeRotationX = 1 << 4,
        FreezeRotationY = 1 << 5,
        FreezeRotationZ = 1 << 6,
        FreezeRotation = FreezeRotationX | FreezeRotationY | FreezeRotationZ
    }
}
