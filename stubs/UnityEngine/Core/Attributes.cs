// Stand-in for UnityEngine's script attributes (Unity can't be had here), plus the stand-ins' own CopyOnInstantiate.
using System;

namespace UnityEngine
{
    /// <summary>A private field that Instantiate copies, as Unity serializes it.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    /// <summary>AddComponent refuses a second component of this type on one object.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute
    {
    }

    /// <summary>Stand-ins only: Instantiate copies this reference-type field (lists and arrays element by element).</summary>
    [AttributeUsage(AttributeTargets.Field)]
    internal sealed class CopyOnInstantiateAttribute : Attribute
    {
    }
}
