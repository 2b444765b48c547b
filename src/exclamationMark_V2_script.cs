using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reusable exclamation mark, reset on enable and faded out by fadeCor.
/// </summary>
public class exclamationMark_V2_script : MonoBehaviour {
	Renderer childrenderer;
	Renderer renderer;
	Color startColor;

	// Use this for initialization
	void Start () {
		childrenderer = transform.GetChild(0).gameObject.GetComponent<Renderer>();
		renderer = GetComponent<Renderer>();

		startColor = renderer.material.GetColor("_TintColor");
	}
	
	// Update is called once per frame
	void Update () {
		// Cancels any rotation inherited from the parent so the mark stays upright.
		transform.eulerAngles = Vector3.zero;
	}

	void OnEnable () {
		
		// OnEnable runs before Start on the first activation, when startColor is not yet captured.
		// The renderer check skips that first call.
		if(renderer != null)
		{
			renderer.material.SetColor("_TintColor", startColor);
      		childrenderer.material.SetColor("_TintColor", startColor);
		}
	}

	public void fadeCor () {
		StartCoroutine(fade());
	}

	IEnumerator fade () {
		while(renderer.material.GetColor("_TintColor").a > 0){
			Color tempAlpha = renderer.material.GetColor("_TintColor");

      		// At 0.025 per frame, full alpha fades in 40 frames before deactivating.
      		tempAlpha.a -= 0.025f;

      		renderer.material.SetColor("_TintColor", tempAlpha);
      		childrenderer.material.SetColor("_TintColor", tempAlpha);

			yield return null;
		}

		gameObject.SetActive(false);
	}
}
