/*
 * Drives a platform that slides along X or Z, reverses on each hit, and lights its child line
 * renderers one at a time by blending each material between matMat and lightMat. The first
 * underscore-separated part of the object's name picks the behaviour. "first" starts dark and
 * sweeps to lit when the player touches it. "moving" starts in motion. The step types start or
 * stop when the player stands on them. The fadeMatTo coroutine is kept in updateMat so it can be
 * stopped before a new one starts. Contact parents the player to the platform.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class moving_plat_script : MonoBehaviour {

	bool triggered;
	/// <summary>
	/// Its sign is the direction and its magnitude stays 1; collisions flip it or set it.
	/// </summary>
	private int speed = 1;
	private float maxSpeed = 7;
	/// <summary>
	/// Eases toward maxSpeed at deltaTime*0.5 of the gap per physics step and drops to 0 on each
	/// bounce.
	/// </summary>
	float acc;
	public GameObject smoke;
	
	/// <summary>
	/// Half the world-space bounds size at Start, used for smoke placement and spacing between
	/// platforms.
	/// </summary>
	Vector3 box;
	
	PlatFormType type;
	
	Renderer r;
	Rigidbody rb;
	AudioSource audioSource;
	public Material matMat;
	public Material lightMat;
	IEnumerator updateMat;
	
	Renderer[] lines;
	/// <summary>
	/// Blend value for each line: 0 shows matMat, 1 shows lightMat.
	/// </summary>
	float[] lerp;
	public AudioClip[] audioClipLines;
	AudioSource[] audioSources;
	
	public Mesh[] meshes;
	
	public enum Axis
    {
        x, z
    }
	
	public Axis axis;
	
	
	/// <summary>
	/// The line currently fading. A fade to 1 walks down from here and a fade to 0 walks up, so
	/// each fade leaves index at the end the next, opposite fade starts from.
	/// </summary>
	int index;
	int limit;
	Collider c;
	/// <summary>
	/// While true, the "first" platform ignores new touches.
	/// </summary>
	bool coroutineIsRunning;
	
	static Dictionary<string,int> bq;
	
	enum PlatFormType
	{
		moving, first, onStep, offStep
	}
	
	void Start() {
		// The integer Random.Range(0,3) picks mesh 0, 1 or 2, so the array needs at least three
		// entries.
		GetComponent<MeshFilter>().mesh = meshes[Random.Range(0,3)];
	
		c = GetComponent<Collider>();
		rb = GetComponent<Rigidbody>();
		box = GetComponent<Renderer>().bounds.size*0.5f;
		
		r = GetComponent<Renderer>();
		audioSource = GetComponent<AudioSource>();
		limit = transform.childCount;
		lines = new Renderer[limit];
		lerp = new float[limit];
		audioSources = new AudioSource[limit];
		for (int i = 0; i < limit; i++) {
			lines[i] = transform.GetChild(i).GetComponent<Renderer>();
			audioSources[i] = transform.GetChild(i).GetComponent<AudioSource>();
		}
		
		// For example, "movingOnStep_3" splits to "movingOnStep" and becomes onStep. An unknown
		// prefix prints a message and leaves type at its default, moving.
		string[] tempType = gameObject.name.Split(new char[]{'_'});
		switch (tempType[0]) {
			case "first":
				type = PlatFormType.first;
				break;
			case "moving":
				type = PlatFormType.moving;
				break;
			case "movingOnStep":
				type = PlatFormType.onStep;
				break;
			case "movingOffStep":
				type = PlatFormType.offStep;
				break;
		
		
			default:
				print("type has not been defined");
				break;
		};
		
		if (type == PlatFormType.first || type == PlatFormType.onStep) {
			triggered = false;
			updateMat = fadeMatTo(0.0f);
			// Placed on the last line so a later fade to 1 sweeps down through every line.
			index = limit - 1;
		for (int i = 0; i < limit; i ++) {
			lines[i].material.Lerp(matMat, lightMat, 0.0f);
		}
		}
		else if (type == PlatFormType.moving || type == PlatFormType.offStep) {
			triggered = true;
			updateMat = fadeMatTo(1.0f);
			if (type == PlatFormType.moving) {
				for (int i = 16; i < 36; i ++) {
					Destroy(lines[i].transform.gameObject);
					limit = 16;
				}
			}
			// Fading to 1 walks downward from the last line kept.
			index = limit - 1;
			StartCoroutine(updateMat);
		}
	}
	
	void FixedUpdate() {
		if (triggered && gameObject.layer == 8) {
			acc = Mathf.Lerp(acc, maxSpeed, Time.deltaTime*0.5f);
		
			// Velocity is cleared each step so that only Translate moves the body.
			rb.velocity = new Vector3(0,0,0);
			if (axis == Axis.x) {
				// With acc at 7 and a 0.02 step, the platform moves 0.14 units per step.
				transform.Translate(Vector3.left * Time.deltaTime  * speed*acc);
			}
			else if (axis == Axis.z) {
				transform.Translate(Vector3.forward * Time.deltaTime  * speed*acc);
			}
		}
		
	}
	
	void OnCollisionEnter(Collision coll) {
		playerCollisionCheck(coll);
		if (coll.gameObject.layer == 8 || coll.gameObject.layer == 22) {
		if (type == PlatFormType.moving) {
			// Moving platforms reset every line to dark and replay the downward light sweep on
			// each hit.
			for (int i = 0; i < limit; i ++) {
				lines[i].material.Lerp(matMat, lightMat, 0.0f);
			}
			StopCoroutine(updateMat);
			updateMat = fadeMatTo(1.0f);
			index = limit - 1;
			StartCoroutine(updateMat);
		}
		speed *= -1;
		acc = 0.0f;
		// The quake, smoke and sound play only while the renderer is visible to a camera.
		if (r.isVisible) {
			Camera.main.SendMessage("setQuake", 0.25f);
			InstantiateSmoke();
			audioSource.Play();
			}
		}
	}
	void OnCollisionStay(Collision coll) {
		if (coll.gameObject.tag != "movingPlat" && coll.gameObject.name != "Player") {
			// Non-platform obstacles push the platform back the way it came by setting the sign of
			// speed directly: 1 goes left along x, forward along z.
			if (axis == Axis.x) {
				if (transform.position.x < coll.transform.position.x) speed = 1;
				else speed = -1;
			}
			else if (transform.position.z < coll.transform.position.z) speed = -1;
			else speed = 1;
		}
		else if (coll.gameObject.tag == "movingPlat" && type == PlatFormType.moving) {
			// Pushes overlapping moving platforms apart on X to 2.02 half-widths. With box.x at 5
			// and centres 8 apart, newOffset is 10.1-8=2.1, so the centres end up 10.1 apart.
			float xDistance = Mathf.Abs(transform.position.x - coll.transform.position.x);
			float newOffset = (box.x*2.02f)-xDistance;
			if (transform.position.x < coll.transform.position.x) {
				transform.position = new Vector3(transform.position.x - newOffset, transform.position.y, transform.position.z);
			}
			else transform.position = new Vector3(transform.position.x + newOffset, transform.position.y, transform.position.z);
		}
		playerCollisionCheck(coll);

	}
	
	void OnCollisionExit(Collision coll) {
		// When the player leaves while not falling, the player is unparented and the step
		// platforms go back to their resting state.
		if (coll.gameObject.name == "Player" && !sceneData.playerIsFalling) {
			coll.transform.parent = null;
			if (type == PlatFormType.onStep) {
				triggered = false;
				StopCoroutine(updateMat);
				updateMat = fadeMatTo(0.0f);
				StartCoroutine(updateMat);
			}
			else if (type == PlatFormType.offStep) {
				triggered = true;
				StopCoroutine(updateMat);
				updateMat = fadeMatTo(1.0f);
				StartCoroutine(updateMat);
			}
		}
	}
	
	/// <summary>
	/// Spawns a 10 by 10 smoke grid on the face chosen by axis and the sign of speed. Rows start at
	/// -box and step one tenth of the full size. With box.y at 3, rows sit from -3 to +2.4 around
	/// the centre.
	/// </summary>
	private void InstantiateSmoke() {
		int slices = 10;
		
		Vector3 boxesize = new Vector3(box.x*2.0f/slices, box.y*2.0f/slices, box.z*2.0f/slices);
		Quaternion rot = Quaternion.Euler(0, 270, 90);
		Vector3 instantiateVector = new Vector3(0, 0, 0);
		for (int i = 0; i < 10; i ++) {
			for (int j = 0; j < 10; j ++) {
				if (axis == Axis.x) {
					if (speed < 0) {
						instantiateVector = new Vector3(transform.position.x - box.x, transform.position.y - box.y + j*boxesize.y, transform.position.z - box.z + i*boxesize.z);
					}
					else instantiateVector = new Vector3(transform.position.x + box.x, transform.position.y - box.y + j*boxesize.y, transform.position.z - box.z + i*boxesize.z);
				}
				else if (axis == Axis.z) {
					if (speed < 0) {
						instantiateVector = new Vector3(transform.position.x - box.x + j*boxesize.x, transform.position.y - box.y+ i*boxesize.y, transform.position.z + box.z);
					}
					else instantiateVector = new Vector3(transform.position.x - box.x + j*boxesize.x, transform.position.y - box.y + i*boxesize.y, transform.position.z - box.z);
				}
				Instantiate(smoke, instantiateVector, rot);
			}
		}
	}
	
	IEnumerator reverseSpeed() {
		yield return null;
		speed *= -1;
		acc = 0.0f;
	}
	
	/// <summary>
	/// The first platform fades at 8 per second, about 7 frames per line at 60 fps. Other platforms
	/// fade at 80 per second, within a frame. Each line snaps to f once it is within 0.1.
	/// </summary>
	IEnumerator fadeMatTo(float f) {

		coroutineIsRunning = true;
		float fadeMatSpeed;
		if (type == PlatFormType.first) fadeMatSpeed = 8.0f;
		else fadeMatSpeed = 80.0f;
		while (index < limit) {
			while (Mathf.Abs(lerp[index] - f) > 0.1f) {
				lerp[index] = Mathf.MoveTowards(lerp[index], f, Time.deltaTime* fadeMatSpeed);
				lines[index].material.Lerp(matMat, lightMat, lerp[index]);
				yield return null;
			}
				lines[index].material.Lerp(matMat, lightMat, f);
				if (r.isVisible) {
					// The integer Range gives a pitch of 1, 2 or 3. The clip index runs 0 to 9, so
					// at least 10 clips are needed.
					audioSources[index].pitch = Random.Range(1,4);
					audioSources[index].clip = audioClipLines[Random.Range(0,10)];
					audioSources[index].Play();
				}
				// The target picks the walk: 0 moves up the lines and 1 moves down, with one frame
				// between lines.
				if (index < limit-1 && f == 0.0f) {
					index ++;
					yield return null;
				}
				else if (index > 0 && f == 1.0f) {
					index --;
					yield return null;
				}
				else {
					// When its sweep finishes, the first platform starts moving, shakes the
					// camera, and plays clips 0 to 8 on the first 9 lines at pitch 5.
					if (type == PlatFormType.first) {
						triggered = true;
					Camera.main.SendMessage("setQuake", 2.0f);
					Camera.main.SendMessage("setIntensity", 1.0f);
						InstantiateSmoke();
						audioSource.Play();
					
						for (int i = 0; i < 9; i ++) {
							audioSources[i].pitch = 5.0f;
							audioSources[i].clip = audioClipLines[i];
							audioSources[i].Play();
						}
					}
				coroutineIsRunning = false;
				break;
				}
		
		}

	}
	
	/// <summary>
	/// Runs from both OnCollisionEnter and OnCollisionStay, so the player is re-parented on every
	/// contact frame.
	/// </summary>
	private void playerCollisionCheck(Collision coll) {
		if (coll.gameObject.name == "Player" && !sceneData.playerIsFalling) {
			// On the first touch of the first platform, this flips direction, starts the light
			// sweep, plays the player event animation, resizes the collider, and snaps the
			// platform's X. A player past the right edge is pulled just inside it.
			// coroutineIsRunning, then triggered, keep this from running again.
			if (!triggered && type == PlatFormType.first && !coroutineIsRunning) {
			speed *= -1;
				StopCoroutine(updateMat);
				updateMat = fadeMatTo(1.0f);
				StartCoroutine(updateMat);
				
				Animator playerAnim = coll.transform.GetChild(0).GetComponent<Animator>();
				playerAnim.SetFloat("eventIndex", 0);
				playerAnim.Play("player_events");
				
				GetComponent<BoxCollider>().center = Vector3.zero;
				GetComponent<BoxCollider>().size = new Vector3(15.0f, 6.69939f, 20.0f);
				
				Vector3 newPos = transform.position;
				newPos.x = -194.65f;
				transform.position = newPos;
				
				if (coll.transform.position.x > transform.position.x+box.x) {
				
					coll.transform.position = new Vector3(transform.position.x+box.x*0.9f, coll.transform.position.y, coll.transform.position.z);
				}
				
			}
			if (type == PlatFormType.onStep && !triggered) {
				triggered = true;
				StopCoroutine(updateMat);
				updateMat = fadeMatTo(1.0f);
				StartCoroutine(updateMat);
			}
			else if (type == PlatFormType.offStep && triggered) {
				triggered = false;
				StopCoroutine(updateMat);
				updateMat = fadeMatTo(0.0f);
				StartCoroutine(updateMat);
			}
			// Parenting makes the player ride along with the platform's Translate.
			coll.transform.parent = transform;
		}
	}
}
