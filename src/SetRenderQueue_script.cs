using UnityEngine;

public class SetRenderQueue_script : MonoBehaviour {
	// Use this for initialization
	void Start () {
	Renderer r;
	r=GetComponent<Renderer>();
	// Queue 100 comes before Unity's Background (1000) and Geometry (2000) queues, so this draws
	// first.
	r.material.renderQueue=100;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
