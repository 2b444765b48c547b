/*
 * Keeps the line renderer's second point on the first child's local position every physics step.
 */
using UnityEngine;

public class bowString_script : MonoBehaviour {

	LineRenderer l;
	Transform middlePos;
	// Use this for initialization
	void Start () {
		l = GetComponent<LineRenderer>();
		middlePos = transform.GetChild(0);
	}
	
	void FixedUpdate () {
		l.SetPosition(1,middlePos.localPosition);
	}
}
