/*
 * Runs one networked player in a cupcake-throwing game. On spawn, the owning client binds its
 * input, camera and UI and asks the server for a player ID, which comes back only to that owner.
 * Owner input flows through two delegates that hold EmptyVoid until ActivatePlayer swaps in
 * Movement and RotationAndThrow, so FixedUpdate applies forces and Update aims, throws and uses
 * bonuses. Throws and obstacles are created locally first and then relayed by ServerRpc, and the
 * matching ClientRpc skips the owner. Saturation rises when the server sees a cupcake hit and
 * drains over time; at 100 the player puffs, and animation-called methods move it through puffed,
 * deflated and flattened states.
 */
using System.Collections;
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;
using static UICtrl;

public partial class PlayerCtrl : NetworkBehaviour
{
    #region Variables

    #region Audio
    /// <summary>
    /// FixedUpdate switches Clop and Roll on and off through their mute flag rather than by
    /// starting and stopping them.
    /// </summary>
    [SerializeField] private AudioSource Clop;
    [SerializeField] private AudioSource Roll;
    [SerializeField] private AudioSource Slide;
    [SerializeField] private AudioSource Throw;
    [SerializeField] private AudioSource ItemPicked;
    [SerializeField] private AudioSource PanPicked;
    [SerializeField] private AudioSource BlowingUp;
    [SerializeField] private AudioSource DeflateDown;
    [SerializeField] private AudioSource Hited;
    [SerializeField] private AudioSource Flatten;
    [SerializeField] private AudioSource Music;
    /// <summary>
    /// Cupcake is the prefab spawned for plain throws. ChibiFull and PuffedFull are the normal and
    /// puffed bodies swapped by the puff methods, and Flickering blinks ChibiFull.
    /// </summary>
    [SerializeField] private GameObject Cupcake;
    [SerializeField] private GameObject ChibiFull;
    [SerializeField] private GameObject PuffedFull;
    #endregion

    /// <summary>
    /// This is the force added each physics step, scaled by ReducingSpeed. Puffed sets that factor
    /// to 0.25, so a puffed player pushes with 130 * 0.25 = 32.5, and Deflated restores it to 1.
    /// </summary>
    private float MoveSpeed = 130f;
    private float ReducingSpeed = 1f;
    /// <summary>
    /// isInvincible blocks throwing and stops this player from being flattened by a rolling puffed
    /// player.
    /// </summary>
    private bool isPuffed = false;
    private bool isInvincible = false;
    /// <summary>
    /// PlayerID is written in the server's RegistPlayerServerRpc and in the owner's
    /// SetPlayerIDClientRpc. Thrown cupcakes carry it in their name.
    /// </summary>
    private int PlayerID;
    /// <summary>
    /// ThrowItem indexes this list with (int)Bonus, so its order must follow the enum from
    /// CupcakePan = 0.
    /// </summary>
    [SerializeField] List<GameObject> Bonuses = new List<GameObject>();
    private CakePartyManager cakePartyManager;
    private ObstacleManager obstacleManager;
    private UICtrl PlayerUI;

    private Rigidbody rig;
    private Animator anim;
    private NetworkObject net;
    private Transform CameraTransform;

    /// <summary>
    /// The integer values double as obstacle IDs for ObstacleManager and as UI bonus slots. None =
    /// -1 means no bonus is held.
    /// </summary>
    public enum Bonus { None = -1, CupcakePan, Carrot, Pillows, SneezingPowder, Soap, Turret, Portal, Parasprite };

    /// <summary>
    /// The camera sits 25 units up and 25 back from the player. CameraFollowing shortens this when
    /// the Environment layer is in the way.
    /// </summary>
    private Vector3 CameraOffset = new Vector3(0, 25, -25);

    /// <summary>
    /// BonusPicked is set when a bonus is grabbed with the right button held, so releasing that
    /// same press does not fire it at once. The release then clears it.
    /// </summary>
    private bool BonusPicked = false;
    private bool hasHat = false;

    /// <summary>
    /// Saturation runs from 0 to 100 and only the owner may write it. For that reason the server
    /// sends hits to the owner through SaturationChangeClientRpc instead of changing it directly.
    /// </summary>
    private NetworkVariable<int> Saturation = new NetworkVariable<int>(0, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Owner);
    /// <summary>
    /// Cupcakes is local ammo, clamped to 0..100 by CupcakesChange. It is not synced.
    /// </summary>
    private int Cupcakes = 30;
    private Bonus TakenBonus = Bonus.None;

    private bool ReadyToThrow = true;

    /// <summary>
    /// The owner writes isMoving and every copy reads it, so remote copies can choose hoof or roll
    /// sounds in FixedUpdate.
    /// </summary>
    private NetworkVariable<bool> isMoving = new NetworkVariable<bool>(false, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Owner);

    //Delegates
    private delegate void PlayerControl();
    /// <summary>
    /// RotationAndThrow ignores the returned vector. The targeting methods matter for their side
    /// effect of setting the player's yaw.
    /// </summary>
    private delegate Vector3 TargetingBy();
    TargetingBy Targeting;
    PlayerControl PlayerControlMovement;
    PlayerControl PlayerControlRotationAndThrow;
    #endregion

