/*
 * Animates a two-sided door mat: five child renderers blend between the mat and white materials,
 * and the blend eases toward a target set through setTargetLerp. Smoke, a camera shake and sounds
 * are started through StartEmittingSmoke, quake and playSound. Start fills the renderer array and
 * measures the right side, so it must run before the other methods.
 */
using UnityEngine;

public class doorMat_script : MonoBehaviour {
	public Material mat;
	public Material white;
	Renderer[] r = new Renderer[5];
	public GameObject smoke;
	float targetLerp;
	float lerp;

	Transform rightSide;
	Transform leftSide;
	Vector3 box;

	AudioSource audioSource;
	public AudioClip[] sound;

	float timer;

	void Start (){
		r[0] = transform.GetChild(0).GetChild(1).GetComponent<Renderer>();
		r[1] = transform.GetChild(0).GetChild(2).GetComponent<Renderer>();
		r[2] = transform.GetChild(1).GetChild(1).GetComponent<Renderer>();
		r[3] = transform.GetChild(1).GetChild(2).GetComponent<Renderer>();
		r[4] = transform.GetChild(1).GetChild(3).GetChild(0).GetComponent<Renderer>();

		for (int i = 0; i < r.Length; i++){
			r[i].material = white;
			// Blend 0 makes each renderer take the mat material's properties.
			r[i].material.Lerp(mat, white, 0);
		}

		rightSide = transform.GetChild(0);
		leftSide = transform.GetChild(1);
		box = rightSide.transform.GetChild(0).GetComponent<Renderer>().bounds.size * .5f;

		audioSource = GetComponent<AudioSource>();
	}

	void FixedUpdate (){
		for (int i = 0; i < r.Length; i++){
			r[i].material.Lerp(mat, white, lerp);
			// The blend advances inside the loop, five times per step (12.5 × deltaTime in all),
			// so each renderer gets a slightly different value.
			lerp = Mathf.MoveTowards(lerp, targetLerp, Time.deltaTime * 2.5f);
		}
	}

	void setTargetLerp(float f){
		targetLerp = f;
	}

	void StartEmittingSmoke(){
		for(int i = 0; i < 30; i++){
			// Each of 30 iterations spawns one smoke on each side, 60 in all, placed a quarter of
			// the side's height below its pivot.
			Vector3 emitPos = rightSide.position + new Vector3( Random.Range(0, box.x * 2), -(box.y * .5f), Random.Range(2,-2));
			GameObject smoke1 = (GameObject) Instantiate(smoke, emitPos, transform.rotation);
			smoke1.transform.eulerAngles = new Vector3(-90, 0, 0);
			smoke1.transform.localScale *= Random.Range(1,2f);

			// Mirrors the offset to negative x for the left side.
			Vector3 emitPos2 = leftSide.position + new Vector3( Random.Range(0, -box.x * 2), -(box.y * .5f), Random.Range(2,-2));
			GameObject smoke2 = (GameObject) Instantiate(smoke, emitPos2, transform.rotation);
			smoke2.transform.eulerAngles = new Vector3(-90, 0, 0);
			smoke2.transform.localScale *= Random.Range(1,2f);
		}
	}

	void quake(){
		Camera.main.SendMessage("setQuake", 2f);
	}
	void playSound (int i){
		// i must be a valid index into sound.
		audioSource.clip = sound[i];
		audioSource.Play();
	}
}
