using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the game's scenes object by object, named, tagged, layered and ordered as the scripts look them up.
/// Missing art is a blank placeholder: plain materials, clips and meshes.
/// </summary>
public static class levelBuilder {

	public static GameObject make (string name, Transform parent, Vector3 localPos, params Type[] components) {
		GameObject g = new GameObject(name, components);
		g.transform.SetParent(parent, false);
		g.transform.localPosition = localPos;
		return g;
	}

	public static GameObject make (string name, Transform parent, params Type[] components) {
		return make(name, parent, Vector3.zero, components);
	}

	public static Material material (string name, Color tint) {
		Material m = new Material(name);
		m.color = tint;
		m.SetColor("_TintColor", tint);
		m.SetColor("_EmissionColor", Color.black);
		return m;
	}

	public static AudioClip[] clips (int count) {
		AudioClip[] a = new AudioClip[count];
		for (int i = 0; i < count; i++) {
			a[i] = new AudioClip();
			a[i].name = "clip" + i;
		}
		return a;
	}

	/// <summary>Level 0: the start menu, its confirm, erase and level-select pages, the loading fade and the event system.</summary>
	public static void mainMenu () {
		GameObject menu = make("mainMenu", null, typeof(AudioSource));
		menu.AddComponent<menuFunction_script>().sounds = clips(2);
		GameObject start = make("startMenu", menu.transform, typeof(RectTransform));
		foreach (string b in new[] { "newGameButton", "continueButton", "selectLevelButton", "eraseProgressionButton" }) {
			make(b, start.transform, typeof(RectTransform), typeof(Button));
		}
		make("confirmMenu", menu.transform, typeof(RectTransform)).SetActive(false);
		make("eraseProgressionMenu", menu.transform, typeof(RectTransform)).SetActive(false);
		GameObject select = make("selectLevelMenu", menu.transform, typeof(RectTransform));
		for (int i = 1; i <= 6; i++) {
			make("level" + i + "Button", select.transform, typeof(RectTransform), typeof(Button));
		}
		select.SetActive(false);
		loadingScreen();
	}

	public const float cameraHeight = 39.26f;
	public const int cameraLayer = 30;
	public const int swordLayer = 11;

	/// <summary>
	/// Level 1: a ground, the player with its rig falling in over it, the camera 68 behind the beam and tilted 30
	/// degrees (a screen of 32 by 40 on the ground), the layer-29 area around the view, the beam over a Path of
	/// three nodes, the health bar, the menus and the effects the player's scripts find by name.
	/// </summary>
	public static void level1 () {
		block("ground", new Vector3(0, -0.5f, 0), new Vector3(200, 1, 200), 8);
		GameObject[] prefabs = playerPrefabs();
		player(Vector3.zero, prefabs);
		GameObject beam = lightBeam();
		path(new Vector3(8, 0, 4), new Vector3(-6, 0, -6), new Vector3(4, 0, -12));
		mainCamera(beam.transform, new Vector3(0, 0, 0));
		levelMenus();
	}

	public static GameObject block (string name, Vector3 pos, Vector3 scale, int layer) {
		GameObject g = make(name, null, pos, typeof(BoxCollider), typeof(MeshRenderer), typeof(MeshFilter));
		g.transform.localScale = scale;
		g.layer = layer;
		g.GetComponent<Renderer>().material = material(name, Color.white);
		g.GetComponent<MeshFilter>().sharedMesh = new Mesh();
		return g;
	}

	public static GameObject prefab (GameObject g) {
		Engine.MarkPrefab(g);
		return g;
	}

	static GameObject renderer (string name, Transform parent, Color tint, params Type[] more) {
		GameObject g = make(name, parent, typeof(MeshRenderer));
		foreach (Type t in more) g.AddComponent(t);
		g.GetComponent<Renderer>().material = material(name, tint);
		return g;
	}

	/// <summary>The player's prefabs in its go slots: 0 impact ring, 1 dash ghost, 2 unused, 3 exclamation mark, 4 run smoke, 5 arrow.</summary>
	public static GameObject[] playerPrefabs () {
		GameObject impact = prefab(renderer("playerImpact", null, new Color(1, 1, 1, 0.2f), typeof(player_impact_script)));
		GameObject ghost = prefab(renderer("dashGhost", null, new Color(1, 1, 1, 1), typeof(dashGhost_script)));
		ghost.GetComponent<dashGhost_script>().dashGhostTxt = new[] { new Texture2D(1, 1), new Texture2D(1, 1), new Texture2D(1, 1) };
		GameObject mark = prefab(renderer("exclamationMark", null, Color.white, typeof(exclamationMark_script)));
		renderer("dot", mark.transform, Color.white);
		prefab(mark);
		GameObject smoke = prefab(renderer("runSmoke", null, Color.white, typeof(runSmoke_script)));
		smoke.GetComponent<runSmoke_script>().materials = new[] { material("smoke0", Color.white), material("smoke1", Color.white) };
		GameObject trace = prefab(make("arrowTrace", null, typeof(SpriteRenderer), typeof(particleArrow_script)));
		GameObject arrow = prefab(renderer("arrowPrefab", null, Color.white, typeof(BoxCollider), typeof(Rigidbody), typeof(AudioSource), typeof(arrow_script)));
		arrow.GetComponent<arrow_script>().sounds = clips(4);
		arrow.GetComponent<arrow_script>().traceParticle = trace;
		make("smokes", null);
		return new[] { impact, ghost, null, mark, smoke, arrow };
	}