    /// <summary>
    /// This runs on every copy of the player, but PreparePlayer does most of its setup only for the
    /// owner.
    /// </summary>
    public override void OnNetworkSpawn()
    {
        PreparePlayer();
    }

    private void PreparePlayer()
    {
        // These are fetched on every copy. The managers are found by type, so the first instance
        // in the scene is used.
        net = GetComponent<NetworkObject>();
        rig = GetComponent<Rigidbody>();
        cakePartyManager = FindObjectOfType<CakePartyManager>();
        obstacleManager = FindObjectOfType<ObstacleManager>();

        // Non-owner copies skip this block, so anim, PlayerUI and CameraTransform stay null on
        // them, and any method touching those must run on the owner.
        if(IsOwner)
        {
            GetComponent<SphereCollider>().isTrigger = false;
            cakePartyManager.SetPlayerOwner(this);
            CameraTransform = Camera.main.transform;
            PlayerUI = FindObjectOfType<UICtrl>();
            anim = GetComponent<Animator>();

            rig.isKinematic = false;

            // Both control delegates start as EmptyVoid, so the player cannot move or throw until
            // ActivatePlayer runs.
            Targeting = TargetingByMouse;
            PlayerControlMovement = EmptyVoid;
            PlayerControlRotationAndThrow = EmptyVoid;

            // The display name comes from the first child of the NetworkManager object and is sent
            // with this player's own reference for the server to check.
            string name = NetworkManager.Singleton.transform.GetChild(0).name;
            RegistPlayerServerRpc(net, name);
        }

    }

    /// <summary>
    /// The owner applies movement here. Every copy then picks its sound from the synced isMoving
    /// and its local isPuffed: rolling when puffed, hooves otherwise, silence when still.
    /// </summary>
    private void FixedUpdate()
    {
        if(IsOwner)
            PlayerControlMovement();

        if (isMoving.Value)
        {
            if (isPuffed)
            {
                Roll.mute = false;
                Clop.mute = true;
            }
            else
            {
                Clop.mute = false;
                Roll.mute = true;
            }
        }
        else
        {
            Roll.mute = true;
            Clop.mute = true;
        }
        
    }

    private void Update()
    {
        if(IsOwner)
            PlayerControlRotationAndThrow();
    }

    /// <summary>
    /// With Deactivate true this clears input, hat, sounds, ammo (back to 30), saturation and the
    /// held bonus. It writes owner-only NetworkVariables and uses PlayerUI, so it is meant for the
    /// owning copy.
    /// </summary>
    public void ActivatePlayer(bool Deactivate = false)
    {
        if (Deactivate)
        {
            PlayerControlMovement = EmptyVoid;
            PlayerControlRotationAndThrow = EmptyVoid;
            // StopCoroutine by name only stops a coroutine started by name, which is why the else
            // branch uses StartCoroutine with the same string.
            StopCoroutine("DecreaseSaturation");

            hasHat = false;
            Clop.mute = true;
            Roll.mute = true;
            Slide.mute = true;
            isMoving.Value = false;
            Cupcakes = 30;
            Saturation.Value = 0;
            PlayerUI.SetCupcakes(Cupcakes);
            PlayerUI.SetSaturation(Saturation.Value);
            TakenBonus = Bonus.None;
            PlayerUI.ResetBonuses();
            Music.Stop();
        }
        else
        {
            Music.Play();
            PlayerControlMovement = Movement;
            PlayerControlRotationAndThrow = RotationAndThrow;
            StartCoroutine("DecreaseSaturation");
        }
    }

    private void EmptyVoid() { }

    #region Methods
    /// <summary>
    /// Other players' OnTriggerStay reads these to decide whether this player flattens them.
    /// </summary>
    public bool isPlayerMoving() { return isMoving.Value; }

    public int GetPlayerID() { return PlayerID; }

    public bool isPlayerPuffed() { return isPuffed; }

    /// <summary>
    /// Only the owning copy moves here; other copies ignore the call.
    /// </summary>
    public void TeleportPlayer(Vector3 Position)
    {
        if (IsOwner)
            transform.position = Position;
    }
    #endregion

    #region Shooting and Movement Method
    
