using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Unity.Netcode;
using Unity.Netcode.Components;
using UnityEngine.UI;
using System.Diagnostics.Tracing;

public class PlayerTest : NetworkBehaviour
{
    [SerializeField] private GameObject Apple;
    [SerializeField] private Text HealtTxt;
    private float MoveSpeed = 80f;
    private float ThrowForce = 2000f;
    private int Health = 100;
    private bool ThrowCD;
    public GameObject AppleToThrow;
    private Rigidbody rig;
    private Transform CameraTransform;
    private delegate void TargetingBy();
    private TargetingBy Targeting;
    public override void OnNetworkSpawn() //When the game starts
    {
        if (IsOwner) // if the owner spawns only do this
        {
            CameraTransform = Camera.main.transform; //get camera for next function
            rig = GetComponent<Rigidbody>(); // Get rigidbody for the movement
            // Set only on the owner; FixedUpdate returns for other copies before invoking it, and
            // the same holds for rig and CameraTransform.
            Targeting = TargetingByMouse; // Change delegate instead of if statements. Targeting.Invoke() is to use the delegate
        }
    }
    private void FixedUpdate() // physics calculation, i mostly use it for movement and to refresh physics calculations
    {
        if (!IsOwner)
        { return; }
        Movement(); // movement to axis
        Targeting.Invoke(); // Get change delegate
    }
    private void Update() // it's called every frame
    {
        if (!IsOwner)
        { return; }
        if (Health > 0)
        {
            CameraFollowing(); // Cam follows player with lerp for a smoother cam
            SwitchControllers(); // Change controlls, mouse or joystick
            if (AppleToThrow == null && !ThrowCD) //if the player dont have an apple attached to them, start a timer to get one
            {
                StartCoroutine(TimeToGetApple());
                ThrowCD = true; // avoid starting the timer multiple times
            }
            if (Input.GetButtonDown("Fire1") && AppleToThrow != null) // if you PRESS, not holding, left mouse or x button on controle, and you have an apple attached
            {
                // Yaw turned into a flat XZ vector, matching the Atan2(x, y) used when aiming: 0°
                // gives (0,0,1), 90° gives (1,0,0). It is already unit length, so the force always
                // has magnitude 2000.
                Vector3 Direction = new Vector3(Mathf.Sin(transform.rotation.eulerAngles.y * Mathf.Deg2Rad), 0, Mathf.Cos(transform.rotation.eulerAngles.y * Mathf.Deg2Rad)); // get were the player is facing, in the X and Z axis
                // Send the throw to the server before throwing locally; the other copies get it
                // through the Vector3 overload of GetAppleClientRpc, which skips the owner, so the
                // apple is thrown exactly once on each instance.
                GetAppleServerRpc(AppleToThrow.GetComponent<NetworkObject>(), Direction.normalized * ThrowForce); // free apple to be thrown, from the owner to server and back to the owner and the other clients 
                AppleToThrow.GetComponent<AppleTest>().ThrowApple(Direction.normalized * ThrowForce); // throw the apple on owner's instance(because it is already free from a parent, since it will be throw it has to be done sooner)
                // Clearing this makes the next Update start a new request, and ThrowCD stays true
                // until the server's reply, so only one apple request is open at a time.
                AppleToThrow = null; // destroy reference to the apple, so they dont get attached again on accident
            }
        }
    }
    [ServerRpc(RequireOwnership = false)] //any client can call this, it runs on the server
    private void PrepareAppleServerRpc(ulong ClientId, NetworkObjectReference PlayerRef, Vector3 Position)
    {
        NetworkManager networkManager = NetworkManager; // not running the rest of the code if server gets dissconected

        if (networkManager == null || !networkManager.IsListening)
        { return; }
        
        if( IsHost || IsServer)//owner is Host or server
        {
            // The apple appears 3 units above the requested position.
            GameObject appleClone = Instantiate(Apple, Position + Vector3.up * 3, Quaternion.identity); //spawns the apple
            appleClone.GetComponent<NetworkObject>().Spawn(true); //Spawns apple object
            PlayerRef.TryGet(out NetworkObject player); //tries to get a network object from reference
            appleClone.GetComponent<AppleTest>().SetParentTransform(player.transform); //gets the player transform component from Network object

            GetAppleClientRpc(PlayerRef, appleClone.GetComponent<NetworkObject>()); //send to attach the apple all clients
            // Only the requesting client receives this, so only the owner's copy sets
            // AppleToThrow, while every client attaches the apple above.
            GetAppleToThrowClientRpc(appleClone.GetComponent<NetworkObject>(), new ClientRpcParams
            { Send = new ClientRpcSendParams { TargetClientIds = new List<ulong> { ClientId } } });//send RPC to the owner telling that it got an apple to throw using the owner's ID
        }
    }
    [ServerRpc(RequireOwnership = false)] // any client can call this, it runs on the server
    private void GetAppleServerRpc(NetworkObjectReference AppleRef, Vector3 DirectionForce)
    {
        NetworkManager networkManager = NetworkManager; // not running the rest of the code if server gets dissconected

        if (networkManager == null || !networkManager.IsListening)
        { return; }

        if (IsHost || IsServer)//owner is Host or server
        {
            GetAppleClientRpc(AppleRef, DirectionForce); //send RPC to the clients telling that the apple is being thrown
        }
        
    }
    [ClientRpc] //all the clients should run this at once
    private void GetAppleClientRpc(NetworkObjectReference PlayerRef, NetworkObjectReference AppleRef)
    {
        NetworkManager networkManager = NetworkManager; //this if is the same as server function
        if (networkManager == null || !networkManager.IsListening)
        { return; }

        if (IsClient || IsHost)//owner is a client (client or host)(should be able to remove the is Host, however im afraid it might break)
        {
            AppleRef.TryGet(out NetworkObject apple); // reference to get the apple
            PlayerRef.TryGet(out NetworkObject player); //reference to get the player
            apple.GetComponent<AppleTest>().SetParentTransform(player.transform); //attach the apple to the player
        }

    }
    [ClientRpc] // its the same as the previouse function but with a different variable type
    private void GetAppleClientRpc(NetworkObjectReference AppleRef, Vector3 DirectionForce)
    {
        NetworkManager networkManager = NetworkManager;
        if (networkManager == null || !networkManager.IsListening)
        { return; }

        if (IsClient || IsHost)
        {
            if (!IsOwner) // the owner has already thrown its apple in Update, so only the other copies detach and throw it here
            {
                AppleRef.TryGet(out NetworkObject apple);
                apple.GetComponent<AppleTest>().SetParentTransform(null); // dettaches the apple from the player. It is just giving a information that an owner is throwing an apple
                apple.GetComponent<AppleTest>().ThrowApple(DirectionForce); // throw the apple
            }
        }

    }
    [ClientRpc] // the server tells the owner that it received an apple to throw
    private void GetAppleToThrowClientRpc(NetworkObjectReference AppleRef, ClientRpcParams clientRpcParams)
    {
        NetworkManager networkManager = NetworkManager;
        if (networkManager == null || !networkManager.IsListening)
        { return; }

        if (IsClient || IsHost)
        {
            AppleRef.TryGet(out NetworkObject apple);
            AppleToThrow = apple.gameObject; // it just reference the apple on i it's instance
            // This is the only place ThrowCD is cleared, so a lost reply leaves the player without
            // apples.
            ThrowCD = false; // say that is no longer getting an apple to throw
        }

    }
    private void SwitchControllers()
    {
        Vector2 RJoysticAxis = new Vector2(Input.GetAxis("RHorizontal"), Input.GetAxis("RVertical")); // GET THE VALUE OF THE RIGHT JOYSTICK'S MOVEMENT
        // The joystick is checked first with a 0.1 dead zone, so it wins when both inputs move in
        // the same frame.
        if (RJoysticAxis.magnitude > 0.1f) // if it is different from zero, change the targeting
        {
            Targeting = TargetingByJoystick; // function for the joystick
            return;
        }
        Vector2 MouseAxis = new Vector2(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y")); // get mouse axis
        if (MouseAxis.magnitude > 0.1f)// if is different from zero, change the targeting
        {
            Targeting = TargetingByMouse;
        }
    }
    private void Movement() // function for physics calculation, better for movements
    {

        Vector3 MoveAxis = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical")); // GET THE VALUE OF THE LEFT JOYSTICK'S MOVEMENT
        // Normalizing gives diagonals the same force as straight moves and turns any partial stick
        // tilt into full force; zero input stays zero.
        rig.AddForce(MoveAxis.normalized * MoveSpeed); // add force in the direction the player is going
    }

    private void TargetingByMouse() // rotate character for mouse position
    {
        Vector3 toLook = Input.mousePosition - Camera.main.WorldToScreenPoint(transform.position); // current direction
        // Atan2 takes x first, so the angle is measured clockwise from screen up: mouse straight
        // above the player gives 0° (facing +Z), straight right gives 90° (facing +X).
        float angle = Mathf.Atan2(toLook.x, toLook.y) * Mathf.Rad2Deg; // get angle of toLook
        transform.rotation = Quaternion.Euler(0, angle, 0); // rotate the player
    }
    private void TargetingByJoystick() // rotate character for joystick position
    {
        Vector2 Axis = new Vector2(Input.GetAxis("RHorizontal"), Input.GetAxis("RVertical"));// get the axis of the joystick
        if (Axis.magnitude > 0.1f) // if joystick is being used
        {
            float angle = Mathf.Atan2(Axis.x, Axis.y) * Mathf.Rad2Deg; // get the angle from atan2()
            transform.rotation = Quaternion.Euler(0, angle, 0); // rotate the character to the joystick position
        }
    }

    private void CameraFollowing() // camera following player with lerp
    {
        Vector3 CameraOffset = new Vector3(0, 11, -12); // distance from camera to player
        // At 60 fps the factor is about 10/60 ≈ 0.17, so the camera closes roughly a sixth of the
        // gap each frame.
        CameraTransform.position = Vector3.Lerp(CameraTransform.position, transform.position + CameraOffset, Time.deltaTime * 10);// each frame, calculate movement camera to player, multiplied by a delta (*10) for a smoother movement
    }
    private void MakeDead() // when the player dies
    {
        rig.isKinematic = true; // so the player cant be moved anymore
        // Parks the player at (0,-10,0); Update skips input and camera while Health is 0 or less.
        transform.position = Vector3.down * 10; //hide player out of the map
        StartCoroutine(TimeToRespawn()); // start time to respawn
    }
    private void MakeAlive() // when the player is alive again
    {
        rig.isKinematic = false; // allow player to move again
        // Respawn is always at (0,0.5,0).
        transform.position = Vector3.up*.5f; // respawn player back
        Health = 100; // put health to 100
        HealtTxt.text = Health.ToString(); //  Put HP on the text
    }
    private void OnTriggerEnter(Collider other) // when something triggers
    {
        if (IsOwner) // if the player is the owner
        {
            if (other.tag == "Apple") // Check tag of the objecy
            {
                DestroyAppleServerRpc(other.GetComponent<NetworkObject>()); // Destroy apple on the server, which despawns it everywhere
                // Starting from 100, the tenth apple hit kills the player.
                Health -= 10; // Lose 10 HP
                HealtTxt.text = Health.ToString(); // put health on the text
                if (Health <= 0) // check if if the player should be dead or not
                {
                    MakeDead(); // if player is dead
                }
            }
        }
    }
    /// <summary>
    /// Default ownership rule applies; it is called only from the owner's OnTriggerEnter.
    /// </summary>
    [ServerRpc] // only a spawned apple's server may destroy it
    private void DestroyAppleServerRpc(NetworkObjectReference AppleRef)
    {
        AppleRef.TryGet(out NetworkObject apple);
        apple.Despawn();
    }
    private IEnumerator TimeToRespawn() // Coroutine to be alive again
    {
        // MakeAlive sets Health to 100, so this loop runs once after a 3 second wait.
        while (Health <= 0)
        {
            yield return new WaitForSeconds(3); //wait 3 seconds
            MakeAlive(); // make them alive
        }
    }
    private IEnumerator TimeToGetApple() // timer to get a new apple after throwing one
    {
        yield return new WaitForSeconds(.5f); // wait half a second
        // OwnerClientId lets the server address its reply to this owner only.
        PrepareAppleServerRpc(OwnerClientId, GetComponent<NetworkObject>(), transform.position); // send this player network object, and it's id, so it can send a rpc to the owner telling the owner it's apple
    }
}
