using UnityEngine;

// Script that modifies the layer of objects that aren't in the camera field of view. In that way, we lower the
// rendering calculations and improve the fps.

public class collider_outOfScreen_script : MonoBehaviour {

	Collider collider;
	Renderer r;
	int startLayer;
	int timer;
	
	void Start () {
		collider = GetComponent<Collider>();
		r = GetComponent<Renderer>();
		startLayer = gameObject.layer;
		// Starts in layer 16 until the camera trigger is entered; the object needs a trigger
		// contact with "Main Camera".
		gameObject.layer = 16;

	}

	void Update () {	

	}
	
	void OnTriggerEnter (Collider c) {
		if (c.gameObject.name == "Main Camera"){
			gameObject.layer = startLayer;
		}
	}
	
	void OnTriggerStay (Collider c) {
		// Stay repeats the restore in case Enter was missed or the layer was changed meanwhile.
		if (c.gameObject.name == "Main Camera"){
			gameObject.layer = startLayer;
		}
	}
	
	void OnTriggerExit (Collider c) {
		if (c.gameObject.name == "Main Camera"){
			gameObject.layer = 16;
		}
	}
}