    #region Shooting
    /// <summary>
    /// A right-stick tilt over 0.1 selects joystick aiming; otherwise mouse movement over 0.1
    /// selects mouse aiming. If neither input moves, the current choice is kept, for example a
    /// still mouse and a centred stick leave aiming unchanged.
    /// </summary>
    private void SwitchControllers()
    {
        Vector2 Joystick_State = new Vector2(Input.GetAxis("RHorizontal"), Input.GetAxis("RVertical"));

        if (Joystick_State.magnitude > 0.1f)
            Targeting = TargetingByJoystick;
        else
        {
            Vector2 Mouse_State = new Vector2(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y"));
            if (Mouse_State.magnitude > 0.1f)
                Targeting = TargetingByMouse;
        }

    }

    /// <summary>
    /// While saturation is 100 (puffed) all aiming, throwing and bonus input is skipped. Targeting
    /// runs before SwitchControllers, so a device switch takes effect on the next frame.
    /// </summary>
    private void RotationAndThrow()
    {
        if (Saturation.Value < 100)
        {
            Targeting();
            SwitchControllers();

            if (Input.GetMouseButtonDown(0) || Input.GetButtonDown("Fire1"))
                if (Cupcakes > 0 && ReadyToThrow && !isInvincible)
                    ThrowItem();

            // A bonus fires on release rather than press, because holding the right button is also
            // how OnTriggerStay picks bonuses up.
            if (Input.GetMouseButtonUp(1) || Input.GetButtonUp("Fire2"))
            {
                if (TakenBonus != Bonus.None && !BonusPicked)
                    UseBonus();

                BonusPicked = false;
            }
        }
    }

    /// <summary>
    /// CupcakePan and Carrot are thrown like cupcakes. The other bonuses are spawned locally at a
    /// fixed distance in front of the player (3, 5, 6, 4 or 5 units) and then relayed for the other
    /// clients. The held bonus is then cleared.
    /// </summary>
    private void UseBonus()
    {
        Vector3 ObjectPosition;
        switch (TakenBonus)
        {
            case Bonus.CupcakePan:
                ThrowItem(Bonus.CupcakePan);
                break;
            case Bonus.Carrot:
                ThrowItem(Bonus.Carrot);
                break;
            case Bonus.Pillows:
                // TransformDirection turns the local offset into world space. At yaw 90 the offset
                // (0,0,3) becomes (3,0,0).
                ObjectPosition = transform.position + transform.TransformDirection(Vector3.forward * 3);
                obstacleManager.SpawnObstacle((int)Bonus.Pillows, ObjectPosition, transform.rotation.eulerAngles.y, PlayerID, null);
                RequestToSpawnObstacleServerRpc((int)Bonus.Pillows, ObjectPosition, transform.rotation.eulerAngles.y, PlayerID);
                break;
            case Bonus.SneezingPowder:
                ObjectPosition = transform.position + transform.TransformDirection(Vector3.forward * 5);
                obstacleManager.SpawnObstacle((int)Bonus.SneezingPowder, ObjectPosition, transform.rotation.eulerAngles.y, PlayerID, null);
                RequestToSpawnObstacleServerRpc((int)Bonus.SneezingPowder, ObjectPosition, transform.rotation.eulerAngles.y, PlayerID);
                break;
            case Bonus.Soap:
                ObjectPosition = transform.position;
                // Soap is passed the player's transform locally and its NetworkObject over the
                // network, so other clients can attach it to the same player.
                obstacleManager.SpawnObstacle((int)Bonus.Soap, ObjectPosition, transform.rotation.eulerAngles.y, PlayerID, transform);
                RequestToSpawnObstacleServerRpc((int)Bonus.Soap, ObjectPosition, transform.rotation.eulerAngles.y, PlayerID, net);
                break;
            case Bonus.Turret:
                ObjectPosition = transform.position + transform.TransformDirection(Vector3.forward * 6);
                obstacleManager.SpawnObstacle((int)Bonus.Turret, ObjectPosition, 0, PlayerID, null);
                RequestToSpawnObstacleServerRpc((int)Bonus.Turret, ObjectPosition, 0, PlayerID);
                break;
            case Bonus.Portal:
                ObjectPosition = transform.position + transform.TransformDirection(Vector3.forward * 4);
                obstacleManager.SpawnObstacle((int)Bonus.Portal, ObjectPosition, 0, PlayerID, null);
                RequestToSpawnObstacleServerRpc((int)Bonus.Portal, ObjectPosition, 0, PlayerID);
                break;
            case Bonus.Parasprite:
                ObjectPosition = transform.position + transform.TransformDirection(Vector3.forward * 5);
                obstacleManager.SpawnObstacle((int)Bonus.Parasprite, ObjectPosition, transform.rotation.eulerAngles.y, PlayerID, null);
                RequestToSpawnObstacleServerRpc((int)Bonus.Parasprite, ObjectPosition, transform.rotation.eulerAngles.y, PlayerID);
                break;
        }
        TakenBonus = Bonus.None;
        PlayerUI.ResetBonuses();
    }

    /// <summary>
    /// This relays the spawn to all clients. The resolved player reference is forwarded only when
    /// one was given, as for Soap; the default reference fails TryGet.
    /// </summary>
    [ServerRpc]
    public void RequestToSpawnObstacleServerRpc(int ObstacleID, Vector3 Position, float YAxis = 0, int PlayerID = -1, NetworkObjectReference PlayerNetworkObjectReference = default)
    {
        if (!NetworkManager.IsListening)
            return;


        if (PlayerNetworkObjectReference.TryGet(out NetworkObject _PlayerNetworkObject))
            SpawnObstacleClientRpc(ObstacleID, Position, YAxis, PlayerID, _PlayerNetworkObject);
        else SpawnObstacleClientRpc(ObstacleID, Position, YAxis, PlayerID);
    }

    /// <summary>
    /// Every client receives this call, including the owner. The owner is skipped because UseBonus
    /// has already spawned the obstacle there.
    /// </summary>
    [ClientRpc]
    private void SpawnObstacleClientRpc(int ObstacleID, Vector3 Position, float YAxis = 0, int PlayerID = -1, NetworkObjectReference PlayerNetworkObjectReference = default)
    {
        if (!NetworkManager.IsListening)
            return;
        
        if (!IsOwner)
            if (PlayerNetworkObjectReference.TryGet(out NetworkObject _PlayerNetworkObject))
                obstacleManager.SpawnObstacle(ObstacleID, Position, YAxis, PlayerID, _PlayerNetworkObject.transform);
            else obstacleManager.SpawnObstacle(ObstacleID, Position, YAxis, PlayerID, null);
    }

    /// <summary>
    /// The throw direction comes from the current yaw. The spawn point is 2 units ahead and 1 unit
    /// up. The raycast starts 1 unit lower, at body height, and reaches up to
    /// ItemBehaviour.ThrowLength. If the first hit is tagged Player, the item homes onto that
    /// transform; otherwise it flies straight.
    /// </summary>
    private void ThrowItem(Bonus bonus = Bonus.None)
    {
        Throw.pitch = Random.Range(1f, 1.5f);
        Throw.Play();

        Vector3 Direction = DirectionByAngle(transform.rotation.eulerAngles.y).normalized;
        Vector3 ThrowPosition = transform.position + Direction * 2 + Vector3.up;
        if (Physics.Raycast(ThrowPosition + Vector3.down, Direction, out RaycastHit HitInfo, ItemBehaviour.ThrowLength))
            if (HitInfo.collider.tag == "Player")
            {
                ThrowItem(PlayerID, ThrowPosition, HitInfo.transform, bonus);
                RequestToThrowItemServerRpc(PlayerID, ThrowPosition, HitInfo.collider.GetComponent<NetworkObject>(), bonus);
                // Ammo is spent only for plain cupcakes; thrown bonuses cost none.
                if (bonus == Bonus.None)
                    CupcakesChange(-1);
                return;
            }

        ThrowItem(PlayerID, ThrowPosition, Direction, bonus);
        RequestToThrowItemServerRpc(PlayerID, ThrowPosition, Direction, bonus);
        if (bonus == Bonus.None)
            CupcakesChange(-1);

    }

    #endregion

    #region Movement
    /// <summary>
    /// Axis input and WASD keys add together, and normalizing keeps the force the same size.
    /// Holding W with a full Vertical axis gives (0,0,2), which becomes (0,0,1). The force is in
    /// world axes, not relative to the camera.
    /// </summary>
    private void Movement()
    {
        CameraFollowing();
        Vector3 InputValues;

        InputValues = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));
        if (Input.GetKey(KeyCode.W))
            InputValues += Vector3.forward;
        if (Input.GetKey(KeyCode.S))
            InputValues += Vector3.back;
        if (Input.GetKey(KeyCode.D))
            InputValues += Vector3.right;
        if (Input.GetKey(KeyCode.A))
            InputValues += Vector3.left;

