/*
 * Drives a pushable block: each physics step it checks for ground on layer 8 below it. Once that
 * ground is gone while the block is still on screen, it returns to its original parent, picks a
 * tipping rotation from the previous step's motion and falls until a landing test passes. While it
 * moves on ground, a coroutine spawns smoke. When it gets its original parent back after having
 * another one, it is moved back into view and may carry the player with it. Values from the
 * previous step (position, parent, camera target) are stored at the end of FixedUpdate, so each
 * check compares this step with the last.
 */
using UnityEngine;
using System.Collections;

public class cube_script : MonoBehaviour
{
	private Renderer r;
	/// <summary>
	/// Emission colour read in Awake; fadeTo eases the material back toward it.
	/// </summary>
	Color startColor;
	public GameObject Smoke;
	/// <summary>
	/// Position at the end of the previous FixedUpdate; subtracting it gives the last step's
	/// motion, used for the drop direction and for smoke.
	/// </summary>
	Vector3 lastPos;
	/// <summary>
	/// Distance moved in the last step, shared with the emitSmokes loop condition.
	/// </summary>
	float d;
	/// <summary>
	/// Set while a smoke coroutine runs, so FixedUpdate never starts a second one.
	/// </summary>
	bool isEmittingSmoke;

	/// <summary>
	/// Grows by 1 per falling step and is scaled by 0.02, so the fall moves 0, 0.02, 0.04, ...
	/// units on successive steps.
	/// </summary>
	float gravity;
	bool isFalling;
	/// <summary>
	/// Chooses whether the fall moves down in y (true) or back in -z (false).
	/// </summary>
	bool fallingForward;
	/// <summary>
	/// Stops landing() from running again until a new fall begins.
	/// </summary>
	bool hasLanded;

	Quaternion targetRotation;
	Vector3 dropSpeed;
	/// <summary>
	/// Parent at Awake; the block is put back under it when a fall starts, and getting it back
	/// triggers the screen-edge snap.
	/// </summary>
	Transform father;
	/// <summary>
	/// Half of the world-space renderer bounds, i.e. half extents, used for landing checks and
	/// smoke spread.
	/// </summary>
	Vector3 box;
	GameObject mainCamera;
	GameObject lb;
	GameObject player;
	Animator playerAnimator;
	float lastDist;
	Transform lastFather;
	Renderer childRenderer;

	/// <summary>
	/// Camera target from the previous step, so highlight changes fire only on the step the target
	/// changes.
	/// </summary>
	Transform lastcurrentCameraTarget;
	Color initColor;

	AudioSource audioSource;

	Transform fakeGrab;

	void Awake ()
	{

		r = GetComponent<Renderer>();
		startColor = r.material.GetColor("_EmissionColor");
		father = transform.parent;
		// Half extents, e.g. a 4-unit cube gives (2,2,2).
		box = GetComponent<Renderer>().bounds.size * 0.5f;
		mainCamera = GameObject.Find("Main Camera");
		player = GameObject.Find("Player");
		playerAnimator = player.transform.GetChild(0).GetComponent<Animator>();
		if(gameObject.tag == "cameraTargettable"){
			childRenderer = transform.GetChild(0).GetComponent<Renderer>();
			initColor = childRenderer.material.GetColor("_EmissionColor");
		}
		// The saved position is restored only if all three stored coordinates are nonzero; keys
		// look like "level_<index> <name> posX", and a save with any axis exactly 0 is ignored.
		if(PlayerPrefs.GetFloat("level_" + Application.loadedLevel + " " + gameObject.name + " posX") != 0 && PlayerPrefs.GetFloat("level_" + Application.loadedLevel + " " + gameObject.name + " posZ") != 0 && PlayerPrefs.GetFloat("level_" + Application.loadedLevel + " " + gameObject.name + " posY") != 0){
			transform.position = new Vector3(PlayerPrefs.GetFloat("level_" + Application.loadedLevel + " " + gameObject.name + " posX"), PlayerPrefs.GetFloat("level_" + Application.loadedLevel + " " + gameObject.name + " posY"), PlayerPrefs.GetFloat("level_" + Application.loadedLevel + " " + gameObject.name + " posZ"));
		}

		lb = GameObject.Find("lightBeam");
		// The beam-alignment check runs 0.5 s later, against the position set above.
		Invoke("setCurrrentTargetAtStart", .5f);

		fakeGrab = GameObject.Find("Player").transform.GetChild(2).transform;
		lastFather = transform.parent;

		audioSource = GetComponent<AudioSource>();
	}

