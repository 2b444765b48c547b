/*
 * Backs both the main menu and the in-level menus; Start picks which child slot holds which panel
 * from whether the object is named mainMenu. In a level, Update opens and closes the pause panel
 * by setting Time.timeScale. The button handlers save or wipe progress in PlayerPrefs under keys
 * built from the loaded level number, then pass the target level to the loadingFade object through
 * loadLevel. Saved data covers the light beam's index and position, the player's x and z, health,
 * and pushCube positions from level 5 onward.
 */
using UnityEngine;

// Script relative to all the menu and buttons functions

public class menuFunction_script : MonoBehaviour {

	private GameObject pauseMenu;
	private GameObject deathMenu;
	private GameObject endLevelMenu;
	private GameObject confirmMenu;
	private GameObject selectLevelMenu;
	private AudioSource audioSource;
	public AudioClip[] sounds;
	private GameObject mainCamera;
	private GameObject loadingFade;
	private GameObject lightBeam;
	private GameObject hb;
	private bool stop;
	private float pausedFrame;
	private int index;
	private int lastMenu;
	private GameObject player; // player gameobject

	private int levelLoadCheat;

	void Start () {
		// Child order is fixed. In a level, slot 0 is pause, 1 death, 2 end of level and 3
		// confirm. In the main menu, slot 1 is confirm and 3 is level select, while 0 (start) and
		// 2 (erase progression) are switched by the handlers below. Fields set for one kind of
		// menu stay null in the other.
		if (gameObject.name != "mainMenu") {
			pauseMenu = transform.GetChild (0).gameObject;
			deathMenu = transform.GetChild (1).gameObject;
			endLevelMenu = transform.GetChild(2).gameObject;
			hb = GameObject.Find("hb");
			confirmMenu = transform.GetChild (3).gameObject;
		}
		else {
			confirmMenu = transform.GetChild(1).gameObject;
			selectLevelMenu = transform.GetChild(3).gameObject;
		}
		loadingFade = GameObject.Find ("loadingFade");
		audioSource = GetComponent<AudioSource> ();
		lightBeam = GameObject.Find ("lightBeam");
		player = GameObject.Find ("Player");

		// complicated but works. adapts the menu buttons position depending on the progression advancement
		if (transform.GetChild (0).gameObject.name == "startMenu") {
			// PlayerPrefs returns 0 for missing keys. With no progress (current level at most 1
			// and no saved beam index for level 1), children 1 and 2 are hidden and 0 and 3 are
			// restacked. With some level-1 progress, only child 2 is hidden and three buttons are
			// stacked 30 units apart.
			if (PlayerPrefs.GetInt ("currentLevel") <= 1) {
				if (PlayerPrefs.GetInt ("level_index_1") == 0){
					transform.GetChild(0).GetChild(1).gameObject.SetActive(false);
					transform.GetChild(0).GetChild(2).gameObject.SetActive(false);
					transform.GetChild(0).GetChild(0).GetComponent<RectTransform>().localPosition = new Vector3(0f, -265f, 0f);
					transform.GetChild(0).GetChild(3).GetComponent<RectTransform>().localPosition = new Vector3(0f, -295f, 0f);
				}
				else if (PlayerPrefs.GetInt ("level_index_1") >= 1){
					transform.GetChild(0).GetChild(2).gameObject.SetActive(false);
					transform.GetChild(0).GetChild(0).GetComponent<RectTransform>().localPosition = new Vector3(0f, -265f, 0f);
					transform.GetChild(0).GetChild(1).GetComponent<RectTransform>().localPosition = new Vector3(0f, -295f, 0f);
					transform.GetChild(0).GetChild(3).GetComponent<RectTransform>().localPosition = new Vector3(0f, -325f, 0f);
				}
			}
			else if (PlayerPrefs.GetInt ("currentLevel") <= 1){
				transform.GetChild(0).GetChild(2).gameObject.SetActive(false);
				transform.GetChild(0).GetChild(0).GetComponent<RectTransform>().localPosition = new Vector3(0f, -250f, 0f);
				transform.GetChild(0).GetChild(3).GetComponent<RectTransform>().localPosition = new Vector3(0f, -310f, 0f);
			}
		}
	}

