// Stand-in for UnityEngine's RigidbodyConstraints (Unity can't be had here): the flags the scripts and the physics stand-in use.
using System;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionY = 1 << 2,
        FreezeRotation = 1 << 4 | 1 << 5 | 1 << 6
    }
}
