/*
 * Keeps four children around the player at offsets sized from the main orthographic camera.
 */
using UnityEngine;

public class ghostMaster_script : MonoBehaviour {
	
	GameObject p;
	Vector3 up;
	Vector3 right;
	Vector3 down;
	Vector3 left;
	// Use this for initialization
	void Start () {
		p = GameObject.Find("Player");
		transform.position = p.transform.position;
		// View height is twice orthographicSize. For example, size 10 and aspect 16/9 give height
		// 20 and width about 35.6, so up sits 40 units along Z.
		float height = Camera.main.orthographicSize * 2f;
		float width = height*Camera.main.aspect;
		up = new Vector3(0,0,height*2);
		right = new Vector3(width,0,0);
		down = new Vector3(0,0,-height*2);
		left = new Vector3(-width,0,0);
		transform.GetChild(0).transform.localPosition=up;
		transform.GetChild(1).transform.localPosition=right;
		transform.GetChild(2).transform.localPosition=down;
		transform.GetChild(3).transform.localPosition=left;
	}
	
	void FixedUpdate () {
		transform.position = p.transform.position;

	}
}