	void Update () {
		if (gameObject.name != "mainMenu") {
			// mainCamera is only assigned here, so pause and resume rely on Update having run at
			// least once before them.
			mainCamera = GameObject.Find ("Main Camera");

			// quit pause menu
			if (pauseMenu.activeInHierarchy && Time.timeScale == 0f && Input.GetKey (KeyCode.Escape)) {
				resume ();
			}

			if (!endLevelMenu.activeInHierarchy && !deathMenu.activeInHierarchy && !confirmMenu.activeInHierarchy) {
				// Return opens the pause menu only if more than 0.5 of fixedTime has passed since
				// the last pause. stop blocks pausing once a level load has begun.
				if (Input.GetKey (KeyCode.Return) && Time.fixedTime - pausedFrame > 0.5f && !stop) {
					pause ();
				}

				// The start button toggles on timeScale: 1 counts as running, and any other value
				// counts as paused.
				if (Input.GetButtonDown("startButton") && !stop) {
					if (Time.timeScale == 1f) {
						pause ();
					} else {
						resume ();
					}
				}
			}
		} else if (selectLevelMenu.activeInHierarchy) {
			if (Input.GetButtonDown("bButton") || Input.GetKeyDown(KeyCode.Escape)){
				returnFromSelectMenu();
			}
		}
	}

	public void restart() {
		// Zeroing this level's beam index and deleting its saved beam and player coordinates makes
		// the reload start the level fresh. Cube positions are zeroed only from level 5, the same
		// threshold used when they are saved.
		PlayerPrefs.SetInt ("level_index_" + Application.loadedLevel, 0);

		// erase player_health
		PlayerPrefs.SetInt ("player_health", 100);
		
		PlayerPrefs.DeleteKey ("level_" + Application.loadedLevel + "_PosX");
		PlayerPrefs.DeleteKey ("level_" + Application.loadedLevel + "_PosY");
		PlayerPrefs.DeleteKey ("level_" + Application.loadedLevel + "_PosZ");
		PlayerPrefs.DeleteKey ("level_" + Application.loadedLevel + "_player_PosX");
		PlayerPrefs.DeleteKey ("level_" + Application.loadedLevel + "_player_PosZ");

		if (Application.loadedLevel >= 5) {	
			eraseCubePosition();
		}

		loadLevel (Application.loadedLevel);
	}

	public void resume() {
		pauseMenu.SetActive (false);
		Time.timeScale = 1f;
		mainCamera.SendMessage ("turnSound", 1f);
		hb.SendMessage ("setAlpha", 0f);
	}
	public void quit () {
		// Without a lightBeam, index keeps its earlier value (0 unless set before), and that value
		// is what gets stored.
		if (lightBeam != null) {
			index = lightBeam.GetComponent<moveLight_script> ().index;
		}
		PlayerPrefs.SetInt("level_index_" + Application.loadedLevel, index);
		PlayerPrefs.SetInt("currentLevel", Application.loadedLevel);

		// Positions are saved only outside level 0 and while the beam follows its target. They use
		// the same level_N_PosX/Y/Z and level_N_player_PosX/Z keys that restart deletes.
		if (Application.loadedLevel != 0 && lightBeam != null && lightBeam.GetComponent<moveLight_script> ().followingTarget) {
			PlayerPrefs.SetFloat ("level_" + Application.loadedLevel + "_PosX", lightBeam.transform.position.x);
			PlayerPrefs.SetFloat ("level_" + Application.loadedLevel + "_PosY", lightBeam.transform.position.y);
			PlayerPrefs.SetFloat ("level_" + Application.loadedLevel + "_PosZ", lightBeam.transform.position.z);
			PlayerPrefs.SetFloat("level_" + Application.loadedLevel + "_player_PosX", player.transform.position.x);
			PlayerPrefs.SetFloat("level_" + Application.loadedLevel + "_player_PosZ", player.transform.position.z);
		}
		if (GameObject.Find ("hb") != null) {
			PlayerPrefs.SetInt("player_health", GameObject.Find("hb").GetComponent<healthBar_script>().health);
		}

		if (Application.loadedLevel >= 5) {
			saveCubePosition();
		}

		Application.Quit();
	}

	private void pause() {
		pauseMenu.SetActive (true);
		Time.timeScale = 0f;
		// pausedFrame feeds the 0.5 s guard in Update. The two messages dim the sound to 0.1 and
		// set the health bar alpha to 1, and resume reverses both.
		pausedFrame = Time.fixedTime;
		hb.SendMessage ("setAlpha" , 1f);
		mainCamera.SendMessage ("turnSound", 0.1f);
	}
	
