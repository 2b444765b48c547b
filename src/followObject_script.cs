using UnityEngine;

/// <summary>
/// Matches the target on x and z while keeping its own height.
/// </summary>
public class followObject_script : MonoBehaviour {
	public Transform objectToFollow;
	// Use this for initialization
	void Start () {

	}

	// Update is called once per frame
	void Update () {
		transform.position = new Vector3(objectToFollow.position.x, transform.position.y, objectToFollow.position.z);
	}
}
