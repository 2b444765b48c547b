/*
 * Moves the camera toward a point 68 units behind its target on z, keeping its own height and
 * adding an optional sideways shake. Once sceneData.endOfLevelReached is set, following stops and
 * the camera orbits the path's last child at growing speed. Start places the camera there at once
 * and adds collider_outOfScreen_script to colliders on chosen layers. Volume changes are set
 * directly while time is paused and faded otherwise.
 */
using UnityEngine;
using System.Collections;

public class cameraFollow_script : MonoBehaviour {
	public Transform target;
	private float quake = 0;
	private float rotateSpeed = 0;
	AudioSource audioSource;
	AudioSource audioSourceEndSound;
	Transform lastSocle;
	public AudioClip endLevelSound;
	Collider coll;
	// Use this for initialization
	void Start () {
		Cursor.visible=false;
		if(Input.GetJoystickNames().Length == 0) { 
            Debug.LogWarning("No controller detected");
        } 

		audioSource=GetComponent<AudioSource>();
		audioSourceEndSound=transform.GetChild(0).GetComponent<AudioSource>();
		Vector3 temp= new Vector3(target.position.x,transform.position.y,target.position.z-68); 
		transform.position=temp;
		if(GameObject.Find("Path")!=null){
		int pathChildNb= GameObject.Find("Path").transform.childCount;
		// lastSocle is set only when a Path object exists, and the end-of-level orbit in Update
		// depends on it.
		lastSocle= GameObject.Find("Path").transform.GetChild(pathChildNb-1);
		}
		sceneData.endOfLevelReached=false;
		addOutOfScreenColliderTo();
		coll=GetComponent<Collider>();
		coll.enabled=false;
		// The camera's own collider stays off for half a second, then activeCollider turns it back
		// on.
		Invoke("activeCollider",0.5f);
	}
	
	// Update is called once per frame
	void Update () {
		if(!sceneData.endOfLevelReached){

		goToTarget();

		
		// quake drops by 0.025 per frame, so setQuake(0.5f) shakes for about 20 frames with
		// shrinking random x offsets.
		if(quake>0.01f){
			quake-=0.025f;
			Vector3 temp = new Vector3(transform.position.x+Random.Range(-quake,quake),transform.position.y,
			                           transform.position.z);
			transform.position=temp;
		}
		else{
			quake=0;
		}
		}
		if(sceneData.endOfLevelReached){
			rotateSpeed+=0.05f;
			transform.RotateAround(lastSocle.position,Vector3.down, rotateSpeed*Time.deltaTime);

		}

	}
	
	private void setQuake(float f){
		quake=f;
	}

	void turnSound(float f){
		// With timeScale at 0, deltaTime is zero and a fade would never progress, so the volume is
		// set at once.
		if(Time.timeScale==0){
			audioSource.volume=f;
		}
		else{
			StartCoroutine(fadeSound(f));
		}
	}

	void OnTriggerEnter(Collider c){

	}
	
	
	
	void OnTriggerExit(Collider c){

	}

	IEnumerator fadeSound(float t) {
		
		float a = audioSource.volume;  
		while(a != t) {
			// Moves 0.15 volume per second, so fading from 1 to 0 takes about 6.7 seconds.
			a = Mathf.MoveTowards(a,t,Time.deltaTime*0.15f);
			audioSource.volume=a;
			yield return null;
		}
	}


	void goToTarget(){
		float distance= Vector2.Distance(new Vector2(transform.position.x,transform.position.z),
		                                                 new Vector2(target.position.x,target.position.z-68));
		// Lerp only narrows the gap, so the camera snaps into place within 0.05 units; otherwise
		// it covers 2*deltaTime of the remaining gap per frame.
		if(distance<0.05f){transform.position = new Vector3(target.position.x,transform.position.y,target.position.z-68); 
		return;}
		Vector3 temp = new Vector3(target.position.x,transform.position.y,target.position.z-68);
		transform.position=Vector3.Lerp(transform.position,temp,Time.deltaTime*2);

	}
	
	
	void playEndLevelSound(){
		StartCoroutine(fadeSound(0));
		audioSourceEndSound.clip=endLevelSound;
		audioSourceEndSound.Play();
	}
	void addOutOfScreenColliderTo(){
		Collider[] ObjColliders=FindObjectsOfType<Collider>();
		for(int i=0;i<ObjColliders.Length;i++){
			int objLayer=ObjColliders[i].gameObject.layer;
			// Only colliders on these layers get the component, and only if they do not already
			// have it.
			if(objLayer==14 | objLayer==18 | objLayer==16 | objLayer==13 | objLayer==23 | objLayer==27 | objLayer==20 | objLayer==8){
				if(ObjColliders[i].gameObject.GetComponent<collider_outOfScreen_script>()==null){
					ObjColliders[i].gameObject.AddComponent<collider_outOfScreen_script>();}
			}
		}
	
	}

	public void setTarget(Transform t){
		target=t;
	}
	void activeCollider(){
		coll.enabled=true;
	}
}
