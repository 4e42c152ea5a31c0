// Stand-in for UnityEngine's RaycastHit (Unity can't be had here): only what the scripts call.
namespace UnityEngine
{
    /// <summary>Where a ray met a collider (filled by Physics.Raycast).</summary>
    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }

        public Transform transform => collider != null ? collider.transform : null;
    }
}
