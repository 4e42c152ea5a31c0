// Stand-in for UnityEngine's Physics (Unity can't be had here): Raycast as the scripts call it, and the fixed-step simulation the frame loop runs.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Plain physics: every collider is a sphere at its object (see Collider), rigidbodies move by their
    /// velocity and forces with no gravity and no collision response, and overlaps involving a trigger
    /// send OnTriggerEnter (first step of the overlap) and OnTriggerStay (every step of it, the first
    /// included, after the step's Enter messages) to both objects.
    /// </summary>
    public static class Physics
    {
        /// <summary>Every layer.</summary>
        public const int DefaultRaycastLayers = ~0;

        // Pairs that overlapped at the last step, each kept once, as first found.
        private static readonly HashSet<(Collider, Collider)> Touching = new HashSet<(Collider, Collider)>();

        /// <summary>
        /// Casts a ray from origin along direction and gives the nearest enabled collider (triggers too) on an
        /// active object on the masked layers within maxDistance. A sphere the ray starts inside is not hit.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo,
            float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            Vector3 unit = direction.normalized;
            if (unit == Vector3.zero || maxDistance < 0f)
            {
                return false;
            }

            bool found = false;
            foreach (Collider collider in Object.FindObjectsOfType<Collider>())
            {
                if (!collider.enabled || (layerMask & (1 << collider.gameObject.layer)) == 0)
                {
                    continue;
                }
                Vector3 center = collider.WorldCenter;
                float radius = collider.WorldRadius;
                Vector3 fromCenter = origin - center;
                float startOffset = fromCenter.sqrMagnitude - radius * radius;
                if (startOffset <= 0f)
                {
                    continue;
                }
                // Distance t along the ray where |origin + unit * t - center| = radius.
                float half = Vector3.Dot(fromCenter, unit);
                float discriminant = half * half - startOffset;
                if (discriminant < 0f)
                {
                    continue;
                }
                float t = -half - MathF.Sqrt(discriminant);
                if (t < 0f || t > maxDistance || (found && t >= hitInfo.distance))
                {
                    continue;
                }
                Vector3 point = origin + unit * t;
                hitInfo = new RaycastHit
                {
                    collider = collider,
                    point = point,
                    distance = t
                };
                found = true;
            }
            return found;
        }

        /// <summary>Forgets the overlaps of the last step (called by Engine.Reset).</summary>
        internal static void Reset()
        {
            Touching.Clear();
        }

        /// <summary>One fixed step, run by the frame loop after FixedUpdate.</summary>
        internal static void Simulate(float dt)
        {
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
            {
                body.Step(dt);
            }

            Collider[] colliders = Array.FindAll(Object.FindObjectsOfType<Collider>(), collider => collider.enabled);

            List<(Collider, Collider)> entered = new List<(Collider, Collider)>();
            List<(Collider, Collider)> staying = new List<(Collider, Collider)>();
            for (int i = 0; i < colliders.Length; i++)
            {
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Collider a = colliders[i];
                    Collider b = colliders[j];
                    if (!Overlap(a, b))
                    {
                        continue;
                    }
                    (Collider, Collider) pair = Touching.Contains((b, a)) ? (b, a) : (a, b);
                    if (!Touching.Contains(pair))
                    {
                        entered.Add(pair);
                    }
                    staying.Add(pair);
                }
            }

            Touching.Clear();
            Touching.UnionWith(staying);

            foreach ((Collider first, Collider second) in entered)
            {
                Send("OnTriggerEnter", first, second);
            }
            foreach ((Collider first, Collider second) in staying)
            {
                Send("OnTriggerStay", first, second);
            }
        }

        /// <summary>
        /// Whether two colliders should report: at least one a trigger, not on the same object or the same
        /// Rigidbody, and the spheres overlap.
        /// </summary>
        private static bool Overlap(Collider a, Collider b)
        {
            if (!a.isTrigger && !b.isTrigger)
            {
                return false;
            }
            if (a.gameObject == b.gameObject)
            {
                return false;
            }
            Rigidbody bodyA = a.attachedRigidbody;
            if (bodyA != null && bodyA == b.attachedRigidbody)
            {
                return false;
            }
            float reach = a.WorldRadius + b.WorldRadius;
            return (a.WorldCenter - b.WorldCenter).sqrMagnitude < reach * reach;
        }

        /// <summary>Sends message to both objects, each with the other's collider, skipping one destroyed or deactivated meanwhile.</summary>
        private static void Send(string message, Collider first, Collider second)
        {
            if (first != null && second != null && first.gameObject.activeInHierarchy)
            {
                Messages.SendMessage(first.gameObject, message, second);
            }
            if (first != null && second != null && second.gameObject.activeInHierarchy)
            {
                Messages.SendMessage(second.gameObject, message, first);
            }
        }
    }
}
