/*
 * A cloud that shoves players away from its center for ten seconds, then shrinks over one second
 * and is destroyed. Each entering player gets a push of 4000 along the direction from the cloud's
 * center to the player. The push goes through PlayerCtrl when present, otherwise through
 * PlayerCtrlLocal.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SneezeCloudBehaviour : MonoBehaviour
{
    bool isDestroying = false;

    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(LifeTimeCount());
    }

    private void FixedUpdate()
    {
        if (isDestroying)
        {
            if (transform.localScale.magnitude > 0)
            {
                // Each step subtracts the step time per axis from this object and its first child.
                transform.localScale -= Vector3.one * Time.deltaTime;
                transform.GetChild(0).localScale -= Vector3.one * Time.deltaTime;
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // Pushing goes on while the cloud shrinks, because isDestroying is not checked here.
        if (other.tag == "Player")
        {
            if (other.TryGetComponent(out PlayerCtrl player))
            {
                // Normalized, so the push has the same strength wherever the player enters.
                Vector3 Direction = (other.transform.position - transform.position).normalized;
                player.PushPlayer(Direction * 4000f);
            }
            else
            {
                PlayerCtrlLocal localPlayer = other.GetComponent<PlayerCtrlLocal>();
                Vector3 Direction = (other.transform.position - transform.position).normalized;
                localPlayer.PushPlayer(Direction * 4000f);
            }
        }
    }

    IEnumerator LifeTimeCount()
    {
        yield return new WaitForSeconds(10);
        isDestroying = true;
        StartCoroutine(TimeToDestroy());
    }

    IEnumerator TimeToDestroy()
    {
        yield return new WaitForSeconds(1);
        Destroy(gameObject);
    }
}
