/*
 * Drives a boss that tracks the player, attacks at close range, dashes in from afar and reacts to
 * sword hits. FixedUpdate switches between state 0 and state 1. In state 0 the eye and body turn
 * toward the player while looking is set. State 1 starts a dash coroutine that sets state 0 again
 * when it finishes. Sword hits clear looking and set damageSpeed, which the push coroutine uses to
 * slide the boss.
 */
using UnityEngine;
using System.Collections;

public class Level6_Boss_script : MonoBehaviour {

	Transform eye;
	Animator animator;
	bool looking;
	public AudioClip[] sounds;
	int damageSoundIndex=0;
	int attackSound=2;
	AudioSource audioSource;
	/// <summary>
	/// Nonzero while a push is running; OnTriggerEnter checks it so that it does not start a second
	/// push.
	/// </summary>
	float damageSpeed;
	int frontAttackCount=0;
	int frontTimerAttack=0;
	int state=0;
	bool dashingTowardFlag = false;
	float distance;
	/// <summary>
	/// Hash of the attack state, compared with currentState, which holds the animator state from
	/// the previous fixed step.
	/// </summary>
	int attackingState;
	int currentState;

	// Use this for initialization
	void Start () {
		eye = transform.GetChild(0).GetChild(0).GetChild(2).GetChild(0).GetChild(2).GetChild(0);
		animator = GetComponent<Animator>();
		looking = true;
		audioSource = GetComponent<AudioSource>();
		attackingState=Animator.StringToHash("BaseLayer.boss_attack");
		
	}
	
	void FixedUpdate () {
		if (!sceneData.playerDead && !sceneData.playerIsFalling) {
			if (state == 0) {
				if (looking) {
					Vector3 target = sceneData.playerPos;
					target.y+=10;
					distance = Vector3.Distance (transform.position, new Vector3 (target.x, transform.position.y, target.z));
					Vector3 targetDir = new Vector3 (target.x, transform.position.y, target.z) - transform.position;
					float angle = Vector3.Angle (targetDir, transform.forward);
					eye.transform.LookAt (target);
					if (distance < 20f) {
						frontTimerAttack++;
					} else if (distance > 40f && state != 1) {
						state = 1;
					}
					
					if (angle < 40) {
						if (frontTimerAttack >= 70) {
							frontAttackCount = 0;
							animator.Play ("boss_attack");
							looking = false;
							frontTimerAttack = 0;
						}
					} else if (angle > 40) {		
						Vector3 targetDir2 = new Vector3 (target.x, transform.position.y, target.z) - transform.position;
						Quaternion targetRot = Quaternion.LookRotation (targetDir2);
						// The turn rate falls from 0.5 next to the player to 0.05 at 50 units. At
						// distance 20 and angle 45, with a 0.02 step, the lerp factor is
						// 0.32*10*0.02=0.064.
						float slerp = Map (0.5f, 0.05f, 0f, 50f, distance);
						transform.rotation = Quaternion.Lerp (transform.rotation, targetRot, slerp * (angle - 35) * Time.deltaTime);
					}

				}
			} else if (state == 1) {

				// Waits until the attack animation is no longer playing before dashing.
				if (!dashingTowardFlag && currentState!=attackingState) {
					StartCoroutine (dashingTowardsPlayer ());
					dashingTowardFlag = true;
				}
			}
			currentState = animator.GetCurrentAnimatorStateInfo (0).fullPathHash;
		}
	}

	IEnumerator dashingTowardsPlayer(){
		eye.transform.localEulerAngles=new Vector3(0,0,0);
		Vector3 targetPos=sceneData.playerPos;
		targetPos.y=transform.position.y;
		transform.LookAt(targetPos);
		Vector3 dir=(targetPos-transform.position).normalized;
		float speed=0f;
		animator.Play("boss_dashing");
		// Heads for where the player stood when the dash began, speeding up by 0.02 per frame to
		// about 1.5.
		while (Vector3.Distance(transform.position,targetPos)>20){
			if (speed<1.5) speed+=0.02f;
			transform.position+=dir*speed;
			yield return null;
		}
		animator.Play("boss_attack");
		while (speed>0.1){
			transform.position+=dir*speed;
			speed-=0.04f;
			yield return null;
		}
		state = 0;
		dashingTowardFlag=false;
	}
	
	IEnumerator push(){
		while (Mathf.Abs(damageSpeed)>0.2f){
			transform.Translate(Vector3.forward*damageSpeed);
			// Eases 10% toward zero per frame, so 2.5 stops after about 24 frames and -0.5 after
			// 9.
			damageSpeed=Mathf.Lerp(damageSpeed,0,0.1f);
			yield return null;
		}
		damageSpeed=0;
	}
	
	void OnTriggerEnter(Collider coll){
		if (coll.gameObject.name=="sword"){
			Vector3 target = sceneData.playerPos;
			target.y+=10;
			Vector3 targetDir = target - transform.position;
			float angle = Vector3.Angle (targetDir, transform.forward);
			frontTimerAttack=0;
			// A push still running carries on with the new speed.
			bool pushing = damageSpeed != 0;
			// Over 90 degrees means the player is behind, so the boss turns away from the sword
			// and slides forward.
			if (angle>90){
				LookAwayFrom(coll.transform.position);
				animator.Play("boss_damage");
				looking = false;
				damageSpeed=2.5f;
				if (!pushing) StartCoroutine(push());
			} else {
				frontAttackCount++;
				// Every third front hit triggers an attack; the others block and slide the boss
				// backward.
				if (frontAttackCount==3) {
					frontAttackCount=0;
					animator.Play("boss_attack");
					looking = false;
				} else {
					damageSpeed=-0.5f;
					animator.Play("boss_protect",0,0);
					Vector3 lookAt=target;
					lookAt.y=transform.position.y;
					transform.LookAt(lookAt);
					if (!pushing) StartCoroutine(push());
				}
			}
		}
	}

	void LookAwayFrom(Vector3 point){
		point.y = transform.position.y;
		// Mirrors the point through the boss: with the boss at the origin, a sword at (3,0,4)
		// gives (-3,0,-4).
		point = transform.position*2 - point;
		transform.LookAt(point);
	}

	public void setLookingTrue(){
		looking = true;	
	}

	public void playDamageSound(){
		if (damageSoundIndex<1){
			damageSoundIndex++;
		}
		else{
			damageSoundIndex=0;
		}
		audioSource.clip = sounds[damageSoundIndex];
		audioSource.Play();
	}
	
	public void playAttackSound(){
		// Cycles clips 3, 4, 2, 3 and so on, so sounds needs at least five entries.
		if (attackSound<4){
			attackSound++;
		}
		else{
			attackSound=2;
		}
		audioSource.clip = sounds[attackSound];
		audioSource.Play();
	}
	
	float Map(float from, float to, float from2, float to2, float value){
		if(value <= from2){
			return from;
		}
		else if(value >= to2){
			return to;
		}
		else{
			return (to - from) * ((value - from2) / (to2 - from2)) + from;
		}
	}
}
