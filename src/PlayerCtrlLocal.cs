using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// El script ya no depende de Photon nii de sus RPC's, en su lugar se usan métodos propios y
// se comunican usando el script CakePartyManagerLocal.
public partial class PlayerCtrlLocal : MonoBehaviour
{
    [SerializeField] private bool isFirstPlayer;

    // Esta variable es nueva, la lista que contiene los bonus que se van a lanzar
    [SerializeField] private List<GameObject> Bonuses = new List<GameObject>();
    // Efectos de sonido
    [SerializeField] private AudioSource Clop;
    [SerializeField] private AudioSource Roll;
    [SerializeField] private AudioSource Slide;
    [SerializeField] private AudioSource Throw;
    [SerializeField] private AudioSource ItemPicked;
    [SerializeField] private AudioSource PanPicked;
    [SerializeField] private AudioSource BlowingUp;
    [SerializeField] private AudioSource DeflateDown;
    [SerializeField] private AudioSource Hited;
    [SerializeField] private AudioSource Desaturate;
    [SerializeField] private AudioSource Flatten;
    [SerializeField] private GameObject Cupcake;
    [SerializeField] private GameObject ChibiFull;
    [SerializeField] private GameObject PuffedFull;

    private int Saturation;
    private bool isPuffed = false;
    private bool isInvincible = false;
    private int PlayerID;
    private CakePartyManagerLocal cakePartyManager;
    private ObstacleManager obstacleManager;

    private UICtrlLocal PlayerUI;
    private Rigidbody rig;
    private Animator anim;
    private Transform CameraTransform;
    private float MoveSpeed = 130.0f;
    private float ReducingSpeed = 1f;
    private int Cupcakes = 30;
    /// <summary>
    /// The numeric values double as indexes into Bonuses, UI bonus slots and obstacle IDs. None
    /// (-1) must never be used as an index.
    /// </summary>
    public enum Bonus
    {
        None = -1,
        CupcakePan = 0,
        Carrot = 1,
        Pillows = 2,
        SneezingPowder = 3,
        Soap = 4,
        Turret = 5,
        Portal = 6,
        Parasprite = 7
    };
    private Bonus TakenBonus = Bonus.None;
    /// <summary>
    /// The camera sits 25 up and 25 behind the player, and this vector also sets the wall-check
    /// ray's direction and length.
    /// </summary>
    private Vector3 CameraOffset = new Vector3(0, 25, -25);
    private bool BonusPicked = false;
    private bool hasHat;

    // Estos delegados ayudan a separar las entradas del movimiento del personaje, y el lanzamiento de pasteles
    private delegate void PlayerControl();
    private delegate Vector3 TargetingBy();
    private TargetingBy Targeting;
    // El que una por defecto todos estén activos garantiza que nada más comiencen cada uno reciba el suyo por defecto
    // para ahorrarse dos estructuras de decisión.
    private bool ReadyToThrow = true;
    private bool Aid;
    private PlayerControl PlayerControlMovement;
    private PlayerControl PlayerControlRotationAndThrow;

    private bool isMoving;
    private Coroutine saturationRoutine;

    // Start is called before the first frame update
    private void Start()
    {
        PreparePlayer();
    }

    // Obtiene todas las referencias a los componentes que van a ser usados por el personaje y desactiva la física de colisiones al inicio,
    // se da si competencia al personaje al jugador 1 para que use el ratón y el teclado.
    // La ID del jugador es la que se le asigna inmediatamente en el administrador de la fiesta.
    private void PreparePlayer()
    {
        // Lo primero es asociar la referencia a la cámara correspondiente según el jugador activo
        if (isFirstPlayer)
            CameraTransform = Camera.allCameras[0].transform;
        else
            CameraTransform = Camera.allCameras[1].transform;

        // Adquiere las referencias necesarias para que el personaje funcione
        rig = GetComponent<Rigidbody>();
        cakePartyManager = FindObjectOfType<CakePartyManagerLocal>();
        obstacleManager = FindObjectOfType<ObstacleManager>();

        // Desactiva la física del personaje de tal manera que pueda ser caminado
        GetComponent<SphereCollider>().isTrigger = false;

        // Logra la referencia a la UI para cambiar sus valores
        PlayerUI = FindObjectOfType<UICtrlLocal>();

        // Logra tomar el componente que permite el uso de las animaciones de puff
        anim = GetComponent<Animator>();

        rig.isKinematic = false;

        // El jugador 1 tiene puntería mediante el mouse, por eso switchea
        // a la otra opción si detecta el uso de teclado
        if (isFirstPlayer)
        {
            Targeting = TargetingByMouse;
        }
        else
        {
            Targeting = TargetingByJoystick;
        }

        // Por seguridad todos los personajes comienzan con un comportamiento vacío
        PlayerControlMovement = EmptyVoid;
        PlayerControlRotationAndThrow = EmptyVoid;

        // Recibe la referencia de éste jugador para asignarle una cantidad específica y guardarla como referencia en él.
        PlayerID = cakePartyManager.RegistNewPlayer(this);
    }

    // El movimiento se mantuvo en FixedUpdate para evitar problemas con la física durante el movimiento.
    private void FixedUpdate()
    {
        PlayerControlMovement();
    }

