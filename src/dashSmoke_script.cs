using UnityEngine;

/// <summary>
/// Smoke puff that sinks and removes itself.
/// </summary>
public class dashSmoke_script : MonoBehaviour {
	public Vector3 dir;
	float startPosY;

	// Use this for initialization
	void Start () {

		// Forces a downward drift whatever y was set in the inspector.
		dir.y = -1f;

		startPosY = transform.position.y;
	}
	
	// Update is called once per frame
	void Update () {

		transform.Translate(dir * (Time.deltaTime*8f));
		// At 8 units/s a 0.65 drop takes about 0.08 s.
		if(transform.position.y < startPosY - 0.65f){
			Destroy(gameObject);
		}
	}
}
