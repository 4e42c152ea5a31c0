// Stand-in for UnityEngine's ForceMode (Unity can't be had here): how Rigidbody.AddForce/AddTorque take their vector.
namespace UnityEngine
{
    public enum ForceMode
    {
        /// <summary>A force over the step, times the step (every body's mass is 1).</summary>
        Force
    }
}
