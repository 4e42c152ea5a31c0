/*
 * A teleporter that sends players and cupcakes to another portal chosen at random. Players are
 * moved through their controller. A cupcake is destroyed and relaunched from the other portal,
 * through a server RPC when a CakePartyManager sits on this object, otherwise by spawning it
 * locally. A lone portal does nothing. A carrot breaks it, and so does a solid overlap during its
 * first 0.1 seconds. Breaking hides it and removes it after 3 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Unity.Netcode;

public class Portal : MonoBehaviour
{
    [SerializeField] AudioSource Broken;
    [SerializeField] AudioSource Teleport;
    bool FirstTest = true;
    [SerializeField] GameObject Cupcake;
    CakePartyManager cakePartyManager;
    int ID;
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(DelayFirstTest());
        // Leaves cakePartyManager null unless the manager is on this same object, which selects
        // the local cupcake path.
        TryGetComponent(out cakePartyManager);
        Portal[] AllPortals = FindObjectsOfType<Portal>();
        // ID is the number of portals that exist when this one starts, e.g. the third to appear
        // gets 3. TeleportPosition uses it to skip this portal.
        ID = AllPortals.Length;
    }

    void FixedUpdate()
    {
        // Spins 5 degrees about local z each physics step.
        transform.Rotate(Vector3.forward * 5f); 
    }

    public int GetID()
    {
        return ID;
    }

    bool CheckOtherPortals()
    {
        if (FindObjectsOfType<Portal>().Length == 1)
        {
            return false;
        }
        return true;
    }

    Vector3 TeleportPosition()
    {
        Portal[] AllPortals = FindObjectsOfType<Portal>();
        int RandomPortal = Random.Range(0, AllPortals.Length);
        // Up to ten draws are checked against this portal's ID. If all ten match, the last redraw
        // is used unchecked and can be this portal.
        for (int i = 0; i < 10; i++)
        {
            if (AllPortals[RandomPortal].GetID() != ID)
            {
                break;
            }
            RandomPortal = Random.Range(0, AllPortals.Length);
        }
        // The exit lands 6 units along world -z from the chosen portal.
        return AllPortals[RandomPortal].transform.position + Vector3.back * 6;
    }

    private void ThrowCupcake(Vector3 ThrowPosition, Vector3 Direction, int OwnerID)
    {
        GameObject cupcake = Instantiate(Cupcake, ThrowPosition, Quaternion.identity);
        // The name carries the owner ID so other portals can parse it back.
        cupcake.name = "Cupcake" + OwnerID.ToString();
        cupcake.GetComponent<ItemBehaviour>().FlyTo(Direction);
    }

    void DestroyObject()
    {
        StartCoroutine(TimeToDestroy());
        GetComponent<Collider>().enabled = false;
        GetComponent<SpriteRenderer>().enabled = false;
        GetComponentInChildren<ParticleSystem>().Play();
        Broken.Play();
    }

    /// <summary>
    /// During the first 0.1 seconds, overlapping a solid collider breaks the portal; other triggers
    /// are ignored.
    /// </summary>
    private void OnTriggerStay(Collider other)
    {
        if (FirstTest)
        {
            if (!other.isTrigger)
            {
                FirstTest = false;
                DestroyObject();
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player" && CheckOtherPortals())
        {
            if (other.TryGetComponent(out PlayerCtrl player))
            {
                player.TeleportPlayer(TeleportPosition());
            }
            else
            {
                other.GetComponent<PlayerCtrlLocal>().TeleportPlayer(TeleportPosition());
            }
            Teleport.Play();
            return;
        }
        if (other.tag == "Cupcake" && CheckOtherPortals())
        {
            // Destroy takes effect at the end of the frame, so the cupcake's transform and name
            // can still be read below.
            Destroy(other.gameObject);
            Vector3 teleportPosition = TeleportPosition();
            Vector3 NoYPosition = transform.position;
            NoYPosition.y = other.transform.position.y;
            // The height is flattened, so the exit direction is horizontal, pointing from this
            // portal's center toward the cupcake.
            Vector3 DirVect = (other.transform.position - NoYPosition).normalized;
            // For example, "Cupcake2" gives 2; a name that fails to parse leaves OwnerID at 0.
            int.TryParse(other.name.Replace("Cupcake", ""), out int OwnerID);
            if (cakePartyManager != null)
            {
                cakePartyManager.RequestToThrowCupcakeServerRpc(teleportPosition, DirVect, OwnerID);
            }
            else
            {
                ThrowCupcake(teleportPosition, DirVect, OwnerID);
            }
            return;
        }
        if (other.tag == "Carrot")
        {
            // A carrot breaks the portal only when neither branch above returned.
            DestroyObject();
        }
    }

    IEnumerator TimeToDestroy()
    {
        yield return new WaitForSeconds(3);
        Destroy(gameObject);
    }

    IEnumerator DelayFirstTest()
    {
        yield return new WaitForSeconds(0.1f);
        FirstTest = false;
    }
}
