// Stand-in for UnityEngine's Collider (Unity can't be had here): only what the scripts and the physics stand-in call.
using System;

namespace UnityEngine
{
    /// <summary>
    /// A collider, taken by the physics stand-in as a sphere around its object's position
    /// (radius from the concrete collider, times the largest axis of the object's world scale).
    /// </summary>
    public class Collider : Component
    {
        /// <summary>A disabled collider takes part in no trigger and no raycast.</summary>
        public bool enabled { get; set; } = true;

        /// <summary>A trigger reports overlaps through OnTriggerEnter/OnTriggerStay; no collision response is simulated anyway.</summary>
        public bool isTrigger { get; set; }

        /// <summary>The Rigidbody on this object or the nearest parent, or null.</summary>
        public Rigidbody attachedRigidbody => gameObject.GetComponentInParent<Rigidbody>();

        /// <summary>The radius before scaling; SphereCollider and CapsuleCollider give theirs.</summary>
        internal virtual float LocalRadius => 0f;

        internal Vector3 WorldCenter => transform.position;

        /// <summary>LocalRadius times the largest axis of the world scale (the local scales multiplied up the parents).</summary>
        internal float WorldRadius
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                return LocalRadius * Math.Max(Math.Abs(scale.x), Math.Max(Math.Abs(scale.y), Math.Abs(scale.z)));
            }
        }
    }
}
