using UnityEngine;

/// <summary>
/// A camera target that activateOtherCameraTargettable_script sinks at start: activate puts it back at the
/// height it had when the level loaded.
/// </summary>
public class cameraTargettable_script : MonoBehaviour {
	float startHeight;

	// Awake runs before any Start, so this is the height from before the sink.
	void Awake () {
		startHeight = transform.position.y;
	}

	void activate () {
		transform.position = new Vector3(transform.position.x, startHeight, transform.position.z);
	}
}
