/*
 * Moves a light beam along the children of the object named "Path" and advances it to the next
 * waypoint when the player comes within 4 units of the beam on the XZ plane. It ends the level
 * once the player is within 2 units of the last waypoint. Awake restores either a saved waypoint
 * index or a saved free position from PlayerPrefs, then places the beam, the player and the camera
 * and starts the light fade-in. Update fades the beam and impact materials back in after each move
 * and scrolls the beam texture. Each frame it also writes the index and the beam position into
 * sceneData, where sunTuringOn_script reads the position.
 */
using UnityEngine;
using System.Collections;

public class moveLight_script : MonoBehaviour {
	
	private Transform player;
	/// <summary>
	/// Waypoints in the child order of "Path", so index must stay within 0 to Length-1.
	/// </summary>
	private Transform[] pathPos;
	/// <summary>
	/// In follow mode this is the beam's own transform, or whatever goToTransform last received.
	/// Update then copies its X and Z onto the beam.
	/// </summary>
	public Transform currentTarget;
	public int index;
	private Renderer r;
	private Light childLight;
	private Light endLight;
	/// <summary>
	/// Static, so it is shared by every instance and overwritten by the last Awake to run. Update
	/// uses it as the ceiling for the light fade-in.
	/// </summary>
	public static float startIntensity;

	public AudioClip[] lightReached;
	private GameObject impact;
	private AudioSource audioSource;
	
	private float pongValue;
	private bool playerDead;
	/// <summary>
	/// Set only by endLevel. It freezes Update's beam logic, but the sceneData writes at the end of
	/// Update still run.
	/// </summary>
	private bool stop;
	
	public bool followingTarget;
	
	private Transform lightBeamMesh;
	private Transform particleSystemPos;
	private Transform lightBeamImpact;
	private Transform lightBeamImpactChild;
	private Renderer lightBeamImpactRenderer;
	private Renderer lightBeamImpactRendererChild;
	/// <summary>
	/// Alpha ceiling that Update fades the impact materials back up to after turnOffLightBeamImpact
	/// zeroes them.
	/// </summary>
	private Color lightBeamStartColor;
	
	private bool stopScript;
	
	void Awake() {
		// Relies on a fixed child order: 0 light, 1 particles, 2 impact, 3 end light, 4 beam mesh,
		// 5 impact ring. Reordering the hierarchy breaks every GetChild lookup here.
		r = transform.GetChild(4).GetComponent<Renderer>();
		player = GameObject.Find("Player").transform;

		lightBeamMesh = transform.GetChild(4);
		lightBeamImpact = transform.GetChild(5);
		lightBeamImpactChild = lightBeamImpact.GetChild(0);
		lightBeamImpactRenderer = lightBeamImpact.GetComponent<Renderer>();
		lightBeamImpactRendererChild = lightBeamImpactChild.GetComponent<Renderer>();
		// The tint is read before turnOffLightBeamImpact zeroes its alpha, so the original alpha
		// is kept as the fade-in target.
		lightBeamStartColor = lightBeamImpactRenderer.material.GetColor("_TintColor");
		turnOffLightBeamImpact();
		particleSystemPos = transform.GetChild(1);
		
		GameObject path = GameObject.Find("Path");
		int childCount = path.transform.childCount;
		pathPos = new Transform[childCount];
		for (int i = 0; i < childCount; i ++)
		{
			pathPos[i] = path.transform.GetChild(i);
		}
		
		// A missing key returns 0, so a level with no save starts at the first waypoint.
		index = PlayerPrefs.GetInt("level_index_" + Application.loadedLevel);
		// A saved position of exactly 0 on both X and Z counts as no save, and the beam stays on
		// the path.
		if (PlayerPrefs.GetFloat("level_" + Application.loadedLevel + "_PosX") != 0.0f || PlayerPrefs.GetFloat("level_" + Application.loadedLevel + "_PosZ") != 0.0f) followingTarget = true; 
	
		if (!followingTarget) {
			currentTarget = pathPos[index];
		}
		else {
			currentTarget = transform;
			currentTarget.position = new Vector3(PlayerPrefs.GetFloat("level_" + Application.loadedLevel + "_PosX"), PlayerPrefs.GetFloat("level_" + Application.loadedLevel + "_PosY"), PlayerPrefs.GetFloat("level_" + Application.loadedLevel + "_PosZ"));
		}
			
		audioSource = GetComponent<AudioSource>();
		endLight = transform.GetChild(3).GetComponent<Light>();
		childLight = transform.GetChild(0).GetComponent<Light>();
		startIntensity = childLight.intensity;
		// Overrides the scene's light intensity with 1 for level 6 while index is 4 or less.
		if (Application.loadedLevel == 6 && index <= 4) startIntensity = 1.0f;
		childLight.intensity = 0.0f;
		// The Lerp closes Time.deltaTime*0.2 of the remaining gap each frame. At 60 fps that is
		// about 0.33 percent per frame.
		StartCoroutine(setIntensityTo(startIntensity));
		impact = transform.GetChild(2).gameObject;
		Vector3 pos = new Vector3(currentTarget.position.x, transform.position.y, currentTarget.position.z);
		transform.position = pos;
		
		// Resuming mid-path puts the player on the previous waypoint's first child, or on the
		// waypoint itself. goTo then places the beam, and the camera centres on the waypoint 68
		// units back on Z.
		if(index > 0 && !followingTarget) {
		
			if (pathPos[index - 1].GetChild(0) != null) {
				player.position = pathPos[index - 1].GetChild(0).transform.position;
			}
			else {
				player.position = pathPos[index - 1].transform.position;
			}
			
			goTo(index);
			Camera.main.transform.position = new Vector3(pathPos[index].transform.position.x, Camera.main.transform.position.y, pathPos[index].transform.position.z - 68.0f);
		}
		else if (followingTarget) {
			// Only X and Z are restored; the player keeps the current height.
			player.position = new Vector3(PlayerPrefs.GetFloat("level_" + Application.loadedLevel + "_player_PosX"), player.position.y, PlayerPrefs.GetFloat("level_" + Application.loadedLevel + "_player_PosZ"));
		}
		
		// In every level but 1 the beam mesh and particles appear after 2 seconds. Until then
		// Update returns early at its first check.
		if (Application.loadedLevel != 1) StartCoroutine(waitPlayerToMove());
		// Written here so readers of sceneData have a position before the first Update.
		sceneData.lightBeamPos = transform.position;
		
	}
	
