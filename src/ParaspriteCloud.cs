/*
 * A cloud that eats cupcakes for ten seconds, then shrinks for one second and is destroyed. When a
 * player touches it, the networked PlayerCtrl is tried first and PlayerCtrlLocal otherwise, and
 * that controller is asked to remove cupcakes. Effects play only when it reports success.
 * Cupcake-tagged objects that enter the cloud are destroyed. Once shrinking starts, the cloud
 * ignores everything.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ParaspriteCloud : MonoBehaviour
{
    [SerializeField] AudioSource Devour;
    [SerializeField] ParticleSystem SwallowCupcakes;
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
            // Each fixed step subtracts the step time on every axis from both this object and its
            // first child, removing about one unit over the final second.
            if (transform.localScale.magnitude > 0)
            {
                transform.localScale -= Vector3.one * Time.deltaTime;
                transform.GetChild(0).localScale -= Vector3.one * Time.deltaTime;
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player" && !isDestroying)
        {
            if (other.TryGetComponent(out PlayerCtrl player))
            {
                if (player.RemoveCupcakes())
                {
                    SwallowCupcakes.Play();
                    Devour.Play();
                }
            }
            else
            {
                // A Player-tagged object without PlayerCtrl must carry PlayerCtrlLocal.
                PlayerCtrlLocal localPlayer = other.GetComponent<PlayerCtrlLocal>();
                if (localPlayer.RemoveCupcakes())
                {
                    SwallowCupcakes.Play();
                    Devour.Play();
                }
            }
        }

        if (other.tag == "Cupcake" && !isDestroying)
        {
            Destroy(other.gameObject);
            Devour.Play();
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