	/// <summary>The bones that ghost_script pairs, in its order, under a model built the player's way.</summary>
	public static Transform[] rig (Transform model) {
		Transform[] b = new Transform[12];
		b[0] = model;
		b[1] = make("hips", model).transform;
		b[2] = make("legs", b[1]).transform;
		b[3] = make("head", model).transform;
		b[4] = make("hair", b[3]).transform;
		b[5] = make("torso", model).transform;
		make("cape", b[5], typeof(Cloth));
		b[6] = make("spine", b[5], typeof(Cloth)).transform;
		GameObject sheath = make("sheath", b[6]);
		foreach (string n in new[] { "sheathBack", "strap", "buckle", "sheathSmoke" }) make(n, sheath.transform);
		make("backBowHolder", b[6]);
		b[7] = make("rightArm", b[6]).transform;
		make("neck", b[6]);
		make("scarf", b[6]);
		// The model is turned to face the player's forward, so its own forward is the player's back.
		b[8] = make("leftArm", b[6], new Vector3(0.3f, 0.4f, -1.3f)).transform;
		b[9] = make("leftHand", b[8]).transform;
		b[10] = make("tail", b[6]).transform;
		b[11] = make("tailEnd", b[10]).transform;
		return b;
	}

	/// <summary>
	/// Player: child 0 the model with its Animator and event scripts, child 1 a light, child 2 the fakeGrab ghost.
	/// The sword, bow and back weapons hang on the rig; the ghosts one screen away copy its bones.
	/// </summary>
	public static GameObject player (Vector3 pos, GameObject[] prefabs) {
		GameObject p = make("Player", null, pos + new Vector3(0, 1.3797f, 0), typeof(Rigidbody), typeof(BoxCollider), typeof(AudioSource));
		p.GetComponent<BoxCollider>().size = new Vector3(1, 2.7593915f, 1);
		p.layer = 9;
		GameObject model = make("model", p.transform, typeof(Animator), typeof(AudioSource));
		model.transform.localRotation = Quaternion.Euler(0, 180, 0);
		Transform[] bones = rig(model.transform);
		instantiate_in_anim_script events = model.AddComponent<instantiate_in_anim_script>();
		events.playerMat = new[] { material("playerBody", Color.white), material("playerCape", Color.white) };
		events.go = prefabs;
		model.AddComponent<playSoundInAnim_script>().sounds = clips(22);
		GameObject sword = make("sword", bones[7], new Vector3(0, 0, -1.5f), typeof(BoxCollider), typeof(AudioSource), typeof(swordHand_script));
		sword.GetComponent<BoxCollider>().isTrigger = true;
		sword.layer = swordLayer;
		sword.GetComponent<BoxCollider>().size = new Vector3(1, 1, 3);
		sword.GetComponent<swordHand_script>().sounds = clips(4);
		make("backSword", bones[6].GetChild(0).GetChild(0));
		make("bow", bones[8]);
		GameObject bowString = make("bowString", bones[8], typeof(LineRenderer), typeof(bowString_script));
		make("stringMiddle", bowString.transform, new Vector3(0, 0, -0.3f));
		make("backBow", bones[6].GetChild(1));
		make("playerLight", p.transform, typeof(Light));
		make("fakeGrab", p.transform, typeof(MeshFilter), typeof(MeshRenderer), typeof(fakeGrab_script)).SetActive(false);
		player_move_script move = p.AddComponent<player_move_script>();
		move.cape = bones[5].GetChild(0).GetComponent<Cloth>();
		move.robe = bones[6].GetComponent<Cloth>();
		move.outOfScreenSounds = clips(3);
		move.bounceSound = new AudioClip();
		move.wallHitSound = new AudioClip();
		move.runSmoke = prefabs[4];

		make("player_trail", null, typeof(TrailRenderer));
		make("PopUp", null);
		make("shadowPlayer", null, pos);
		smokeEmitter("smokeEmitter");
		smokeEmitter("decorSmokeEmitter");
		make("swordShatter", null, typeof(ParticleSystem));
		renderer("swordImpact", null, Color.white);
		renderer("swordImpact2", null, Color.white);
		renderer("dashFx_00", null, Color.white);
		renderer("dashFx_01", null, Color.white);

		GameObject hb = make("hb", null, typeof(SpriteRenderer));
		hb.GetComponent<Renderer>().material = material("hb", Color.white);
		make("hbFill", hb.transform, typeof(SpriteRenderer)).GetComponent<Renderer>().material = material("hbFill", Color.white);
		hb.AddComponent<healthBar_script>();

		GameObject ghosts = make("ghosts", null, typeof(ghosts_script));
		GameObject master = make("ghostMaster", ghosts.transform, typeof(ghostMaster_script));
		foreach (string side in new[] { "ghostUp", "ghostRight", "ghostDown", "ghostLeft" }) {
			GameObject ghost = make(side, master.transform);
			ghost.AddComponent<ghost_script>().bones = rig(make("ghostModel", ghost.transform).transform);
		}
		return p;
	}

