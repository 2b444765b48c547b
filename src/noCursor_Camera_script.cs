// Script that removes the cursor.

using UnityEngine;

public class noCursor_Camera_script : MonoBehaviour {
	
	void Start () {
		// Set once at start; nothing here shows the cursor again.
		Cursor.visible = false;
	}

	void Update () {	
	}
}
