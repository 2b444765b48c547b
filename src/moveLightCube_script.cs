/*
 * Keeps a light beam over a target's x and z every frame at its own height, scrolling its texture
 * and fading in its tint alpha and child light. goToTransform switches target, resets alpha to 0
 * so the beam fades back in, and plays an impact and a random clip. downIndex returns to the
 * previous target. turnOffLight and endLevel fade lights with coroutines, and endLevel also halts
 * Update through stop.
 */
using UnityEngine;
using System.Collections;

public class moveLightCube_script : MonoBehaviour {
	Transform player;
	public Transform currentTarget;
	Transform lastTarget;
	Renderer r;
	Light childLight;
	Light endLight;
	float startIntensity;
	public AudioClip[] lightReached;
	GameObject impact;
	AudioSource audioSource;
	void Awake () {
		r = transform.GetChild(4).GetComponent<Renderer>();
		player = GameObject.Find("Player").transform;
		audioSource = GetComponent<AudioSource>();
		endLight = transform.GetChild(3).GetComponent<Light>();
		childLight = transform.GetChild(0).GetComponent<Light>();
		startIntensity = childLight.intensity;
		childLight.intensity = 0;
		StartCoroutine(setIntensityTo(startIntensity));
		impact = transform.GetChild(2).gameObject;


		// currentTarget must already be assigned here, because it is read during Awake.
		Vector3 pos = new Vector3(currentTarget.position.x, transform.position.y, currentTarget.position.z);
		transform.position = pos;
		mainCamera = GameObject.Find("Main Camera");
	}
	float pongValue;
	bool playerDead;
	bool stop;
	GameObject mainCamera;
	// Update is called once per frame
	void Update () {
		if(!stop){
			// While the beam renderer is disabled, no animation, following or fading happens.
			if(!r.enabled){
				return;
			}
			lightBeamAnimation();
			if(currentTarget != null){
				Vector3 pos = new Vector3(currentTarget.position.x, transform.position.y, currentTarget.position.z);
				transform.position = pos;
			}

			if(!playerDead){
				Color c = r.material.GetColor("_TintColor");
				// Alpha rises 0.01 per frame, so a full fade from 0 takes 100 frames.
				if(c.a < 1){
					c.a += .01f;
				}
				if(childLight.intensity < startIntensity){
					childLight.intensity += .1f;
				}
				r.material.SetColor("_TintColor", c);
			}
		}
	}

	void lightBeamAnimation(){
		// PingPong swings between 0 and 2, so the x texture scale moves between -4 and -2.
		pongValue = Mathf.PingPong(Time.time * .2f, 2);
		r.material.mainTextureScale = new Vector2(-4 + pongValue, .33f);
		Vector2 tex = r.material.GetTextureOffset("_MainTex");
		tex.x += .005f;
		r.material.SetTextureOffset("_MainTex", tex);
	}

	void goToTransform (Transform t){
		mainCamera.SendMessage("setTarget", transform);

		// Only one step of history is kept; after downIndex, lastTarget equals currentTarget.
		lastTarget = currentTarget;
		currentTarget = t;

		Color c = r.material.GetColor("_TintColor");
		c.a = 0;
		r.material.SetColor("_TintColor", c);

		childLight.intensity = 1;
		impact.SendMessage("playImpact");
		// Picks a random clip, so lightReached must not be empty.
		audioSource.clip = lightReached[Random.Range(0, lightReached.Length)];
		audioSource.Play();

		mainCamera.SendMessage("setIntensity", 1f);
	}

	void turnOffLight(){
		playerDead = true;
		StartCoroutine(setIntensityTo(0));
	}

	IEnumerator setIntensityTo (float f){
		while(childLight.intensity != f){
			childLight.intensity = Mathf.Lerp(childLight.intensity, f, Time.deltaTime * .2f);
			yield return null;
		}
	}

	IEnumerator setEndlightIntensity (float f){
		while(endLight.intensity != f){
			endLight.intensity = Mathf.Lerp(endLight.intensity, f, Time.deltaTime * .02f);
			yield return null;
		}
	}

	void endLevel(){
		player.SendMessage("endLevel_reached");
		impact.SendMessage("playImpact");
		stop = true;
		StartCoroutine(setEndlightIntensity(8));
	}

	void setCurrentTargetNull(){
		currentTarget = null;
	}
	void downIndex (){
		currentTarget = lastTarget;
		goToTransform(currentTarget);
	}
}
