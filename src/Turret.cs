using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class Turret : MonoBehaviour
{
    [SerializeField] private AudioSource Throw;
    [SerializeField] private AudioSource Hit;
    [SerializeField] private AudioSource Destruct;
    /// <summary>
    /// Prefab spawned once per shot; it must carry an ItemBehaviour, because FlyTo is called on it
    /// right after spawning.
    /// </summary>
    [SerializeField] private GameObject Cupcake;
    [SerializeField] private Transform Cannon;

    /// <summary>
    /// Set by SetPlayerOwner and appended to each spawned cupcake's name, so a shot from owner 2 is
    /// named "Cupcake2".
    /// </summary>
    private int OwnerID;
    /// <summary>
    /// Each Cupcake-tagged trigger entry removes one point, so the fifth hit breaks the turret.
    /// </summary>
    private int Durability = 5;

    private bool FirstTest = true;
    /// <summary>
    /// Stays false until SetPlayerOwner runs, and is false again during each one-second cooldown
    /// after a shot.
    /// </summary>
    private bool ReadyToThrow = false;
    private bool Broken;

    /// <summary>
    /// Filled only in SetPlayerOwner, so players found later are never targeted; each call adds its
    /// players again.
    /// </summary>
    List<Transform> PlayersTransform = new List<Transform>();

    /// <summary>
    /// Holds CannonStraight or CannonSqueeze; FixedUpdate calls whichever is current, even during
    /// cooldown.
    /// </summary>
    delegate void CannonAnimation();
    CannonAnimation cannonAnimation;

    void Start()
    {
        cannonAnimation = CannonStraight;
        StartCoroutine(DelayFirstTest());
    }

    private void FixedUpdate()
    {
        if (Broken)
            return;

        cannonAnimation();

        if (ReadyToThrow)
        {
            Vector3 Direction = FindNearestPlayer();

            // A zero vector means no player is closer than ItemBehaviour.ThrowLength, so nothing
            // is fired.
            if (Direction != Vector3.zero)
            {
                ThrowCupcake(Direction);
            }
        }
    }

    private void ThrowCupcake(Vector3 Direction)
    {
        Throw.pitch = Random.Range(1.0f, 1.5f);
        Throw.Play();

        // Atan2(x, z) gives the yaw from +Z toward +X in degrees; a direction of (1, 0, 0) gives
        // 90, so the cannon faces +X. The y part is ignored.
        float angle = Mathf.Atan2(Direction.x, Direction.z) * 180 / Mathf.PI;
        Cannon.rotation = Quaternion.Euler(Vector3.up * angle);

        // Taken after the rotation so the spawn point is 4 units along the new heading.
        Vector3 StartPoint = Cannon.transform.position + Cannon.TransformDirection(Vector3.forward * 4);

        GameObject Cupcakes = Instantiate(Cupcake, StartPoint, Quaternion.identity);
        Cupcakes.name = "Cupcake" + OwnerID;

        Cupcakes.GetComponent<ItemBehaviour>().FlyTo(Direction);

        StartCoroutine(CoolDownToThrow());
        cannonAnimation = CannonSqueeze;
    }

    private void CannonSqueeze()
    {
        float speed = 0.025f;
        // Each fixed step closes 5% of the gap to z = 0.5; starting from 1, z drops below 0.75
        // after about 14 steps, and then the cannon eases back.
        Cannon.transform.localScale = Vector3.Lerp(Cannon.transform.localScale, new Vector3(1, 1, 0.5f), speed * 2);
        if (Cannon.transform.localScale.z < 0.75f)
        {
            cannonAnimation = CannonStraight;
        }
    }

    private void CannonStraight()
    {
        float speed = 0.025f;
        // Closes 2.5% of the gap to full scale per step, so the scale approaches one without
        // reaching it exactly.
        Cannon.transform.localScale = Vector3.Lerp(Cannon.transform.localScale, Vector3.one, speed);
    }

    private Vector3 FindNearestPlayer()
    {
        Vector3 FlyDirection = Vector3.zero;
        // Starting at the throw range keeps only players inside it; on equal distance the earlier
        // player in the list wins.
        float Distance = ItemBehaviour.ThrowLength;

        foreach (Transform Player in PlayersTransform)
        {
            if (Vector3.Distance(Player.position, transform.position) < Distance)
            {
                FlyDirection = (Player.position - transform.position).normalized;
                Distance = Vector3.Distance(Player.position, transform.position);
            }
        }

        return FlyDirection;
    }

    public void SetPlayerOwner(int PlayerID)
    {
        GameObject[] PlayersObject = GameObject.FindGameObjectsWithTag("Player");

        foreach (GameObject Player in PlayersObject)
        {
            // Players without a PlayerCtrl are expected to have a PlayerCtrlLocal; both expose the
            // same ID check.
            if (Player.TryGetComponent<PlayerCtrl>(out PlayerCtrl pc))
            {
                if (pc.GetPlayerID() != PlayerID)
                {
                    PlayersTransform.Add(Player.transform);
                }
            }
            else
            {
                if (Player.GetComponent<PlayerCtrlLocal>().GetPlayerID() != PlayerID)
                {
                    PlayersTransform.Add(Player.transform);
                }
            }
        }

        OwnerID = PlayerID;
        ReadyToThrow = true;
    }

    private void DestroyObject()
    {
        // Stops firing and animation at once, while the object itself lingers for three seconds so
        // the effects and sound can play.
        Broken = true;
        StartCoroutine(TimeToDestroy());

        GetComponent<Collider>().enabled = false;
        // Relies on child order: at least two mesh renderers and four particle systems must exist
        // under the turret.
        GetComponentsInChildren<MeshRenderer>()[0].enabled = false;
        GetComponentsInChildren<MeshRenderer>()[1].enabled = false;
        GetComponentsInChildren<ParticleSystem>()[0].Play();
        GetComponentsInChildren<ParticleSystem>()[1].Play();
        GetComponentsInChildren<ParticleSystem>()[2].Play();
        GetComponentsInChildren<ParticleSystem>()[3].Play();
        Destruct.Play();
    }

    /// <summary>
    /// Placement breaks the turret if it overlaps a solid collider or a player, while other
    /// triggers are ignored; the first such overlap ends the check. After 0.1 seconds
    /// DelayFirstTest stops the check.
    /// </summary>
    private void OnTriggerStay(Collider other)
    {
        if (FirstTest)
        {
            if (!other.isTrigger || other.tag == "Player")
            {
                FirstTest = false;
                DestroyObject();
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            if (other.TryGetComponent<PlayerCtrl>(out PlayerCtrl pc))
            {
                // A player only breaks the turret by touching it while puffed and moving at the
                // same time.
                if (pc.isPlayerPuffed() && pc.isPlayerMoving())
                {
                    DestroyObject();
                }
            }
            else
            {
                PlayerCtrlLocal pcl = other.GetComponent<PlayerCtrlLocal>();
                if (pcl.isPlayerPuffed() && pcl.isPlayerMoving())
                {
                    DestroyObject();
                }
            }
        }

        // The Durability check keeps later cupcake hits from counting or replaying the sound once
        // it is at zero.
        if (other.tag == "Cupcake" && Durability > 0)
        {
            Durability--;
            Hit.Play();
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

    IEnumerator CoolDownToThrow()
    {
        ReadyToThrow = false;
        yield return new WaitForSeconds(1.0f);
        ReadyToThrow = true;
    }
    IEnumerator TimeToDestroy()
    {
        yield return new WaitForSeconds(3.0f);
        Destroy(gameObject);
    }
}
