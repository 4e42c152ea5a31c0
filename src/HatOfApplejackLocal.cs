/*
 * A single-machine hat that a player carries and others can knock off. When it is free and a
 * non-puffed player touches it, the hat attaches itself through SetToPlayerOwner and becomes a
 * kinematic trigger that Update pins to a nested bone of the carrier. Each MakeHit raises a
 * counter. The sixth hit within the cooldown window plays the knock-down sound and calls
 * ThrowHatAway directly, which frees the owner and launches the hat with force and random torque.
 * A one-second coroutine clears the count after a few idle seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HatOfApplejackLocal : MonoBehaviour
{
    [SerializeField] AudioSource Picked;
    [SerializeField] AudioSource Hit;
    [SerializeField] AudioSource KnockDown;

    [SerializeField] Collider RigCollider;
    int Hits = 0;
    float ThrowForce = 1500f;

    PlayerCtrlLocal HatOwner;
    Transform PlayerSpot;
    Rigidbody rig;

    int TimeCoolDownLeft = 0;

    CakePartyManagerLocal cakePartyManager;

    void Start()
    {
        cakePartyManager = FindObjectOfType<CakePartyManagerLocal>();
        StartCoroutine(HitCoolDown());
    }

    // Update is called once per frame
    void Update()
    {
        if (PlayerSpot != null)
        {
            // Copies the first child at each of three levels below the carrier.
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
        // While carried, the collider is a trigger and makes no physical contact with the carrier.
        RigCollider.isTrigger = true;
        Hits = 0;
        TimeCoolDownLeft = 0;
        HatOwner = PlayerTransform.GetComponent<PlayerCtrlLocal>();
        HatOwner.TakeLoseHat(true);
    }

    public void MakeHit(Vector3 HitPosition)
    {
        TimeCoolDownLeft = 0;
        Hit.pitch = 1 + 0.1f * Hits;
        Hit.Play();

        Hits++;
        // Hits reaches 6 on the sixth hit, which plays at pitch 1.5. The count is reset before the
        // throw.
        if (Hits > 5)
        {
            KnockDown.Play();

            Hits = 0;
            HitPosition.y = transform.position.y - 0.5f;
            Vector3 DirectionVector3 = (transform.position - HitPosition).normalized;
            // Each axis is -1, 0 or 1 times 5000 to 29000, so the torque can also be zero.
            Vector3 TorqueVector3 = new Vector3(Random.Range(-1, 2), Random.Range(-1, 2), Random.Range(-1, 2)) * Random.Range(5, 30) * 1000f;
            ThrowHatAway(transform.position, DirectionVector3, TorqueVector3);
        }
    }

    public void ThrowHatAway(Vector3 StartPosition, Vector3 DirectionForce, Vector3 TorqueForce)
    {
        HatOwner.TakeLoseHat(false);
        transform.position = StartPosition + Vector3.up;
        rig.isKinematic = false;
        // From MakeHit, DirectionForce has unit length, so the push has a magnitude of 1500.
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
                if (!other.GetComponent<PlayerCtrlLocal>().isPlayerPuffed())
                {
                    SetToPlayerOwner(other.transform);
                }
            }
    }

    IEnumerator HitCoolDown()
    {
        while (true)
        {
            yield return new WaitForSeconds(1f);
            TimeCoolDownLeft++;
            // Since MakeHit zeroes the timer, hits clear 3 to 4 seconds after the last one.
            if (TimeCoolDownLeft > 3)
            {
                Hits = 0;
                TimeCoolDownLeft = 0;
            }
        }
    }
}