        rig.AddForce(InputValues.normalized * MoveSpeed * ReducingSpeed);


        if (InputValues.magnitude > 0.1f)
        {
            // Above speed 20 the slide sound plays and hoof pitch rises with speed. At speed 40
            // the pitch is 1.1 + 40 * 0.005 = 1.3.
            if (rig.velocity.magnitude > 20)
            {
                Slide.mute = false;
                Clop.pitch = 1.1f + rig.velocity.magnitude * 0.005f;
            }
            else
            {
                Slide.mute = true;
                Clop.pitch = 1.1f;
            }

            isMoving.Value = true;
            anim.SetBool("isRun", true);

            // The facing direction is compared with the unnormalized input. Facing +Z while
            // pressing D gives a dot product of 0, which is below 0.75, so the sideways run plays.
            if (Mathf.Abs(Vector3.Dot(DirectionByAngle(transform.rotation.eulerAngles.y), InputValues)) < 0.75)
                anim.SetBool("isSideways", true);
            else anim.SetBool("isSideways", false);

        }
        else
        {
            isMoving.Value = false;
            anim.SetBool("isSideways", false);
            anim.SetBool("isRun", false);
        }

    }

    /// <summary>
    /// This measures from the player's screen position to the mouse. Atan2(x, y) gives the yaw
    /// clockwise from screen-up, so a mouse directly to the right of the player yields 90 degrees.
    /// </summary>
    private Vector3 TargetingByMouse()
    {
        Vector3 Directing = (Input.mousePosition - Camera.main.WorldToScreenPoint(transform.position));
        float RotationValue = Mathf.Atan2(Directing.x, Directing.y) * Mathf.Rad2Deg;
        transform.rotation = Quaternion.Euler(0f, RotationValue, 0);

        return new Vector3(Directing.x, transform.position.y, Directing.y).normalized;
    }

    private Vector3 TargetingByJoystick()
    {
        Vector2 InputValues = new Vector2(Input.GetAxis("RHorizontal"), Input.GetAxis("RVertical"));
        // Between 0.1, the switch threshold, and 0.4 the joystick is selected but the facing does
        // not change, so a slight tilt keeps the last aim.
        if (InputValues.magnitude > 0.4f)
        {
            float rotationValue = Mathf.Atan2(InputValues.x, InputValues.y) * Mathf.Rad2Deg;
            transform.rotation = Quaternion.Euler(0f, rotationValue, 0);
        }

        return new Vector3(InputValues.x, transform.position.y, InputValues.y);
    }
    #endregion

    #endregion


    #region Networking Methods

    /// <summary>
    /// This sends registration again with the same name source as PreparePlayer.
    /// </summary>
    public void ReRegist()
    {
        string name = NetworkManager.Singleton.transform.GetChild(0).name;
        RegistPlayerServerRpc(net, name);
    }

    #region Regist
    [ServerRpc]
    private void RegistPlayerServerRpc(NetworkObjectReference PlayerNetworkObjectReference, string Name)
    {
        if (!NetworkManager.IsListening)
            return;
        // The server rejects any reference that does not resolve to this very object, so a player
        // can register only itself.
        if (!PlayerNetworkObjectReference.TryGet(out NetworkObject _PlayerNetworkObject) || _PlayerNetworkObject != NetworkObject)
            return;

        int ID = cakePartyManager.RegistNewPlayer(_PlayerNetworkObject, Name);

        // A negative ID from RegistNewPlayer means registration was refused, and the player object
        // is despawned.
        if (ID < 0)
        {
            _PlayerNetworkObject.Despawn();
            return;
        }

        PlayerID = ID;
        SetPlayerIDClientRpc(ID, SpecificClient(_PlayerNetworkObject));

    }


    /// <summary>
    /// This is sent only to the owning client, the only copy with PlayerUI set. It stores the ID
    /// and turns the UI on.
    /// </summary>
    [ClientRpc]
    public void SetPlayerIDClientRpc(int ID, ClientRpcParams clientRpcParams)
    {
        if (!NetworkManager.IsListening)
            return;

        PlayerID = ID;
        PlayerUI.SetPlayerOwnerID(ID);
        PlayerUI.ActivateUI();
    }
    #endregion

    #region Music


    public void StopMusic() { Music.Stop(); }

    /// <summary>
    /// Each call flips the mute state, so two calls restore it.
    /// </summary>
    public void MuteMusic()
    {
        Music.mute = !Music.mute;
    }

    #endregion

    #region Change Stats
    /// <summary>
    /// With reset true, saturation is zeroed. A drop from exactly 100 starts the deflate animation.
    /// Any other change is clamped to 0..100, and reaching 100 starts puffing: 95 + 10 clamps to
    /// 100 and sets isPuff. This writes an owner-only variable and uses anim, so it runs on the
    /// owner.
    /// </summary>
    private void SaturationChange(int AddValue, bool showvignette = false, bool reset = false)
    {

        if (showvignette)
            PlayerUI.ShowVignette();
        if (reset)
        {
            Saturation.Value = 0;
            PlayerUI.SetSaturation(Saturation.Value);
        }
        else
        {
            if (Saturation.Value == 100 && AddValue < 0)
            {
                anim.SetBool("isDeflate", true);
                if (IsOwner)
                    rig.isKinematic = true;
                Saturation.Value = Mathf.Clamp(Saturation.Value + AddValue, 0, 100);
                PlayerUI.SetSaturation(Saturation.Value);
            }
            else
            {

                Saturation.Value = Mathf.Clamp(Saturation.Value + AddValue, 0, 100);
                PlayerUI.SetSaturation(Saturation.Value);
                if (Saturation.Value == 100)
                {
                    anim.SetBool("isPuff", true);
                    if (IsOwner)
                        rig.isKinematic = true;
                    isPuffed = true;
                }
            }
        }
    }

    /// <summary>
    /// The server sends this to the owning client, which is allowed to write Saturation.
    /// </summary>
    [ClientRpc]
    private void SaturationChangeClientRpc(int AddValue, bool showvignette, ClientRpcParams clientRpcParams)
    {
        if (!NetworkManager.IsListening)
            return;

        SaturationChange(AddValue, showvignette);

    }

    public void TakeLoseHat(bool State)
    {
        hasHat = State;
    }

    public bool HasPlayerTheHat()
    {
        return hasHat;
    }

    /// <summary>
    /// Returns true only when the owner had ammo and it was emptied. It returns false on non-owner
    /// copies or when ammo is already 0.
    /// </summary>
    public bool RemoveCupcakes()
    {
        if (IsOwner)
        {
            if (Cupcakes == 0)
                return false;

            Cupcakes = 0;
            PlayerUI.SetCupcakes(Cupcakes);
            return true;
        }
        return false;

    }

    private void CupcakesChange(int AddValue)
    {
        // For example, 90 cupcakes plus a pan's 20 clamps to 100.
        Cupcakes = Mathf.Clamp(Cupcakes + AddValue, 0, 100);
        PlayerUI.SetCupcakes(Cupcakes);
    }
    #endregion

    /// <summary>
    /// Turns a yaw in degrees into a unit vector on the XZ plane: 0 degrees gives +Z and 90 degrees
    /// gives +X, matching Unity's yaw.
    /// </summary>
    private Vector3 DirectionByAngle(float Angle)
    {
        float Value = Angle * Mathf.Deg2Rad;
        return new Vector3(Mathf.Sin(Value), 0, Mathf.Cos(Value));
    }

    public bool IsPlayerOwner()
    {
        return IsOwner;
    }

    public void PushPlayer(Vector3 DirectionForce)
    {
        rig.AddForce(DirectionForce);

        // Both body children hold a Sneeze source at the same path, so the sound plays on each. A
        // spatialBlend of 1 makes it fully 3D.
        AudioSource ObjectToSound = transform.GetChild(0).GetChild(0).Find("Sneeze").GetComponent<AudioSource>();
        ObjectToSound.spatialBlend = 1;
        ObjectToSound.Play();

        ObjectToSound = transform.GetChild(1).GetChild(0).Find("Sneeze").GetComponent<AudioSource>();
        ObjectToSound.spatialBlend = 1;
        ObjectToSound.Play();
    }

    #region Throwing Items
    /// <summary>
    /// Each copy that receives this throw spawns the cupcake locally. It is named "Cupcake" plus
    /// the thrower's ID so that OnTriggerEnter can credit the thrower. The throw cooldown runs only
    /// on the owner.
    /// </summary>
    private void ThrowItem(int ID, Vector3 ThrowPosition, Vector3 Direction, Bonus bonus = Bonus.None)
    {
        Throw.pitch = Random.Range(1f, 1.5f);
        Throw.Play();
        if (bonus == Bonus.None)
        {

            GameObject FlyingCupcake = Instantiate(Cupcake, ThrowPosition, Quaternion.identity);
            FlyingCupcake.name = "Cupcake" + ID.ToString();
            FlyingCupcake.GetComponent<ItemBehaviour>().FlyTo(Direction);

            if (IsOwner)
                StartCoroutine(CoolDownToThrow());
        }
        else
        {
            GameObject FlyingBonus = Instantiate(Bonuses[(int)bonus], ThrowPosition, Quaternion.identity);
            FlyingBonus.GetComponent<ItemBehaviour>().FlyTo(Direction);
        }

    }

    /// <summary>
    /// Same as the straight throw, except the item homes onto Target.
    /// </summary>
    private void ThrowItem(int ID, Vector3 ThrowPosition, Transform Target, Bonus bonus = Bonus.None)
    {
        Throw.pitch = Random.Range(1f, 1.5f);
        Throw.Play();
        if (bonus == Bonus.None)
        {

            GameObject FlyingCupcake = Instantiate(Cupcake, ThrowPosition, Quaternion.identity);
            FlyingCupcake.name = "Cupcake" + ID.ToString();
            FlyingCupcake.GetComponent<ItemBehaviour>().FlyTo(Target);

            if (IsOwner)
                StartCoroutine(CoolDownToThrow());
        }
        else
        {
            GameObject FlyingBonus = Instantiate(Bonuses[(int)bonus], ThrowPosition, Quaternion.identity);
            FlyingBonus.GetComponent<ItemBehaviour>().FlyTo(Target);
        }

    }

    /// <summary>
    /// This snaps the camera straight to the offset with no smoothing. CameraTransform exists only
    /// on the owner, so the call must target that client.
    /// </summary>
    [ClientRpc]
    public void SetPlayerPositionClientRpc(Vector3 Position, ClientRpcParams clientRpcParams)
    {
        if (!NetworkManager.IsListening)
            return;

        transform.position = Position;
        CameraTransform.position = transform.position + CameraOffset;
    }
    #endregion

    #region Puff
    /// <summary>
    /// Flattening freezes the owner's physics and makes the player invincible until
    /// FlattenAndStraightenUp clears it.
    /// </summary>
    private void ToPuncake()
    {
        Flatten.Play();
        if (IsOwner)
            rig.isKinematic = true;
        isInvincible = true;
        anim.SetBool("isFlatten", true);
        if (!IsOwner)
            GetComponent<SphereCollider>().enabled = false;
    }

    /// <summary>
    /// A ray is cast from the player toward the camera offset on the Environment layer. If it hits
    /// a wall, the camera's z is pulled in to the hit point and its height cut by a third, from 25
    /// to about 16.7. Lerping 10 percent per step smooths the move.
    /// </summary>
    private void CameraFollowing()
    {
        Vector3 Height = CameraOffset;
        if (Physics.Raycast(transform.position, CameraOffset.normalized, out RaycastHit HitInfo, CameraOffset.magnitude, LayerMask.GetMask("Environment")))
        {
            Height.z = (HitInfo.point - transform.position).z;
            Height.y -= (Height.y / 3);
        }

        CameraTransform.position = Vector3.Lerp(CameraTransform.position, transform.position + Height, 0.1f);
    }

    //Animações
    public void PlaySoundBlowingUp() { BlowingUp.Play(); }

    public void PlaySoundDeflateDown() { DeflateDown.Play(); }

    public void ActiveObjectChibiFull() { ChibiFull.SetActive(true); }

    /// <summary>
    /// The player counts as puffed from here on, and a hat holder loses the hat through the
    /// manager.
    /// </summary>
    public void ActiveObjectPuffedFull()
    {
        PuffedFull.SetActive(true);
        isPuffed = true;

        if (hasHat)
            cakePartyManager.ThrowHatAccidently();
    }

    /// <summary>
    /// Flickering loops while isInvincible is true, so the player blinks until
    /// FlattenAndStraightenUp clears the flag. The owner gets its capsule collider and physics
    /// back.
    /// </summary>
    public void AllowToMove()
    {
        isInvincible = true;
        StartCoroutine(Flickering());

        if (IsOwner)
        {
            GetComponent<CapsuleCollider>().enabled = true;
            rig.isKinematic = false;
            anim.SetBool("isFlatten", false);
        }
    }

    public void RemoveCollision()
    {
        GetComponent<CapsuleCollider>().enabled = false;
    }

    /// <summary>
    /// Switches to ball mode at quarter speed. The owner releases the rotation constraints so the
    /// body can roll.
    /// </summary>
    public void Puffed()
    {
        ChibiFull.SetActive(false);
        GetComponent<SphereCollider>().enabled = true;

        ReducingSpeed = 0.25f;

        if (IsOwner)
        {
            rig.isKinematic = false;
            anim.SetBool("isPuff", false);
            rig.constraints = RigidbodyConstraints.None;
        }

    }

    /// <summary>
    /// Restores the normal body, upright rotation and full speed. The owner refreezes rotation and
    /// resets saturation to 0 through the reset path.
    /// </summary>
    public void Deflated()
    {
        ChibiFull.SetActive(true);
        PuffedFull.SetActive(false);
        transform.rotation = Quaternion.Euler(Vector3.zero);
        GetComponent<SphereCollider>().enabled = false;

        ReducingSpeed = 1f;

        if (IsOwner)
        {
            rig.isKinematic = false;
            anim.SetBool("isDeflate", false);
            rig.constraints = RigidbodyConstraints.FreezeRotation;
            SaturationChange(0, false, true);
        }
        isPuffed = false;

    }

    /// <summary>
    /// Clearing isInvincible ends the Flickering loop within 0.1 s. ChibiFull is shown again
    /// because the blinking may have left it hidden.
    /// </summary>
    public void FlattenAndStraightenUp()
    {
        isInvincible = false;
        isPuffed = false;
        if (!IsOwner)
            GetComponent<SphereCollider>().enabled = true;
        ChibiFull.SetActive(true);
    }

    public void PlayHitSound()
    {
        Hited.Play();
    }

    #endregion

    #endregion

    #region ClientRPC Methods
    /// <summary>
    /// Builds send parameters that target only the client owning the given object.
    /// </summary>
    ClientRpcParams SpecificClient(NetworkObject PlayerNetworkObject)
    {
        return new ClientRpcParams { Send = new ClientRpcSendParams { TargetClientIds = new List<ulong> { PlayerNetworkObject.OwnerClientId } } };
    }
    #endregion

    #region Collisions
    /// <summary>
    /// This runs on the owner on every physics step while overlapping. With the right button held,
    /// any bonus of a different type replaces the held one and sets BonusPicked. Without it, pans
    /// refill ammo and carrots drain saturation. After that, if nothing is held, touching Pillow
    /// through Parasprite picks them up automatically.
    /// </summary>
    private void OnTriggerStay(Collider other)
    {
        if (IsOwner)
        {
            if (Input.GetMouseButton(1) || Input.GetButton("Fire2"))
            {
                if(other.tag == "Pan" && TakenBonus != Bonus.CupcakePan)
                {
                    ItemPicked.Play();
                    PlayerUI.SetBonusActive((int)Bonus.CupcakePan);
                    TakenBonus = Bonus.CupcakePan;
                    BonusPicked = true;
                    other.GetComponent<ObtainableBonus>().Deactivate();
                }
                else if(other.tag == "Carrot" && TakenBonus != Bonus.Carrot)
                {
                    ItemPicked.Play();
                    PlayerUI.SetBonusActive((int)Bonus.Carrot);
                    TakenBonus = Bonus.Carrot;
                    BonusPicked = true;
                    other.GetComponent<ObtainableBonus>().Deactivate();
                }
                else if(other.tag == "Pillow" && TakenBonus != Bonus.Pillows)
                {
                    ItemPicked.Play();
                    PlayerUI.SetBonusActive((int)Bonus.Pillows);
                    TakenBonus = Bonus.Pillows;
                    BonusPicked = true;
                    other.GetComponent<ObtainableBonus>().Deactivate();
                }
                else if(other.tag == "SneezingPowder" && TakenBonus != Bonus.SneezingPowder)
                {
                    ItemPicked.Play();
                    PlayerUI.SetBonusActive((int)Bonus.SneezingPowder);
                    TakenBonus = Bonus.SneezingPowder;
                    BonusPicked = true;
                    other.GetComponent<ObtainableBonus>().Deactivate();
                }
                else if(other.tag == "Soap" && TakenBonus != Bonus.Soap)
                {
                    ItemPicked.Play();
                    PlayerUI.SetBonusActive((int)Bonus.Soap);
                    TakenBonus = Bonus.Soap;
                    BonusPicked = true;
                    other.GetComponent<ObtainableBonus>().Deactivate();
                }
                else if(other.tag == "Turret" && TakenBonus != Bonus.Turret)
                {
                    ItemPicked.Play();
                    PlayerUI.SetBonusActive((int)Bonus.Turret);
                    TakenBonus = Bonus.Turret;
                    BonusPicked = true;
                    other.GetComponent<ObtainableBonus>().Deactivate();
                }
                else if(other.tag == "Portal" && TakenBonus != Bonus.Portal)
                {
                    ItemPicked.Play();
                    PlayerUI.SetBonusActive((int)Bonus.Portal);
                    TakenBonus = Bonus.Portal;
                    BonusPicked = true;
                    other.GetComponent<ObtainableBonus>().Deactivate();
                }
                else if(other.tag == "Parasprite" && TakenBonus != Bonus.Parasprite)
                {
                    ItemPicked.Play();
                    PlayerUI.SetBonusActive((int)Bonus.Parasprite);
                    TakenBonus = Bonus.Parasprite;
                    BonusPicked = true;
                    other.GetComponent<ObtainableBonus>().Deactivate();
                }
            }
            else
            {
                if(other.tag == "Pan" && Cupcakes < 100)
                {
                    PanPicked.Play();
                    CupcakesChange(20);
                    other.GetComponent<ObtainableBonus>().Deactivate();
                }

                // At 100 a drop of 100 takes the deflate path. At 40 it simply clamps to 0.
                if (other.tag == "Carrot" && Saturation.Value > 0)
                {
                    SaturationChange(-100);
                    if(other.TryGetComponent<ObtainableBonus>(out ObtainableBonus component))
                        component.Deactivate();
                }
            }

            // Bonuses grabbed by this automatic pickup leave BonusPicked false, so the next
            // right-button release uses them.
            if (TakenBonus == Bonus.None)
            {
                if(other.tag == "Pillow")
                {
                    ItemPicked.Play();
                    PlayerUI.SetBonusActive((int)Bonus.Pillows);
                    TakenBonus = Bonus.Pillows;
                    other.GetComponent<ObtainableBonus>().Deactivate();
                }
                else if(other.tag == "SneezingPowder")
                {
                    ItemPicked.Play();
                    PlayerUI.SetBonusActive((int)Bonus.SneezingPowder);
                    TakenBonus = Bonus.SneezingPowder;
                    other.GetComponent<ObtainableBonus>().Deactivate();
                }
                else if(other.tag == "Soap")
                {
                    ItemPicked.Play();
                    PlayerUI.SetBonusActive((int)Bonus.Soap);
                    TakenBonus = Bonus.Soap;
                    other.GetComponent<ObtainableBonus>().Deactivate();
                }
                else if(other.tag == "Turret")
                {
                    ItemPicked.Play();
                    PlayerUI.SetBonusActive((int)Bonus.Turret);
                    TakenBonus = Bonus.Turret;
                    other.GetComponent<ObtainableBonus>().Deactivate();
                }
                else if(other.tag == "Portal")
                {
                    ItemPicked.Play();
                    PlayerUI.SetBonusActive((int)Bonus.Portal);
                    TakenBonus = Bonus.Portal;
                    other.GetComponent<ObtainableBonus>().Deactivate();
                }
                else if(other.tag == "Parasprite")
                {
                    ItemPicked.Play();
                    PlayerUI.SetBonusActive((int)Bonus.Parasprite);
                    TakenBonus = Bonus.Parasprite;
                    other.GetComponent<ObtainableBonus>().Deactivate();
                }
            }

            // Touching another player who is puffed and moving flattens this player, unless this
            // player is puffed or invincible.
            if (!isPuffed && other.tag == "Player" && other.GetComponent<PlayerCtrl>().isPlayerPuffed() && other.GetComponent<PlayerCtrl>().isPlayerMoving() && !isInvincible)
                ToPuncake();
            
        }
    }

    /// <summary>
    /// The server alone scores hits. The number after "Cupcake" in the name identifies the thrower;
    /// a failed parse gives 0. The hit player gains 10 saturation on its owner client, and a hat
    /// holder triggers the hat-hit effect.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (IsServer && !isPuffed && other.tag == "Cupcake")
        {
            int.TryParse(other.name.Replace("Cupcake", ""), out int ID);
            cakePartyManager.AddPointsToPlayer(ID, 1);
            SaturationChangeClientRpc(10, true, SpecificClient(net));

            if(hasHat)
                cakePartyManager.MakeHitToHatClientRpc(other.transform.position);
        }
    }
    #endregion

    #region Waiters

    /// <summary>
    /// Allows at most one plain cupcake per 0.2 seconds.
    /// </summary>
    private IEnumerator CoolDownToThrow()
    {
        ReadyToThrow = false;
        yield return new WaitForSeconds(0.2f);
        ReadyToThrow = true;
    }

    /// <summary>
    /// Each second, saturation drops by 2 while it is between 1 and 99 and the player is not
    /// puffed, so 50 drains to 0 in 25 seconds. At 100 it stays until Deflated resets it.
    /// </summary>
    private IEnumerator DecreaseSaturation()
    {
        while (true)
        {
            yield return new WaitForSeconds(1);

            if(!isPuffed)
                if (Saturation.Value > 0)
                    if(Saturation.Value < 100)
                        SaturationChange(-2);
            
        }
    }

    /// <summary>
    /// Toggles ChibiFull every 0.1 seconds while isInvincible stays true.
    /// </summary>
    private IEnumerator Flickering()
    {
        while (isInvincible)
        {
            ChibiFull.SetActive(!ChibiFull.activeSelf);
            yield return new WaitForSeconds(0.1f);
        }

    }
    #endregion

}
