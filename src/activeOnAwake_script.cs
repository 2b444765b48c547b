using UnityEngine;

public class activeOnAwake_script : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Enables children that may be saved inactive in the scene; their own Start runs once they
		// are activated.
		int count = transform.childCount;
		for (int i = 0; i < count; i++) {	
			transform.GetChild (i).gameObject.SetActive (true);
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
