// Stand-in for UnityEngine's SphereCollider (Unity can't be had here): only what the scripts call.
namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;

        internal override float LocalRadius => radius;
    }
}
