/*
 * An obstacle that deflates under cupcake hits and pops when a puffed, moving player runs into it.
 * During its first 0.1 seconds it also pops on touching any solid collider or player. Popping
 * hides it, turns off its colliders, plays particles and sound, and removes it after 3 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PillowBehaviour : MonoBehaviour
{
    [SerializeField] AudioSource Deflate;
    [SerializeField] AudioSource BlowUp;

    int Durability = 10;
    bool FirstTest = true;

    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(DelayFirstTest());
    }

    void DestroyObject()
    {
        StartCoroutine(TimeToDestroy());
        GetComponentInChildren<MeshRenderer>().enabled = false;
        // Needs at least two colliders on this object; the first two are both disabled.
        GetComponents<Collider>()[0].enabled = false;
        GetComponents<Collider>()[1].enabled = false;
        GetComponentInChildren<ParticleSystem>().Play();
        BlowUp.Play();
    }

    void OnTriggerEnter(Collider other)
    {
        if (FirstTest)
        {
            // Within the first 0.1 seconds, any solid or player contact pops it at once.
            if (!other.isTrigger || other.tag == "Player")
            {
                FirstTest = false;
                DestroyObject();
            }
        }

        if (other.tag == "Player")
        {
            if (other.TryGetComponent(out PlayerCtrl player))
            {
                // A player only pops it while both puffed and moving.
                if (player.isPlayerPuffed() && player.isPlayerMoving())
                {
                    DestroyObject();
                }
            }
            else
            {
                PlayerCtrlLocal localPlayer = other.GetComponent<PlayerCtrlLocal>();
                if (localPlayer.isPlayerPuffed() && localPlayer.isPlayerMoving())
                {
                    DestroyObject();
                }
            }
        }

        // The Durability > 0 check stops further deflating after the tenth hit.
        if (other.tag == "Cupcake" && Durability > 0)
        {
            Durability--;
            float DurabilityIncrement = 0.075f;
            transform.GetChild(0).localScale -= Vector3.up * DurabilityIncrement;
            // Each hit shortens the mesh child by 0.075 and lowers it by 0.1125. Ten hits total
            // 0.75 and 1.125 before the pillow pops.
            transform.GetChild(0).localPosition -= Vector3.up * (DurabilityIncrement + DurabilityIncrement / 2);
            Deflate.Play();
            if (Durability <= 0)
            {
                DestroyObject();
            }
        }
    }

    IEnumerator DelayFirstTest()
    {
        yield return new WaitForSeconds(0.1f);
        FirstTest = false;
    }

    IEnumerator TimeToDestroy()
    {
        yield return new WaitForSeconds(3);
        Destroy(gameObject);
    }
}
