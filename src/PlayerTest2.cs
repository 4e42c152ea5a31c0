/*
 * Networked player that only the owning client drives. Each physics step applies movement force
 * and calls the current aiming method. Each frame, while alive, the owner follows with the camera,
 * picks mouse or stick aiming and handles throws. A throw spawns a local apple at once and also
 * goes through the server, which caps its force and tells the other clients to spawn the same
 * apple. Apple hits are detected by trigger, but only the server broadcasts the damage, so each
 * copy of the player lowers its own unsynced Health.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;

public class PlayerTest2 : NetworkBehaviour
{
    /// <summary>
    /// Force added every fixed step; the input is normalized, so diagonal movement is no stronger
    /// than straight movement.
    /// </summary>
    private float MoveSpeed = 80;
    /// <summary>
    /// Serves as both the local throw strength and the server's cap on requested throw force.
    /// </summary>
    private float ThrowForce = 1000;
    private int Health = 100;
    [SerializeField] GameObject Apple;
    [SerializeField] Text HealtTxt;
    private Rigidbody rig;
    private Transform CameraTransform;
    delegate void TargetingBy();
    /// <summary>
    /// Set only on the owner in Start and swapped by SwitchControllers each frame; FixedUpdate
    /// calls it only behind IsOwner, so it stays null elsewhere without being used.
    /// </summary>
    TargetingBy Targeting;

    public void Start()
    {
        // Camera, rigidbody and aiming are set up only on the owning client, so code that uses
        // them must stay behind owner checks.
        if (IsOwner)
        {
            CameraTransform = Camera.main.transform;

            rig = GetComponent<Rigidbody>();
            Targeting = TargetingByMouse;
        }
    }

    private void FixedUpdate()
    {
        if (IsOwner)
        {
            Movement();
            Targeting();
        }
    }

    void Update()
    {
        if (!IsOwner)
        {
            return;
        }
        // While dead, camera follow, controller switching and throwing stop; FixedUpdate still
        // runs, but the kinematic body ignores the movement force.
        if (Health > 0)
        {
            CameraFollowing();
            SwitchControllers();
            if (Input.GetButtonDown("Fire1"))
            {
                // Force points along the player's facing on the XZ plane (yaw 90 gives roughly
                // (1,0,0)).
                Vector3 Force = new Vector3(Mathf.Sin(transform.rotation.eulerAngles.y * Mathf.Deg2Rad), 0, Mathf.Cos(transform.rotation.eulerAngles.y * Mathf.Deg2Rad));

                // The owner spawns its own apple right away, and the client RPC skips the owner so
                // it doesn't get a second one.
                RequestThrowServerRpc(transform.position, Force.normalized * ThrowForce);
                GameObject apple = Instantiate(Apple, transform.position + Vector3.up * 2.5f, Quaternion.identity);
                AppleTest appleTest = apple.GetComponent<AppleTest>();
                appleTest.ThrowApple(Force.normalized * ThrowForce);
            }
        }
    }

    [ServerRpc]
    private void RequestThrowServerRpc(Vector3 position, Vector3 DirectionForce)
    {
        if (NetworkManager == null || !NetworkManager.IsListening)
        {
            return;
        }
        // Caps length but keeps direction; for example, a vector of length 1500 becomes length
        // 1000, and shorter vectors pass unchanged.
        DirectionForce = Vector3.ClampMagnitude(DirectionForce, ThrowForce);
        ThrowClientRpc(position, DirectionForce);
    }

    [ClientRpc]
    private void ThrowClientRpc(Vector3 position, Vector3 DirectionForce)
    {
        if (NetworkManager == null || !NetworkManager.IsListening)
        {
            return;
        }
        // The owner has already thrown its copy in Update.
        if (!IsOwner)
        {
            GameObject apple = Instantiate(Apple, position + Vector3.up * 2.5f, Quaternion.identity);

            AppleTest appleTest = apple.GetComponent<AppleTest>();
            appleTest.ThrowApple(DirectionForce);
        }
    }
    void SwitchControllers()
    {
        // A right stick past the 0.1 dead zone selects joystick aiming, mouse motion selects mouse
        // aiming, and no input keeps the current mode.
        Vector2 controllerDir = new Vector2(Input.GetAxis("RHorizontal"), Input.GetAxis("RVertical"));

        if (controllerDir.magnitude > 0.1f)
        {
            Targeting = TargetingByJoystick;
        }
        else
        {
            Vector2 mouseDir = new Vector2(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y"));
            if (mouseDir.magnitude > 0.1f)
            {
                Targeting = TargetingByMouse;
            }
        }
    }
    void Movement()
    {
        Vector3 Dir = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical")).normalized;
        rig.AddForce(Dir * MoveSpeed);
    }
    void TargetingByMouse()
    {
        // Atan2(x, y) measures from screen-up toward the right, so a cursor straight right of the
        // player gives 90 and faces +X, and a cursor straight above gives 0 and faces +Z.
        Vector3 mouseDir = Input.mousePosition - Camera.main.WorldToScreenPoint(transform.position);
        float angleMouse = Mathf.Atan2(mouseDir.x, mouseDir.y) * Mathf.Rad2Deg;
        transform.rotation = Quaternion.Euler(0, angleMouse, 0);
    }
    void TargetingByJoystick()
    {
        Vector2 controllerDir = new Vector2(Input.GetAxis("RHorizontal"), Input.GetAxis("RVertical"));
        // The delegate stays on joystick until the mouse moves, so this dead zone keeps the last
        // facing when the stick is released.
        if (controllerDir.magnitude > 0.1f)
        {
            float angleController = Mathf.Atan2(controllerDir.x, controllerDir.y) * Mathf.Rad2Deg;
            transform.rotation = Quaternion.Euler(0, angleController, 0);
        }
    }
    void CameraFollowing()
    {
        // Fixed offset of 11 up and 12 back; at 60 fps the lerp factor is about 0.17, so each
        // frame closes about a sixth of the gap.
        Vector3 dif = new Vector3(0, 11, -12);
        CameraTransform.position = Vector3.Lerp(CameraTransform.position, transform.position + dif, Time.deltaTime * 10);
    }

    private void MakeDead()
    {
        // Freezing physics and parking the player 10 units up takes it out of play until the
        // respawn coroutine runs.
        rig.isKinematic = true;
        transform.position = Vector3.up * 10;
        StartCoroutine(TimeToRespawn());
    }
    void MakeAlive()
    {
        rig.isKinematic = false;
        transform.position = Vector3.up;
        Health = 100;
        HealtTxt.text = Health.ToString();
    }
    public void TakeDamage()
    {
        // Each hit costs 10, so 10 hits take a player from 100 to 0.
        Health -= 10;
        if (Health <= 0)
        {
            // Health is tracked separately on each peer; only the owner plays out death and
            // respawn, while other copies reset to 100 at once.
            if (IsOwner)
            {
                MakeDead();
            }
            else
            {
                Health = 100;
            }
        }
        HealtTxt.text = Health.ToString();
    }
    [ClientRpc]
    void SetDamageClientRpc(NetworkObjectReference PlayerReference)
    {
        if (NetworkManager == null || !NetworkManager.IsListening)
        {
            return;
        }
        // Runs on every client, which resolves the same network object and damages its own copy.
        PlayerReference.TryGet(out NetworkObject networkObject);
        PlayerTest2 playerTest2 = networkObject.GetComponent<PlayerTest2>();
        playerTest2.TakeDamage();
    }
    private void OnTriggerEnter(Collider other)
    {
        // Every peer destroys the apple locally, but only the server sends damage, so a hit counts
        // once.
        if (other.tag == "Apple")
        {
            Destroy(other.gameObject);
            if (IsServer)
            {
                SetDamageClientRpc(GetComponent<NetworkObject>());
            }
        }
    }

    IEnumerator TimeToRespawn()
    {
        while (Health <= 0)
        {
            // MakeAlive restores Health to 100, so the loop ends after one 3-second wait.
            yield return new WaitForSeconds(3);
            MakeAlive();
        }
    }
}