	void FixedUpdate ()
	{

		// Turns the child white only on the step this block becomes the scene's camera target, and
		// restores initColor only on the step it stops being the target.
		if(gameObject.tag == "cameraTargettable"){
			if(sceneData.currentCameraTarget == transform && sceneData.currentCameraTarget != lastcurrentCameraTarget){
				childRenderer.material.SetColor("_EmissionColor", new Color(1, 1, 1, 1));
			}else if(sceneData.currentCameraTarget != transform && sceneData.currentCameraTarget == lastcurrentCameraTarget){
				childRenderer.material.SetColor("_EmissionColor", initColor);
			}
		}

		// A fall starts when the 5-unit downward line finds no ground, no fall is in progress, and
		// the block is still inside the screen bounds.
		if(!isGrounded() && !isFalling && !isOutOfScreen(transform.position)){
			isFalling = true;
			hasLanded = false;
			transform.parent = father;
			targetRotation = transform.rotation;
			// The last step's displacement becomes the initial drop velocity.
			dropSpeed = transform.position - lastPos;
			Vector3 ds = dropSpeed.normalized;
			// Larger of the horizontal components picks the tipping axis; e.g. normalized
			// (0.8,0,-0.6) is x-dominant with positive x, so it rolls -90 about z.
			float dsmax = Mathf.Max(Mathf.Abs(ds.x), Mathf.Abs(ds.z));
			d = Vector3.Distance(lastPos, transform.position);

			// A jump of more than 50 units in one step reverses the direction used for tipping.
			if(d > 50){
				ds = ds * -1;
			}
			if(Mathf.Abs(ds.x) == dsmax){
				if(ds.x > 0){
					targetRotation = targetRotation * Quaternion.Euler(0,0,-90);
					fallingForward = false;
				}else{
					targetRotation = targetRotation *  Quaternion.Euler(0,0, 90);
					fallingForward = false;
				}
			}else{
				if(ds.z > 0){
					targetRotation = targetRotation * Quaternion.Euler(90,0, 0);
					// Counts as falling forward only if the last step moved less than 5 units;
					// otherwise fallingForward keeps its earlier value, which landing() leaves
					// false.
					if(Vector3.Distance(transform.position, lastPos) < 5){
						fallingForward = true;
					}
				}else{
					targetRotation = targetRotation *  Quaternion.Euler(-90,0, 0);
					fallingForward = false;
				}
			}
			// Falls that are not forward move the block, and the child of a camera target, to
			// layer 19.
			if(!fallingForward){
				gameObject.layer = 19;
				if(gameObject.tag == "cameraTargettable"){
					transform.GetChild(0).gameObject.layer = 19;
				}
			}
			playerAnimator.SetBool("isGrabbing", false);
		}

		if(isFalling){
			Vector3 newPos = transform.position;
			// Keeps adding twice the drop velocity while its magnitude is under 10, so a large
			// initial displacement adds no extra drift.
			if(dropSpeed.magnitude < 10){
				newPos += (dropSpeed * 2);
			}
			// Decays the drift toward zero by a deltaTime fraction each step.
			dropSpeed = Vector3.Lerp(dropSpeed, Vector3.zero, Time.deltaTime * 1);
			if(fallingForward){
				newPos.y -= gravity *0.02f;
			}else{
				newPos.z -= gravity *0.02f;
			}
			transform.position = newPos;
			// Eases the rotation toward the tipping target at 4 × deltaTime per step.
			transform.rotation = Quaternion.Lerp(transform.localRotation, targetRotation, Time.deltaTime * 4);

			gravity += 1;


			// Lands only when ground lies both 4 half-depths ahead in +z and directly below, the
			// block has not already landed, and none of the box's test lines hits a blocking
			// layer.
			if(isGrounded(new Vector3(transform.position.x, transform.position.y, transform.position.z + box.z * 4))){
				if(isGrounded() && !hasLanded){
					if(!isTouchingSomething(transform.position, box)){
						landing();
					}

				}

			}

		}

		// Recomputed every step, moving or not, so emitSmokes sees current motion.
		d = Vector3.Distance(lastPos, transform.position);
		if(d > .1f && !isEmittingSmoke && transform != father){
			isEmittingSmoke = true;
			StartCoroutine(emitSmokes());
		}

		// Fires only on the step the parent changes back to father.
		if(transform.parent == father && lastFather != father){
			moveToClosestEdgeScreen(transform.position);
		}

		// Must come last, since every test above compares against the previous step's values.
		lastPos = transform.position;
		lastFather = transform.parent;
		lastcurrentCameraTarget = sceneData.currentCameraTarget;

	}
	void OnTriggerEnter(Collider c){
	}
	void OnCollisionStay(Collision c){

	}

	void OnCollisionExit(Collision c){

	}