	public void newGame () {
		// Clears every key, including the completion flags that initSelectMenu reads.
		PlayerPrefs.DeleteAll();

		loadLevel (1);
	}
	public void continueGame () {
		// A missing currentLevel reads as 0, which loads scene 0.
		loadLevel (PlayerPrefs.GetInt ("currentLevel"));
	}
	public void goToNextLevel () {
		loadLevel (Application.loadedLevel + 1);
		PlayerPrefs.SetInt ("player_health", 100);
	}
	public void backToMainMenu () {
		// Unity applies a scene load at the end of the frame at the earliest, so
		// Application.loadedLevel below still names the level being left.
		loadLevel (0);
		if (GameObject.Find ("lightBeam") != null) {
			index = GameObject.Find ("lightBeam").GetComponent<moveLight_script> ().index;
		}
		PlayerPrefs.SetInt ("level_index_" + Application.loadedLevel, index);
		PlayerPrefs.SetInt("currentLevel", Application.loadedLevel);

		PlayerPrefs.SetInt ("player_health", GameObject.Find ("hb").GetComponent<healthBar_script>().health);
		if (lightBeam != null && lightBeam.GetComponent<moveLight_script> ().followingTarget) {
			PlayerPrefs.SetFloat ("level_" + Application.loadedLevel + "_PosX", lightBeam.transform.position.x);
			PlayerPrefs.SetFloat ("level_" + Application.loadedLevel + "_PosY", lightBeam.transform.position.y);
			PlayerPrefs.SetFloat ("level_" + Application.loadedLevel + "_PosZ", lightBeam.transform.position.z);
			PlayerPrefs.SetFloat("level_" + Application.loadedLevel + "_player_PosX", player.transform.position.x);
			PlayerPrefs.SetFloat("level_" + Application.loadedLevel + "_player_PosZ", player.transform.position.z);
		}

		if (Application.loadedLevel >= 5) {
			saveCubePosition();
		}
	}

	public void playValidSound () {
		// sounds must hold at least two clips, and slot 1 is played at normal pitch.
		audioSource.clip = sounds[1];
		audioSource.pitch = 1f;
		audioSource.Play();
	}

	/// <summary>
	/// Time is restored in case the game was paused. Disabling the EventSystem stops further UI
	/// input, and stop makes Update ignore pause input while the fade loads the scene.
	/// </summary>
	private void loadLevel (int i) {
		playValidSound ();
		Time.timeScale = 1f;
		GameObject.Find("EventSystem").SetActive (false);
		loadingFade.SendMessage ("loadLevel", i);
		stop = true;
	}

	public void loadLevelFromStart (int i) {
		// Zeroing the chosen level's beam index makes it start from its beginning.
		PlayerPrefs.SetInt ("level_index_" + i, 0);
		loadLevel (i);
	}

	public void returnToLastMenu () {
		confirmMenu.SetActive (false);
		transform.GetChild (lastMenu).gameObject.SetActive (true);
	}

	public void initConfirmMenu () {
		// When several children are active, the highest-numbered one wins. returnToLastMenu later
		// reactivates it after the confirm panel closes.
		for (int i = 0; i < transform.childCount; i++) {
			if (transform.GetChild (i).gameObject.activeInHierarchy) {
				lastMenu = i;
			}
		}
		transform.GetChild (lastMenu).gameObject.SetActive (false);
		confirmMenu.SetActive (true);
	}
	
	public void initEraseProgressionMenu () {
		// With nothing to lose, the erase prompt is skipped and a new game starts at once.
		// Otherwise the start panel at child 0 gives way to the prompt at child 2.
		if (PlayerPrefs.GetInt ("currentLevel") <= 1 && PlayerPrefs.GetInt ("level_index_1") == 0) {
			newGame ();
		} else {
			transform.GetChild (0).gameObject.SetActive (false);
			transform.GetChild (2).gameObject.SetActive (true);
		}
	}

	public void returnBackFromProgressionErase () {
		transform.GetChild (2).gameObject.SetActive (false);
		transform.GetChild (0).gameObject.SetActive (true);
	}