    // Update is called once per frame
    void Update()
    {
        // Lo diferente es que estas condiciones usan input libre, sin usar RPC's
        PlayerControlRotationAndThrow();

        if (Input.GetKey(KeyCode.A) && Input.GetKey(KeyCode.I) && Input.GetKeyDown(KeyCode.D))
        {
            Aid = !Aid;
        }
    }

    // Activa el comportamiento del personaje.
    public void ActivatePlayer(bool Deactivate = false)
    {
        // Cuando se envía parámetro se resetean todos los valores para poder repetir el minijuego con los mismos personajes
        if (Deactivate)
        {
            PlayerControlMovement = EmptyVoid;
            PlayerControlRotationAndThrow = EmptyVoid;
            // Stopping the decay loop before clearing the handle keeps a rerun of the minigame
            // from stacking loops.
            if (saturationRoutine != null)
                StopCoroutine(saturationRoutine);
            saturationRoutine = null;
            hasHat = false;
            Clop.mute = true;
            Roll.mute = true;
            Slide.mute = true;
            PlayerUI.ResetBonuses1();
            PlayerUI.ResetBonuses2();
            TakenBonus = Bonus.None;
            Cupcakes = 30;
            Saturation = 0;

            // After a reset the HUD shows the refill of 30 cupcakes and an empty meter, so a rerun
            // starts from the same values.
            if (!isFirstPlayer)
            {
                PlayerUI.SetCupcakes2(Cupcakes);
                PlayerUI.SetSaturation2(Saturation);
            }
            else
            {
                PlayerUI.SetCupcakes1(Cupcakes);
                PlayerUI.SetSaturation1(Saturation);
            }
        }
        else
        {
            PlayerControlMovement = Movement;
            PlayerControlRotationAndThrow = RotationAndThrow;
            // Each activation starts a new decay loop. The handle kept here is what the deactivate
            // branch stops, so activating twice without deactivating leaves the first loop
            // running.
            saturationRoutine = StartCoroutine(DecreaseSaturation());
        }
    }

    // Este método se usa cuando el jugador está descansando (espectador del minijuego)
    private void EmptyVoid()
    {

    }

    // Retorna si el jugador se está moviendo actualmente.
    public bool isPlayerMoving()
    {
        return isMoving;
    }

    // Devuelve la ID asignada al jugador desde CakePartyManagerLocal
    public int GetPlayerID()
    {
        return PlayerID;
    }

    // Retorna si el personaje está inflado o no al 100% de su saturación
    public bool isPlayerPuffed()
    {
        return isPuffed;
    }

    // Coloca al jugador directamente en la posición indicada
    public void TeleportPlayer(Vector3 Position)
    {
        transform.position = Position;
    }

