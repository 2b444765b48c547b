/*
 * At Start, if the lightBeam is not following a target, sets each cameraTargettable object's
 * height to -5.95; otherwise this component removes itself. A trigger contact from an object named
 * "sword" sends activate to each of them and plays the player's event animation at eventIndex 0.
 */
using UnityEngine;

public class activateOtherCameraTargettable_script : MonoBehaviour {
	public GameObject[] cameraTargettable;
	Animator playerAnimator;


	// Use this for initialization
	void Start () {
		playerAnimator = GameObject.Find("Player").transform.GetChild(0).GetComponent<Animator>();

		if(!GameObject.Find("lightBeam").GetComponent<moveLight_script>().followingTarget){
			for (int i = 0; i < cameraTargettable.Length; i++) {
				cameraTargettable[i].transform.position = new Vector3(cameraTargettable[i].transform.position.x, -5.95f, cameraTargettable[i].transform.position.z);
			}
		}else{
			Destroy(GetComponent<activateOtherCameraTargettable_script>());
		}
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	void OnTriggerEnter(Collider c){
		if(c.gameObject.name == "sword"){
			for (int i = 0; i < cameraTargettable.Length; i++) {
				cameraTargettable[i].SendMessage("activate");
				// Destroy takes effect at the end of the frame, so the loop still reaches every
				// entry.
				Destroy(GetComponent<activateOtherCameraTargettable_script>());
				playerAnimator.SetFloat("eventIndex",0);
				playerAnimator.Play("player_events");
			}
		}
	}
}