	public void initSelectMenu () {
		transform.GetChild (0).gameObject.SetActive (false);
		transform.GetChild (3).gameObject.SetActive (true);
		// The button at child k of the select panel is disabled while Level_k_completed reads 0,
		// which includes a key that was never set.
		if (PlayerPrefs.GetInt ("Level_1_completed") == 0) {
			transform.GetChild (3).GetChild (1).GetComponent<UnityEngine.UI.Button> ().interactable = false;
		}
		if (PlayerPrefs.GetInt ("Level_2_completed") == 0) {
			transform.GetChild (3).GetChild (2).GetComponent<UnityEngine.UI.Button> ().interactable = false;
		}
		if (PlayerPrefs.GetInt ("Level_3_completed") == 0) {
			transform.GetChild (3).GetChild (3).GetComponent<UnityEngine.UI.Button> ().interactable = false;
		}
		if (PlayerPrefs.GetInt ("Level_4_completed") == 0) {
			transform.GetChild (3).GetChild (4).GetComponent<UnityEngine.UI.Button> ().interactable = false;
		}
		if (PlayerPrefs.GetInt ("Level_5_completed") == 0) {
			transform.GetChild (3).GetChild (5).GetComponent<UnityEngine.UI.Button> ().interactable = false;
		}
	}

	private void returnFromSelectMenu () {
		transform.GetChild (3).gameObject.SetActive (false);
		transform.GetChild (0).gameObject.SetActive (true);
	}

	public void deathRestart() {
		loadLevel (Application.loadedLevel);
	}

	public void saveCubePosition () {
		// Objects with either tag whose name begins with pushCube are stored under "level_N <name>
		// posX/posY/posZ". The length check keeps Substring from throwing on names shorter than
		// eight characters; such a name is compared whole and cannot match. Objects sharing a name
		// overwrite each other's keys.
		GameObject[] g = GameObject.FindGameObjectsWithTag ("cameraTargettable");
		
		for (int i = 0; i < g.Length; i++) {
			string name = g[i].gameObject.name;
			string subName = name.Length >= 8 ? name.Substring(0, 8) : name;
			if (subName == "pushCube"){
				PlayerPrefs.SetFloat("level_" + Application.loadedLevel + " " + name + " posX", g[i].transform.position.x);
				PlayerPrefs.SetFloat("level_" + Application.loadedLevel + " " + name + " posY", g[i].transform.position.y);
				PlayerPrefs.SetFloat("level_" + Application.loadedLevel + " " + name + " posZ", g[i].transform.position.z);
				
			}
		}
		GameObject[] h = GameObject.FindGameObjectsWithTag ("pushable");
		
		for (int i = 0; i < h.Length; i++) {
			string name = h[i].gameObject.name;
			string subName = name.Length >= 8 ? name.Substring(0, 8) : name;
			if (subName == "pushCube"){
				PlayerPrefs.SetFloat("level_" + Application.loadedLevel + " " + name + " posX", h[i].transform.position.x);
				PlayerPrefs.SetFloat("level_" + Application.loadedLevel + " " + name + " posY", h[i].transform.position.y);
				PlayerPrefs.SetFloat("level_" + Application.loadedLevel + " " + name + " posZ", h[i].transform.position.z);
				
			}
		}
	}

	public void eraseCubePosition () {
		// Writes zeros instead of deleting, so the keys remain present with 0 values.
		GameObject[] g = GameObject.FindGameObjectsWithTag ("cameraTargettable");
		
		for (int i = 0; i < g.Length; i++) {
			string name = g[i].gameObject.name;
			string subName = name.Length >= 8 ? name.Substring(0, 8) : name;
			if (subName == "pushCube"){
				PlayerPrefs.SetFloat("level_" + Application.loadedLevel + " " + name + " posX", 0f);
				PlayerPrefs.SetFloat("level_" + Application.loadedLevel + " " + name + " posY", 0f);
				PlayerPrefs.SetFloat("level_" + Application.loadedLevel + " " + name + " posZ", 0f);
				
			}
		}
		GameObject[] h = GameObject.FindGameObjectsWithTag ("pushable");
		
		for (int i = 0; i < h.Length; i++) {
			string name = h[i].gameObject.name;
			string subName = name.Length >= 8 ? name.Substring(0, 8) : name;
			if (subName == "pushCube"){
				PlayerPrefs.SetFloat("level_" + Application.loadedLevel + " " + name + " posX", 0f);
				PlayerPrefs.SetFloat("level_" + Application.loadedLevel + " " + name + " posY", 0f);
				PlayerPrefs.SetFloat("level_" + Application.loadedLevel + " " + name + " posZ", 0f);
				
			}
		}
	}
}