    // Rotación, lanzamiento de pasteles y uso de bonus con input local
    private void RotationAndThrow()
    {
        // Rotation, throwing and bonus use all stop while the meter is full.
        if (Saturation < 100)
        {
            if (isFirstPlayer)
            {
                //Difenciar input Controller o Keyboard
                SwitchControllers();
            }

            Targeting();

            if (isFirstPlayer)
            {
                //Lanzar Cupcake
                if (Cupcakes > 0 && (Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Space)) && ReadyToThrow && !isInvincible)
                {
                    ThrowItem();
                }
                //Lanzar Bonus u Obstaculo
                if (Input.GetMouseButtonUp(1) || Input.GetKeyUp(KeyCode.LeftShift))
                {
                    // BonusPicked is set when a bonus is grabbed while the use button is held.
                    // This skips the release that ends that same press, so picking up doesn't also
                    // fire the bonus. It is cleared on every release.
                    if (TakenBonus != Bonus.None && !BonusPicked)
                        UseBonus();
                    BonusPicked = false;
                }
            }
            else
            {

                //Lanzar Cupcake
                if (Cupcakes > 0 && (Input.GetButtonDown("Fire1") || Input.GetKeyDown(KeyCode.Keypad0)) && ReadyToThrow && !isInvincible)
                {
                    ThrowItem();
                }
                //Lanzar Bonus u Obstaculo
                if (Input.GetButtonUp("Fire2") || Input.GetKeyUp(KeyCode.KeypadEnter))
                {
                    if (TakenBonus != Bonus.None && !BonusPicked)
                        UseBonus();
                    BonusPicked = false;
                }
            }
        }
    }

    private void UseBonus()
    {
        switch (TakenBonus)
        {
            case Bonus.CupcakePan:
                ThrowItem(Bonus.CupcakePan);
                break;
            case Bonus.Carrot:
                ThrowItem(Bonus.Carrot);
                break;
            case Bonus.Pillows:
                Vector3 SpawnPosition = transform.position + transform.TransformDirection(Vector3.forward * 2);
                obstacleManager.SpawnObstacle((int)Bonus.Pillows, SpawnPosition, transform.rotation.eulerAngles.y, PlayerID, null);

                break;
            case Bonus.SneezingPowder:
                SpawnPosition = transform.position + transform.TransformDirection(Vector3.forward * 5);
                obstacleManager.SpawnObstacle((int)Bonus.SneezingPowder, SpawnPosition, transform.rotation.eulerAngles.y, PlayerID, null);
                break;
            case Bonus.Soap:
                SpawnPosition = transform.position;
                obstacleManager.SpawnObstacle((int)Bonus.Soap, SpawnPosition, transform.rotation.eulerAngles.y, PlayerID, transform);
                break;
            case Bonus.Turret:
                SpawnPosition = transform.position + transform.TransformDirection(Vector3.forward * 4);
                obstacleManager.SpawnObstacle((int)Bonus.Turret, SpawnPosition, 0, PlayerID, null);
                break;
            case Bonus.Portal:
                SpawnPosition = transform.position + transform.TransformDirection(Vector3.forward * 4);
                obstacleManager.SpawnObstacle((int)Bonus.Portal, SpawnPosition, 0, PlayerID, null);
                break;
            case Bonus.Parasprite:
                SpawnPosition = transform.position + transform.TransformDirection(Vector3.forward * 5);
                obstacleManager.SpawnObstacle((int)Bonus.Parasprite, SpawnPosition, transform.rotation.eulerAngles.y, PlayerID, null);
                break;
        }
        TakenBonus = Bonus.None;
        if (!isFirstPlayer)
            PlayerUI.ResetBonuses2();
        else
            PlayerUI.ResetBonuses1();
    }

    private void ThrowItem(Bonus bonus = Bonus.None)
    {
        Throw.pitch = Random.Range(1f, 1.5f);
        Throw.Play();
        // Throws follow the facing set by Targeting, not the value it returns. The spawn point
        // sits 2 units ahead and 1 up, so the item doesn't start inside the player's own
        // colliders.
        Vector3 DirectionTarget = DirectionByAngle(transform.rotation.eulerAngles.y).normalized;
        Vector3 ThrowPosition = transform.position + DirectionTarget * 2 + Vector3.up;
        ThrowItem(PlayerID, ThrowPosition, DirectionTarget, bonus);
        // Bonus throws don't use up cupcakes. Only plain throws cost one.
        if (bonus == Bonus.None)
            CupcakesChange(-1);
    }

    private void Movement()
    {
        // Enfoca la cámara como si de una cámara lenta se tratara del personaje
        CameraFollowing();

        Vector3 InputValues = Vector3.zero;
        if (!isFirstPlayer) // Jugador 2 con la flecha direccional (JugadorMando)
        {
            InputValues = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));
            if (Input.GetKey(KeyCode.UpArrow))
                InputValues += Vector3.forward;
            if (Input.GetKey(KeyCode.DownArrow))
                InputValues += Vector3.back;
            if (Input.GetKey(KeyCode.RightArrow))
                InputValues += Vector3.right;
            if (Input.GetKey(KeyCode.LeftArrow))
                InputValues += Vector3.left;
            if (!isPuffed && Aid && InputValues.magnitude > 0.1f)
            {

                float Angle = Mathf.Atan2(InputValues.x, InputValues.z) * Mathf.Rad2Deg;
                transform.rotation = Quaternion.Euler(0, Angle, 0);
            }
        }
        else // Jugador 1 con WASD (JugadorMouse)
        {
            if (Input.GetKey(KeyCode.W))
                InputValues += Vector3.forward;
            if (Input.GetKey(KeyCode.S))
                InputValues += Vector3.back;
            if (Input.GetKey(KeyCode.D))
                InputValues += Vector3.right;
            if (Input.GetKey(KeyCode.A))
                InputValues += Vector3.left;
        }
        // En el fondo el personaje se mueve y además rota de tal manera que la velocidad del movimiento sea diferente según donde está apuntando.
        if (InputValues.magnitude > 0.1f) // Nota: el rigidbody tiene drag, no hace falta contraresistencia de velocidad para simular un desplazamiento delimitado
        {
            // The input is normalized, so diagonals and full stick tilt push with the same force,
            // MoveSpeed × ReducingSpeed = 130 at the usual factor of 1.
            rig.AddForce(InputValues.normalized * MoveSpeed * ReducingSpeed);
            // Se comprueba la velocidad del deslizamiento del personaje para cambiar el sonido de los pasos o dejarlo fijo
            // en caso de que exceda los 20, eso quiere decir que el personaje ya viene siendo empujado y no necesita los pasos.
            if(rig.velocity.magnitude > 20f)
            {
                Slide.mute = false;
                Clop.pitch = 1.1f + rig.velocity.magnitude * 0.005f;
            }
            else
            {
                Slide.mute = true;
                Clop.pitch = 1.1f;
            }
            isMoving = true;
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
            anim.SetBool("isRun", true);

            // Evita la aparición de incongruencias de direccionalidad entre la rotación del personaje y su velocidad del movimiento
            // El producto punto compara las cercanias de dos direcciones [-1, 1].
            if (Mathf.Abs(Vector3.Dot(DirectionByAngle(transform.rotation.eulerAngles.y), InputValues)) < 0.75)
                anim.SetBool("isSideways", true);
            else
                anim.SetBool("isSideways", false);
        }
        else
        {
            isMoving = false;
            Roll.mute = true;
            Clop.mute = true;
            anim.SetBool("isSideways", false);
            anim.SetBool("isRun", false);
        }
    }

    // Calcula la rotación del personaje en base a la posición del ratón con respecto al centro de la pantalla.
    private Vector3 TargetingByMouse()
    {
        // The angle comes from the mouse offset from the player's own screen position, not the
        // screen centre. Screen y maps to world z, so pointing straight up on screen gives 0°
        // (facing forward).
        Vector3 RelativePoint = Input.mousePosition - CameraTransform.GetComponent<Camera>().WorldToScreenPoint(transform.position);
        // Atan2(x, y) puts the x term first, so 0° is +z and angles grow clockwise. This matches
        // DirectionByAngle, where sin goes on x and cos on z.
        float Angle = Mathf.Atan2(RelativePoint.x, RelativePoint.y) * Mathf.Rad2Deg;
        transform.rotation = Quaternion.Euler(0, Angle, 0);
        return new Vector3(RelativePoint.x, transform.position.y, RelativePoint.y).normalized;
    }

    private void SwitchControllers()
    {
        // Player 1 switches to keyboard aim on any TFGH press and back to mouse once the mouse
        // moves past 0.1. Whichever was used last wins.
        if (Input.GetKeyDown(KeyCode.T) || Input.GetKeyDown(KeyCode.F) || Input.GetKeyDown(KeyCode.G) || Input.GetKeyDown(KeyCode.H))
            Targeting = TargetingByKeyboard;
        else if (new Vector2(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y")).magnitude > 0.1f)
            Targeting = TargetingByMouse;
    }

    // Calcula la rotación del personaje con base en el input del teclado, cloando retorna la dirección calculada del movimiento.
    private Vector3 TargetingByKeyboard()
    {
        Vector2 Line = Vector2.zero;
        if (Input.GetKey(KeyCode.T))
            Line += Vector2.up;
        if (Input.GetKey(KeyCode.G))
            Line += Vector2.down;
        if (Input.GetKey(KeyCode.F))
            Line += Vector2.left;
        if (Input.GetKey(KeyCode.H))
            Line += Vector2.right;

        // With no key held the facing is left as is. Atan2(0, 0) would snap it to 0°.
        if (Line != Vector2.zero)
        {
            float Angle = Mathf.Atan2(Line.x, Line.y) * Mathf.Rad2Deg;
            transform.rotation = Quaternion.Euler(0, Angle, 0);
        }

        return new Vector3(Line.x, transform.position.y, Line.y).normalized;
    }

    // Calcula la rotación del personaje con base en el input del control, casi siempre es el joystick. Esto cuando retorna la dirección calculada del movimiento.
    private Vector3 TargetingByJoystick()
    {
        // With Aid on, player 2 faces the movement direction in Movement, and right-stick aiming
        // is turned off.
        if (Aid)
            return Vector3.zero;
        Vector2 Line = new Vector2(Input.GetAxis("RHorizontal"), Input.GetAxis("RVertical"));
        if (Input.GetKey(KeyCode.Keypad8))
            Line += Vector2.up;
        if (Input.GetKey(KeyCode.Keypad2) || Input.GetKey(KeyCode.Keypad5))
            Line += Vector2.down;
        if (Input.GetKey(KeyCode.Keypad4))
            Line += Vector2.left;
        if (Input.GetKey(KeyCode.Keypad6))
            Line += Vector2.right;

        // A 0.4 dead zone keeps stick drift from turning the player. Below it the last facing is
        // kept.
        if (Line.magnitude > 0.4f)
        {
            float Angle = Mathf.Atan2(Line.x, Line.y) * Mathf.Rad2Deg;
            transform.rotation = Quaternion.Euler(0, Angle, 0);
        }

        return new Vector3(Line.x, transform.position.y, Line.y);
    }

    // Cambia los valores de Saturation, es decir cuánto se ha inflado el personaje.
    // Hace que sea imposible aumentar más allá de 100 el valor.
    private void SaturationChange(int AddValue, bool reset = false)
    {
        if (reset)
        {
            Saturation = 0;
            if (!isFirstPlayer)
                PlayerUI.SetSaturation2(Saturation);
            else
                PlayerUI.SetSaturation1(Saturation);
        }
        else
        if (Saturation == 100 && AddValue < 0)
        {
            anim.SetBool("isDeflate", true);
            rig.isKinematic = true;
            DeflateDown.Play();
        }
        else
        {
            // The clamp keeps the meter in 0..100. For example, 95 plus a hit of 10 gives 100 and
            // triggers the puff, and 30 minus a carrot's 100 gives 0.
            Saturation = Mathf.Clamp(Saturation + AddValue, 0, 100);

            if (!isFirstPlayer)
                PlayerUI.SetSaturation2(Saturation);
            else
                PlayerUI.SetSaturation1(Saturation);

            // Only an exact 100 puffs, which the clamp guarantees for any overshoot. isPuffed is
            // set here and again in ActiveObjectPuffedFull.
            if (Saturation == 100)
            {
                anim.SetBool("isPuff", true);
                rig.isKinematic = true;
                isPuffed = true;
                BlowingUp.Play();
            }
        }
    }

    // Estado de tener un sombrero encima, que puede ser quitado desde el CakePartyManagerLocal.
    public void TakeLoseHat(bool State)
    {
        hasHat = State;
    }

    // Retorna si posee un sombrero.
    public bool HasPlayerTheHat()
    {
        return hasHat;
    }

    // Nota: Esta función ha cambiado de comportamiento. Ahora cada vez que es jaladada la cantidad de pasteles es reseteada a 0.
    // Por ejemplo, es llamada en el CakePartyManagerLocal para cuando se ha caído un sombrero.
    public bool RemoveCupcakes()
    {
        // Returns false when there was nothing to take, so callers can tell whether the player
        // lost anything.
        if (Cupcakes == 0)
            return false;
        else
            Cupcakes = 0;
        if (!isFirstPlayer)
            PlayerUI.SetCupcakes2(Cupcakes);
        else
            PlayerUI.SetCupcakes1(Cupcakes);
        return true;
    }

    // Esta función es local cambia la cantidad de pasteles de 0 a 100 con AddValue.
    private void CupcakesChange(int AddValue)
    {
        Cupcakes = Mathf.Clamp(Cupcakes + AddValue, 0, 100);

        if (!isFirstPlayer)
            PlayerUI.SetCupcakes2(Cupcakes);
        else
            PlayerUI.SetCupcakes1(Cupcakes);
    }

    // Dado un ángulo retorna la dirección donde apunta.
    private Vector3 DirectionByAngle(float Angle)
    {
        // This is the inverse of the Atan2(x, z) used for aiming. For example, 90° gives (1, 0,
        // 0).
        return new Vector3(Mathf.Sin(Angle * Mathf.Deg2Rad), 0, Mathf.Cos(Angle * Mathf.Deg2Rad));
    }

    // Publico, es usado por los obstáculos.
    public void PushPlayer(Vector3 DirectionForce)
    {
        rig.AddForce(DirectionForce);
        // Both child branches must contain a "Sneeze" object at this path, or the lookup fails.
        // The sound plays from whichever body is active.
        transform.GetChild(0).GetChild(0).Find("Sneeze").GetComponent<AudioSource>().Play();
        transform.GetChild(1).GetChild(0).Find("Sneeze").GetComponent<AudioSource>().Play();
    }

    // Añadida la variable Bonus bonus
    private void ThrowItem(int ID, Vector3 ThrowPosition, Vector3 Direction, Bonus bonus = Bonus.None)
    {
        if (bonus == Bonus.None)
        {
            GameObject Instance = Instantiate(Cupcake, ThrowPosition, Quaternion.identity);
            // The suffix is the thrower's PlayerID. OnTriggerEnter strips "Cupcake" and parses the
            // rest to credit the hit, so renaming this object breaks scoring.
            Instance.name = "Cupcake" + ID;
            Instance.GetComponent<ItemBehaviour>().FlyTo(Direction);
            StartCoroutine(CoolDownToThrow());
        }
        else
        {
            // Bonuses is indexed by the enum's numeric value, so list slot i must hold the prefab
            // for Bonus value i. Only CupcakePan (0) and Carrot (1) reach here, so at least two
            // entries are needed.
            Instantiate(Bonuses[(int)bonus], ThrowPosition, Quaternion.identity).GetComponent<ItemBehaviour>().FlyTo(Direction);
        }
    }

    // Hace que el jugador sea ubicado en el lugar indicado y la posición de la cámara sea ajustada a su posición con el offset.
    public void SetPlayerPosition(Vector3 Position)
    {
        transform.position = Position;
        // The camera snaps along with the teleport, so the follow lerp doesn't visibly sweep
        // across the map.
        CameraTransform.position = transform.position + CameraOffset;
    }

    // Cambio de personaje
    private void ToPuncake()
    {
        rig.isKinematic = true;
        // Being flattened also blocks throwing. AllowToMove keeps isInvincible set while
        // flickering, and only FlattenAndStraightenUp clears it.
        isInvincible = true;
        anim.SetBool("isFlatten", true);
        Flatten.Play();
    }

    // Hace que la cámara realice un seguimiento del jugador actual
    private void CameraFollowing()
    {
        Vector3 TransitionPosition = CameraOffset;
        RaycastHit Impact;
        // Permite que la cámara se aleje o acerque dependiendo de la distancia que le falta para llegar al personaje.
        if (Physics.Raycast(transform.position, CameraOffset.normalized, out Impact, CameraOffset.magnitude, LayerMask.GetMask("Environment")))
        {
            // When environment geometry blocks the line to the camera, it pulls in to the hit's z
            // and drops to two thirds of its height (25 becomes about 16.7), so it stays in front
            // of the wall.
            TransitionPosition.z = (Impact.point - transform.position).z;
            TransitionPosition.y = TransitionPosition.y - TransitionPosition.y / 3;
        }
        // Moving 15% of the remaining gap each physics step gives a smoothed follow instead of a
        // hard snap.
        CameraTransform.position = Vector3.Lerp(CameraTransform.position, transform.position + TransitionPosition, 0.15f);
    }

    // Se necesita agregar estos retornos vacíos de sonidos, para mantener los eventos de animación intactos
    // (Ellos son coordinados por las animaciones de los personajes)
    public void PlaySoundBlowingUp()
    {

    }

    public void PlaySoundDeflateDown()
    {

    }

    // Los personajes cambian de sprite
    public void ActiveObjectChibiFull()
    {
        ChibiFull.SetActive(true);
    }

    // Estos eventos de animación modifican el sprite del personaje
    public void ActiveObjectPuffedFull()
    {
        PuffedFull.SetActive(true);
        isPuffed = true;
        // En el caso que se le tumben los sombreros le es quitado
        if (hasHat)
            cakePartyManager.ThrowHatAccidently();
    }

    // Permitir el movimiento después de ser aplastado con su animación
    public void AllowToMove()
    {
        isInvincible = true;
        StartCoroutine(Flickering());
        GetComponent<CapsuleCollider>().enabled = true;
        rig.isKinematic = false;
        anim.SetBool("isFlatten", false);
    }

    // Elimina la colisión del voltado de personaje
    public void RemoveCollision()
    {
        GetComponent<CapsuleCollider>().enabled = false;
    }

    // Termina el inflado: oculta el sprite chibi y libera las restricciones del personaje
    public void Puffed()
    {
        ChibiFull.SetActive(false);
        GetComponent<SphereCollider>().enabled = true;
        ReducingSpeed = 0.25f;
        rig.isKinematic = false;
        anim.SetBool("isPuff", false);
        // While puffed, rotation is unfrozen so the ball can roll. Deflated freezes it again and
        // resets the facing.
        rig.constraints = RigidbodyConstraints.None;
    }

    // Vuelve a congelar la rotación del personaje y muestra el sprite de chibiFull
    public void Deflated()
    {
        ChibiFull.SetActive(true);
        PuffedFull.SetActive(false);
        transform.rotation = Quaternion.Euler(Vector3.zero);
        GetComponent<SphereCollider>().enabled = false;
        ReducingSpeed = 1f;
        rig.isKinematic = false;
        anim.SetBool("isDeflate", false);
        rig.constraints = RigidbodyConstraints.FreezeRotation;
        // The meter is reset only once the deflate animation finishes. Until then it stays at 100,
        // which keeps throwing and decay paused.
        SaturationChange(0, true);
        isPuffed = false;
    }

    // Regresa al nivel de personaje chibi
    public void FlattenAndStraightenUp()
    {
        isInvincible = false;
        isPuffed = false;
        ChibiFull.SetActive(true);
    }

    // El Rpc de la Desaturate que detectabs los carrots que terminan de revertir el estado de puncake del personaje se vuelve local
    // junto al prefab carrot
    // Lo mismo todos los bonus
    private void OnTriggerStay(Collider other)
    {
        if (!isFirstPlayer)
        {
            if (Input.GetButton("Fire2") || Input.GetKey(KeyCode.KeypadEnter))
            {
                // While the use button is held, touching a bonus of a different kind replaces the
                // one carried. The same kind is ignored, so standing on it doesn't retrigger every
                // physics step.
                if (other.tag == "Pan" && TakenBonus != Bonus.CupcakePan)
                {
                    PlayerUI.SetBonusActive2((int)Bonus.CupcakePan);
                    TakenBonus = Bonus.CupcakePan;
                    BonusPicked = true;
                    other.GetComponent<ObtainableBonus>().Deactivate();
                    ItemPicked.Play();
                }
                else if (other.tag == "Carrot" && TakenBonus != Bonus.Carrot)
                {
                    PlayerUI.SetBonusActive2((int)Bonus.Carrot);
                    TakenBonus = Bonus.Carrot;
                    BonusPicked = true;
                    other.GetComponent<ObtainableBonus>().Deactivate();
                    ItemPicked.Play();
                }
                else if (other.tag == "Pillow" && TakenBonus != Bonus.Pillows)
                {
                    PlayerUI.SetBonusActive2((int)Bonus.Pillows);
                    TakenBonus = Bonus.Pillows;
                    BonusPicked = true;
                    other.GetComponent<ObtainableBonus>().Deactivate();
                    ItemPicked.Play();
                }
                else if (other.tag == "SneezingPowder" && TakenBonus != Bonus.SneezingPowder)
                {
                    PlayerUI.SetBonusActive2((int)Bonus.SneezingPowder);
                    TakenBonus = Bonus.SneezingPowder;
                    BonusPicked = true;
                    other.GetComponent<ObtainableBonus>().Deactivate();
                    ItemPicked.Play();
                }
                else if (other.tag == "Soap" && TakenBonus != Bonus.Soap)
                {
                    PlayerUI.SetBonusActive2((int)Bonus.Soap);
                    TakenBonus = Bonus.Soap;
                    BonusPicked = true;
                    other.GetComponent<ObtainableBonus>().Deactivate();
                    ItemPicked.Play();
                }
                else if (other.tag == "Turret" && TakenBonus != Bonus.Turret)
                {
                    PlayerUI.SetBonusActive2((int)Bonus.Turret);
                    TakenBonus = Bonus.Turret;
                    BonusPicked = true;
                    other.GetComponent<ObtainableBonus>().Deactivate();
                    ItemPicked.Play();
                }
                else if (other.tag == "Portal" && TakenBonus != Bonus.Portal)
                {
                    PlayerUI.SetBonusActive2((int)Bonus.Portal);
                    TakenBonus = Bonus.Portal;
                    BonusPicked = true;
                    other.GetComponent<ObtainableBonus>().Deactivate();
                    ItemPicked.Play();
                }
                else if (other.tag == "Parasprite" && TakenBonus != Bonus.Parasprite)
                {
                    PlayerUI.SetBonusActive2((int)Bonus.Parasprite);
                    TakenBonus = Bonus.Parasprite;
                    BonusPicked = true;
                    other.GetComponent<ObtainableBonus>().Deactivate();
                    ItemPicked.Play();
                }
            }
            else
            {
                // With the use button up, a pan refills 20 cupcakes (capped at 100) and a carrot
                // empties the meter, as long as there is something to change.
                if (other.tag == "Pan" && Cupcakes < 100)
                {
                    PanPicked.Play();
                    CupcakesChange(20);
                    other.GetComponent<ObtainableBonus>().Deactivate();
                }
                if (other.tag == "Carrot" && Saturation > 0)
                {
                    Desaturate.Play();
                    // -100 always brings any meter below 100 to 0 through the clamp. At exactly
                    // 100 it starts deflation instead.
                    SaturationChange(-100);
                    if (other.TryGetComponent(out ObtainableBonus item))
                        item.Deactivate();
                }
            }
            // Passive pickup applies only to obstacle-type bonuses and only with empty hands. Pan
            // and carrot never land here, so they are consumed instead of stored. BonusPicked
            // stays false, so the next release of the use button spends the bonus.
            if (TakenBonus == Bonus.None)
            {
                if (other.tag == "Pillow" && TakenBonus != Bonus.Pillows)
                {
                    PlayerUI.SetBonusActive2((int)Bonus.Pillows);
                    TakenBonus = Bonus.Pillows;
                    other.GetComponent<ObtainableBonus>().Deactivate();
                    ItemPicked.Play();
                }
                else if (other.tag == "SneezingPowder" && TakenBonus != Bonus.SneezingPowder)
                {
                    PlayerUI.SetBonusActive2((int)Bonus.SneezingPowder);
                    TakenBonus = Bonus.SneezingPowder;
                    other.GetComponent<ObtainableBonus>().Deactivate();
                    ItemPicked.Play();
                }
                else if (other.tag == "Soap" && TakenBonus != Bonus.Soap)
                {
                    PlayerUI.SetBonusActive2((int)Bonus.Soap);
                    TakenBonus = Bonus.Soap;
                    other.GetComponent<ObtainableBonus>().Deactivate();
                    ItemPicked.Play();
                }
                else if (other.tag == "Turret" && TakenBonus != Bonus.Turret)
                {
                    PlayerUI.SetBonusActive2((int)Bonus.Turret);
                    TakenBonus = Bonus.Turret;
                    other.GetComponent<ObtainableBonus>().Deactivate();
                    ItemPicked.Play();
                }
                else if (other.tag == "Portal" && TakenBonus != Bonus.Portal)
                {
                    PlayerUI.SetBonusActive2((int)Bonus.Portal);
                    TakenBonus = Bonus.Portal;
                    other.GetComponent<ObtainableBonus>().Deactivate();
                    ItemPicked.Play();
                }
                else if (other.tag == "Parasprite" && TakenBonus != Bonus.Parasprite)
                {
                    PlayerUI.SetBonusActive2((int)Bonus.Parasprite);
                    TakenBonus = Bonus.Parasprite;
                    other.GetComponent<ObtainableBonus>().Deactivate();
                    ItemPicked.Play();
                }
            }
        }
        else
        {
            if (Input.GetMouseButton(1) || Input.GetKey(KeyCode.LeftShift))
            {
                if (other.tag == "Pan" && TakenBonus != Bonus.CupcakePan)
                {
                    PlayerUI.SetBonusActive1((int)Bonus.CupcakePan);
                    TakenBonus = Bonus.CupcakePan;
                    BonusPicked = true;
                    other.GetComponent<ObtainableBonus>().Deactivate();
                    ItemPicked.Play();
                }
                else if (other.tag == "Carrot" && TakenBonus != Bonus.Carrot)
                {
                    PlayerUI.SetBonusActive1((int)Bonus.Carrot);
                    TakenBonus = Bonus.Carrot;
                    BonusPicked = true;
                    other.GetComponent<ObtainableBonus>().Deactivate();
                    ItemPicked.Play();
                }
                else if (other.tag == "Pillow" && TakenBonus != Bonus.Pillows)
                {
                    PlayerUI.SetBonusActive1((int)Bonus.Pillows);
                    TakenBonus = Bonus.Pillows;
                    BonusPicked = true;
                    other.GetComponent<ObtainableBonus>().Deactivate();
                    ItemPicked.Play();
                }
                else if (other.tag == "SneezingPowder" && TakenBonus != Bonus.SneezingPowder)
                {
                    PlayerUI.SetBonusActive1((int)Bonus.SneezingPowder);
                    TakenBonus = Bonus.SneezingPowder;
                    BonusPicked = true;
                    other.GetComponent<ObtainableBonus>().Deactivate();
                    ItemPicked.Play();
                }
                else if (other.tag == "Soap" && TakenBonus != Bonus.Soap)
                {
                    PlayerUI.SetBonusActive1((int)Bonus.Soap);
                    TakenBonus = Bonus.Soap;
                    BonusPicked = true;
                    other.GetComponent<ObtainableBonus>().Deactivate();
                    ItemPicked.Play();
                }
                else if (other.tag == "Turret" && TakenBonus != Bonus.Turret)
                {
                    PlayerUI.SetBonusActive1((int)Bonus.Turret);
                    TakenBonus = Bonus.Turret;
                    BonusPicked = true;
                    other.GetComponent<ObtainableBonus>().Deactivate();
                    ItemPicked.Play();
                }
                else if (other.tag == "Portal" && TakenBonus != Bonus.Portal)
                {
                    PlayerUI.SetBonusActive1((int)Bonus.Portal);
                    TakenBonus = Bonus.Portal;
                    BonusPicked = true;
                    other.GetComponent<ObtainableBonus>().Deactivate();
                    ItemPicked.Play();
                }
                else if (other.tag == "Parasprite" && TakenBonus != Bonus.Parasprite)
                {
                    PlayerUI.SetBonusActive1((int)Bonus.Parasprite);
                    TakenBonus = Bonus.Parasprite;
                    BonusPicked = true;
                    other.GetComponent<ObtainableBonus>().Deactivate();
                    ItemPicked.Play();
                }
            }
            else
            {
                if (other.tag == "Pan" && Cupcakes < 100)
                {
                    PanPicked.Play();
                    CupcakesChange(20);
                    other.GetComponent<ObtainableBonus>().Deactivate();
                }
                if (other.tag == "Carrot" && Saturation > 0)
                {
                    Desaturate.Play();
                    SaturationChange(-100);
                    if (other.TryGetComponent(out ObtainableBonus item))
                        item.Deactivate();
                }
            }
            if (TakenBonus == Bonus.None)
            {
                if (other.tag == "Pillow" && TakenBonus != Bonus.Pillows)
                {
                    PlayerUI.SetBonusActive1((int)Bonus.Pillows);
                    TakenBonus = Bonus.Pillows;
                    other.GetComponent<ObtainableBonus>().Deactivate();
                    ItemPicked.Play();
                }
                else if (other.tag == "SneezingPowder" && TakenBonus != Bonus.SneezingPowder)
                {
                    PlayerUI.SetBonusActive1((int)Bonus.SneezingPowder);
                    TakenBonus = Bonus.SneezingPowder;
                    other.GetComponent<ObtainableBonus>().Deactivate();
                    ItemPicked.Play();
                }
                else if (other.tag == "Soap" && TakenBonus != Bonus.Soap)
                {
                    PlayerUI.SetBonusActive1((int)Bonus.Soap);
                    TakenBonus = Bonus.Soap;
                    other.GetComponent<ObtainableBonus>().Deactivate();
                    ItemPicked.Play();
                }
                else if (other.tag == "Turret" && TakenBonus != Bonus.Turret)
                {
                    PlayerUI.SetBonusActive1((int)Bonus.Turret);
                    TakenBonus = Bonus.Turret;
                    other.GetComponent<ObtainableBonus>().Deactivate();
                    ItemPicked.Play();
                }
                else if (other.tag == "Portal" && TakenBonus != Bonus.Portal)
                {
                    PlayerUI.SetBonusActive1((int)Bonus.Portal);
                    TakenBonus = Bonus.Portal;
                    other.GetComponent<ObtainableBonus>().Deactivate();
                    ItemPicked.Play();
                }
                else if (other.tag == "Parasprite" && TakenBonus != Bonus.Parasprite)
                {
                    PlayerUI.SetBonusActive1((int)Bonus.Parasprite);
                    TakenBonus = Bonus.Parasprite;
                    other.GetComponent<ObtainableBonus>().Deactivate();
                    ItemPicked.Play();
                }
            }
        }
        // Condiciones muestras aplican al yo (jugador disponible) y al que toque:
        // No soy un puff, el objeto es el mismo tipo puff, el otro está enproceso de movimiento, y el Yo no está en animación de derrote (Tranquilidad de invencibilidad)
        if (!isPuffed && other.tag == "Player" && other.GetComponent<PlayerCtrlLocal>().isPlayerPuffed() && other.GetComponent<PlayerCtrlLocal>().isPlayerMoving() && !isInvincible)
            ToPuncake();
    }

    // Ocurre cuando el objeto cae en la zona de influencia del personaje, es el evento OnTriggerEnter.
    private void OnTriggerEnter(Collider other)
    {
        if (!isPuffed && other.tag == "Cupcake")
        {
            Hited.Play();
            // A cupcake's name carries its thrower's ID as "Cupcake" followed by the number, set
            // when it is instantiated. If the name doesn't parse, TryParse leaves ID at 0, so the
            // point goes to player 0.
            int.TryParse(other.name.Replace("Cupcake", ""), out int ID);
            cakePartyManager.AddPointsToPlayer(ID, 1);
            SaturationChange(10);
            if (!isFirstPlayer)
                PlayerUI.ShowVignettePlayer2();
            else
                PlayerUI.ShowVignettePlayer1();
            // Each cupcake hit on a hatted player is reported to the manager, together with where
            // the cupcake hit.
            if (hasHat)
                cakePartyManager.MakeHitToHat(other.transform.position);
        }
    }

    // Limita cuantos cupcakes puede lanzar el personaje, ya no es en base al Update.
    private IEnumerator CoolDownToThrow()
    {
        // Only plain cupcake throws start this 0.2 s lockout, so at most 5 throws per second.
        // Bonus throws bypass it.
        ReadyToThrow = false;
        yield return new WaitForSeconds(0.2f);
        ReadyToThrow = true;
    }

    // Rutina ejecutada constantemente hasta la desactivación del jugador para su desinflado paulatino.
    private IEnumerator DecreaseSaturation()
    {
        while (true)
        {
            // The wait comes first, so the first decay happens one second after activation.
            yield return new WaitForSeconds(1f);
            if (!isPuffed)
            {
                if (Saturation > 0)
                {
                    // Decay is skipped at 100, so a full meter stays full until a carrot or the
                    // deflate sequence clears it. Below that it drops 2 per second, so 50 empties
                    // in 25 seconds.
                    if (Saturation < 100)
                        SaturationChange(-2);
                }
            }
        }
    }

    // Parpadeo invencibilidad
    private IEnumerator Flickering()
    {
        // Flickering toggles the chibi sprite every 0.1 s until invincibility ends.
        // FlattenAndStraightenUp then forces the sprite back on, whatever phase the flicker ended
        // in.
        while (isInvincible)
        {
            ChibiFull.SetActive(!ChibiFull.activeSelf);
            yield return new WaitForSeconds(0.1f);
        }
    }
}
