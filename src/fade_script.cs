/*
 * Fades the sprite's material alpha to 0 at start at speed alpha per second (0.5 unless setSpeed
 * changes it, read each frame), and can swap between two sprites.
 */
using UnityEngine;
using System.Collections;

public class fade_script : MonoBehaviour {
	public Sprite[] sprites;
	SpriteRenderer sr;
	private float speed=0.5f;
	// Use this for initialization
	void Start () {
		sr = GetComponent<SpriteRenderer>(); 
		sr.enabled=true;
	
	StartCoroutine(fadeTo(0));
	}
	

	IEnumerator fadeTo(float f){
		
		while(sr.material.color.a!=f){
			Color color=sr.material.color;
			color.a=Mathf.MoveTowards(color.a,f,Time.deltaTime*speed);
			sr.material.color=color;
			yield return null;

		}
	}
	void setSpriteTo(string s){
		if(s=="black"){
			sr.sprite=sprites[0];
		}
		else if(s=="white"){
			sr.sprite=sprites[1];
		}
	}
	void setSpeed(float f){
		speed=f;
	}
}
