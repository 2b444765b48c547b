/*
 * Shows a half-transparent copy of linkedObj with its texture. When the copy is visible, the
 * original is not, and the y button is held, checkFall runs once per enable. Over empty space it
 * moves linkedObj here under father, clears the player's grab animation and hides itself.
 */
using UnityEngine;

public class fakeGrab_script : MonoBehaviour {

	Renderer r;
	public Transform linkedObj;
	public Transform father;
	bool flag=false;
	// Use this for initialization
	void Start () {
		r = GetComponent<Renderer>();
		Color c = linkedObj.GetComponent<Renderer>().material.color;
		c.a = 0.5f;
		r.material.color=c;
		r.material.SetTexture ("_MainTex", linkedObj.GetComponent<Renderer>().material.GetTexture("_MainTex"));
	}
	
	void OnEnable(){
		flag=false;
	}
	
	// Update is called once per frame
	void Update () {
		if (r.isVisible && Input.GetButton("yButton") && !linkedObj.GetComponent<Renderer>().isVisible && flag==false){
			checkFall();
			flag=true;
		}
	}
	
	void checkFall(){
		if (!onGround()){
			linkedObj.transform.position = transform.position;
			linkedObj.transform.parent = father;
			GameObject.Find("Player").transform.GetChild(0).GetComponent<Animator>().SetBool("isGrabbing",false);
			gameObject.SetActive(false);
		}
	}
	
	bool onGround(){
		// Mask 256 is layer 8; ground within 5 units below counts.
		bool coll = Physics.Linecast(transform.position,new Vector3(transform.position.x,transform.position.y-5f,transform.position.z),256);
		if (coll){
			return true;
		}
		return false;
	}
}
