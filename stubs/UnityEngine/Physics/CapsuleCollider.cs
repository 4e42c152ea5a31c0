// Stand-in for UnityEngine's CapsuleCollider (Unity can't be had here): only what the scripts call.
namespace UnityEngine
{
    /// <summary>Taken as a sphere of the capsule's radius at its object's position.</summary>
    public class CapsuleCollider : Collider
    {
        public float radius { get; set; } = 0.5f;

        internal override float LocalRadius => radius;
    }
}
