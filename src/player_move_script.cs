/*
 * Moves a Unity player character from joystick and face-button input, with speed and direction
 * chosen by the current Animator state. Update samples that state along with grounding and the
 * distance to the ground. It then runs the input, movement, state and cloth handlers in that
 * order, and lastCatch stores this frame's values so the next frame can detect changes.
 * FixedUpdate turns dir and speed into Rigidbody velocity and places the shadow. The collision and
 * trigger callbacks handle wall bounces, ledge rolls, landings, wrapping across screen edges and
 * respawning after repeated falls, all through shared fields such as dir, speed, dashingSpeed,
 * gravity and the landing flags.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections; 
using System; 

public class player_move_script : MonoBehaviour
{
    /// <summary>
    /// Speed used while the damage event (eventIndex 1) plays. setHealth replaces it with its
    /// caller's value. Because movement points dir at the attacker during that event, a negative
    /// value such as the default -5 moves the player away from it.
    /// </summary>
    [HideInInspector] public float damageSpeed = -5f;
    /// <summary>
    /// Cap for walking speed, rewritten by movement: 5 for a stick tilt of 0.5 or less, eased
    /// toward 3 while bButton is held, and 23 otherwise. Event 0 also clamps speed and dashingSpeed
    /// to it.
    /// </summary>
    float maxSpeed = 23f;
    /// <summary>
    /// Bow charge. It is set to 0 when bButton starts the draw, then raised by 1 per Update frame
    /// in the bow branch of movement and clamped to 0..80, so a full charge takes 80 frames.
    /// </summary>
    [HideInInspector] public float arrowSpeed;

    Vector2 joystick;
    /// <summary>
    /// Horizontal travel direction: x feeds world x and y feeds world z in FixedUpdate. Start sets
    /// it to (0, -1), and most branches overwrite it from the stick or from transform.forward.
    /// </summary>
    Vector2 dir; //direction que prend l'inputManager

    Vector3 lastPos;
    float lastAngle;
    float angle; //angle de rotation du player
    float speed; //speed du player sans dashing donc determiné avec joystickMove

    Vector3 startPos;
    float dashingSpeed; //vitesse du dash
    float attackingSpeed = 0; //vitesse d'avancement de l'attaque

    Rigidbody rb;
    Collider c;
    bool isGrounded;
    bool lastIsGrounded;

    bool fallingForward = false;
    /// <summary>
    /// Fall accumulator. FixedUpdate adds 2 per step in the falling state when not falling forward
    /// and 0.5 when falling forward, and resets it to 0 in any other state. landing treats a value
    /// above 5 as a heavy landing.
    /// </summary>
    float gravity = 0;

    Animator anim;

    float timerDash;
    /// <summary>
    /// Time.fixedTime of the last accepted attack press. timerAttackLimit is the minimum gap before
    /// the next press: 0.2 s normally, raised to 0.7 s after the second hit of the combo.
    /// </summary>
    float timerAttack;
    float timerAttackLimit = 0.2f;

    public Cloth cape;
    public Cloth robe;

    /// <summary>
    /// Animator full-path hashes for layer 0. currentState is sampled at the start of each Update
    /// and compared with the hashes filled in by Start; lastState keeps the previous frame's value
    /// for edge checks.
    /// </summary>
    int currentState;
    int actionState;
    int fallingState;
    int lastState;

    int deathState;
    int deadState;
    int endState;
    int leavingLevelState;
    int attackingState;
    int eventState;
    int grabState;

    int bendingBowState;
    int bowBendedState;
    int firingBowState;

    /// <summary>
    /// Once set by endLevel_reached or stopPlayer, Update runs only the end-of-level walk and lift
    /// and skips input, movement and the other handlers.
    /// </summary>
    bool endOfLevelReached;

    bool lastRayCastHit;

    /// <summary>
    /// Stays true until the first landing from a forward fall in a collision callback. While it is
    /// true, FixedUpdate scales the fall by 0.01 instead of 0.1, so the opening drop from Start is
    /// slower.
    /// </summary>
    bool startAnim = true;

    /// <summary>
    /// Set when an airborne backward dash is lifted onto a ledge. It keeps movement from choosing
    /// landDown on the next touch and is cleared on the first frame after the action state ends.
    /// </summary>
    bool pushedUpFlag;

    bool hasCrossScreenDashing;
    /// <summary>
    /// Bottom-edge exits counted by OnTriggerExit while falling, spaced more than 0.4 s apart. A
    /// count above 1 triggers a respawn; isGroundedEvent clears the count once the player stays
    /// grounded outside falls and actions.
    /// </summary>
    int outOfScreenCount;
    float outOfScreenCountTimer;
    public AudioClip[] outOfScreenSounds;
    AudioSource audioSource;
    public AudioClip bounceSound;
    public AudioClip wallHitSound;
    public GameObject runSmoke;
    Transform popUp;
    GameObject smokeEmitter;

    TrailRenderer dash_TrailRenderer;
    Vector3 respawnPos;
    Camera playerCam;
    GameObject lightBeam;
    Transform hb;
    GameObject handSword;
    GameObject backSword;
    GameObject handBow;
    GameObject backBow;
    public bool hasSword;
    public bool hasBow;

    Vector2 grabbingDir;
    Vector3 damageRotationEulerAngles;

    [HideInInspector] public Vector3 lookAtTarget;
    [HideInInspector] public float recoilHitSword;

    /// <summary>
    /// currentGrab is reparented under the player while held, and cgFather keeps its original
    /// parent so dropGrabbedObject can restore it. currentGrabBox holds its half extents. fakeGrab
    /// is a child of the player that shows a copy of the held object.
    /// </summary>
    Transform currentGrab;
    Vector3 currentGrabBox;
    GameObject fakeGrab;
    Transform cgFather;

    Camera mainCamera;

    bool landingFlag;
    Renderer r;

    int frameCount;

    Collider lastPlatStepped;
    Collider currentPlat;
    float distToGround;
    /// <summary>
    /// Landing spot found by calculateLandingPos during a backward fall. Vector3.zero means no
    /// spot, and the landing checks in movement and landing test for it.
    /// </summary>
    Vector3 screenLandingPos;

    /// <summary>
    /// Set while one of the landing coroutines runs, so movement does not switch to a forward fall
    /// in the meantime. The coroutines clear it only when they end grounded.
    /// </summary>
    bool waitIsTouchingSomethingIsRunning;
    /// <summary>
    /// When false, FixedUpdate stops moving the shadow under the player so calculateLandingPos can
    /// place it. landing sets it back after 0.1 s.
    /// </summary>
    bool updateShadowPlayer = true;

    bool fallingForwardFlag;
    bool putOnFloorFlag;
    Transform shadowPlayer;
    GameObject ghostMaster;

    void Start()
    {
        // Every GameObject.Find name used here must exist in the scene when Start runs. The hash
        // strings must match state paths in the Animator controller, or the state comparisons in
        // Update and movement never match.
        anim = transform.GetChild(0).GetComponent<Animator>();
        rb = GetComponent<Rigidbody>();
        c = GetComponent<Collider>();
        r = GetComponent<Renderer>();

        dash_TrailRenderer = GameObject.Find("player_trail").GetComponent<TrailRenderer>();
        hb = GameObject.Find("hb").transform;

        dir.Set(0, -1);

        actionState = Animator.StringToHash("BaseLayer.player_actions");
        fallingState = Animator.StringToHash("BaseLayer.player_falling");
        deathState = Animator.StringToHash("BaseLayer.player_dying");
        deadState = Animator.StringToHash("BaseLayer.player_dead");
        leavingLevelState = Animator.StringToHash("BaseLayer.player_leavingLevel");
        endState = Animator.StringToHash("BaseLayer.player_end");
        attackingState = Animator.StringToHash("BaseLayer.player_attacking");
        eventState = Animator.StringToHash("BaseLayer.player_events");
        grabState = Animator.StringToHash("BaseLayer.player_grab");
        bendingBowState = Animator.StringToHash("BaseLayer.player_bendingBow");
        bowBendedState = Animator.StringToHash("BaseLayer.player_bowBended");
        firingBowState = Animator.StringToHash("BaseLayer.player_firingBow");

        audioSource = GetComponent<AudioSource>();

        playerCam = GameObject.Find("playerCam").GetComponent<Camera>();
        popUp = GameObject.Find("PopUp").transform;
        smokeEmitter = GameObject.Find("smokeEmitter");

        // The level opens in the falling state with fallingForward set. FixedUpdate applies the
        // slow startAnim gravity until a collision on layer 8 or 23 lands the player.
        anim.Play("player_falling");

        fallingForward = true;
        sceneData.playerIsFalling = true;

        // Lifts the player 15 units above startPos.y for that opening fall.
        transform.position = new Vector3(transform.position.x, startPos.y + 15, transform.position.z);

        mainCamera = GameObject.Find("Main Camera").GetComponent<Camera>();

        shadowPlayer = GameObject.Find("shadowPlayer").transform;

        // Starting the attack timer at load means an attack press right after load still has to
        // wait past timerAttackLimit (0.2 s).
        timerAttack = Time.fixedTime;

        handSword = GameObject.Find("sword");
        backSword = GameObject.Find("backSword");
        handBow = GameObject.Find("bow");
        backBow = GameObject.Find("backBow");
        // Both weapons start stowed. switchActiveSword(false) shows backSword even without a
        // sword, so the checks below hide pieces according to the beam, hasSword and hasBow.
        switchActiveSword(false);
        switchActiveBow(false);

        if (GameObject.Find("lightBeam") != null) {
            lightBeam = GameObject.Find("lightBeam");
            // A beam with index 0 starts with its child 4 renderer and its child 1 hidden.
            // OnTriggerExit shows them again at the first screen crossing and plays event 0 facing
            // the beam.
            if (lightBeam.GetComponent<moveLight_script>().index == 0) {
                lightBeam.transform.GetChild(4).GetComponent<MeshRenderer>().enabled = false;
                lightBeam.transform.GetChild(1).gameObject.SetActive(false);
            }
        }

        // The player's third child is the ghost used while grabbing. It stays inactive until a
        // pushCube is grabbed.
        fakeGrab = transform.GetChild(2).gameObject;
        fakeGrab.SetActive(false);

        // When the beam is already following, the player starts with the sword stowed.
        if (lightBeam != null && lightBeam.GetComponent<moveLight_script>().followingTarget) { // si lightBeam skip attenteEpee, player a déjà l'épee avec lui
            handSword.SetActive(false);
            transform.GetChild(0).GetChild(2).GetChild(1).GetChild(0).gameObject.SetActive(true);
            hasSword = true;
        }
        else if (!hasSword) {
            handSword.SetActive(false);
            backBow.SetActive(false);
            transform.GetChild(0).GetChild(2).GetChild(1).GetChild(0).gameObject.SetActive(false);
        }

        if (!hasBow) {
            backBow.SetActive(false);
            handBow.SetActive(false);
        }

        sceneData.playerPos = transform.position;

        ghostMaster = GameObject.Find("ghostMaster");
    }

    // activate l'épée dela main apparaitre derrière indiquer qu'il n'y a plus d'encombrement
    void ActivateSword() {
        // Shows the hand sword, the back bow and a nested model child with that child's fourth
        // child left off. It then plays event 0 with lookAtTarget set to the camera; in that event
        // movement slows the player by 0.92 per frame and turns it toward that point.
        handSword.SetActive(true);
        backBow.SetActive(true);
        transform.GetChild(0).GetChild(2).GetChild(1).GetChild(0).gameObject.SetActive(true);
        transform.GetChild(0).GetChild(2).GetChild(1).GetChild(0).GetChild(3).gameObject.SetActive(false); // active pas le particle smoke
        anim.SetFloat("eventIndex", 0);
        anim.Play("player_events");
        lookAtTarget = mainCamera.transform.position;
    }

    void Update()
    {
        // Sampled once per frame and read by every handler below. setHealth and OnTriggerExit may
        // overwrite it with eventState before the next sample.
        currentState = anim.GetCurrentAnimatorStateInfo(0).fullPathHash;

        // In the end state the player lerps toward the beam's x and z at a factor of 2 per second.
        // In the leaving state, the first frame after the end state schedules fadeToWhite 2 s
        // later. The player then rises 4 units per second until y passes 35, after which the
        // menu's child 2 is shown unless child 2 or child 3 is already active.
        if (endOfLevelReached) {
            if (currentState == endState) {
                Vector3 target = new Vector3(lightBeam.transform.position.x, transform.position.y, lightBeam.transform.position.z);
                transform.position = Vector3.Lerp(transform.position, target, Time.deltaTime * 2);
            }
            else if (currentState == leavingLevelState) {
                if (lastState == endState) {
                    Invoke("fadeToWhite", 2f);
                }

                if (transform.position.y <= 35) {
                    transform.Translate(Vector3.up * Time.deltaTime * 4);
                }
                else if (!GameObject.Find("menu").transform.GetChild(2).gameObject.activeInHierarchy && !GameObject.Find("menu").transform.GetChild(3).gameObject.activeInHierarchy) {
                    GameObject.Find("menu").transform.GetChild(2).gameObject.SetActive(true);
                }
            }

        }
        else if (currentState != deathState && currentState != deadState && Time.timeScale != 0) {
            // Input and physics handlers are skipped while dying or dead and whenever
            // Time.timeScale is 0. The position sync and lastCatch below still run.
            joystick = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));

            // The linecast reaches 100 units down with mask 256. isGrounded therefore means
            // something on that mask lies below within that range, not that the player touches it;
            // distToGround gives the actual gap.
            isGrounded = Physics.Linecast(transform.position, new Vector3(transform.position.x, transform.position.y - 100, transform.position.z), 256);

            if (currentState == fallingState) {
                sceneData.setPlayerIsFalling(true);
            }
            else {
                sceneData.setPlayerIsFalling(false);
            }
            // Order matters here. distToGround and currentPlat are refreshed before
            // isGroundedEvent and the handlers read them, and isGroundedEvent compares this
            // frame's isGrounded with lastIsGrounded from the previous lastCatch.
            CaclulateDistToGround();

            isGroundedEvent();

            inputHandler();
            movement();
            stateHandler();
            clothHandler();
        }

        sceneData.playerPos = transform.position;

        // Runs in every branch, so the next frame's edge checks always compare against this frame,
        // even during the level end or death.
        lastCatch();
    }

    void FixedUpdate()
    {
        Vector3 vel = rb.velocity;

        //safeZone
        Vector2 charPos = Camera.main.WorldToScreenPoint(transform.position);
        // Edge bounce, skipped while grabbing. checkOutOfScreenColl true means the wrap
        // destination is blocked; a player within 50 pixels of an edge (plus xOffSet at the sides)
        // is then knocked back. A grounded player gets event 4 with recoil -10; an airborne one
        // gets speed -10 and no dash. The horizontal and vertical tests are separate, so near a
        // corner both can fire in one step.
        if (!anim.GetBool("isGrabbing"))
        {
            float xOffSet = PlayerPrefs.GetFloat("xOffSet");

            if (checkOutOfScreenColl()) {
                if (charPos.x < 50 + xOffSet) {
                    if (isGrounded) {
                        playEventAnim(4, -10);
                    }
                    else {
                        speed = -10;
                        dashingSpeed = 0;
                    }
                    audioSource.clip = bounceSound;
                    audioSource.Play();
                    transform.GetChild(0).SendMessage("damageMaterialBright", 2f);
                }
                else if (charPos.x > Screen.width - (50 + xOffSet)) {
                    if (isGrounded) {
                        playEventAnim(4, -10);
                    }
                    else {
                        speed = -10;
                        dashingSpeed = 0;
                    }
                    audioSource.clip = bounceSound;
                    audioSource.Play();
                    transform.GetChild(0).SendMessage("damageMaterialBright", 2f);
                }
                if (charPos.y < 50) {
                    if (isGrounded) {
                        playEventAnim(4, -10);
                    }
                    else {
                        speed = -10;
                        dashingSpeed = 0;
                    }
                    audioSource.clip = bounceSound;
                    audioSource.Play();
                    transform.GetChild(0).SendMessage("damageMaterialBright", 2f);
                }
                else if (charPos.y > Screen.height - 50) {
                    if (isGrounded) {
                        playEventAnim(4, -10);
                    }
                    else {
                        speed = -10;
                        dashingSpeed = 0;
                    }
                    audioSource.clip = bounceSound;
                    audioSource.Play();
                    transform.GetChild(0).SendMessage("damageMaterialBright", 2f);
                }
            }
        }

        // Velocity is dir times speed, with z scaled by Map(1, 1.5, 0.5, 1, abs(dir.y)). The scale
        // is 1 for abs(dir.y) up to 0.5 and 1.5 at 1; for example, 0.75 gives 1.25.
        vel.x = dir.x * speed;
        float speedZInf1 = Map(1, 1.5f, 0.5f, 1, Mathf.Abs(dir.y));
        vel.z = dir.y * speed * speedZInf1;

        // When not falling forward, gravity is taken from z velocity and y is held at 0, so a
        // backward fall carries the player toward negative z. When falling forward, y keeps the
        // Rigidbody's value and loses gravity times 0.01 while startAnim is set, otherwise times
        // 0.1.
        if (!fallingForward) {
            vel.z -= gravity;
            vel.y = 0;
        }
        else {
            if (startAnim) {
                vel.y -= gravity * 0.01f;
            }
            else {
                vel.y -= gravity * 0.1f;
            }

        }
        // In the falling state dir shrinks by 0.92 per step, to about 0.43 of its value after 10
        // steps, while gravity grows. Any other state resets gravity.
        if (currentState == fallingState) {
            dir.x *= 0.92f;
            dir.y *= 0.92f;
            if (!fallingForward) {
                gravity += 2;
            }
            else {
                gravity += 0.5f;
            }
        }
        else {
            gravity = 0;
        }

        rb.velocity = vel;

        // Shadow scale is Map(1.5, 0.8, 2.5, scaleMax, dist): 1.5 at a distance of 2.5 or less,
        // 0.8 at scaleMax or more. When grounded outside a fall, dist is the vertical gap and
        // scaleMax is 10, so a gap of 6.25 gives 1.15; otherwise the full distance is scaled
        // against 60.
        float scaleMax = 60;
        CaclulateDistToGround();
        float dist = Vector3.Distance(transform.position, shadowPlayer.position);

        if (isGrounded && currentState != fallingState) {
            dist = transform.position.y - shadowPlayer.position.y;
            scaleMax = 10;
        }

        float scale = Map(1.5f, 0.8f, 2.5f, scaleMax, dist);
        shadowPlayer.localScale = Vector3.one * scale;

        if (updateShadowPlayer) {
            // The shadow follows the player at ground height only while updateShadowPlayer is set.
            // During a backward fall calculateLandingPos positions it instead.
            shadowPlayer.position = new Vector3(transform.position.x, transform.position.y - (distToGround + offSetY() - 1), transform.position.z);
        }
    }

    void isGroundedEvent()
    {
        // Steady ground outside falls and actions clears the wrap counter and the flag for a dash
        // that crossed the screen.
        if (isGrounded && lastIsGrounded && currentState != fallingState && currentState != actionState) {
            outOfScreenCount = 0;
            hasCrossScreenDashing = false;
        }
        else if (!isGrounded && lastIsGrounded && currentState != fallingState) {          
            // Losing the ground while grabbing, aiming or attacking is ignored unless the player
            // moved more than 10 units since last frame, as a screen wrap does. In that case
            // weapons are stowed and a grab is dropped.
            if (anim.GetBool("isGrabbing") || usingBow() || currentState == attackingState) {
                if (Vector3.Distance(transform.position, lastPos) > 10f) {
                    print("????");
                    switchActiveSword(false);
                    switchActiveBow(false);
                    if (anim.GetBool("isGrabbing")) {
                        dropGrabbedObject();
                    }
                }
            }
            else {
                RaycastHit hit;
                // Casts down from last frame's position, 0.6 units behind the facing, to find the
                // platform just left. On a miss hit.collider is null, so initRespawnPos below
                // records no platform.
                bool raycastHit = Physics.Raycast(lastPos - transform.forward * 0.6f, -Vector3.up, out hit, 100, 8388864);

                // A fourth child of the player, when there is one, is moved under popUp before the
                // hop.
                if (transform.childCount >= 4 && transform.GetChild(3) != null) {
                    transform.GetChild(3).parent = popUp;

                }

                // Hop speed is 20 when bButton is held or speed is 10 or less, otherwise 35,
                // scaled by Map(1, 0.6, 0.5, 1, dir.y). A dir.y of 0.5 or less keeps the full
                // value, so a full-stick hop toward +z gives 35 x 0.6 = 21 while a sideways hop
                // gives 35.
                float speedZInf1 = Map(1f, 0.6f, 0.5f, 1, dir.y);
                if (Input.GetButton("bButton") || speed <= 10) {
                    dashingSpeed = 20 * speedZInf1;
                }
                else {
                    dashingSpeed = 35 * speedZInf1;
                }

                // actionIndex 0 is the edge hop. The respawn point is taken from last frame's
                // position before the weapons are stowed.
                playActionAnim(0);
                initRespawnPos(hit.collider);
                switchActiveSword(false);
                switchActiveBow(false);
            }
        }
            
    }

    void inputHandler()
    {
        // Only the first matching branch runs each frame, so a dash press wins over the bow,
        // attack and grab. A dash is allowed at most once per second of Time.fixedTime, outside
        // falls, actions, events, grabs and bow use, and follows the facing when the stick is
        // neutral. Integer Random.Range excludes its upper bound, so actionIndex is 1 or 2.
        if (Input.GetButtonDown("aButton") && (Time.fixedTime - timerDash) > 1f && currentState != fallingState && currentState != actionState &&
                currentState != eventState && !anim.GetBool("isGrabbing") && !usingBow()) {
            if (joystick.magnitude == 0) {
                dir.Set(transform.forward.x, transform.forward.z);
            }

            dashingSpeed = 35;

            playActionAnim(UnityEngine.Random.Range(1, 3));
            timerDash = Time.fixedTime;

            RaycastHit hit;
            bool raycastHit = Physics.Raycast(lastPos - transform.forward * 0.6f, -Vector3.up, out hit, 100, 8388864);
            initRespawnPos(hit.collider);
            switchActiveSword(false);
            switchActiveBow(false);
        }
        else if (Input.GetButtonDown("bButton") && currentState != actionState && currentState != eventState && isGrounded && 
                !anim.GetBool("isGrabbing") && currentState != attackingState && hasBow && currentState != fallingState) {
            // Drawing needs hasBow and ground, outside actions, events, attacks, falls and grabs.
            // The charge and the fire flag are reset before the draw animation plays.
            arrowSpeed = 0f;
            anim.SetBool("fireArrow", false);
            anim.Play("player_bendingBow");
            switchActiveBow(true);
            switchActiveSword(false);
        }
        else if (Input.GetButtonUp("bButton") && usingBow()) {
            // Release fires only from the fully drawn state: dir becomes the facing and speed
            // becomes -20, a backward recoil, unless the wrap destination is blocked. An early
            // release returns to idle.
            if (currentState == bowBendedState) {
                anim.SetBool("fireArrow", true);
                dir = new Vector2(transform.forward.x, transform.forward.z);
                if (!checkOutOfScreenColl()) {
                    speed = -20f;
                }
            }
            else {
                anim.Play("player_idle");
            }
        }
        else if (Input.GetButtonDown("xButton") && distToGround < 0.1f && currentState != fallingState && isGrounded && currentState != eventState &&
                lastIsGrounded && Time.fixedTime - timerAttack > timerAttackLimit && !anim.GetBool("isGrabbing") && !usingBow() && hasSword) {
            // A press within 0.7 s of the last one advances attackIndex and raises the required
            // gap to 0.7 s; going past 1 restarts at 0. Trace: the first press gives index 0, a
            // press 0.3 s later gives index 1, and the next accepted press comes over 0.7 s later,
            // lands in the else branch and restarts at 0.
            switchActiveSword(true);
            switchActiveBow(false);
            if (Time.fixedTime - timerAttack < 0.7f) {
                anim.SetFloat("attackIndex", anim.GetFloat("attackIndex") + 1);
                timerAttackLimit = 0.7f;
                if (anim.GetFloat("attackIndex") > 1f) {
                    anim.SetFloat("attackIndex", 0);
                    timerAttackLimit = 0.2f;
                }
            }
            else {
                anim.SetFloat("attackIndex", 0);
                timerAttackLimit = 0.2f;
            }

            // A stick tilt above 0.5 turns the player before the swing. Atan2(x, y) gives 0
            // degrees for stick straight up and 90 for stick right.
            if (joystick.magnitude > 0.5f) {
                angle = Mathf.Atan2(joystick.x, joystick.y);
                transform.eulerAngles = new Vector3(0, angle * Mathf.Rad2Deg, 0);
            }

            timerAttack = Time.fixedTime;
            anim.Play("player_attacking", 0, 0f);

            // The lunge gets speed 40 only if a surface on the mask lies within offSetY x 1.1
            // below a point 2 units ahead. At an edge the attack plays in place.
            Vector3 vel = transform.position + transform.forward * 2;
            bool raycastHit = Physics.Raycast(vel, -Vector3.up, offSetY() * 1.1f, 8388864);
            if (raycastHit) {
                attackingSpeed = 40;
            }
            else {
                attackingSpeed = 0;
            }
            if (joystick.magnitude == 0) {
                dir.Set(transform.forward.x, transform.forward.z);
            }
        }
        else if (Input.GetButtonDown("yButton") && isGrounded && currentState != actionState && currentState != eventState && currentState != fallingState &&
                !usingBow() && currentState != attackingState) {
            // Grab probe: a 3-unit ray along (sin angle, cos angle), the same direction the facing
            // uses.
            RaycastHit hit;
            int layerMask = 8740864;    //goThrough + bord

            bool raycastHit = Physics.Raycast(transform.position, new Vector3(Mathf.Sin(angle), 0f, Mathf.Cos(angle)), out hit, 3, layerMask);
            if (raycastHit) {
                anim.Play("player_grab");
                anim.SetBool("isGrabbing", true);

                // boundsSize is half the hit collider's size; crateSize is the full size of the
                // player's collider c.
                Vector3 boundsSize = hit.collider.bounds.size * 0.5f;
                Vector3 crateSize = c.bounds.size * 1;

                Vector3 pos = transform.position;
                // Left of the object's left face, the player faces +x and is snapped to that side;
                // right of its right face, it faces -x; otherwise the z comparison picks the front
                // or back. Each snap places the player one collider size beyond the object's half
                // extent, using twice the z size on the greater-z side. speed and dir are then
                // zeroed.
                if (transform.position.x < hit.transform.position.x - boundsSize.x) {
                    grabbingDir.Set(1f, 0);
                    transform.eulerAngles = new Vector3(0, 90, 0);
                    pos.x = hit.transform.position.x - (boundsSize.x + crateSize.x);
                }
                else if (transform.position.x > hit.transform.position.x + boundsSize.x) {
                    grabbingDir.Set(-1f, 0);
                    dir.y = 0;
                    transform.eulerAngles = new Vector3(0, -90, 0);
                    pos.x = hit.transform.position.x + (boundsSize.x + crateSize.x);
                }
                else if (transform.position.z > hit.transform.position.z) {
                    transform.eulerAngles = new Vector3(0, 180, 0);
                    grabbingDir.Set(0, -1f);
                    pos.z = hit.transform.position.z + (boundsSize.z + crateSize.z * 2);
                }
                else {
                    transform.eulerAngles = new Vector3(0, 0, 0);
                    grabbingDir.Set(0, 1f);
                    pos.z = hit.transform.position.z - (boundsSize.z + crateSize.z);
                }
                transform.position = pos;
                speed = 0;
                dir.Set(0f, 0f);
                switchActiveSword(false);
                switchActiveBow(false);

                // Only objects whose name starts with "pushCube" are attached and given a ghost.
                // Other hits only play the grab animation and leave currentGrab unset.
                String hitName = hit.collider.gameObject.name;
                String hitNameAdd = hitName.Substring(0, 8);
                if (hitNameAdd == "pushCube") {
                    cgFather = hit.collider.gameObject.transform.parent; //global conserve son père
                    // Reparenting makes the object follow the player's movement until the drop
                    // restores cgFather.
                    currentGrab = hit.transform;
                    currentGrab.transform.parent = transform; //attach au player
                    currentGrabBox = currentGrab.GetComponent<Renderer>().bounds.size * 0.5f;

                    //fake grab
                    fakeGrab.SetActive(true);

                    // The ghost is offset against grabbingDir by one camera width
                    // (orthographicSize x 2 x aspect) or by twice the camera height. These are the
                    // same offsets OnTriggerExit applies when it wraps the player.
                    Vector3 ghostPos = currentGrab.position;
                    float verticalHeight = Camera.main.orthographicSize * 2.0f;
                    float horizontalHeight = verticalHeight * Camera.main.aspect;
                    if (grabbingDir.x == 1f) {
                        ghostPos.x -= horizontalHeight;
                    }
                    else if (grabbingDir.x == -1f) {
                        ghostPos.x += horizontalHeight;
                    }
                    else if (grabbingDir.y == 1f) {
                        ghostPos.z -= verticalHeight * 2;
                    }
                    else if (grabbingDir.y == -1f) {
                        ghostPos.z += verticalHeight * 2;
                    }

                    fakeGrab.name = "fakeGrab (" + currentGrab.name + ")";
                    Mesh m = currentGrab.GetComponent<MeshFilter>().sharedMesh;
                    // The mesh is copied so the ghost owns its own copy; dropGrabbedObject
                    // destroys it.
                    Mesh copy = Instantiate(m) as Mesh;
                    fakeGrab.GetComponent<MeshFilter>().sharedMesh = copy;
                    fakeGrab.transform.position = ghostPos;
                    fakeGrab.transform.localScale = currentGrab.transform.localScale;
                    fakeGrab.transform.rotation = currentGrab.transform.rotation;
                    fakeGrab.transform.parent = transform;

                    fakeGrab.GetComponent<fakeGrab_script>().linkedObj = currentGrab;
                    fakeGrab.GetComponent<fakeGrab_script>().father = cgFather; //local conserve son père

                    fakeGrab.GetComponent<Renderer>().material = currentGrab.GetComponent<Renderer>().material;
                    fakeGrab.GetComponent<Renderer>().material.SetColor("_EmissionColor", new Color(5, 5, 5));
                    fakeGrab.GetComponent<Renderer>().material.SetFloat("_Metallic", 0);
                    fakeGrab.layer = currentGrab.gameObject.layer;
                }
            }
        }
        else if (Input.GetButtonUp("yButton")) {
            // Releasing Y ends the grab and drops the object if one is attached.
            anim.SetBool("isGrabbing", false);
            if (currentGrab != null) {
                dropGrabbedObject();
            }
        }
        else if (Input.GetButton("yButton")) {
            // While Y is held, the grab animation restarts if the object is still attached but the
            // state has left grab. If the object was detached and sits on layer 18, isGrabbing is
            // cleared.
            if (currentGrab != null) {
                if (currentGrab.transform.parent == transform && currentState != grabState) {
                    anim.Play("player_grab");
                }
                else if (currentGrab.transform.parent != transform && anim.GetBool("isGrabbing") && currentGrab.gameObject.layer == 18) {
                    anim.SetBool("isGrabbing", false);
                }
            }
        }
        else if (!Input.GetButton("yButton") && currentGrab != null && currentGrab.transform.parent == transform) {
            // Drops the object when Y is no longer held but the object is still attached.
            dropGrabbedObject();
        }
    }

    void dropGrabbedObject() {
        // Returns the ghost to its inactive, unlinked state and puts the object back under
        // cgFather. currentGrab must be non-null here because it is dereferenced.
        fakeGrab.name = "fakeGrab";
        // The ghost's mesh is the copy made at the grab; the next grab makes its own.
        Destroy(fakeGrab.GetComponent<MeshFilter>().sharedMesh);
        fakeGrab.GetComponent<fakeGrab_script>().linkedObj = null;
        fakeGrab.GetComponent<fakeGrab_script>().father = null;
        fakeGrab.SetActive(false);
        currentGrab.transform.parent = cgFather;
        currentGrab = null;
    }

    IEnumerator waitIsTouchingSomething() {
        waitIsTouchingSomethingIsRunning = true;
        // Waits frame by frame while the half-height box around the player hits an obstacle and
        // the player is within 0.2 of the ground, then lands if grounded. The running flag blocks
        // the forward-fall switch in movement in the meantime.
        while (isTouchingSomething(transform.position, new Vector3(c.bounds.size.x, c.bounds.size.y * 0.5f, c.bounds.size.z)) && distToGround < 0.2f) {
            yield return null;
        }
        if (isGrounded) {
            waitIsTouchingSomethingIsRunning = false;
            landingFlag = true;
            fallingForwardFlag = false;    //fix bug qui marche pas a la fin du level
            landing();
        }
    }

    IEnumerator landDown() {
        waitIsTouchingSomethingIsRunning = true;
        // Handles a backward fall onto a platform well below. The target is distToGround lower and
        // 2 units toward -z. Each frame it checks whether z plus 1.8 x diffY has dropped below the
        // target z, then snaps y and z to the target. Example: diffY 3 and start z 10 give target
        // z 8, and the snap happens once z falls under 2.6. It then waits for clearance and lands.
        Vector3 landingPos = new Vector3(transform.position.x, transform.position.y - distToGround, transform.position.z - 2);
        float diffY = distToGround;
        bool wait = true;
        while (wait) {
            Vector3 limit = new Vector3(transform.position.x, transform.position.y, transform.position.z + diffY * 1.8f);
            if (limit.z < landingPos.z) {
                transform.position = new Vector3(transform.position.x, landingPos.y, landingPos.z);
                wait = false;
            }
            yield return null;
        }
        while (isTouchingSomething(transform.position, new Vector3(c.bounds.size.x, c.bounds.size.y * 0.5f, c.bounds.size.z))) {
            yield return null;
        }
        if (isGrounded) {
            waitIsTouchingSomethingIsRunning = false;
            landing();
        }
    }

    IEnumerator landUp() {
        waitIsTouchingSomethingIsRunning = true;
        bool wait = true;
        while (wait) {
            // Waits until the player's z passes below screenLandingPos.z, then until nothing is
            // touched, then lands if grounded.
            if (transform.position.z < screenLandingPos.z) {
                wait = false;
            }
            yield return null;
        }
        while (isTouchingSomething(transform.position, new Vector3(c.bounds.size.x, c.bounds.size.y * 0.5f, c.bounds.size.z))) {
            yield return null;
        }
        if (isGrounded) {
            waitIsTouchingSomethingIsRunning = false;
            landing();
        }
    }

    void movement()
    {
        // The branches below are exclusive and tested in order. This one runs on the first frame
        // after an action: within 1.5 of the ground the player snaps onto it, otherwise a fall
        // starts.
        if (currentState != actionState && lastState == actionState) {
            if (distToGround < 1.5f && isGrounded) {
                putOnFloor();
            }
            else {
                anim.Play("player_falling");
            }

            // An obstacle in the half-height box cancels the x direction and keeps only z.
            Vector3 oldPos = transform.position;
            if (isTouchingSomething(oldPos, new Vector3(c.bounds.size.x, c.bounds.size.y * 0.5f, c.bounds.size.z))) {
                dir.Set(0, dir.y);
            }

            if (isGrounded) {
                speed *= 0.8f;
            }

            // When moving toward +z in the air, a hit below the point at respawnPos.z switches to
            // a forward fall and hides ghostMaster.
            if (rb.velocity.z > 0 && !isGrounded) {
                bool raycastHit = Physics.Raycast(new Vector3(transform.position.x, transform.position.y, respawnPos.z), -Vector3.up, Mathf.Infinity, 8388864);
                if (raycastHit) {
                    fallingForward = true;
                    fallingForwardFlag = true;
                    ghostMaster.SetActive(false);
                }
            }

            // A backward fall freezes the shadow and computes the landing spot.
            if (!isGrounded && !fallingForward) {
                updateShadowPlayer = false;
                calculateLandingPos();
            }

            pushedUpFlag = false;
        }
        else if (currentState == fallingState) {
            // With no landing pending, on the frame ground appears below while falling backward
            // onto a visible platform: landUp if the player is above a recorded landing spot,
            // landDown if more than 1.5 above and not pushed up, otherwise
            // waitIsTouchingSomething.
            if (!landingFlag && !fallingForwardFlag) {
                if (!lastIsGrounded && isGrounded) {
                    if (!fallingForward && currentPlat.GetComponent<Renderer>().isVisible) {
                        if (transform.position.z > screenLandingPos.z && screenLandingPos != Vector3.zero) {
                            StartCoroutine(landUp());
                        }
                        else if (distToGround > 1.5f && !pushedUpFlag) {
                            StartCoroutine(landDown());
                        }
                        else {
                            StartCoroutine(waitIsTouchingSomething());
                        }
                    }
                }
                else if (isGrounded && !waitIsTouchingSomethingIsRunning && currentPlat.GetComponent<Renderer>().isVisible) { // pour pas que perso meurt à cause de blocs
                    // Ground below a visible platform with no landing coroutine running turns the
                    // fall into a forward fall and halves both speeds.
                    fallingForward = true;
                    dashingSpeed *= 0.5f;
                    speed *= 0.5f;
                    ghostMaster.SetActive(false);
                }
                else if (!isGrounded) {
                    // In the air the landing spot is refreshed. A player below its height is
                    // lifted to it and moved toward -z by 1.8 times the gap, for example 3.6 units
                    // for a gap of 2.
                    calculateLandingPos();

                    if (transform.position.y < screenLandingPos.y) {
                        float diffPosY = screenLandingPos.y - transform.position.y;
                        transform.position = new Vector3(transform.position.x, screenLandingPos.y, transform.position.z - diffPosY * 1.8f);
                    }
                }


                // During a backward fall the collider is a trigger and playerCam also draws layers
                // 9 and 10. A forward fall restores the solid collider and sets the mask to
                // int.MinValue, which has only bit 31 set.
                if (!fallingForward) {
                    c.isTrigger = true;
                    playerCam.cullingMask |= 1 << 9;    //playerFallingForward
                    playerCam.cullingMask |= 1 << 10;
                }
                else {
                    c.isTrigger = false;
                    playerCam.cullingMask = int.MinValue;
                }
            }
            else {
                // With a landing flag or a forward-fall flag pending, landingFlag is cleared and
                // collisions are restored.
                landingFlag = false;
                c.isTrigger = false;
                playerCam.cullingMask = int.MinValue;

                // When moving toward +z, a ray along +z at y -0.18 (mask 256) finds the next
                // collider, and a ray down from 20 units up, 2 units past it, finds the surface.
                // If covering 1.8 times the height above that surface would pass the hit point's
                // z, the player is placed on top at that z and the cloth is reset.
                if (rb.velocity.z > 0) {
                    RaycastHit colliderHit;

                    bool raycastHit = Physics.Raycast(new Vector3(transform.position.x, -0.18f, transform.position.z), Vector3.forward, out colliderHit, Mathf.Infinity, 256);
                    Vector3 screenUp = new Vector3(transform.position.x, -0.18f, transform.position.z);
                    if (raycastHit) {
                        Vector3 wpCollsScreen = new Vector3(colliderHit.point.x, 20, colliderHit.point.z) + transform.forward * 2;
                        RaycastHit hit;
                        bool raycastHit2 = Physics.Raycast(wpCollsScreen, -Vector3.up, out hit, Mathf.Infinity, 8388864);
                        if (raycastHit2) {
                            float posYAtRayHit = hit.collider.bounds.center.y + hit.collider.bounds.size.y * 0.5f + offSetY();
                            float distFromGround = transform.position.y - (hit.collider.bounds.center.y + hit.collider.bounds.size.y * 0.5f + offSetY());

                            Vector3 limit = new Vector3(transform.position.x, transform.position.y - distFromGround, transform.position.z + distFromGround * 1.8f);
                            Vector3 arrival = new Vector3(transform.position.x, transform.position.y, transform.position.z + distFromGround * 1.8f);
                            if (arrival.z > hit.point.z) {
                                transform.position = new Vector3(transform.position.x, posYAtRayHit, hit.point.z);
                                StartCoroutine(resetCloth());
                            }
                        }
                    }
                }
            }
        }
        else if (anim.GetBool("isGrabbing")) {
            // With a pushCube attached, speed rises by 0.5 per frame while below 6 and is capped
            // at maxSpeed.
            if (currentGrab != null) {
                String hitName = currentGrab.gameObject.name;
                String hitNameAdd = hitName.Substring(0, 8);
                if (hitNameAdd == "pushCube" && currentGrab.transform.parent == transform) {
                    if (speed < 6) {
                        speed += 0.5f;
                    }
                    else if (speed > maxSpeed) {
                        speed = maxSpeed;
                    }
                }
            }

            // Movement is limited to the grab axis and uses only the stick component along it.
            if (Mathf.Abs(grabbingDir.x) > Mathf.Abs(grabbingDir.y)) {
                dir.y = 0;
                dir.x = joystick.x;
            }
            else {
                dir.x = 0;
                dir.y = joystick.y;
            }

            // valueToCheck is the gap between stick and grabbingDir on the grab axis. With
            // grabbingDir 1: a stick of -1 gives 2 (pushingIndex 2, checked at the player's
            // position), 0 gives 1 (index 0), and 0.5 gives 0.5 (index 1). The last two check the
            // wrap at the object's position with its box, and a blocked wrap stops the player.
            float valueToCheck = 0;
            if (Mathf.Abs(grabbingDir.x) > Mathf.Abs(grabbingDir.y)) {
                valueToCheck = Mathf.Abs(joystick.x - grabbingDir.x);
            }
            else {
                valueToCheck = Mathf.Abs(joystick.y - grabbingDir.y);
            }
            if (valueToCheck > 1) {
                if (currentGrab != null) {
                    if (checkOutOfScreenColl()) {
                        speed = 0;
                    }
                }
                anim.SetFloat("pushingIndex", 2);
            }
            else if (valueToCheck == 1) {
                anim.SetFloat("pushingIndex", 0);
                if (currentGrab != null && checkOutOfScreenColl(currentGrab.position, currentGrabBox)) {
                    speed = 0;
                }
            }
            else if (valueToCheck < 1) {
                if (currentGrab != null && checkOutOfScreenColl(currentGrab.position, currentGrabBox)) {
                    speed = 0;
                }
                anim.SetFloat("pushingIndex", 1);
            }
        }
        else if (usingBow()) {
            // The recoil speed decays by 0.98 per frame while there is ground along the velocity
            // and the wrap is clear; otherwise it stops. Stick tilt above 0.1 turns the player.
            Vector3 wpCollsScreen = transform.position + rb.velocity.normalized;
            bool raycastHit = Physics.Raycast(wpCollsScreen, -Vector3.up, offSetY() * 1.1f, 8388864);
            if (raycastHit && !checkOutOfScreenColl()) {
                speed *= 0.98f;
            }
            else {
                speed = 0;  //arete
            }

            if (joystick.magnitude > 0.1f) {
                angle = Mathf.Atan2(joystick.x, joystick.y);
                transform.eulerAngles = new Vector3(0, angle * Mathf.Rad2Deg, 0);
            }

            arrowSpeed++;
            arrowSpeed = Mathf.Clamp(arrowSpeed, 0, 80);
        }
        else if (currentState == eventState) {
            // Event 0 caps both speeds at maxSpeed, decays them by 0.92 per frame and turns toward
            // lookAtTarget at the player's own height, unless the target is zero.
            if (anim.GetFloat("eventIndex") == 0f) {
                if (speed > maxSpeed || dashingSpeed > maxSpeed) {
                    speed = maxSpeed;
                    dashingSpeed = maxSpeed;
                }
                speed *= 0.92f;
                dashingSpeed *= 0.92f;
                if (lookAtTarget != Vector3.zero) {
                    lookAtTarget.y = transform.position.y;
                    transform.LookAt(lookAtTarget);
                }
            }
            else if (anim.GetFloat("eventIndex") == 1f) {   //damage
                if (!checkOutOfScreenColl()) {
                    speed = damageSpeed;
                }
                transform.eulerAngles = damageRotationEulerAngles;
                dir = new Vector2(transform.forward.x, transform.forward.z);
            }
            else if (anim.GetFloat("eventIndex") == 2f) {
                speed = 0;
            }
            else if (anim.GetFloat("eventIndex") == 3f) {
                speed = 0;
                anim.SetInteger("state", 0);
            }
            else if (anim.GetFloat("eventIndex") == 4f) {
                speed = recoilHitSword;
            }
        }
        else if (currentState == attackingState) {
            // speed follows attackingSpeed, which decays by 0.9 per frame while ground lies 2
            // units ahead and drops to 0 at an edge.
            speed = attackingSpeed;
            Vector3 wpCollsScreen = transform.position + transform.forward * 2;
            bool raycastHit = Physics.Raycast(wpCollsScreen, -Vector3.up, offSetY() * 1.1f, 8388864);
            if (raycastHit) {
                attackingSpeed *= 0.9f;
            }
            else {
                attackingSpeed = 0;
            }
        }
        else if (currentState == actionState) {
            // The hop and the dashes (actionIndex 0 to 2) move at dashingSpeed, which loses 0.5
            // every frame. A dash that crossed the screen switches to running once grounded.
            float actionIndex = anim.GetFloat("actionIndex");
            if (actionIndex == 0 || actionIndex == 1 || actionIndex == 2) {
                if (hasCrossScreenDashing && isGrounded) {
                    anim.Play("player_running");
                }

                speed = dashingSpeed;
                dashingSpeed -= 0.5f;

                if (!isGrounded) {
                    // When airborne and moving toward +z, the same ledge snap as in the falling
                    // branch runs with its own mask. When moving toward -z, the landing spot is
                    // refreshed, and a player below it and 0 to 40 units past it in z is lifted
                    // onto it with pushedUpFlag set.
                    if (rb.velocity.z > 0) {
                        RaycastHit colliderHit;

                        bool raycastHit = Physics.Raycast(new Vector3(transform.position.x, -0.18f, transform.position.z), Vector3.forward, out colliderHit, Mathf.Infinity, 256);
                        Vector3 screenUp = new Vector3(transform.position.x, -0.18f, transform.position.z);
                        if (raycastHit) {
                            Vector3 wpCollsScreen = new Vector3(colliderHit.point.x, 20, colliderHit.point.z) + transform.forward * 2;
                            RaycastHit hit;
                            int layerMask = 8405248;    //goThrough + wall + hole
                            bool raycastHit2 = Physics.Raycast(wpCollsScreen, -Vector3.up, out hit, Mathf.Infinity, layerMask);
                            if (raycastHit2) {
                                float posYAtRayHit = hit.collider.bounds.center.y + hit.collider.bounds.size.y * 0.5f + offSetY();
                                float distFromGround = transform.position.y - (hit.collider.bounds.center.y + hit.collider.bounds.size.y * 0.5f + offSetY());
                                Vector3 limit = new Vector3(transform.position.x, transform.position.y - distFromGround, transform.position.z + distFromGround * 1.8f);
                                Vector3 arrival = new Vector3(transform.position.x, transform.position.y, transform.position.z + distFromGround * 1.8f);
                                if (arrival.z > hit.point.z) {
                                    transform.position = new Vector3(transform.position.x, posYAtRayHit, hit.point.z);
                                }
                            }
                        }
                    }
                    else if (rb.velocity.z < 0 && !isGrounded) {
                        calculateLandingPos();

                        float diffPosY = transform.position.z - screenLandingPos.z;

                        if (transform.position.y < screenLandingPos.y && diffPosY < 40 && diffPosY > 0) {
                            pushedUpFlag = true;
                            float diffY = screenLandingPos.y - transform.position.y;
                            transform.position = new Vector3(transform.position.x, screenLandingPos.y, transform.position.z - diffY * 1.8f);
                        }
                    }

                    // Airborne dashes with index 1 or 2 also decay by 0.9 per frame.
                    if (anim.GetFloat("actionIndex") == 1 || anim.GetFloat("actionIndex") == 2) {
                        dashingSpeed *= 0.9f;
                    }
                }
                else {
                    // On the ground dashingSpeed is scaled by Map(1, 0.8, 1, 2, distance between
                    // stick and dir). A stick within 1 of dir keeps the speed, 1.5 gives 0.9, and
                    // a fully reversed stick (distance 2) gives 0.8. Holding bButton multiplies by
                    // 0.96 instead, and the clamp keeps the result between 0.5 and 100.
                    Vector2 dirtmp = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));
                    float distJoyDir = Vector2.Distance(dirtmp, dir);
                    distJoyDir = Map(1, 0.8f, 1, 2, distJoyDir);

                    if (Input.GetButton("bButton")) {
                        dashingSpeed *= 0.96f;
                    }
                    else {
                        dashingSpeed *= distJoyDir;
                    }

                    dashingSpeed = Mathf.Clamp(dashingSpeed, 0.5f, 100);
                }
            }
        }
        else if (currentState != actionState && currentState != fallingState && currentState != attackingState &&
                currentState != eventState && !fallingForward && isGrounded) {
            // When idle or walking, an object still held is reattached and then dropped at once.
            if (currentGrab != null) {
                Transform holder = transform;
                currentGrab.transform.parent = holder;
                if (holder) {
                    dropGrabbedObject();
                }
            }

            // angle follows the stick, but dir and facing change only while speed is above 0, so a
            // start from rest first builds speed. A tilt up to 0.5 caps speed at 5 with steps of
            // 0.5. A full tilt steps by 1 toward 23, or toward 3 with bButton held. Steps from 0
            // or below are 0.75 of normal, so full speed from rest takes about 24 frames.
            if (joystick.magnitude > 0.1f && !landingFlag) {
                angle = Mathf.Atan2(joystick.x, joystick.y);
                if (speed > 0f) {
                    dir = joystick.normalized;
                    transform.eulerAngles = new Vector3(0, angle * Mathf.Rad2Deg, 0);
                }

                float speedInc = 0;

                if (joystick.magnitude <= 0.5f) {
                    maxSpeed = 5;
                    speedInc = 0.5f;
                }
                else {
                    if (Input.GetButton("bButton")) {
                        if (maxSpeed > 3f) {
                            maxSpeed = Mathf.Lerp(maxSpeed, 3, 6f * Time.deltaTime);
                        }
                    }
                    else {
                        maxSpeed = 23;
                    }
                    speedInc = 1f;
                }

                if (speed < maxSpeed) {
                    if (speed <= 0) {
                        speedInc *= 0.75f;
                    }
                    speed += speedInc;
                }
                else if (speed > maxSpeed) {
                    speed = maxSpeed;
                }
            }
            else {
                // With a neutral stick the state becomes 0 and speed eases to 0 at 50 units per
                // second. Right after a dash with index 1, speed stops at once.
                anim.SetInteger("state", 0);
                if (lastState == actionState && anim.GetFloat("actionIndex") == 1) {
                    speed = 0;
                }
                else {
                    speed = Mathf.MoveTowards(speed, 0, Time.deltaTime * 50f);
                }
            }
        }
    }

    void stateHandler() {
        // On the ground, state becomes 1 for a Rigidbody speed between 2 and 15 and 2 at 23 or
        // more; between those ranges it is left unchanged. The first frame of state 2 releases run
        // smoke and stows weapons, unless attacking, aiming, or pressing that weapon's button. In
        // the air outside actions, speed eases toward 0 and state becomes 4.
        if (isGrounded) {
            //quand veloc augmente on instantiate un la particule de fumée, on met switch back sword si besoin
            if (rb.velocity.magnitude > 2 && rb.velocity.magnitude < 15) {
                anim.SetInteger("state", 1);
            }
            else if (rb.velocity.magnitude >= 23) {
                if (anim.GetInteger("state") != 2) {
                    InstantiateRunSmoke();
                    if (currentState != attackingState && !usingBow()) {
                        if (!Input.GetButtonDown("xButton")) {
                            switchActiveSword(false);
                        }
                        if (!Input.GetButton("bButton")) {
                            switchActiveBow(false);
                        }
                    }
                }
                anim.SetInteger("state", 2);
            }
        }
        else if (currentState != actionState) {
            speed = Mathf.Lerp(speed, 0, Time.deltaTime * 5);
            anim.SetInteger("state", 4);
        }
    }

    void clothHandler() {
        float angleInDegree = angle * Mathf.Rad2Deg;
        float lastAngleInDegree = lastAngle * Mathf.Rad2Deg;
        // Uses the raw difference of this frame's and last frame's facing: 10 degrees or more
        // spawns smoke, 80 or more resets the cloth. Atan2 wraps at plus or minus 180, so a turn
        // from 170 to -170 counts as 340.
        float ecartCloth = Mathf.Abs(angleInDegree - lastAngleInDegree);

        if (ecartCloth >= 10) {
            InstantiateRunSmoke();
        }
        if (ecartCloth >= 80) {
            StartCoroutine(resetCloth());
        }
    }

    void lastCatch() {
        // Stores this frame's values as the previous ones. Update calls it last, so every check
        // during the frame sees the previous frame.
        lastAngle = angle;
        lastIsGrounded = isGrounded;
        lastState = currentState;
        lastPos = transform.position;
    }

    IEnumerator resetCloth() {
        // Turns both Cloth components off for one frame and back on. Teleports, sharp turns and
        // ledge snaps call it.
        cape.enabled = false;
        robe.enabled = false;
        yield return null;
        cape.enabled = true;
        robe.enabled = true;
    }

    void calculateLandingPos()
    {
        // A ray toward -z at y -0.18 (mask 256) finds the collider behind; the shadow goes 0.6
        // above that hit and 3 back in z. A second ray at y 0.18 on the hole mask measures the
        // angle between the two colliders' top front edges. Under 155 degrees, with the second
        // collider on layer 23, its top plus offSetY becomes the landing spot. If the first ray
        // misses, the spot is cleared; if it hits but the test fails, the old spot stays.
        Vector3 screenUp = new Vector3(transform.position.x, -0.18f, transform.position.z);
        RaycastHit colliderHit;

        bool raycastHit = Physics.Raycast(screenUp, -Vector3.forward, out colliderHit, Mathf.Infinity, 256);
        if (raycastHit) {
            float posYAtScreenUp = colliderHit.collider.bounds.center.y + colliderHit.collider.bounds.size.y * 0.5f + offSetY();
            float posZAtScreenUp = colliderHit.collider.bounds.center.z + colliderHit.collider.bounds.size.z * 0.5f;
            Vector3 intersectWithScreen = new Vector3(transform.position.x, posYAtScreenUp, posZAtScreenUp);

            Vector3 wpCollsScreen = new Vector3(transform.position.x, 0.18f, transform.position.z);
            RaycastHit hit;
            bool raycastHit2 = Physics.Raycast(wpCollsScreen, -Vector3.forward, out hit, Mathf.Infinity, 8388608);

            shadowPlayer.position = new Vector3(transform.position.x, colliderHit.point.y + 0.6f, colliderHit.point.z - 3);
            if (raycastHit2) {
                Vector3 colliObjPos = new Vector3(transform.position.x, colliderHit.collider.bounds.center.y + colliderHit.collider.bounds.size.y * 0.5f, colliderHit.collider.bounds.center.z + colliderHit.collider.bounds.size.z * 0.5f);
                Vector3 posAtRayHit = new Vector3(transform.position.x, hit.collider.bounds.center.y + hit.collider.bounds.size.y * 0.5f, hit.collider.bounds.center.z + hit.collider.bounds.size.z * 0.5f);

                // This local angle hides the facing field of the same name.
                float angle = Mathf.Atan2(posAtRayHit.y - colliObjPos.y, posAtRayHit.z - colliObjPos.z) * Mathf.Rad2Deg;

                shadowPlayer.position = new Vector3(transform.position.x, posAtRayHit.y + 0.6f, posAtRayHit.z - 3);

                if (angle < 155 && hit.collider.gameObject.layer == 23) {  // beach
                    screenLandingPos = new Vector3(transform.position.x, posAtRayHit.y + offSetY(), posAtRayHit.z);
                }
            }
        }
        else {
            screenLandingPos = Vector3.zero;
        }
    }

    void OnBecameInvisible()
    {
    }

    void startCoroutineResetCloth()
    {
        StartCoroutine(resetCloth());
    }

    void initRespawnPos(Collider coll)
    {
        // The respawn point is last frame's position stepped back by 0.2 x speed along dir; at
        // speed 23 toward +z that is 4.6 units behind. coll becomes lastPlatStepped, which
        // OnTriggerExit uses for moving platforms.
        respawnPos = lastPos;
        respawnPos.x -= dir.x * (speed * 0.2f);
        respawnPos.z -= dir.y * (speed * 0.2f);

        lastPlatStepped = coll;
    }

    void playActionAnim(int i)
    {
        // Restarting at normalized time 0 makes a repeated action replay from its start.
        anim.SetFloat("actionIndex", i);
        anim.Play("player_actions", 0, 0f);
    }

    void playAttackAnim(int i)
    {
        anim.SetFloat("attackingIndex", i);
        anim.Play("player_attacking");
    }

    public void playEventAnim(int i, int _recoilHitSword = 0)
    {
        // A recoil argument of 0 stores -5, so event 4 always pushes back. The edge bounce passes
        // -10.
        if (_recoilHitSword == 0) {
            recoilHitSword = -5;
        }
        else {
            recoilHitSword = _recoilHitSword;
        }

        anim.SetFloat("eventIndex", i);
        anim.Play("player_events", 0, 0f);
    }

    void InstantiateRunSmoke()
    {
        // Five smoke clones within 0.5 units of the player in x and z, 2 units below it, laid flat
        // by a 90 degree x rotation.
        for (int i = 0; i < 5; i++) {
            float range = 0.5f;
            Vector3 pos = new Vector3(transform.position.x + (UnityEngine.Random.Range(-range, range)),
                                        transform.position.y - 2,
                                        transform.position.z + (UnityEngine.Random.Range(-range, range)));
            GameObject clone = (GameObject)Instantiate(runSmoke, pos, Quaternion.identity);
            clone.transform.eulerAngles = new Vector3(90, 0, 0);
        }
    }

    void putOnFloor(Collider c = null, Vector3 pos = default(Vector3))
    {
        // A zero pos means the current position, so the world origin cannot be passed. Without a
        // collider it casts 100 units down and, on a hit, sets y to the surface top plus offSetY,
        // keeping x and z. With a collider it uses that collider's top and the x and z of pos. A
        // miss leaves the player where it is.
        if (pos == Vector3.zero) {
            pos = transform.position;
        }

        if (c == null) {
            RaycastHit hitInfo;
            bool raycastHit = Physics.Raycast(pos, -Vector3.up, out hitInfo, 100, 8388864);
            if (raycastHit) {
                transform.position = new Vector3(transform.position.x, hitInfo.collider.bounds.center.y + hitInfo.collider.bounds.size.y * 0.5f + offSetY(), transform.position.z);
            }
        }
        else {
            transform.position = new Vector3(pos.x, c.bounds.center.y + c.bounds.size.y * 0.5f + offSetY(), pos.z);
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        // diff is the player's height above standing height on the collider's top, rounded to 2
        // decimals. It is used only outside falls, bow use and grabs.
        if (collision.gameObject.layer == 8 || collision.gameObject.layer == 23) {  //deco & beach

            if (currentState != fallingState && !usingBow() && currentGrab == null) {  //pour pas que speed = 0 et pour pas reset toggleSword pendant le falling forward
                float diff = transform.position.y - (collision.collider.bounds.center.y + collision.collider.bounds.size.y * 0.5f + offSetY());
                float rounded = (float)Math.Round(diff, 2);
                //vérif par devant
                if (rounded < 1f && rounded > -1.5f) {
                    // For a step between -1.5 and 1 with a clear wrap, a forward ray from 0.2
                    // above the feet moves the player up to the collider if it is the first thing
                    // the ray hits. If the player is then still below standing height, it is put
                    // on top.
                    if (!checkOutOfScreenColl()) {
                        RaycastHit hit;
                        Vector3 posToCheck = new Vector3(transform.position.x, transform.position.y - (offSetY() - 0.2f), transform.position.z);

                        bool raycastHit = Physics.Raycast(posToCheck, transform.forward, out hit, Mathf.Infinity, 8388864);

                        if (raycastHit && hit.collider == collision.collider) {
                            transform.position = transform.position + (transform.forward * hit.distance);
                        }

                        float diff2 = transform.position.y - (collision.collider.bounds.center.y + collision.collider.bounds.size.y * 0.5f + offSetY());
                        diff2 = (float)Math.Round(diff2, 2);
                        if (diff2 < 0f) {
                            putOnFloorFlag = true;
                            putOnFloor(collision.collider);
                        }
                    }
                }
                else if (rounded < -1.5f && currentState == actionState && anim.GetFloat("actionIndex") != 0) {
                    // A top more than 1.5 above standing height during a dash (actionIndex not 0)
                    // plays the wall sound. When grounded, dir is reflected on the contact
                    // normal's x and z, so dir (1, 0) against normal (-1, 0) becomes (-1, 0); the
                    // facing follows and the camera shakes.
                    audioSource.clip = wallHitSound;
                    audioSource.Play();
                    if (isGrounded) {
                        dir = Vector2.Reflect(dir, new Vector3(collision.contacts[0].normal.x, collision.contacts[0].normal.z));
                        angle = Mathf.Atan2(dir.x, dir.y);
                        transform.eulerAngles = new Vector3(0, angle * Mathf.Rad2Deg, 0);
                        mainCamera.SendMessage("setQuake", 0.2f);
                    }
                }
            }
            else if (currentState == fallingState && fallingForward && isGrounded) {
                // landing runs before landingFlag is set here, so its heavy-landing check still
                // sees the flag false. The falling branch of movement clears the flag afterwards.
                landing();
                landingFlag = true;
                startAnim = false;
                fallingForwardFlag = false;    //fix bug qui marche pas a la fin du level
            }
        }  
        else if (collision.gameObject.layer == 14 || collision.gameObject.layer == 13) {    //mur global et bordRocher
            // Walls on layers 13 and 14 bounce the player only during an action. A forward fall
            // into them puts the player on the floor.
            if (currentState == actionState) {
                audioSource.clip = wallHitSound;
                audioSource.Play();
                if (isGrounded) {
                    dir = Vector2.Reflect(dir, new Vector3(collision.contacts[0].normal.x, collision.contacts[0].normal.z));
                    angle = Mathf.Atan2(dir.x, dir.y);
                    transform.eulerAngles = new Vector3(0, angle * Mathf.Rad2Deg, 0);
                    mainCamera.SendMessage("setQuake", 0.2f);
                }
            }
            if (fallingForward) {
                putOnFloor();
            }
        }
    }

    void OnCollisionExit(Collision collision)
    {
        if (collision.gameObject.layer == 8 || collision.gameObject.layer == 23) {  //deco & beach
            CaclulateDistToGround();
            // After leaving a floor collider with a gap between 0 and 1.5, except during a hop
            // (actionIndex 0), the player is nudged 0.5 units along its horizontal motion since
            // last frame, or along the facing when still. The nudge happens only if the collider
            // just left lies under the point behind; the player is then put on the floor.
            if (distToGround < 1.5f && distToGround > 0) {    //quand auto roulade sur le bord
                if (currentState == actionState && anim.GetFloat("actionIndex") == 0) {
                    return;
                }

                Vector3 pvAnim = new Vector3(transform.position.x, 0, transform.position.z);
                Vector3 lastPosAnim = new Vector3(lastPos.x, 0, lastPos.z);

                Vector3 impulse = pvAnim - lastPosAnim;
                if (rb.velocity.magnitude == 0) {
                    impulse = transform.forward;
                }
                impulse = impulse.normalized * 0.5f;

                RaycastHit hit;
                bool raycastHit = Physics.Raycast(transform.position - impulse, -Vector3.up, out hit, Mathf.Infinity, 8388864);

                if (raycastHit) {
                    if (hit.collider == collision.collider) {
                        transform.position = transform.position + impulse;
                    }
                }
                putOnFloor();
            }
            else if (distToGround > 1.5f || !isGrounded) {
                // A larger gap, or no ground, starts a hop at speed 35 and records the respawn
                // point from the collider just left.
                dashingSpeed = 35;
                playActionAnim(0);
                initRespawnPos(collision.collider);
            }
        }
    }

    void OnCollisionStay(Collision collision)
    {
        if (collision.gameObject.layer == 8 || collision.gameObject.layer == 23) {  //deco & beach
            // Lands a forward fall while the player stays on a floor collider within 0.5 of its
            // top, covering contacts that began before these conditions held.
            if (currentState == fallingState && fallingForward && isGrounded && distToGround <= 0.5f) {
                landing();
                landingFlag = true;
                startAnim = false;
                fallingForwardFlag = false;    //fix bug qui marche pas a la fin du level
            }
        }
    }

    IEnumerator setPlayerHasCrossedScreenBackToFalse()
    {
        // sceneData.playerHasCrossedScreen stays true for two physics steps after a crossing, then
        // clears.
        yield return new WaitForFixedUpdate();
        yield return new WaitForFixedUpdate();
        sceneData.playerHasCrossedScreen = false;
    }

    void OnTriggerExit(Collider collider)
    {
        // Leaving a layer 29 trigger wraps the player to the other side of the view. Nothing
        // happens without a main camera or during event 3.
        if (collider.gameObject.layer == 29) {
            if (mainCamera == null) {
                return;
            }

            if (currentState == eventState && anim.GetFloat("eventIndex") == 3f) {
                return;
            }

            float heightScreen = Screen.height;
            float widthScreen = Screen.width;

            float verticalHeight = mainCamera.orthographicSize * 2.0f;
            float horizontalHeight = verticalHeight * mainCamera.aspect;

            sceneData.playerHasCrossedScreen = true;
            StartCoroutine(setPlayerHasCrossedScreenBackToFalse());

            Vector3 pos = transform.position;
            Vector3 screenPos = mainCamera.WorldToScreenPoint(transform.position);
            Vector3 screenBoundBR = mainCamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0.0f));

            float xOffSet = PlayerPrefs.GetFloat("xOffSet");
            bool checkToResetShadowPlayer = false;
            // Past width minus xOffSet on the right, x moves back by one camera width; left of
            // xOffSet, it moves forward by one. Above the top, z moves back by twice the camera
            // height.
            if (screenPos.x > widthScreen - xOffSet) {
                pos.x -= horizontalHeight;
            }
            else if (screenPos.x < xOffSet) {
                pos.x += horizontalHeight;
            }

            if (screenPos.y > heightScreen) {
                pos.z -= verticalHeight * 2;
            }
            else if (screenPos.y < 0) {
                //falling forward
                
                checkToResetShadowPlayer = true;

                // Below the bottom, a backward fall adds twice the camera height to z and
                // subtracts one frame of z velocity. A forward fall sets z to 118 beyond the world
                // point of the screen's (width, height) corner.
                if (!fallingForward) {
                    pos.z += verticalHeight * 2;
                    pos.z -= rb.velocity.z * Time.deltaTime;
                }
                else if (fallingForward) {
                    pos.z = screenBoundBR.z + 118;
                }

                // A bottom exit while falling counts only if more than 0.4 s have passed since the
                // previous one, and it puts y at offSetY, standing height over a surface at y 0.
                // The timer is updated on every bottom exit.
                if (currentState == fallingState && (outOfScreenCountTimer - Time.fixedTime) < -0.4f) {
                    outOfScreenCount++;
                    transform.position = new Vector3(transform.position.x, offSetY(), transform.position.z);
                    fallingForwardFlag = false;
                }
                outOfScreenCountTimer = Time.fixedTime;
            }

            // An unchanged pos means no edge was crossed, so no sound, cloth reset or wrap
            // happens.
            if (pos != transform.position) { //on ne fait pas quand il y a pas de transition d'écran
                StartCoroutine(resetCloth());
                audioSource.clip = outOfScreenSounds[UnityEngine.Random.Range(0, outOfScreenSounds.Length)];
                audioSource.Play();

                // The second counted fall respawns the player. The beam gets downIndex if the
                // respawn point is off screen, and a moving platform moves the point onto its
                // current top. Motion and flags are reset, and setHealth with 0 damage and 0 speed
                // plays the damage event facing a point 20 units ahead without changing health.
                if (outOfScreenCount > 1) {
                    Vector2 respPos = mainCamera.WorldToScreenPoint(respawnPos);
                    if (respPos.x > Screen.width || respPos.x < 0 || respPos.y > Screen.height || respPos.y < 0) {
                        lightBeam.SendMessage("downIndex");
                    }

                    if (lastPlatStepped != null && lastPlatStepped.gameObject.tag == "movingPlat") {
                        respawnPos = new Vector3(lastPlatStepped.transform.position.x,
                            lastPlatStepped.bounds.center.y + lastPlatStepped.bounds.size.y * 0.5f + offSetY(),
                            lastPlatStepped.transform.position.z);
                    }
                    transform.position = respawnPos;

                    updateShadowPlayer = true;
                    c.isTrigger = false;
                    playerCam.cullingMask = int.MinValue;

                    speed = 0;
                    rb.velocity = Vector3.zero;
                    gravity = 0;

                    startCoroutineResetCloth();

                    landingFlag = true;
                    fallingForward = false;
                    ghostMaster.SetActive(true);

                    mainCamera.SendMessage("setIntensity", 1f);
                    mainCamera.SendMessage("setQuake", 0.5f);

                    setHealth(0, 0, transform.position + (transform.forward * 20));

                    // Set directly so that code running before the next Update sample sees an
                    // event on the ground.
                    currentState = eventState;
                    lastIsGrounded = true;
                    isGrounded = true;
                }
                else {
                    // A normal wrap keeps y and moves only x and z.
                    mainCamera.SendMessage("setIntensity", 1f);

                    fallingForward = false;

                    ghostMaster.SetActive(true);
                    transform.position = new Vector3(pos.x, transform.position.y, pos.z);

                    // When falling out of the bottom, a ray from the top edge of the camera view
                    // along its forward, on the hole mask, finds where to put the player. The
                    // player is set on that hit at standing height and the landing spot is
                    // cleared.
                    if (currentState == fallingState && checkToResetShadowPlayer) {
                        Vector3 intersectWithScreen = new Vector3(transform.position.x, mainCamera.transform.position.y + verticalHeight * 0.5f, mainCamera.transform.position.z);
                        RaycastHit hit;
                        int layerMask = 8388608;    //hole
                        bool raycastHit = Physics.Raycast(intersectWithScreen, mainCamera.transform.TransformDirection(Vector3.forward), out hit, Mathf.Infinity, layerMask);
                        if (raycastHit) {
                            float posY = transform.position.y;
                            screenLandingPos = Vector3.zero;
                            transform.position = new Vector3(transform.position.x, hit.point.y + offSetY(), hit.point.z);
                        }
                    }
                    checkToResetShadowPlayer = false;

                    // A grab continues across the wrap with the object reattached.
                    if (anim.GetBool("isGrabbing")) {
                        currentGrab.transform.parent = transform;
                    }

                    // A hop (actionIndex 0) that wraps sets hasCrossScreenDashing, which turns
                    // into running once grounded in movement. Other actions turn the dash trail
                    // off.
                    if (currentState == actionState) {
                        if (anim.GetFloat("actionIndex") == 0f) {
                            hasCrossScreenDashing = true;
                        }
                        else {
                            dash_TrailRenderer.enabled = false;
                        }
                    }

                    transform.GetChild(0).SendMessage("damageMaterialBright", 7f);

                    // The first crossing shows the beam parts hidden in Start and plays event 0
                    // facing the beam.
                    if (lightBeam != null && !lightBeam.transform.GetChild(4).GetComponent<MeshRenderer>().enabled) {
                        lightBeam.transform.GetChild(4).GetComponent<MeshRenderer>().enabled = true;
                        lightBeam.transform.GetChild(1).gameObject.SetActive(true);
                        playEventAnim(0);
                        lookAtTarget = lightBeam.transform.position;
                    }
                }
            }
        }
    }

    void OnTriggerEnter(Collider collider)
    {
    }

    void CaclulateDistToGround()
    {
        RaycastHit hit;
        // distToGround is the height above standing on the surface below: y minus (its top plus
        // offSetY), rounded to 4 decimals, so it is 0 when standing on it. A miss sets currentPlat
        // to null but keeps the old distToGround.
        bool raycastHit = Physics.Raycast(transform.position, -Vector3.up, out hit, Mathf.Infinity, 8388864);

        if (raycastHit) {
            currentPlat = hit.collider;
            float diff = transform.position.y - (hit.collider.bounds.center.y + hit.collider.bounds.size.y * 0.5f + offSetY());
            diff = (float)Math.Round(diff, 4);
            distToGround = diff;
        }
        else {
            currentPlat = null;
        }
    }

    bool isTouchingSomething(Vector3 pos = default(Vector3), Vector3 b = default(Vector3))
    {
        // Zero arguments mean the collider's centre and twice its size.
        if (pos == Vector3.zero) {
            pos = c.bounds.center;
        }

        if (b == Vector3.zero) {
            b = c.bounds.size * 2f;    // par defaut the collider bound renvoit la bouding box du collider sans l'etirer totalement aux extremité
        }

        Vector3 size = b;
        Vector3 bounds = new Vector3(pos.x, pos.y, pos.z);  //ray part center to start not from border

        bool[] hasRayHit = { false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false, false };
        Vector3[] v3FrontBotPos = new Vector3[16];

        // creation de 3llx4 points et connexion des points avec un linecast pour tracer une crown bouding box autour du ceper
        for (int i = 0; i < 16; i += 4) {    // crown around the perso to detect obstacles around and orient the dashing if not straight                                         
            // Builds four rings at heights pos.y - size.y plus 0, 0.5, 1 and 1.5 times size.y,
            // each a rectangle of plus or minus size.x by plus or minus size.z, so size acts as a
            // half-extent. For size.y 2 the rings sit at y-2, y-1, y and y+1.
            v3FrontBotPos[i] = new Vector3(bounds.x + size.x, (bounds.y - size.y) + (size.y / 8) * (i), bounds.z - size.z);
            v3FrontBotPos[i + 1] = new Vector3(bounds.x - size.x, (bounds.y - size.y) + (size.y / 8) * (i), bounds.z - size.z);
            v3FrontBotPos[i + 2] = new Vector3(bounds.x - size.x, (bounds.y - size.y) + (size.y / 8) * (i), bounds.z + size.z);
            v3FrontBotPos[i + 3] = new Vector3(bounds.x + size.x, (bounds.y - size.y) + (size.y / 8) * (i), bounds.z + size.z);
        }
        // Layers 13, 14, 18 and 23 are tested, plus 27 while grabbing.
        int playerCollision = (1 << 13) | (1 << 14) | (1 << 18) | (1 << 23);

        int playerCollisionAndGrabbed = (1 << 13) | (1 << 14) | (1 << 18) | (1 << 23) | (1 << 27);
        if (anim.GetBool("isGrabbing")) {
            playerCollision = playerCollisionAndGrabbed;
        }

        for (int i = 0; i < 16; i += 4) {
            hasRayHit[i] = Physics.Linecast(v3FrontBotPos[i], v3FrontBotPos[i + 1], playerCollision);
            hasRayHit[i + 1] = Physics.Linecast(v3FrontBotPos[i + 1], v3FrontBotPos[i + 2], playerCollision);
            hasRayHit[i + 2] = Physics.Linecast(v3FrontBotPos[i + 2], v3FrontBotPos[i + 3], playerCollision);
            hasRayHit[i + 3] = Physics.Linecast(v3FrontBotPos[i + 3], v3FrontBotPos[i], playerCollision);

            if (i > 0) {
                Debug.DrawLine(v3FrontBotPos[i], v3FrontBotPos[i + 1], Color.red);
                Debug.DrawLine(v3FrontBotPos[i + 1], v3FrontBotPos[i + 2], Color.red);
                Debug.DrawLine(v3FrontBotPos[i + 2], v3FrontBotPos[i + 3], Color.red);
                Debug.DrawLine(v3FrontBotPos[i + 3], v3FrontBotPos[i], Color.red);
            }
            else {
                Debug.DrawLine(v3FrontBotPos[i], v3FrontBotPos[i + 1], Color.blue);
                Debug.DrawLine(v3FrontBotPos[i + 1], v3FrontBotPos[i + 2], Color.blue);
                Debug.DrawLine(v3FrontBotPos[i + 2], v3FrontBotPos[i + 3], Color.blue);
                Debug.DrawLine(v3FrontBotPos[i + 3], v3FrontBotPos[i], Color.blue);
            }
        }

        // Four vertical lines run from 4 x size.y above the top ring's corners down to the bottom
        // ring's corners. When not grabbing, the bottom ring's own edges are skipped (beginI 4),
        // and its corners are raised 1.5 for these vertical lines only.
        float temp = size.y * 4;
        int beginI = 0;
        if (!anim.GetBool("isGrabbing")) {
            beginI = 4;
            v3FrontBotPos[0].y += 1.5f; //pour detecter mur quand still car rad < 120 degres diag
            v3FrontBotPos[1].y += 1.5f;
            v3FrontBotPos[2].y += 1.5f;
            v3FrontBotPos[3].y += 1.5f;
        }
        hasRayHit[17] = Physics.Linecast(new Vector3(v3FrontBotPos[12].x, v3FrontBotPos[12].y + temp, v3FrontBotPos[12].z), v3FrontBotPos[0], playerCollision);
        hasRayHit[18] = Physics.Linecast(new Vector3(v3FrontBotPos[13].x, v3FrontBotPos[13].y + temp, v3FrontBotPos[13].z), v3FrontBotPos[1], playerCollision);
        hasRayHit[19] = Physics.Linecast(new Vector3(v3FrontBotPos[14].x, v3FrontBotPos[14].y + temp, v3FrontBotPos[14].z), v3FrontBotPos[2], playerCollision);
        hasRayHit[20] = Physics.Linecast(new Vector3(v3FrontBotPos[15].x, v3FrontBotPos[15].y + temp, v3FrontBotPos[15].z), v3FrontBotPos[3], playerCollision);

        // Any hit from beginI onward returns true.
        for (int i = beginI; i < hasRayHit.Length; i++) {
            if (hasRayHit[i]) {
                return true;
            }
        }
        return false;
    }

    float Map(float from, float to, float from2, float to2, float value)
    {
        // Maps value linearly from [from2, to2] onto [from, to], clamped at both ends; note that
        // the output bounds come first. Map(1, 0.8, 1, 2, 1.5) is 0.9. When from2 equals to2, the
        // first two tests cover every value, so the division is never reached.
        if (value <= from2) {
            return from;
        }
        else if (value >= to2) {
            return to;
        }
        else {
            return (to - from) * ((value - from2) / (to2 - from2)) + from;
        }
    }

    void playDeadAnimation()
    {
        StartCoroutine(waitEndOfDamage());
    }

    IEnumerator waitEndOfDamage()
    {
        // Waits 0.2 s, or 0.4 s if the damage event is playing after the first 0.1 s, then plays
        // dying. Update stops its handlers in that state, but FixedUpdate still turns speed into
        // velocity, so the body keeps sliding while speed decays by 0.95 per frame.
        yield return new WaitForSeconds(0.1f);
        if (currentState == eventState && anim.GetFloat("eventIndex") == 1f) {
            yield return new WaitForSeconds(0.2f);
        }
        yield return new WaitForSeconds(0.1f);
        anim.Play("player_dying");
        playerCam.cullingMask = int.MinValue;

        while (speed != 0) {
            speed *= 0.95f;
            yield return null;
        }
    }

    void endLevel_reached()
    {
        // Faces the beam at the player's own height, plays the end state and zeroes speed. Update
        // then moves the player toward the beam while that state lasts.
        Vector3 beam = lightBeam.transform.position;
        Vector3 lookAt = new Vector3(beam.x, transform.position.y, beam.z);
        transform.LookAt(lookAt);
        anim.Play("player_end");
        endOfLevelReached = true;
        speed = 0;
        mainCamera.SendMessage("playEndLevelSound");
    }

    void stopPlayer()
    {
        // Also sets endOfLevelReached, so the handlers stop while idle plays. The end-of-level
        // branch of Update acts only in the end and leaving states.
        rb.velocity = Vector3.zero;
        speed = 0;
        anim.SetInteger("state", 0);
        anim.Play("player_idle");
        endOfLevelReached = true;
    }

    void fadeToWhite()
    {
        // Sends the fade setup to the main camera's third child. Update schedules this 2 s after
        // the leaving state begins.
        Transform screenFade = mainCamera.transform.GetChild(2);
        screenFade.SendMessage("setSpriteTo", "white");
        screenFade.SendMessage("fadeTo", 255f);
        screenFade.SendMessage("setSpeed", 0.25f);
    }

    void switchActiveSword(bool b)
    {
        // true shows the hand sword only when hasSword is set; every other call shows the back
        // sword.
        if (b && hasSword) {
            handSword.SetActive(true);
            backSword.SetActive(false);
        }
        else {
            handSword.SetActive(false);
            backSword.SetActive(true);
        }
    }
    void switchActiveBow(bool b)
    {
        // The back bow is shown only when hasBow is set.
        if (b && hasBow) {
            handBow.SetActive(true);
            backBow.SetActive(false);
        }
        else {
            handBow.SetActive(false);
            if (hasBow) {
                backBow.SetActive(true);
            }
        }
    }
    void landing()
    {
        // A heavy landing needs gravity above 5 and no landing flag: event 2 stops the player and
        // the smoke emitter gets gravity as its intensity. At +2 per step in a backward fall, that
        // is reached after 3 steps. The rest restores collisions, the camera mask and ghostMaster,
        // clears the x direction and the landing spot, resumes the shadow after 0.1 s and snaps
        // the player to the floor.
        if (!landingFlag && gravity > 5) {
            playEventAnim(2);       //camera bouge et avance, action si trop gravity
            if (gravity != 0) {
                smokeEmitter.SendMessage("SetIntensity", gravity);
            }
            gravity = 0;
        }

        c.isTrigger = false;
        playerCam.cullingMask = int.MinValue;
        fallingForward = false;
        ghostMaster.SetActive(true);
        dir.x = 0;
        landingFlag = false;

        screenLandingPos = Vector3.zero;

        Invoke("setUpdateShadow", 0.1f);

        putOnFloor();
    }

    void setUpdateShadow()
    {
        updateShadowPlayer = true;
    }

    public void setHealth(int damageValue, int _damageSpeed, Vector3 attackerPos = default(Vector3))
    {
        // Ignored while the damage event is already playing, so hits do not stack. A nonzero
        // attackerPos turns the player toward it at its own height and stores that facing for the
        // event. Any grab is dropped, the state is forced to event 1, and the health message is
        // sent only for nonzero damage.
        if (currentState == eventState && anim.GetFloat("eventIndex") == 1f) {
            return;
        }

        if (attackerPos != Vector3.zero) {
            attackerPos.y = transform.position.y;
            transform.LookAt(attackerPos);
            damageRotationEulerAngles = transform.eulerAngles;
        }
        damageSpeed = _damageSpeed;
        
        if (currentGrab != null) {
            dropGrabbedObject();
        }
        anim.SetBool("isGrabbing", false);
        currentState = eventState;
        playEventAnim(1);

        if (damageValue != 0) {
            hb.SendMessage("setHealth", damageValue);
        }
    }

    float offSetY()
    {
        // Distance from the bottom of collider c to the transform's pivot; adding it to a surface
        // top gives the pivot height for standing there.
        return transform.position.y - c.bounds.center.y + c.bounds.size.y * 0.5f;
    }

    bool usingBow()
    {
        if (currentState == bendingBowState || currentState == bowBendedState || currentState == firingBowState) {
            return true;
        }
        return false;
    }

    bool checkOutOfScreenColl(Vector3 _currentPos = default(Vector3), Vector3 box = default(Vector3))
    {
        // Returns true only when the position is within 200 pixels of a screen edge (plus xOffSet
        // at the sides) and the place a wrap would move it to is blocked. Zero arguments mean the
        // player's position and a fixed default box.
        if (_currentPos == Vector3.zero) {
            _currentPos = transform.position;
        }

        if (box == Vector3.zero) {
            box = new Vector3(1.0f, 2.7593915f, 1.0f);
        }

        Vector3 currentPos = _currentPos;
        Vector2 charPos = Camera.main.WorldToScreenPoint(_currentPos);
        float xOffSet = PlayerPrefs.GetFloat("xOffSet");
        if (charPos.x < 200 + xOffSet || charPos.x > Screen.width - (200 + xOffSet) || charPos.y < 200 || charPos.y > Screen.height - 200) {
            // The probe steps one box width along x, or two box depths along z, in the direction
            // of dir, with x checked first.
            if (anim.GetBool("isGrabbing")) {
                if (dir.x > 0) {
                    _currentPos.x += box.x;
                }
                else if (dir.x < 0) {
                    _currentPos.x -= box.x;
                }
                else if (dir.y < 0) {
                    _currentPos.z -= box.z * 2;
                }
                else if (dir.y > 0) {
                    _currentPos.z += box.z * 2;
                }
            }
            else {
                if (dir.x > 0) {
                    _currentPos.x += box.x;
                }
                else if (dir.x < 0) {
                    _currentPos.x -= box.x;
                }
                else if (dir.y < 0) {
                    _currentPos.z -= box.z * 2;
                }
                else if (dir.y > 0) {
                    _currentPos.z += box.z * 2;
                }
            }

            Vector3 posIfTrigger = mainCamera.WorldToScreenPoint(_currentPos);

            //Screen size of the display being played on (not necessarily the full target display)
            float heightScreen = Screen.height;
            float widthScreen = Screen.width;

            // Camera width in world units and twice the camera height, matching the offsets
            // OnTriggerExit uses to wrap the player.
            float verticalHeight = Camera.main.orthographicSize * 2.0f;
            float horizontalHeight = verticalHeight * mainCamera.aspect;

            verticalHeight = verticalHeight * 2;

            box.z *= 0.99f; //pour que ça ne mette pas à -z le cube dans certains cas

            // If the stepped probe is within 10 pixels of an edge, isTouchingSomething tests the
            // unstepped position shifted to the opposite side with box. Any other case returns
            // false.
            if (posIfTrigger.x > widthScreen - (10 + xOffSet)) {
                Vector3 temp = new Vector3(currentPos.x - horizontalHeight, currentPos.y, currentPos.z); //horizontal
                if (isTouchingSomething(temp, box)) {
                    return true;
                }
            }
            else if (posIfTrigger.x < 10 + xOffSet) {
                Vector3 temp = new Vector3(currentPos.x + horizontalHeight, currentPos.y, currentPos.z);
                if (isTouchingSomething(temp, box)) {
                    return true;
                }
            }
            else if (posIfTrigger.y > heightScreen - 10) {
                Vector3 temp = new Vector3(currentPos.x, currentPos.y, currentPos.z - verticalHeight); //vertical
                if (isTouchingSomething(temp, box)) {
                    return true;
                }
            }
            else if (posIfTrigger.y < 10) {
                Vector3 temp = new Vector3(currentPos.x, currentPos.y, currentPos.z + verticalHeight);
                if (isTouchingSomething(temp, box)) {
                    return true;
                }
            }
            return false;
        }
        return false;
    }
        
}
