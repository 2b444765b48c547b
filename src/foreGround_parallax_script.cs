/*
 * While visible, shifts an object against the camera's movement each physics step by a random
 * 0.1–0.4 fraction of it, giving a parallax effect.
 */
using UnityEngine;

public class foreGround_parallax_script : MonoBehaviour {
	Transform mainCamera;
	bool isOnScreen;
	Vector3 cameraSpeed;
	Vector3 lastCameraPos;
	float parallaxIntensity;
	// Use this for initialization

	void Start () {
	parallaxIntensity= Random.Range(0.1f,0.4f);
	mainCamera = Camera.main.transform;
	// Objects named tower get a small negative factor (0.3 becomes -0.03), so they drift slightly
	// with the camera.
	if(gameObject.name=="tower")parallaxIntensity*=-0.1f;
	if(transform.parent.name=="ShiningParticles")transform.eulerAngles=new Vector3(30,0,45);
	}
	

	void FixedUpdate () {
		if(isOnScreen){
		getCameraSpeed();
		Vector3 temp = transform.position;
		temp.x-=cameraSpeed.x*parallaxIntensity;
		temp.z-=cameraSpeed.z*parallaxIntensity;
		transform.position=temp;
	}

	// Kept up to date even while hidden, so the first visible step measures one step of movement,
	// not the whole gap.
	lastCameraPos=mainCamera.transform.position;// last cam pos update
	}

	void OnBecameVisible(){isOnScreen=true;}
	void OnBecameInvisible(){isOnScreen=false;}
	void getCameraSpeed(){
		cameraSpeed=mainCamera.transform.position-lastCameraPos;
	}
}
