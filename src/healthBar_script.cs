/*
 * Shows a health bar that floats above the player, appears on demand or on change, and then fades.
 * Health comes from PlayerPrefs and changes through setHealth. At zero or below it triggers the
 * death sequence once.
 */
using UnityEngine;
using System.Collections;

public class healthBar_script : MonoBehaviour {
	
	public int health = 100; 
	Transform p;
	SpriteRenderer sr;
	SpriteRenderer srChild;
	bool playerDead;
	GameObject mainCamera;

	// Use this for initialization
	void Start () {
		// A missing key reads as 0, so the default of 100 stays.
		if (PlayerPrefs.GetInt("player_health")!=0){
			health = PlayerPrefs.GetInt("player_health");
		}
		p=GameObject.Find("Player").transform;
		sr = GetComponent<SpriteRenderer>();
		srChild = transform.GetChild(0).GetComponent<SpriteRenderer>();
		Color c = sr.material.color;
		c.a = 0;
		sr.material.color = c;
		srChild.material.color = c;	
		mainCamera = GameObject.Find("Main Camera");	
		// The child is scaled by health/100, so 100 gives full width and 75 gives 0.75.
		transform.GetChild(0).localScale = new Vector3(health*0.01f, 1, 1);
		playerDead=false;
		sceneData.playerDead=false;
	}
	
	// Update is called once per frame
	void Update () {
		if (!playerDead){
			if (Input.GetButtonDown("joystickButtonRight")){
				setAlpha(1);
				StartCoroutine(fade());
			}
			Vector3 pos = p.transform.position;
			pos.y+=4.5f;
			transform.position=pos;
			// Runs once: after the death animation, light shutdown and sound change are sent,
			// playerDead stops further updates.
			if (health<=0){
				health=0;
				p.SendMessage("playDeadAnimation");
				sceneData.playerDead=true;
				if (GameObject.Find("lightBeam")!=null){
					GameObject.Find("lightBeam").SendMessage("turnOffLight");
				}
				if (GameObject.Find("lightBeamCube")!=null){
					GameObject.Find("lightBeamCube").SendMessage("turnOffLight");
				}
				mainCamera.SendMessage("turnSound",0f);
				StartCoroutine(fade());
				playerDead=true;
			}
		}
	}
	
	/// <summary>
	/// Adds i to health, so negative values deal damage.
	/// </summary>
	void setHealth(int i){
		health+=i;
		setAlpha(1);
		float val = health*0.01f;
		transform.GetChild(0).localScale = new Vector3(val, 1, 1);
		StartCoroutine(fade());
	}
	
	void setAlpha(float a){
		Color c = sr.material.color;
		c.a = a;
		sr.material.color = c;
		srChild.material.color = c;	
	}
	
	IEnumerator fade(){
		while(sr.material.color.a>0){
			Color c = sr.material.color;
			// Fades by 0.02 per frame, about 50 frames from full alpha.
			c.a-=0.02f;
			setAlpha(c.a);
			yield return null;
		}
		setAlpha(0);
	}
}
