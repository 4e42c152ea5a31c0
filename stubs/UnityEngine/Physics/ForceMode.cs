// Stand-in for UnityEngine's ForceMode (Unity can't be had here): how Rigidbody.AddForce/AddTorque take their vector.
namespace UnityEngine
{
    public enum ForceMode
    {
        /// <summary>A force over the step: divided by the mass, times the step.</summary>
        Force,
        /// <summary>An acceleration over the step: times the step.</summary>
        Acceleration,
        /// <summary>A push at once: divided by the mass.</summary>
        Impulse,
        /// <summary>A change of velocity at once.</summary>
        VelocityChange
    }
}
