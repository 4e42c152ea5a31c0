// Stand-in for UnityEngine's Rigidbody (Unity can't be had here): only what the scripts call.
using System;

namespace UnityEngine
{
    /// <summary>
    /// A body moved each fixed step by Physics.Simulate: forces added since the last step change its
    /// velocity, drag damps it, and its object moves by velocity times the step. No gravity and no
    /// collision response. A kinematic body is not moved and keeps no velocity.
    /// </summary>
    public class Rigidbody : Component
    {
        // Spin is capped at this many radians per second, as Unity's default maxAngularVelocity.
        private const float MaxAngularSpeed = 7f;

        // Spin damping, as drag for the spin: Unity's default angularDrag.
        private const float AngularDrag = 0.05f;

        private bool kinematic;
        private Vector3 linearVelocity;
        private Vector3 spin;
        private Vector3 pendingAcceleration;
        private Vector3 pendingAngularAcceleration;

        /// <summary>Linear damping: each step the velocity is divided by (1 + drag * step).</summary>
        public float drag { get; set; }

        public RigidbodyConstraints constraints { get; set; }

        public bool isKinematic
        {
            get => kinematic;
            set
            {
                kinematic = value;
                if (value)
                {
                    linearVelocity = Vector3.zero;
                    spin = Vector3.zero;
                    ClearPending();
                }
            }
        }

        public Vector3 velocity => linearVelocity;

        /// <summary>A force on a body of mass 1, taken at the next physics step; ignored by a kinematic body.</summary>
        public void AddForce(Vector3 force)
        {
            if (!kinematic)
            {
                pendingAcceleration += force;
            }
        }

        /// <summary>As AddForce, for the spin (an inertia of 1 on every axis).</summary>
        public void AddTorque(Vector3 torque)
        {
            if (!kinematic)
            {
                pendingAngularAcceleration += torque;
            }
        }

        /// <summary>One fixed step: called by Physics.Simulate for each body on an active object.</summary>
        internal void Step(float dt)
        {
            if (kinematic)
            {
                ClearPending();
                return;
            }

            linearVelocity += pendingAcceleration * dt;
            linearVelocity /= 1f + Math.Max(drag, 0f) * dt;
            if (constraints.HasFlag(RigidbodyConstraints.FreezePositionY))
            {
                linearVelocity.y = 0f;
            }

            spin += pendingAngularAcceleration * dt;
            spin /= 1f + AngularDrag * dt;
            if (constraints.HasFlag(RigidbodyConstraints.FreezeRotation))
            {
                spin = Vector3.zero;
            }
            if (spin.magnitude > MaxAngularSpeed)
            {
                spin = spin.normalized * MaxAngularSpeed;
            }
            ClearPending();

            if (linearVelocity != Vector3.zero)
            {
                transform.position += linearVelocity * dt;
            }
            float turn = spin.magnitude * dt * Mathf.Rad2Deg;
            if (turn > 0f)
            {
                transform.rotation = Quaternion.AngleAxis(turn, spin) * transform.rotation;
            }
        }

        private void ClearPending()
        {
            pendingAcceleration = Vector3.zero;
            pendingAngularAcceleration = Vector3.zero;
        }
    }
}
