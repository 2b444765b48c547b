/*
 * A trail particle that drifts up, fades and shrinks at random rates, then destroys itself.
 */
using UnityEngine;

public class particleArrow_script : MonoBehaviour {

	SpriteRenderer r;
	float upSpeed;
	float fadeSpeed;
	float decScale;
	// Use this for initialization
	void Start () {
		r = GetComponent<SpriteRenderer>();
		float f =Random.Range(0.002f,0.3f);
		transform.localScale = new Vector3(f,f,f);
		upSpeed = Random.Range(0.005f,0.05f);
		fadeSpeed = Random.Range(0.0001f,0.001f);
		// Scale shrinks 5 to 10% per step while alpha falls by at most 0.001, so an alpha of 1
		// takes at least 1000 steps to reach zero.
		decScale = Random.Range(0.9f,0.95f);
	}
	
	void FixedUpdate () {
		transform.position = new Vector3(transform.position.x,transform.position.y+upSpeed,transform.position.z);
		r.color=new Color(r.color.r,r.color.g,r.color.b,r.color.a-fadeSpeed);
		transform.localScale*=decScale;
		if (r.color.a<=0){
			Destroy(gameObject);
		} 
	}
}
