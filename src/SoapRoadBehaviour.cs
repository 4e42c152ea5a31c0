/*
 * Lays a trail of soap puddles behind a player. SetPlayerTransform starts it with one puddle.
 * Update then adds another each time the player is at least 3 units from the last one, up to 30
 * more, all parented here. After the last puddle it waits 60 seconds, sinks for one second, and is
 * destroyed along with its puddles.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoapRoadBehaviour : MonoBehaviour
{
    int PuddlesCount = 30;
    [SerializeField] GameObject SoapPuddle;
    Transform PlayerTransform;
    Vector3 LastPuddlePosition;
    bool isDestroying = false;

    // Update is called once per frame
    void Update()
    {
        if (PlayerTransform != null && PuddlesCount > 0)
        {
            Vector3 CurrentPosition = PlayerTransform.position;
            // Puddle height comes from a ray below this object rather than the player, and the
            // 3-unit distance is measured at that height.
            CurrentPosition.y = YAxisPosition();
            if (Vector3.Distance(LastPuddlePosition, CurrentPosition) >= 3)
            {
                GameObject Puddle = Instantiate(SoapPuddle, CurrentPosition, Quaternion.identity, transform);
                LastPuddlePosition = Puddle.transform.position;
                PuddlesCount--;

                if (PuddlesCount <= 0)
                {
                    // Starts only once, when the thirtieth puddle from Update is placed.
                    StartCoroutine(LifeTimeCount());
                }
            }
        }
    }

    private void FixedUpdate()
    {
        if (isDestroying)
        {
            // Sinks 0.001 per physics step, which at 0.02 s steps is 0.05 units over the final
            // second.
            transform.position -= Vector3.up * 0.001f;
        }
    }

    /// <summary>
    /// Must be called before Update does anything, since PlayerTransform starts out null.
    /// </summary>
    public void SetPlayerTransform(Transform Trans)
    {
        PlayerTransform = Trans;
        Vector3 CurrentPosition = PlayerTransform.position;
        CurrentPosition.y = YAxisPosition();
        GameObject Puddle = Instantiate(SoapPuddle, CurrentPosition, Quaternion.identity, transform);
        LastPuddlePosition = Puddle.transform.position;
    }

    float YAxisPosition()
    {
        RaycastHit hit;
        // Casts up to 5 units down onto the Environment layer; a miss returns height 0.
        if (Physics.Raycast(transform.position, Vector3.down, out hit, 5, LayerMask.GetMask("Environment")))
        {
            return hit.point.y;
        }
        else
        {
            return 0;
        }
    }

    IEnumerator LifeTimeCount()
    {
        yield return new WaitForSeconds(60);
        isDestroying = true;
        StartCoroutine(TimeToDestroy());
    }

    IEnumerator TimeToDestroy()
    {
        yield return new WaitForSeconds(1);
        Destroy(gameObject);
    }
}
