/*
 * playImpact, sent by message, turns an impact strength into the shader's _BumpAmt and resets the
 * scale to 2. Each following frame, Update grows X and Z by 15% and lowers _BumpAmt by 3; once it
 * goes below zero, the ripple stops and its scale drops to zero.
 */
using UnityEngine;

public class distortImpact_script : MonoBehaviour {
	Renderer r;

	bool play = false;

	// Use this for initialization
	void Start () {
		r = GetComponent<Renderer>();
	}
	
	// Update is called once per frame
	void Update () {
		if(play){
			Vector3 temp = transform.localScale;

			temp.x *= 1.15f;
			temp.z *= 1.15f;

			transform.localScale = temp;

			float distort = r.material.GetFloat("_BumpAmt");
			distort -= 3;
			r.material.SetFloat("_BumpAmt", distort);

			if(distort < 0){
				play = false;
				transform.localScale *= 0f;
			}
		}
	}

	void playImpact(int i){
		float impact = (float)i;
		if(impact > 110){
			impact = 110;
		}

		// Strength 200 clamps to 110, then halves to 55, so the ripple lasts 19 frames.
		impact *= 0.5f;

		r.material.SetFloat("_BumpAmt",impact);
		play = true;
		transform.localScale = new Vector3(2f,2f,2f); 
	}
}
