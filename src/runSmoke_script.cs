/*
 * A smoke puff that picks a random material and start scale and moves under "smokes". Each frame
 * it fades by 0.02 alpha and grows by scaleSpeed, destroying itself when the alpha passes zero.
 */
using UnityEngine;

public class runSmoke_script : MonoBehaviour {
	Renderer r;
	float maxSize;
	float startScale;

	float scaleSpeed = 1.1f;

	public Material[] materials;

	// Use this for initialization
	void Start () {
		startScale = Random.Range(0.05f,0.1f);
		maxSize = startScale*4;
		r = GetComponent<Renderer>();
		r.material = materials[Random.Range(0, materials.Length)];
		// This multiplies the prefab's own scale, so the puff starts at 0.05 to 0.1 of it.
		transform.localScale *= startScale;
		transform.parent = GameObject.Find("smokes").transform;
	}
	
	// Update is called once per frame
	void Update () {

		Color tempAlpha = r.material.GetColor("_TintColor");

      	tempAlpha.a -= 0.02f;

      	r.material.SetColor("_TintColor", tempAlpha);

      	// Past four times the start scale, the growth factor shrinks by 2% each frame, so the
      	// growth slows.
      	if(transform.localScale.x > maxSize){
      		scaleSpeed *= 0.98f;
      	}

      	transform.localScale *= scaleSpeed;

      	if(tempAlpha.a < 0){
      		Destroy(gameObject);
      	}
	}
}
