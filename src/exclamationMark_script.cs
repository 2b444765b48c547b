/*
 * Attaches itself to the player at Start. Each frame it lowers the _TintColor alpha by 0.02 and
 * destroys itself once the alpha goes below zero.
 */
using UnityEngine;

public class exclamationMark_script : MonoBehaviour {
	Renderer childRenderer;
	Renderer r;
	Transform player;

	// Use this for initialization
	void Start () {
		childRenderer = transform.GetChild(0).GetComponent<Renderer>();
		r = GetComponent<Renderer>();
		player = GameObject.Find("Player").transform;
		transform.parent = player;
	}
	
	// Update is called once per frame
	void Update () {
		// The child gets the alpha read from this material, so both fade together; starting from
		// alpha 1, this takes about 51 frames.
		Color tempAlpha = r.material.GetColor("_TintColor");

      tempAlpha.a -= 0.02f;

      r.material.SetColor("_TintColor", tempAlpha);
      childRenderer.material.SetColor("_TintColor", tempAlpha);

      if(tempAlpha.a < 0){
      	Destroy(gameObject);
      }

	}
}
