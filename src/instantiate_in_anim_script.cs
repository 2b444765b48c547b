/*
 * Player effect handlers. They spawn prefabs from go, drive the dash trail and two reused dash
 * quads, reposition the landing smoke emitter, and flash or whiten the emission of playerMat. They
 * also open the dead menu and switch on the light beam. Start looks up the scene objects most
 * handlers use, so they rely on Start having run. Many effects run as coroutines that change
 * shader values a little each frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class instantiate_in_anim_script : MonoBehaviour {
	public Material[] playerMat;
	public GameObject[] go;

	Rigidbody rb;

	GameObject smokeEmitter;

	Color refColor;

	public Transform sword;

	Transform lightBeam;
	Transform player;

	GameObject popUp;
	GameObject dashTrail;
	TrailRenderer dashTrail_TrailRenderer;

	GameObject dashFx_00;
	Renderer dashFx_00_renderer;

	GameObject dashFx_01;
	Renderer dashFx_01_renderer;
	// Use this for initialization
	void Start () {
		player = GameObject.Find("Player").transform;

		rb = transform.parent.GetComponent<Rigidbody>();

		smokeEmitter = GameObject.Find("smokeEmitter");

		for (int i = 0; i < playerMat.Length; i++) {
			// playerMat entries are material assets, so this changes every renderer using them;
			// 0.7 grey is the level damageColor returns to.
			playerMat[i].SetColor("_EmissionColor", new Color(0.7f,0.7f,0.7f));
		}
		
		// Scenes without lightBeam use lightBeamCube instead.
		if(GameObject.Find("lightBeam") != null){
			lightBeam = GameObject.Find("lightBeam").transform;
		}else{
			lightBeam = GameObject.Find("lightBeamCube").transform;
		}

		dashTrail = GameObject.Find("player_trail");
		dashTrail_TrailRenderer = dashTrail.GetComponent<TrailRenderer>();

		dashFx_00 = GameObject.Find("dashFx_00");
		dashFx_00_renderer = dashFx_00.GetComponent<Renderer>();
		// GameObject.Find skips inactive objects, so each effect is found before it is hidden.
		dashFx_00.SetActive(false);

		dashFx_01 = GameObject.Find("dashFx_01");
		dashFx_01_renderer = dashFx_01.GetComponent<Renderer>();
		dashFx_01.SetActive(false);

		popUp = GameObject.Find("PopUp");
	}

	void parentDashTrail (){
		dashTrail.transform.parent = player;
		dashTrail.transform.localPosition = new Vector3(0,-3,0);

		dashTrail_TrailRenderer.enabled = true;

		// The trail rides with the player for 0.356 s and is then reparented under PopUp, where it
		// stays.
		StartCoroutine(unparentTrail());
	}

	IEnumerator unparentTrail (){
		yield return new WaitForSeconds(0.356f);
		dashTrail.transform.parent = popUp.transform;
	}

	void InstantiateImpactInAnim () {
		Vector3 temp = new Vector3(transform.position.x, transform.position.y - 1.5f, transform.position.z);

		Instantiate(go[0], temp, transform.rotation);
	}

	void InstantiateGhost (float f) {

		Vector3 velo = rb.velocity.normalized;
		// The ghost spawns 1 unit above and 1 unit behind the player along the normalized velocity
		// in X and Z. f becomes its material's alpha.
		Vector3 temp = new Vector3(transform.position.x - velo.x, transform.position.y + 1, transform.position.z - velo.z);

		GameObject instance = (GameObject)(Instantiate(go[1], temp, transform.rotation));

		Renderer rend = instance.GetComponent<Renderer>();
      
      	Color tempAlpha = rend.material.GetColor("_TintColor");

      	tempAlpha.a = f;

      	rend.material.SetColor("_TintColor", tempAlpha);
	}

	void InstantiateSmokeDash () {
		Vector3 temp = new Vector3(transform.position.x, transform.position.y - 2, transform.position.z);

		dashFx_00.SetActive(true);
		dashFx_00_renderer.material.SetColor("_TintColor", new Color(255,255,255,1));
		dashFx_00.transform.position = temp;
		dashFx_00.transform.eulerAngles = new Vector3(90,transform.eulerAngles.y,0);

		dashFx_01.SetActive(true);
		dashFx_01_renderer.material.SetColor("_TintColor", new Color(255,255,255,1));
		dashFx_01.transform.position = temp;
		dashFx_01.transform.eulerAngles = new Vector3(90,transform.eulerAngles.y,0);

		// fadeDashFx raises _Cutoff from 0.25 by 0.0125 a frame, so it reaches 1 in 60 frames.
		// dashFx_00 uses 1.2 times that value and vanishes sooner.
		dashFx_00_renderer.material.SetFloat("_Cutoff", 0.25f);
		dashFx_01_renderer.material.SetFloat("_Cutoff", 0.25f);

		StartCoroutine(fadeDashFx());
	}

	IEnumerator fadeDashFx (){
		while(dashFx_01_renderer.material.GetFloat("_Cutoff") < 1){
			float cut = dashFx_01_renderer.material.GetFloat("_Cutoff");
			cut += 0.0125f;
			dashFx_00_renderer.material.SetFloat("_Cutoff", cut*1.2f);
			dashFx_01_renderer.material.SetFloat("_Cutoff", cut);
			yield return null;
		}
	}

	void resetCloth () {
		transform.parent.SendMessage("startCoroutineResetCloth");
	}


	void emitLandingSmoke () {
		Vector3 temp = new Vector3(transform.position.x, transform.position.y - 1.5f, transform.position.z);

		smokeEmitter.transform.position = temp;

		smokeEmitter.SendMessage("emitSmokes");
	}

	void InstantiateExclamationMark () {
		Vector3 temp = new Vector3(transform.position.x, transform.position.y + 5, transform.position.z);

		Instantiate(go[3], temp, transform.rotation);
	}

	void InstantiateRunSmoke () {
		// Five puffs scattered within ±0.5 in X and Z, 1.8 below the model, laid flat by the 90° X
		// rotation.
		for (int i = 0; i < 5; i++) {
			float dist = 0.5f;
			Vector3 temp = new Vector3(transform.position.x + Random.Range(-dist, dist), transform.position.y - 1.8f, transform.position.z + Random.Range(-dist, dist));

			GameObject instance = (GameObject)(Instantiate(go[4], temp, Quaternion.identity));
			instance.transform.eulerAngles = new Vector3(90,0,0);
		}
	}

	void damageMaterialBright (float f) {
		for (int i = 0; i < playerMat.Length; i++) {
			playerMat[i].SetColor("_EmissionColor", new Color(f,f,f));
			StartCoroutine(damageColor());
		}
	}

	/// <summary>
	/// The lerp factor starts at 0 and grows by 0.0125 a frame. It reaches 1 at frame 81, setting
	/// red to exactly 0.7 and ending the loop. Only playerMat[0] is read.
	/// </summary>
	IEnumerator damageColor () {
		Color refColor = playerMat[0].GetColor("_EmissionColor");
		float inc = 0;
		while(refColor.r > 0.7f){
			refColor = Color.Lerp(refColor, new Color(0.7f,0.7f,0.7f), inc);

			for (int i = 0; i < playerMat.Length; i++) {
				playerMat[i].SetColor("_EmissionColor", refColor);
			}

			inc+= 0.0125f;

			yield return null;
		}
	}

	void activeDeadMenu () {
		GameObject.Find("menu").transform.GetChild(1).gameObject.SetActive(true);
	}

	void materialToWhite () {
		StartCoroutine(materialToWhiteCor());
	}

	/// <summary>
	/// Moves the emission toward 150 grey by a small per-frame fraction, reading playerMat[0] and
	/// writing to every entry.
	/// </summary>
	IEnumerator materialToWhiteCor () {
		Color refColor = playerMat[0].GetColor("_EmissionColor");
		while(refColor.r < 150){
			refColor = Color.Lerp(refColor, new Color(150,150,150,0), Time.deltaTime*0.005f);

			for (int i = 0; i < playerMat.Length; i++) {
				playerMat[i].SetColor("_EmissionColor", refColor);
			}

			yield return null;
		}
	}

	void instantiateArrow () {
		// The spawn point is a fixed child path in the model, so it depends on the model's
		// hierarchy.
		Vector3 temp = transform.GetChild(2).GetChild(1).GetChild(5).position;

		GameObject instance = (GameObject)(Instantiate(go[5], temp, transform.rotation));
	}

	void startCoroutineRunSmoke () {
		StartCoroutine(routineRunSmoke());
	}

	IEnumerator routineRunSmoke (){
		// Emits a run-smoke burst every 0.1 s while speed stays above 10 and bButton is held.
		while(rb.velocity.magnitude > 10f && Input.GetButton("bButton")){
			InstantiateRunSmoke();
			yield return new WaitForSeconds(0.1f);
		}
	}

	void turnLightBeamOn(){
		// In Level_1 the beam stays off; elsewhere, child 4's mesh and child 1 are switched on.
		if(Application.loadedLevelName != "Level_1"){
			lightBeam.transform.GetChild(4).GetComponent<MeshRenderer>().enabled = true;
			lightBeam.transform.GetChild(1).gameObject.SetActive(true);
		}
	}
}
