using UnityEngine;

// Script that keeps the object standing on the floor.

[ExecuteInEditMode ()]

public class putOnFloor_script : MonoBehaviour {
	
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Half the renderer height as y puts the bottom on y = 0 only if the pivot is at the
		// bounds centre.
		transform.position = new Vector3(transform.position.x,
		                                 GetComponent<Renderer>().bounds.size.y * 0.5f,
		                                 transform.position.z);
	}
}
