/*
 * Plays dashGhostTxt as a flipbook on this object's material, one texture every 0.05 s, and
 * destroys the object after the last one is shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class dashGhost_script : MonoBehaviour {
	public Texture2D[] dashGhostTxt;

	Renderer r;

	int index;

	// Use this for initialization
	void Start () {
		r = GetComponent<Renderer>();

		StartCoroutine(changeTexture());
	}
	
	IEnumerator changeTexture () {

		r.material.SetTexture("_MainTex", dashGhostTxt[index]);
		index++;

		if(index > dashGhostTxt.Length-1){
			index = 0;
			Destroy(gameObject);
		}

		yield return new WaitForSeconds(0.05f);

		// Each step starts a fresh coroutine instead of looping, so one step runs at a time.
		StartCoroutine(changeTexture());
	}
}
