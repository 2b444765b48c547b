/*
 * While on layer 14 and the lightBeam is following a target, this checks the player's XZ distance.
 * Within 4 units it stops the following, sends goTo with the number parsed from the parent's name
 * and points the camera at the beam.
 */
using UnityEngine;

public class socle_followingTargetSwitch : MonoBehaviour {
	GameObject lightBeam;

	// Use this for initialization
	void Start () {
		lightBeam = GameObject.Find("lightBeam");
	}
	
	// Update is called once per frame
	void Update () {
		if(gameObject.layer == 14 && lightBeam.GetComponent<moveLight_script>().followingTarget){
			Vector2 playerPos = new Vector2(sceneData.playerPos.x, sceneData.playerPos.z);
			Vector2 socle = new Vector2(transform.position.x, transform.position.z);

			float dist = Vector2.Distance(playerPos, socle);

			if(dist < 4){
				lightBeam.GetComponent<moveLight_script>().followingTarget = false;
				// The parent's name must be an integer, or int.Parse throws.
				int i = int.Parse(transform.parent.gameObject.name);
				lightBeam.SendMessage("goTo",i);
				Camera.main.GetComponent<cameraFollow_script>().setTarget(lightBeam.transform);
			}
		}
	}
}