	void FixedUpdate() {
		lightBeamImpact.Rotate(0, 0, 0.5f);
		lightBeamImpactChild.Rotate(0, 0, -0.6f);
	}
	
	void Update() {
		if (!stop) {
			// This return also skips the sceneData writes at the end of Update while the beam mesh
			// is hidden.
			if (!lightBeamMesh.GetComponent<MeshRenderer>().enabled) return;
			
			Color c = lightBeamImpactRenderer.material.GetColor("_TintColor");
			// Alpha climbs 0.01 per frame. Because the test is <=, it can end up to 0.01 above the
			// start alpha.
			if (c.a <= lightBeamStartColor.a) {
				c.a += 0.01f;
				lightBeamImpactRenderer.material.SetColor("_TintColor", c);
				lightBeamImpactRendererChild.material.SetColor("_TintColor", c);
			}
			lightBeamAnimation();
			
			
			if (!followingTarget) {
				Vector2 pos = new Vector2(lightBeamMesh.position.x, lightBeamMesh.position.z);
				Vector2 pPos = new Vector2(player.position.x, player.position.z);
				
				float distBetweenPlayerAndBeam = Vector2.Distance (pos, pPos);
				// Worked case with 5 waypoints: within 4 units at index 3, index becomes 4 and
				// goTo moves the beam. At index 4, the last one, the player must get within 2
				// units to end the level.
				if (distBetweenPlayerAndBeam < 4.0f) {
					if (index < pathPos.Length - 1) {
						index ++;
						goTo(index);
					}
					else {
						if (distBetweenPlayerAndBeam < 2.0f) {
							endLevel();
						}
					}
				}
			}
			else {
				if (currentTarget != null) {
				
				Vector3 pos = new Vector3(currentTarget.position.x, transform.position.y, currentTarget.position.z);
				transform.position = pos;
				}
			}
			// Fades the beam tint to 1 and the light to startIntensity by 0.1 per frame.
			// turnOffLight sets playerDead to stop this so its own fade-out is not undone.
			if (!playerDead) {
				Color tint = r.material.GetColor("_TintColor");
				if (tint.a < 1.0f) {
					tint.a += 0.01f;
				}
				if (childLight.intensity < startIntensity) childLight.intensity += 0.1f;
				r.material.SetColor("_TintColor", tint);
			}
			
		}
		sceneData.currentIndexPath = index;
		
		sceneData.lightBeamPos = transform.position;
	}
	
	/// <summary>
	/// Informs the player and sceneData, records completion under the level name, and sets stop so
	/// Update cannot call this again. The end light then creeps toward 8 at 0.02*deltaTime of the
	/// gap per frame.
	/// </summary>
	private void endLevel() {
		player.SendMessage("endLevel_reached");
		sceneData.endOfLevelReached = true;
		PlayerPrefs.SetInt(Application.loadedLevelName + "_completed", 1);
		impact.SendMessage("playImpact");
		stop = true;
		StartCoroutine(setEndlightIntensity(8.0f));
	}
	
