/*
 * Holds the object three units above a parent transform each frame until it is thrown. Throwing
 * makes its rigidbody dynamic, applies the force, releases the parent and destroys the object
 * three seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;

public class AppleTest: NetworkBehaviour
{
    Transform ParentTransform = null;


    public void SetParentTransform(Transform newTransform)
    {
        ParentTransform = newTransform;
    }

    public void ThrowApple(Vector3 DirectionForce)
    {
        GetComponent<Rigidbody>().isKinematic = false;
        GetComponent<Rigidbody>().AddForce(DirectionForce);
        // Clearing the parent stops LateUpdate from pulling the object back, so physics moves it
        // from here on.
        ParentTransform = null;
        StartCoroutine(TimeToDestroy());
    }

    private void LateUpdate()
    {
        if (ParentTransform != null)
        {
            // LateUpdate runs after every Update, so the object follows the parent's position for
            // this frame.
            transform.position = ParentTransform.position + Vector3.up*3;
            return;
        }
     }

    IEnumerator TimeToDestroy()
    {
        yield return new WaitForSeconds(3f);
        Destroy(gameObject);
    }
}