	static void smokeEmitter (string name) {
		GameObject e = make(name, null);
		for (int i = 0; i < 3; i++) make("smoke" + i, e.transform, typeof(ParticleSystem));
		renderer("distortImpact", e.transform, Color.white, typeof(distortImpact_script));
		e.AddComponent<landingSmoke_script>();
	}

	/// <summary>The beam: 0 light, 1 particles, 2 impact, 3 end light, 4 beam mesh, 5 beam impact with its child.</summary>
	public static GameObject lightBeam () {
		GameObject beam = make("lightBeam", null, typeof(AudioSource));
		make("pointLight", beam.transform, typeof(Light)).GetComponent<Light>().intensity = 3;
		make("particles", beam.transform, typeof(ParticleSystem));
		renderer("impact", beam.transform, new Color(1, 1, 1, 0.2f), typeof(player_impact_script));
		make("endLight", beam.transform, typeof(Light)).GetComponent<Light>().intensity = 0;
		renderer("beamMesh", beam.transform, new Color(1, 1, 1, 1));
		GameObject beamImpact = renderer("beamImpact", beam.transform, new Color(1, 1, 1, 0.5f));
		renderer("beamImpactInner", beamImpact.transform, new Color(1, 1, 1, 0.5f));
		beam.AddComponent<moveLight_script>().lightReached = clips(3);
		return beam;
	}

	/// <summary>Path: nodes named by their index, each with the spot the beam stands on as child 0.</summary>
	public static GameObject path (params Vector3[] nodes) {
		GameObject p = make("Path", null);
		for (int i = 0; i < nodes.Length; i++) {
			GameObject node = make(i.ToString(), p.transform, nodes[i]);
			make("spot", node.transform);
		}
		return p;
	}

	/// <summary>
	/// Main Camera 68 behind its target, tilted 30 degrees: 0 end sound, 1 playerCam, 2 screen fade, 3 the layer-29
	/// area around the view. Its own trigger covers the ground in view.
	/// </summary>
	public static GameObject mainCamera (Transform target, Vector3 groundCenter) {
		GameObject cam = make("Main Camera", null, groundCenter + new Vector3(0, cameraHeight, -68), typeof(Camera), typeof(AudioSource), typeof(BoxCollider), typeof(Rigidbody));
		cam.tag = "MainCamera";
		cam.layer = cameraLayer;
		cam.transform.rotation = Quaternion.Euler(30, 0, 0);
		cam.GetComponent<Camera>().orthographicSize = 10;
		cam.GetComponent<Rigidbody>().isKinematic = true;
		BoxCollider view = cam.GetComponent<BoxCollider>();
		view.isTrigger = true;
		view.center = new Vector3(0, 0, 78.52f);
		view.size = new Vector3(36, 40, 48);
		make("endSound", cam.transform, typeof(AudioSource));
		make("playerCam", cam.transform, typeof(Camera));
		GameObject fade = make("screenFade", cam.transform, typeof(SpriteRenderer));
		fade.GetComponent<Renderer>().material = material("screenFade", Color.black);
		fade.AddComponent<fade_script>().sprites = new[] { new Sprite(), new Sprite() };
		GameObject area = make("screenArea", cam.transform, typeof(BoxCollider));
		area.layer = 29;
		area.transform.position = groundCenter + new Vector3(0, 10, -2.4f);
		area.GetComponent<BoxCollider>().isTrigger = true;
		area.GetComponent<BoxCollider>().size = new Vector3(32, 60, 40);
		cam.AddComponent<cameraFollow_script>().target = target;
		cam.GetComponent<cameraFollow_script>().endLevelSound = new AudioClip();
		cam.AddComponent<LetterBoxing>();
		cam.AddComponent<noCursor_Camera_script>();
		cam.AddComponent<cameraBloom_script>();
		return cam;
	}

	/// <summary>The level's menu (0 pause, 1 death, 2 end level, 3 confirm), the loading fade and the event system.</summary>
	public static void levelMenus () {
		GameObject menu = make("menu", null, typeof(AudioSource));
		menu.AddComponent<menuFunction_script>().sounds = clips(2);
		foreach (string m in new[] { "pauseMenu", "deathMenu", "endLevelMenu", "confirmMenu" }) {
			make(m, menu.transform, typeof(RectTransform)).SetActive(false);
		}
		loadingScreen();
	}

	static void loadingScreen () {
		GameObject fade = make("loadingFade", null, typeof(RectTransform), typeof(Image));
		fade.AddComponent<loadingFade_script>();
		make("EventSystem", null);
	}
}
