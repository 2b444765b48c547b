/*
 * Drives a boss from its Animator state: each Update reads the current state hash and branches,
 * turning toward the player, tracking with the face, attacking, dashing or searching. stateFight
 * counts finished damage states and escalates the fight from searching, to turning back and melee,
 * to dashing, to a timed second attack. dashingTowardsPlayer and stopDashingCoroutine share
 * coroutineIsRunning and dashingSpeed. Public methods play sounds, fire the projectile ring and
 * message the main camera.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Boss_script : MonoBehaviour
{

    public AudioClip[] sounds;
    AudioSource audioSource;

    Transform face;
    TrailRenderer feetTrailRenderer;
    Vector3 faceStartPosition;
    Quaternion faceStartRotation;
    Animator animator;

    GameObject exclamationMark;

    int currentState;
    int lastState;
    int idleState;
    int searchingState;
    int protectState;
    int damageState;
    int attackState;
    int dashingState;
    int turnbackState;

    int searchingTimer;

    int frontAttackTimer;

    Transform projectilesFather;

    int stateFight;

    /// <summary>
    /// Horizontal angle in degrees, 0 to 180, between forward and the player; OnTriggerEnter reads
    /// it too.
    /// </summary>
    float angle;

    float dashingSpeed;

    Quaternion damageRotation;

    bool coroutineIsRunning;

    IEnumerator dashingTowardsCoroutine;
    

    // Use this for initialization
    void Start()
    {
        // Fixed child-index paths into the model, so reordering the prefab hierarchy breaks both
        // lookups.
        face = transform.GetChild(0).GetChild(1).GetChild(0).GetChild(0).GetChild(0).GetChild(2).GetChild(0);
        feetTrailRenderer = transform.GetChild(0).GetChild(1).GetChild(1).GetChild(0).GetChild(0).GetChild(0).GetComponent<TrailRenderer>();

        faceStartPosition = face.localPosition;
        faceStartRotation = face.localRotation;

        animator = GetComponent<Animator>();

        audioSource = GetComponent<AudioSource>();

        exclamationMark = transform.GetChild(1).gameObject;
        exclamationMark.SetActive(false);

        // These must match the state names in the Animator's BaseLayer, because they are compared
        // with fullPathHash.
        idleState = Animator.StringToHash("BaseLayer.boss_idle");
        searchingState = Animator.StringToHash("BaseLayer.boss_searching");
        protectState = Animator.StringToHash("BaseLayer.boss_protect");
        damageState = Animator.StringToHash("BaseLayer.boss_damage");
        attackState = Animator.StringToHash("BaseLayer.boss_attack");
        dashingState = Animator.StringToHash("BaseLayer.boss_dashing");
        turnbackState = Animator.StringToHash("BaseLayer.boss_turningBack");

        projectilesFather = GameObject.Find("Boss_projectiles").transform;

        int number = projectilesFather.childCount;

        for (int i = 0; i < number; i++)
        {

            // With no children the loop never runs.
            float angle = 360f / number;
             // Spreads the projectiles evenly by yaw: with 8 children the angle is 45, giving 0,
             // 45 and so on up to 315 degrees.
             projectilesFather.GetChild(i).transform.eulerAngles = new Vector3(0, angle * i, 0);


            projectilesFather.GetChild(i).gameObject.SetActive(false);
        }

    }

    // Update is called once per frame
    void Update()
    {

        currentState = animator.GetCurrentAnimatorStateInfo(0).fullPathHash;

        // Flattened to the boss's height, so angle and distance are horizontal only.
        Vector3 playerPos = new Vector3(sceneData.playerPos.x, transform.position.y, sceneData.playerPos.z);

        Vector3 dir = new Vector3(playerPos.x, transform.position.y, playerPos.z) - transform.position;
        angle = Vector3.Angle(dir, transform.forward);

        Vector3 targetPos = new Vector3(playerPos.x, transform.position.y, playerPos.z) - transform.position;
        Quaternion targetRotation = Quaternion.LookRotation(targetPos);
        float distancePlayer = Vector3.Distance(transform.position, playerPos);



        if (currentState == idleState)
        {

            // While this flag is set, the branch runs on every idle frame. The return skips the
            // lastState update at the end of Update.
            if (sceneData.playerHasCrossedScreen)
            {

                if (stateFight == 0)
                {
                    searching();
                }else if(stateFight == 1)
                {
                    StartCoroutine(turnBack());
                }

                return;
            }
            else if (angle > 35)
            {

                // The body turns only outside a 35 degree cone. Beyond 50 degrees the attack
                // countdown restarts.
                transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, 2.9f * Time.deltaTime);

                if (angle > 50)
                {
                    frontAttackTimer = 0;
                }
            }
            else {

                // Inside the cone only the face follows the player. frontAttackTimer counts
                // frames, so the delays below depend on frame rate.
                face.rotation = Quaternion.Lerp(face.rotation, targetRotation, 4.0f * Time.deltaTime);

                frontAttackTimer++;

                if(stateFight == 1)
                {
                   
                    // After 81 frames in front, melee fires only within 20 units. Otherwise the
                    // timer keeps counting and fires once the player comes close.
                    if (frontAttackTimer > 80)
                    {

                        if (distancePlayer < 20)
                        {
                            animator.Play("boss_attack", 0, 0f);
                            frontAttackTimer = 0;
                        }

                    }

                }else if (stateFight == 2){

                    if (frontAttackTimer > 80)
                    {

                        if (distancePlayer < 20)
                        {
                            animator.Play("boss_attack", 0, 0f);
                            frontAttackTimer = 0;
                        }

                    }
                    else if(distancePlayer > 20 && !coroutineIsRunning)
                    {
                        dashingTowardsCoroutine = dashingTowardsPlayer();
                        StartCoroutine(dashingTowardsCoroutine);
                        frontAttackTimer = 0;
                    }
                }
                else if(stateFight == 3)
                {
                    // Stage 3 plays the second attack every 221 frames regardless of distance.
                    if (frontAttackTimer > 220)
                    {
                        animator.Play("boss_attack2", 0, 0f);
                        frontAttackTimer = 0;
                    }
                }

            }
        }
        else if (currentState == protectState)
        {
            //Reset face
            resetFace();

            transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, 1.9f * Time.deltaTime);
        }
        else if (currentState == searchingState)
        {
            // Searching ends once the player is within 50 degrees. From stage 3 on, it also ends
            // 200 frames after searchingTimer or when xButton is pressed.
            if (angle < 50)
            {
                animator.Play("boss_idle");
            }


            if (stateFight > 2)
            {
                if (angle < 50f || Time.frameCount - searchingTimer > 200f || UnityEngine.Input.GetButtonDown("xButton"))
                {
                    animator.Play("boss_idle");
                }
            }
        }
        else if (currentState == damageState)
        {

            // Holds the rotation captured when the hit landed, so the boss does not turn during
            // the damage animation.
            transform.rotation = damageRotation;
            resetFace();


        }
        else if (currentState == attackState)
        {
            if (sceneData.playerHasCrossedScreen)
            {
                stopDashingCoroutine();
            }

            resetFace();

        }
        else if (currentState == dashingState)
        {

            if (sceneData.playerHasCrossedScreen)
            {
                stopDashingCoroutine();   
            }

            resetFace();
        }

        if (lastState != searchingState && currentState == searchingState) 
        {

        }else if(currentState != damageState && lastState == damageState)
        {
            stateFight = stateFight + 1;
        }


        lastState = currentState;
    }


    void stopDashingCoroutine()
    {
        feetTrailRenderer.enabled = false;
        animator.SetBool("dashing", false);


        searchingTimer = Time.frameCount;

        // Leftover speed coasts down in lerpDashingSpeed. From 1 at 0.02 per frame, that takes
        // about 40 frames. Only the first call after a dash starts it.
        if (coroutineIsRunning && dashingSpeed > 0.2f)
        {
            //burn rubber
            StartCoroutine(lerpDashingSpeed());
        }
        // Cleared here because a stopped dashingTowardsPlayer never reaches its own reset.
        coroutineIsRunning = false;


        if (dashingTowardsCoroutine != null)
        {
            StopCoroutine(dashingTowardsCoroutine);
        }
    }
    

    IEnumerator lerpDashingSpeed()
    {
        while (dashingSpeed > 0.2f)
        {
            transform.position = transform.position + transform.forward * dashingSpeed;
            dashingSpeed -= 0.02f;
            yield return null;
        }
    }
    

    void resetFace() {
		face.localPosition = faceStartPosition;
		face.localRotation = faceStartRotation;
    }

    void searching() {
        playSearchingSound();
		animator.Play("boss_searching");
        searchingTimer = Time.frameCount;

	}

    public void playDamageSound() {

		audioSource.pitch = 1;

        // Random.Range with ints excludes the upper bound. Damage picks index 0 or 1, attack 2 to
        // 4, protect 6 to 9, and searching uses 10, so sounds needs at least 11 clips.
        audioSource.clip = sounds[Random.Range(0,2)];
        audioSource.Play();

	}

    public void playAttackSound() {
		audioSource.pitch = 1;

        audioSource.clip = sounds[Random.Range(2,5)];
        audioSource.Play();
	}

    public void playProtectSound() {

		
        audioSource.clip = sounds[Random.Range(6,10)];
		audioSource.pitch = 0.5000175f;
        audioSource.Play();
    }

    void playSearchingSound() {
		
        audioSource.clip = sounds[10];
        audioSource.pitch = 0.5000175f;
        audioSource.Play();

    }
    
    private IEnumerator turnBack() {

        Vector3 targetPos = new Vector3(sceneData.playerPos.x, transform.position.y, sceneData.playerPos.z) - transform.position;
        Quaternion targetRotation = Quaternion.LookRotation(targetPos);
        float speed = 2.2f;

        if ((targetRotation.y > transform.rotation.y))
        {
            //Change direction
            animator.Play("boss_turningBack", 0, 0f);
        }else
        {
            //Same direction of the face
            animator.Play("boss_turningBack", 0, 0f);
        }

        // Steps start at 2.2 degrees and shrink 0.01 per frame. About 210 frames cover up to
        // roughly 242 degrees, enough for any turn.
        while (speed > 0.1f)
        {
            transform.rotation = Quaternion.RotateTowards(transform.rotation, targetRotation, speed);

            speed -= 0.01f;
            yield return null;
        }

        searching();
        searchingTimer = Time.frameCount;
        
    }

    IEnumerator dashingTowardsPlayer()
    {
        coroutineIsRunning = true;


        // The target is the player's position when the dash starts, so the boss charges at a fixed
        // point.
        Vector3 targetPos = new Vector3(sceneData.playerPos.x, transform.position.y, sceneData.playerPos.z);
        animator.SetBool("dashing", true);
        transform.LookAt(targetPos);
        Vector3 dir = (targetPos - transform.position).normalized;

        dashingSpeed = 0;
        float startDistance = Vector3.Distance(transform.position, targetPos);
        float distanceLeft = Vector3.Distance(transform.position, targetPos);
        feetTrailRenderer.enabled = true;

        // Speed grows 0.015 per frame to about 1 until 90 percent of the start distance is
        // covered. From 30 units away, the run ends within 3 units.
        while (distanceLeft / startDistance > 0.1f)
        {

            if (dashingSpeed < 1)
            {
                dashingSpeed += 0.015f;
            }

            transform.position = transform.position + dir * dashingSpeed;
            distanceLeft = Vector3.Distance(transform.position, targetPos);
            yield return null;
        }

        animator.Play("boss_attack", 0, 0f);
        animator.SetBool("dashing", false);

        // Braking from about 1 at 0.04 per frame takes about 20 frames and adds roughly 12 units,
        // so the boss can pass the target point.
        while (dashingSpeed > 0.2f)
        {
            transform.position = transform.position + dir * dashingSpeed;
            dashingSpeed -= 0.04f;
            yield return null;
        }


        yield return new WaitForSeconds(1f);
        feetTrailRenderer.enabled = false;
        coroutineIsRunning = false;
    }


    public void shootProjectiles()
	{

        projectilesFather.transform.position = new Vector3(transform.position.x, projectilesFather.position.y, transform.position.z);

        int number = projectilesFather.childCount;

        // Child 0 stands for all of them, so the holder needs at least one child. The first volley
        // activates them on layer 20, where OnEnable starts their flight. Later volleys restart
        // it.
        if(!projectilesFather.GetChild(0).gameObject.activeInHierarchy)
        {
            for (int i = 0; i < number; i++)
            {
                projectilesFather.GetChild(i).gameObject.layer = 20;
                projectilesFather.GetChild(i).gameObject.SetActive(true);
            }
        }else
        {
            for (int i = 0; i < number; i++)
            {
                projectilesFather.GetChild(i).GetComponent<Boss_projectilePrefab_script>().restartCoroutine();
            }
        }

        

	}

    public void shakeCamera(float f)
    {

		// The main camera needs a component with a setQuake method. bloomIntensity likewise needs
		// setIntensity.
		Camera.main.SendMessage("setQuake", f);
	}

    public void bloomIntensity(float f){
		
		Camera.main.SendMessage("setIntensity", f);
	}

    void OnTriggerEnter(Collider coll)
    {
        if (coll.gameObject.name == "sword")
        {

            // A sword hit within 140 degrees of forward is blocked. Only from behind does it play
            // damage, which does not restart while already playing.
            if (angle < 140.0f)
            {
                animator.Play("boss_protect", 0, 0f);
            }
            else if (currentState != damageState)
            {
                animator.Play("boss_damage", 0, 0f);
                damageRotation = transform.rotation;
            }
        }

    }

    bool attackFlag = false;
    void OnCollisionEnter(Collision coll)
    {
        if (coll.gameObject.name == "Player")
        {
            // Contact deals -5 and -10 from the boss position. Contact while searching sends the
            // boss back to idle.
            coll.gameObject.GetComponent<player_move_script>().setHealth(-5, -10, transform.position);
            attackFlag = true;
            StartCoroutine(resetAttackFlag());
            if(currentState == searchingState)
            {
                animator.Play("boss_idle", 0, 0f);
            }
        }
    }

    IEnumerator resetAttackFlag()
    {
        yield return new WaitForSeconds(0.7f);
        attackFlag = false;
    }
    
}