	private void lightBeamAnimation() {
		// PingPong of time*0.2 over 0 to 2 swings the X scale between -4 and -2. For example, at
		// time 5 the value is 1 and the scale is -3.
		pongValue = Mathf.PingPong(Time.time*0.2f, 2);
		r.material.mainTextureScale = new Vector2(-4 + pongValue, 0.33f);
		
		Vector2 offset = r.material.GetTextureOffset("_MainTex");
		offset.x += 0.005f;
		r.material.SetTextureOffset("_MainTex", offset);
	}
	
	/// <summary>
	/// Lifts the beam 19.28 units above waypoint i and shifts the mesh, impact, particles and
	/// impact ring by the XZ of the waypoint's first child. The waypoint therefore needs at least
	/// one child. Zeroing the beam alpha lets Update fade it back in.
	/// </summary>
	private void goTo(int i) {
			currentTarget = pathPos[i].transform;
			Vector3 offset = currentTarget.transform.GetChild(0).transform.localPosition;
			turnOffLightBeamImpact();
			transform.position = new Vector3(currentTarget.position.x, currentTarget.position.y + 19.28f, currentTarget.position.z);
			lightBeamMesh.transform.localPosition = new Vector3(offset.x, lightBeamMesh.transform.localPosition.y, offset.z);
			impact.transform.transform.localPosition = new Vector3(offset.x, impact.transform.localPosition.y, offset.z);
			particleSystemPos.transform.localPosition = new Vector3(offset.x, particleSystemPos.transform.localPosition.y, offset.z);
			lightBeamImpact.transform.localPosition = new Vector3(offset.x, lightBeamImpact.transform.localPosition.y, offset.z);
			Color c = r.material.GetColor("_TintColor");
			c.a = 0.0f;
			r.material.SetColor("_TintColor", c);
			childLight.intensity = 1.0f;
			impact.SendMessage("playImpact");
			
			// The integer Random.Range excludes its upper bound, so any clip can be chosen; the
			// array needs at least one entry.
			audioSource.clip = lightReached[Random.Range(0,lightReached.Length)];
			audioSource.Play();
			index = i;
	}
		
	/// <summary>
	/// Same relocation as goTo, but with no child offsets and no change to index, and the beam
	/// children keep their local positions.
	/// </summary>
	public void goToTransform(Transform t) {
		currentTarget = t;
		Vector3 pos = new Vector3(currentTarget.position.x, currentTarget.position.y + 19.28f, currentTarget.position.z);
		transform.position = pos;
		Color c = r.material.GetColor("_TintColor");
		c.a = 0.0f;
		r.material.SetColor("_TintColor", c);
		
		turnOffLightBeamImpact();
		
		childLight.intensity = 1.0f;
		impact.SendMessage("playImpact");
		
		audioSource.clip = lightReached[Random.Range(0,lightReached.Length)];
		audioSource.Play();
	}
	
	/// <summary>
	/// index must be above 0, or goTo reads pathPos[-1].
	/// </summary>
	private void downIndex() {
		index --;
		goTo(index);
	}
	
	private void turnOffLight() {

		playerDead = true;
		// Stops the fade-in from Awake, which never ends and would hold the light up against this fade.
		StopAllCoroutines();
		StartCoroutine(setIntensityTo(0.0f));
	}
	
	/// <summary>
	/// Also records the transform as the camera target in sceneData before the beam moves to it.
	/// </summary>
	private void setCurrentTarget (Transform t) {
		sceneData.currentCameraTarget = t;
		currentTarget = t;
		goToTransform(t);
	}
	
	private void turnOffLightBeamImpact() {
		
		
		Color c = lightBeamImpactRenderer.material.GetColor("_TintColor");
		c.a = 0.0f;
		lightBeamImpactRenderer.material.SetColor("_TintColor", c);
		lightBeamImpactRendererChild.material.SetColor("_TintColor", c);
	}
	
	/// <summary>
	/// The loop exits only when the intensity exactly equals f.
	/// </summary>
	IEnumerator setIntensityTo(float f) {
		while (childLight.intensity != f) {
			childLight.intensity = Mathf.Lerp (childLight.intensity, f, Time.deltaTime*0.2f);
			yield return null;
		}
	}
	
	IEnumerator setEndlightIntensity(float f) {
		while (endLight.intensity != f) {
			endLight.intensity = Mathf.Lerp (endLight.intensity, f, Time.deltaTime*0.02f);
			yield return null;
		}
	}
	
	private void turnOffParticleSystemAndLightBeam() {
		lightBeamMesh.gameObject.SetActive(false);
		particleSystemPos.gameObject.SetActive(false);
		lightBeamImpact.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Reveals the beam mesh (child 4) and the particles (child 1), which lets Update's beam logic
	/// run.
	/// </summary>
	IEnumerator waitPlayerToMove() {
		yield return new WaitForSeconds(2.0f);
		transform.GetChild(4).GetComponent<MeshRenderer>().enabled = true;
		transform.GetChild(1).gameObject.SetActive(true);
	}
}
