/*
 * A thrown projectile that flies straight, spins its first child, and breaks when it touches a
 * solid collider or a player, or once it is ThrowLength from its start. FlyTo sets the heading,
 * FixedUpdate moves the item, and DestroyItem hides the meshes and plays sound and particles. A
 * 3-second timer then removes the object. A nested item takes its parent's name and stops the
 * parent from moving.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ItemBehaviour : MonoBehaviour
{
    [SerializeField] AudioSource Sound;

    Vector3 TargetDirection = Vector3.zero;
    Vector3 StartPosition;
    float FlySpeed = 60f;
    /// <summary>
    /// Static, so it is shared by every item; changing it affects items already in flight.
    /// </summary>
    public static float ThrowLength = 25;

    [SerializeField] Vector3 RandomVector = new Vector3();

    void Start()
    {
        // Per-axis spin rates between -1 and 1, applied as up to 10 degrees per step in
        // FixedUpdate.
        RandomVector = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f));
        StartCoroutine(TimeToDestroy());
        // A child item copies its parent's name, flies along its own forward and freezes the
        // parent's speed; the lookup starts at the parent, as the child's own item comes first.
        if (transform.parent != null)
        {
            name = transform.parent.name;
            TargetDirection = transform.TransformDirection(Vector3.forward);
            transform.parent.GetComponentInParent<ItemBehaviour>().DisableFlying();
        }
        StartPosition = transform.position;
    }

    private void FixedUpdate()
    {
        if (TargetDirection != Vector3.zero)
        {
            transform.rotation = Quaternion.LookRotation(TargetDirection);
            // Moves 60 * 0.025 = 1.5 units per physics step, times the direction's length,
            // whatever the step duration. With a unit direction the item crosses 25 units on the
            // 17th step.
            transform.position += TargetDirection * FlySpeed * 0.025f;
            transform.GetChild(0).Rotate(RandomVector * 10f);
            if (Vector3.Distance(StartPosition, transform.position) >= ThrowLength)
            {
                DestroyItem();
            }
        }
    }

    public Vector3 GetTargetDirection()
    {
        return TargetDirection;
    }

    void DestroyItem()
    {
        // The enabled collider acts as a once-only flag, since OnTriggerStay can call this every
        // step.
        if (!GetComponent<Collider>().enabled) return;
        GetComponent<Collider>().enabled = false;
        TargetDirection = Vector3.zero;
        foreach (MeshRenderer MR in GetComponentsInChildren<MeshRenderer>())
        {
            MR.enabled = false;
        }
        if (Sound != null)
        {
            Sound.Play();
        }
        foreach (ParticleSystem PS in GetComponentsInChildren<ParticleSystem>())
        {
            PS.Play();
        }
    }

    public void FlyTo(Transform Target)
    {
        Vector3 Dir = (Target.position - transform.position).normalized;
        transform.rotation = Quaternion.LookRotation(Dir);
        TargetDirection = Dir;
    }

    /// <summary>
    /// Unlike the Transform overload, Direction is not normalized, so its length scales the speed.
    /// </summary>
    public void FlyTo(Vector3 Direction)
    {
        transform.rotation = Quaternion.LookRotation(Direction);
        TargetDirection = Direction;
    }

    public void DisableFlying()
    {
        // TargetDirection stays set, so the item keeps its heading but stops moving and never
        // reaches ThrowLength. The 3-second timer removes it.
        FlySpeed = 0;
    }

    private void OnTriggerStay(Collider other)
    {
        if (!other.isTrigger)
        {
            DestroyItem();
        }

        if (other.tag == "Player")
        {
            DestroyItem();
        }
    }

    IEnumerator TimeToDestroy()
    {
        yield return new WaitForSeconds(3);
        Destroy(gameObject);
    }
}
