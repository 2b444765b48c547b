/*
 * Starts a UI image fully opaque and fades it out at 0.5 alpha per second; loadLevel fades it back
 * faster, then loads scene i once alpha reaches 0.96.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class loadingFade_script : MonoBehaviour {
	private Image image;
	// Use this for initialization
	void Awake () {
		image=GetComponent<Image>();
		Color color=image.color;
		color.a=1;
		image.color=color;
		StartCoroutine(fadeTo(0));



	}
	

	IEnumerator fadeTo(float f){

		while(image.color.a!=f){
			Color color=image.color;
			color.a=Mathf.MoveTowards(color.a,f,Time.deltaTime*0.5f);
			image.color=color;
			yield return null;
		}
	}

	IEnumerator loadLevel(int i){
		while(image.color.a<0.96f){
			Color color=image.color;
			color.a=Mathf.MoveTowards(color.a,1,Time.deltaTime*0.9f);
			image.color=color;
			yield return null;

		}
		Application.LoadLevel(i);

	}

}
