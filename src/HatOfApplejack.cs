/*
 * A networked hat that a player carries and others can knock off. When it is free and a non-puffed
 * player touches it, it asks CakePartyManager to assign it. SetToPlayerOwner then makes it a
 * kinematic trigger that Update pins to a nested bone of the carrier. MakeHit counts hits, and the
 * sixth hit within the cooldown window hands a throw direction and torque to the manager's
 * ThrowHatCheck. ThrowHatAway uses such values to free the owner and launch the hat. A one-second
 * coroutine clears the count once hits stop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HatOfApplejack : MonoBehaviour
{
    [SerializeField] AudioSource Picked;
    [SerializeField] AudioSource Hit;
    [SerializeField] AudioSource KnockDown;

    [SerializeField] Collider RigCollider;
    [SerializeField] int Hits = 0;
    float ThrowForce = 1500f;

    PlayerCtrl HatOwner;
    Transform PlayerSpot;
    Rigidbody rig;

    int TimeCoolDownLeft = 0;

    CakePartyManager cakePartyManager;

    void Start()
    {
        cakePartyManager = FindObjectOfType<CakePartyManager>();
        StartCoroutine(HitCoolDown());
    }

    // Update is called once per frame
    void Update()
    {
        if (PlayerSpot != null)
        {
            // Follows the first child at each of three levels below the carrier, so that hierarchy
            // must be at least three deep.
            transform.position = PlayerSpot.GetChild(0).GetChild(0).GetChild(0).position;
            transform.rotation = PlayerSpot.GetChild(0).GetChild(0).GetChild(0).rotation;
        }
    }

    public void SetToPlayerOwner(Transform PlayerTransform)
    {
        Picked.Play();
        rig = GetComponent<Rigidbody>();
        rig.isKinematic = true;
        transform.rotation = Quaternion.Euler(Vector3.zero);
        PlayerSpot = PlayerTransform;
        RigCollider.isTrigger = true;
        Hits = 0;
        TimeCoolDownLeft = 0;
        HatOwner = PlayerTransform.GetComponent<PlayerCtrl>();
        HatOwner.TakeLoseHat(true);
    }

    public void MakeHit(Vector3 HitPosition)
    {
        // Pitch rises with the count: 1.0 on the first hit, 1.5 on the sixth.
        Hit.pitch = 1 + 0.1f * Hits;
        Hit.Play();

        TimeCoolDownLeft = 0;
        Hits++;
        if (Hits > 5)
        {
            Hits = 0;
            // Moving the hit point 0.5 below the hat tilts the push upward as well as away from
            // the hitter.
            HitPosition.y = transform.position.y - 0.5f;
            Vector3 DirectionVector3 = (transform.position - HitPosition).normalized;
            // Each axis is -1, 0 or 1 times 5000 to 29000. All three can come out zero, which
            // gives no spin.
            Vector3 TorqueVector3 = new Vector3(Random.Range(-1, 2), Random.Range(-1, 2), Random.Range(-1, 2)) * Random.Range(5, 30) * 1000f;
            cakePartyManager.ThrowHatCheck(transform.position, DirectionVector3, TorqueVector3);
        }
    }

    public void ThrowHatAway(Vector3 StartPosition, Vector3 DirectionForce, Vector3 TorqueForce)
    {
        KnockDown.Play();

        HatOwner.TakeLoseHat(false);
        transform.position = StartPosition + Vector3.up;
        // This relies on rig and HatOwner being set by an earlier SetToPlayerOwner. The hat starts
        // one unit above StartPosition and its collider becomes solid again.
        rig.isKinematic = false;
        rig.AddForce(DirectionForce * ThrowForce);
        rig.AddTorque(TorqueForce);
        RigCollider.isTrigger = false;
        PlayerSpot = null;
        Hits = 0;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (PlayerSpot == null)
            if (other.tag == "Player")
            {
                if (!other.GetComponent<PlayerCtrl>().isPlayerPuffed())
                {
                    cakePartyManager.SetHatToPlayerCheck(other.GetComponent<Unity.Netcode.NetworkObject>());
                }
            }
    }

    IEnumerator HitCoolDown()
    {
        while (true)
        {
            yield return new WaitForSeconds(1f);
            TimeCoolDownLeft ++;
            // Because MakeHit resets the timer, Hits clears 3 to 4 seconds after the last hit,
            // depending on where the one-second tick falls.
            if (TimeCoolDownLeft > 3)
            {
                Hits = 0;
                TimeCoolDownLeft = 0;
            }
        }
    }
}