	/// <summary>
	/// Lerps the emission toward startColor each frame until the red channel is within 0.1 of it;
	/// only red is compared.
	/// </summary>
	IEnumerator fadeTo (){
		Color c = r.material.GetColor("_EmissionColor");
		while(Mathf.Abs(c.r - startColor.r) > .1f){
			c = Color.Lerp(c, startColor, Time.deltaTime * 4);
			r.material.SetColor("_EmissionColor", c);
			yield return null;
		}
	}

	/// <summary>
	/// A zero vector, which is the default, means "use the current position", so a query exactly at
	/// the world origin also checks the current position.
	/// </summary>
	bool isGrounded (Vector3 pos = default(Vector3)){
		if (pos == Vector3.zero){
			pos = transform.position;
		}

		// Casts 5 units straight down and hits only colliders on layer 8.
		return Physics.Linecast(pos, new Vector3 (pos.x,pos.y-5,pos.z), 1 << 8); //1 << layerNumber

	}

	/// <summary>
	/// Ends the fall: clears fall state, shakes the camera, requests smoke from decorSmokeEmitter,
	/// snaps to identity rotation and moves the block and camera-target child to layer 23.
	/// </summary>
	void landing(){
		gravity = 0;
		fallingForward = false;
		isFalling = false;
		mainCamera.SendMessage("setQuake", .5f);
		GameObject.Find("decorSmokeEmitter").SendMessage("emitCubeSmokes", transform);
		transform.rotation = Quaternion.Euler(0,0,0);
		gameObject.layer = 23;
		if(gameObject.tag == "cameraTargettable"){
			transform.GetChild(0).gameObject.layer = 23;
		}
		hasLanded = true;
	}

	void setCurrrentTargetAtStart(){
		// Exact float equality: the block becomes the camera and beam target only if its x and z
		// match the beam's exactly.
		if(lb.transform.position.x == transform.position.x){
			if(lb.transform.position.z == transform.position.z){
				mainCamera.GetComponent<cameraFollow_script>().setTarget(transform);
				lb.SendMessage("setCurrentTarget", transform);
				if(gameObject.tag == "cameraTargettable"){
					childRenderer.material.SetColor("_EmissionColor", new Color ( 1,1,1,1));
				}
			}
		}
	}

	IEnumerator emitSmokes(){
		// Repeats bursts while the block keeps moving more than 0.1 per step and stays grounded.
		while(d > .1f && isGrounded()){
			Vector3 center = transform.position;
			// The bound is redrawn on every check, so a burst stops at the first i not below the
			// fresh draw, giving 9 to 17 particles.
			for(int i = 0; i < Random.Range(9, 18); i++){
				Vector3 emitPos = center;
				// Smoke sits at a fixed height of 0.3, 2.5–3.5 units behind in -z, spread across
				// the block's width.
				emitPos.y = .3f;
				emitPos.z -= (Random.Range(2.5f, 3.5f));
				emitPos.x += Random.Range(-box.x, box.x);
				Quaternion r = Quaternion.Euler(0, 270, 90);
				GameObject smoke = (GameObject) Instantiate(Smoke, emitPos, r);
				smoke.transform.localScale *= Random.Range(1.5f, 2.0f);
			}
			yield return new WaitForSeconds(Random.Range(.05f, .2f));
		}
		// Clears the guard so FixedUpdate can start a new coroutine.
		isEmittingSmoke = false;
	}

	/// <summary>
	/// Clamped linear remap of value from [from2,to2] to [from,to]; e.g. Map(0,10,0,2,1) returns 5,
	/// and values at or outside the range return an end value.
	/// </summary>
	float Map ( float from, float to, float from2, float to2, float value){
		if(value <= from2){
			return from;
		}else if(value >= to2){
			return to;
		}else{
			return (to - from) * ((value - from2) / (to2 - from2)) + from;
		}
	}

