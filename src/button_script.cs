/*
 * Drives a floor button that opens the one or two door animators in its parent. Entering the
 * trigger presses the button, sets the doors' isTriggered flag and starts a timer. After the
 * stepper leaves, Update raises the button over timerLimit seconds and then closes the doors. When
 * the lightBeam index equals this button's nonzero index, stayOpen keeps it pressed for good by
 * zeroing timerLimit, which makes Update return early from then on.
 */
using UnityEngine;

// Script that handles the buttons that opens doors

public class button_script : MonoBehaviour {
	bool isTriggered;
	bool isStepped;
	public float timerLimit;
	float timer;
	Vector3 startPos;
	Vector3 triggeredPos;
	Renderer line_renderer;
	public Material mat;
	public Material white;
	Animator[] door;
	public int index;
	int levelIndex;
	bool surpriseFlag;
	AudioSource audioSource;

	void Start () {
		startPos = transform.position;
		triggeredPos = new Vector3(transform.position.x, transform.position.y - 0.3f, transform.position.z);
		line_renderer = transform.GetChild(0).GetComponent<Renderer> ();
		line_renderer.material.Lerp (mat, white, 0f);
		// A parent with three children is taken to hold one door at child 0. Any other child count
		// is read as two doors at children 0 and 1.
		if (transform.parent.childCount == 3){
			door = new Animator[1];
			door[0] = transform.parent.GetChild(0).GetComponent<Animator>();
		}else{
			door = new Animator[2];
			door[0] = transform.parent.GetChild(0).GetComponent<Animator>();
			door[1] = transform.parent.GetChild(1).GetComponent<Animator>();
		}
		audioSource = GetComponent<AudioSource> ();
	}
	
	void Update () {
		if (timerLimit == 0)
			return;

		// OnTriggerStay keeps resetting the timer here, so the countdown only starts from the
		// frame the stepper leaves.
		if (isStepped) {
			timer = Time.fixedTime;
			return;
		}

		if (index == levelIndex && index != 0) {
			stayOpen();
		}

		levelIndex = GameObject.Find ("lightBeam").GetComponent<moveLight_script>().index;
		
		if (isTriggered) {
			float t = Time.fixedTime - timer;
			// Map turns elapsed time into a 0 to 1 fraction, clamped at both ends. For example,
			// with timerLimit 2 and 0.5 s elapsed, t is 0.5 / 2 = 0.25.
			t = Map(0, 1, 0 , timerLimit, t);
			transform.position = Vector3.Lerp(triggeredPos, startPos, t);
			line_renderer.material.Lerp(white, mat, t);
			if (Time.fixedTime - timer > timerLimit) {
				transform.position = startPos;
				isTriggered = false;
				for ( int i = 0; i < door.Length; i++){
					door[i].SetBool("isTriggered", false);
				}
			}
		}
	}

	void OnTriggerExit () {
		isStepped = false;
	}
	
	void OnTriggerEnter(Collider coll) {
		if (!isTriggered) {
			if (gameObject.name == "firstButton" && !surpriseFlag){
				coll.GetComponent<player_move_script>().lookAtTarget = door[0].transform.position;
				Animator anim = coll.transform.GetChild(0).GetComponent<Animator>();
				anim.SetFloat("eventIndex", 0f);
				anim.Play("player_events");
				surpriseFlag = true;
			}
			audioSource.Play();
			isTriggered = true;
			timer = Time.fixedTime;
			transform.position = triggeredPos;
			line_renderer.material.Lerp(mat, white, 1f);
			for ( int i = 0; i < door.Length; i++){
				door[i].SetBool("isTriggered", true);
			}
		}
	}

	void OnTriggerStay () {
		isStepped = true;
	}
	
	float Map(float from, float to, float from2, float to2, float value){
		if(value <= from2)
			return from;
		else if(value >= to2)
			return to;
		else
			return (to - from) * ((value - from2) / (to2 - from2)) + from;
	}

	void stayOpen () {
		timerLimit = 0;
		audioSource.Play();
		isTriggered = true;
		timer = Time.fixedTime;
		transform.position = triggeredPos;
		line_renderer.material.Lerp(mat, white, 1f);
		for ( int i = 0; i < door.Length; i++){
			door[i].SetBool("isTriggered", true);
		}
	}
}
