using UnityEngine;

/// <summary>
/// Keeps the ghost holder on the player's position every frame.
/// </summary>
public class ghosts_script : MonoBehaviour {
	Transform player;

	// Use this for initialization
	void Start () {
		player = GameObject.Find("Player").transform;
	}
	
	// Update is called once per frame
	void Update () {
		transform.position = player.position;
	}
}
