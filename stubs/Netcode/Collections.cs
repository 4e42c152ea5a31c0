// Stand-in for Unity.Collections (can't be had here): CakePartyManager has `using Unity.Collections;`
// but uses none of its types, so the namespace only needs to exist; this internal marker makes it so.
namespace Unity.Collections
{
    internal static class NamespaceMarker
    {
    }
}
