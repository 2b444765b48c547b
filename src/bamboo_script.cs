/*
 * Knocks a bamboo piece over when an object named sword touches it. The trigger handler aims a
 * push vector at the player and sets destroyed. Update then slides the piece away and tilts it
 * back each frame until its x angle reaches 271, drops its collider and the out-of-screen script,
 * and removes this script four frames later.
 */
using UnityEngine;

// Script that handles the cut of bamboos

public class bamboo_script : MonoBehaviour {

	private GameObject leavingPart;
	private GameObject player;
	private Renderer leavingPartRenderer;
	private bool destroyed;
	private Vector3 dir;
	private Vector3 dirAngle;
	private Quaternion rotation;
	private float timer;
	private bool fade;
	private float inc = 5f;
	
	void Start(){
		leavingPart = gameObject;
		leavingPartRenderer = leavingPart.GetComponent<Renderer> ();
		player = GameObject.Find ("Player");
	}
	
	void Update () {
		if (destroyed) {
			// Subtracting dir moves the piece away from the player and, because dir.y is 23/600,
			// slightly down. dir shrinks by 0.9 each frame, so the horizontal drift adds up to
			// about ten times the first step.
			leavingPart.transform.position = leavingPart.transform.position - dir;
			if (!fade) {
				if (leavingPart.transform.eulerAngles.x > 271f) {
					leavingPart.transform.eulerAngles = new Vector3 (leavingPart.transform.eulerAngles.x - inc, leavingPart.transform.eulerAngles.y, leavingPart.transform.eulerAngles.z);
				} else {  
					Destroy(GetComponent<Collider>());
					Destroy(gameObject.GetComponent<collider_outOfScreen_script>());
					fade = true;
					timer = Time.frameCount;
				}
			}

			if (fade && Time.frameCount - timer > 4) {
				Destroy (GetComponent<bamboo_script>());

			}
			dir *= 0.9f;
		}
	}

	void OnTriggerEnter (Collider c) {
		if (c.gameObject.name == "sword"){
			float angle = Mathf.Atan2(player.transform.position.x - transform.position.x, player.transform.position.z - transform.position.z);

			dir.x = Mathf.Sin(angle);
			dir.z = Mathf.Cos(angle);
			dirAngle = new Vector3 (dir.x, -dir.y, dir.z);
			dir.y = 23f/600f;
			GetComponent<Collider>().enabled = false;
			transform.LookAt(player.transform);
			Vector3 temp = transform.eulerAngles;
			temp.x = 359f;
			transform.eulerAngles = temp;
			destroyed = true;

			transform.parent = null;
		}	
	}
}
