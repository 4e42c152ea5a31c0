/*
 * Each physics step, moves any Player-tagged collider staying in this trigger to SafePoint.
 */
using UnityEngine;

public class FallingInVoidHandler : MonoBehaviour
{
    [SerializeField] Transform SafePoint;

    private void OnTriggerStay(Collider other)
    {
        if (other.tag == "Player")
        {
            other.transform.position = SafePoint.position;
        }
    }
}
