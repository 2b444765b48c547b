/*
 * Sinks each child plank 6.4 units at Start and raises them all once the player, after first
 * moving, comes within 35 units. waitPlayerToMove keeps wait true until the player's Rigidbody has
 * horizontal velocity. FixedUpdate fires once: it plays the player's event animation, aims
 * player_move_script's lookAtTarget here, shakes the camera and starts moveUpPlanks. moveUpPlanks
 * starts moveOnePlank for each child in turn, then removes this component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class fencesDistanceTriggered_Script : MonoBehaviour {
	Transform player;
	Transform[] planks;

	bool triggered;
	bool wait;

	// Use this for initialization
	void Start () {
		planks = new Transform[transform.childCount];

		player = GameObject.Find("Player").transform;

		for (int i = 0, j = transform.childCount; i < j; i ++) {
			planks[i] = transform.GetChild(i);
			planks[i].position = new Vector3(planks[i].position.x, planks[i].position.y - 6.4f, planks[i].position.z);
		}

		// Started by name, so the coroutine name must match the method.
		StartCoroutine("waitPlayerToMove");
	}

	void FixedUpdate () {
		if(!wait){
			// While the first plank's child is on layer 16, the fence stays down.
			if(planks[0].GetChild(0).gameObject.layer == 16){
				return;
			}

			float dist = Vector3.Distance(transform.position, player.position);

			if(dist < 35 && triggered == false){
				player.GetChild(0).GetComponent<Animator>().SetFloat("eventIndex",0);
				player.GetChild(0).GetComponent<Animator>().Play("player_events");

				player.GetComponent<player_move_script>().lookAtTarget = transform.position;

				StartCoroutine("moveUpPlanks");
				triggered = true;

				Camera.main.SendMessage("setQuake", 2f);
				Camera.main.SendMessage("setIntensity", 1f);
			}
		}
	}

	IEnumerator moveUpPlanks () {
		int index = 0;
		while(index < transform.childCount){
			StartCoroutine("moveOnePlank", index);
			index++;
			// WaitForSeconds resumes no earlier than the next frame, so planks start at most one
			// per frame.
			yield return new WaitForSeconds(0.005f);
		}

		yield return new WaitForSeconds(0.1f);
		// At a low frame rate the last plank can still be rising; destroying this would stop it.
		while(planks[planks.Length - 1].position.y < 0.69f) yield return null;

		Destroy(GetComponent<fencesDistanceTriggered_Script>());
	}

	IEnumerator waitPlayerToMove () {
		// Only X and Z velocity count, so falling or jumping in place does not end the wait.
		Vector2 playerSpeed = new Vector2(player.GetComponent<Rigidbody>().velocity.x, player.GetComponent<Rigidbody>().velocity.z);

		while(playerSpeed.magnitude == 0){
			wait = true;
			playerSpeed = new Vector2(player.GetComponent<Rigidbody>().velocity.x, player.GetComponent<Rigidbody>().velocity.z);

			yield return null;
		}

		wait = false;
	}

	IEnumerator moveOnePlank (int i) {
		float targetPosY = 0.69f;
		
		while(planks[i].position.y < targetPosY - 0.1f){
			// Each frame halves the gap to 0.69. A plank starting 6.4 below is within 0.1 after
			// about 6 frames and then snaps into place.
			planks[i].position = Vector3.Lerp(planks[i].position, new Vector3(planks[i].position.x, targetPosY, planks[i].position.z), 0.5f);
			yield return null;
		}

		planks[i].position = new Vector3(planks[i].position.x, targetPosY, planks[i].position.z);

		// Only planks 0, 11, 23, 35 and 47 play a sound, and each needs an AudioSource on its
		// first child.
		if(i == 0 | i == 11 | i == 23 | i == 35 | i == 47){
			planks[i].GetChild(0).gameObject.GetComponent<AudioSource>().Play();
		}
	}
}