	/// <summary>
	/// Casts six vertical segments through the full box height (the four corner edges plus the
	/// centres of the -z and +z faces) and returns true if any hits the mask below.
	/// </summary>
	bool isTouchingSomething(Vector3 center = default(Vector3), Vector3 box = default(Vector3)){
		Vector3 frontTopLeft = new Vector3(center.x - box.x, center.y + box.y, center.z - box.z);
        Vector3 frontTopRight = new Vector3(center.x + box.x, center.y + box.y, center.z - box.z);
        Vector3 frontBottomLeft = new Vector3(center.x - box.x, center.y + box.y, center.z + box.z);
        Vector3 frontBottomRight = new Vector3(center.x + box.x, center.y + box.y, center.z + box.z);
        Vector3 backTopLeft = new Vector3(center.x - box.x, center.y - box.y, center.z - box.z);
        Vector3 backTopRight = new Vector3(center.x + box.x, center.y - box.y, center.z - box.z);
        Vector3 backBottomLeft = new Vector3(center.x - box.x, center.y - box.y, center.z + box.z);
        Vector3 backBottomRight = new Vector3(center.x + box.x, center.y - box.y, center.z + box.z);

        Vector3 frontLeft = new Vector3(center.x, center.y - box.y, center.z - box.z);
        Vector3 frontRight = new Vector3(center.x, center.y + box.y, center.z - box.z);
        Vector3 backLeft = new Vector3(center.x, center.y - box.y, center.z + box.z);
        Vector3 backRight = new Vector3(center.x, center.y + box.y, center.z + box.z);

		// Layers 13, 14, 18, 23 and 27; layer 23 is also the layer landed blocks are given.
		int layerMask = (1 << 13) | (1 << 14) | (1 << 18) | (1 << 23) | (1 << 27);

		bool touchesFrontLeft = Physics.Linecast(frontTopLeft, backTopLeft, layerMask);
		bool touchesFrontRight = Physics.Linecast(frontTopRight, backTopRight, layerMask);
		bool touchesBackLeft = Physics.Linecast(frontBottomLeft, backBottomLeft, layerMask);
		bool touchesBackRight = Physics.Linecast(frontBottomRight, backBottomRight, layerMask);
		bool touchesFrontSide = Physics.Linecast(frontLeft, frontRight, layerMask);
		bool touchesBackSide = Physics.Linecast(backLeft, backRight, layerMask);


		if(touchesFrontLeft || touchesFrontRight || touchesBackLeft || touchesBackRight || touchesFrontSide || touchesBackSide){
			return true;
		}else{
			return false;
		}
	}
	/// <summary>
	/// Projects to screen pixels and narrows the left and right bounds by the stored xOffSet; e.g.
	/// width 1024 and xOffSet 100 give off-right above 924 and off-left below x = 70 because of the
	/// 30-pixel margin.
	/// </summary>
	bool isOutOfScreen(Vector3 pos){
		float height=Screen.height;
		float width=Screen.width;
		Vector3 screenpos = Camera.main.WorldToScreenPoint(pos);
		float xOffSet = PlayerPrefs.GetFloat("xOffSet");
		if(screenpos.x > width - xOffSet ){//right
			return true;
		}else if(screenpos.x + 30 < 0 + xOffSet){ // left
			return true;
		}else if(screenpos.y + 30 > height){// top
			return true;
		}else if(screenpos.y < 0){// bottom
			return true;
		}
		return false;
	}

	void moveToClosestEdgeScreen(Vector3 pos){
		float height = Screen.height;
 		float width = Screen.width;
 		Vector3 screenpos = Camera.main.WorldToScreenPoint(pos);
		// Orthographic view height in world units is twice orthographicSize; the width follows
		// from the aspect ratio.
		float cameraOrthographicHeight = Camera.main.orthographicSize * 2;
		float cameraAspectRatio = Camera.main.aspect;
		float cameraOrthographicWidth = cameraOrthographicHeight * cameraAspectRatio;

		Vector3 basepos = transform.position;
		float x = 30.5f;
		// Player offset is captured before the move so the player keeps the same relative position
		// when carried.
		Vector3 diff = sceneData.playerPos - transform.position;
		bool movePlayer = false;
		float xOffSet = PlayerPrefs.GetFloat("xOffSet");

		// The first four branches handle points more than 30.5 pixels past an edge: they shift by
		// a full view width in x, or twice the view height in z, without moving the player.
		if(screenpos.x - x > width - xOffSet ){//right
			basepos.x -= cameraOrthographicWidth;

		}else if(screenpos.x + x < 0 + xOffSet){ // left
			basepos.x += cameraOrthographicWidth;
		}else if(screenpos.y - x > height){// top
			basepos.z -= (cameraOrthographicHeight ) * 2;

		}else if(screenpos.y + x < 0){// bottom
			basepos.z += cameraOrthographicHeight *2;
		}else if(screenpos.x - x < 0 + xOffSet){// left
			basepos.x -= (screenpos.x - x - (0 + xOffSet)) / 10.59027778f;
			movePlayer = true;
		}else if(screenpos.x + x > width - xOffSet){// right
			basepos.x -= (screenpos.x + x - (width - xOffSet))/ 10.59027778f;
			movePlayer = true;
		}else if(screenpos.y + x > height){// top
			basepos.z -= ( screenpos.y + x - height) / 10.59027778f;
			movePlayer = true;
		}else if(screenpos.y - x < 0){// bottom
			basepos.z -= ( screenpos.y - x - 0 ) / 10.59027778f;
			movePlayer = true;
		}
		transform.position  = basepos;
		if(movePlayer){
			player.transform.position = basepos + diff;
		}
	}
}
