/*
 * Plays three child particle systems for half a second, scaled by intensity. Intensity is set by
 * SetIntensity or fixed at 100 by emitCubeSmokes. Each burst also sends playImpact to child 3 and
 * setQuake to the Main Camera.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class landingSmoke_script : MonoBehaviour {
	float intensity;
	GameObject mainCamera;

	ParticleSystem[] smokesEmitters = new ParticleSystem[3];

	// Use this for initialization
	void Start () {
		for (int i = 0; i < smokesEmitters.Length; i++) {
			smokesEmitters[i] = transform.GetChild(i).GetComponent<ParticleSystem>();
		}
		mainCamera = GameObject.Find("Main Camera");
	}
	
	IEnumerator emitSmoke () {
		for (int i = 0; i < smokesEmitters.Length; i++) {
			// At intensity 100, each size is about 2.31, the impact is (int)80 and the quake is
			// 0.5; both messages are sent once per emitter, so three times.
			smokesEmitters[i].startSize = intensity*0.023076924f;
			smokesEmitters[i].Play();
			transform.GetChild(3).SendMessage("playImpact",(int)(intensity*0.8f));
			mainCamera.SendMessage("setQuake",intensity*0.005f);
		}

		yield return new WaitForSeconds(0.5f);

		for (int i = 0; i < smokesEmitters.Length; i++) {
			smokesEmitters[i].Stop();
		}
	}

	void emitSmokes () {
		StartCoroutine(emitSmoke());
	}

	void emitCubeSmokes (Transform t) {
		Vector3 temp = t.position;
		intensity = 100f;
		// The cube variant moves the emitter to the target's X and Z at a fixed height of 0.8.
		temp.y = 0.8f;
		transform.position = temp;
		StartCoroutine(emitSmoke());
	}

	void SetIntensity (float f) {
		intensity = f;
	}
}
