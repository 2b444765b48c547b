using System;
using UnityEngine;

/// <summary>
/// The start: plays the game from its main menu, presses New Game as its button does, and plays level 1 with the
/// stick until the end menu opens, then goes back to the main menu. One line per event.
/// </summary>
public static class gameHost {

	/// <summary>A fresh engine with the game's levels registered, at level i.</summary>
	public static void start (int level) {
		Engine.Reset();
		animatorHost.reset();
		UnityEngine.Random.InitState(7);
		// The project's layer matrix: the camera's view (layer 30) and the screen area (29) meet neither the default
		// layer nor the sword's.
		foreach (int layer in new[] { 0, levelBuilder.swordLayer }) {
			Physics.IgnoreLayerCollision(levelBuilder.cameraLayer, layer);
			Physics.IgnoreLayerCollision(29, layer);
		}
		Engine.RegisterLevel(0, "mainMenu", levelBuilder.mainMenu);
		Engine.RegisterLevel(1, "Level_1", levelBuilder.level1);
		Engine.LoadLevel(level);
	}

	/// <summary>One engine frame, then the animator's part.</summary>
	public static void frame () {
		Engine.Frame();
		animatorHost.step();
	}

	public static void frames (int n) {
		for (int i = 0; i < n; i++) frame();
	}

	/// <summary>Frames until the condition holds; false if it doesn't within the limit.</summary>
	public static bool until (Func<bool> done, int limit) {
		for (int i = 0; i < limit; i++) {
			if (done()) return true;
			frame();
		}
		return done();
	}

	/// <summary>Holds the stick toward a point on the ground, full tilt.</summary>
	public static void steer (Vector3 target) {
		Vector3 d = target - GameObject.Find("Player").transform.position;
		Vector2 stick = new Vector2(d.x, d.z).normalized;
		Input.SetAxis("Horizontal", stick.x);
		Input.SetAxis("Vertical", stick.y);
	}

	public static void release () {
		Input.SetAxis("Horizontal", 0);
		Input.SetAxis("Vertical", 0);
	}

	static void say (string line) { Console.WriteLine(line); }

	static void fail (string what) {
		say("stopped: " + what);
		Environment.Exit(1);
	}

	public static void Main () {
		start(0);
		say("level loaded: 0 " + Application.loadedLevelName);
		frames(110);
		GameObject.Find("mainMenu").GetComponent<menuFunction_script>().newGame();
		say("main menu: New Game");
		if (!until(() => Application.loadedLevel == 1, 200)) fail("level 1 did not load");
		say("level loaded: 1 " + Application.loadedLevelName);

		Transform player = null;
		if (!until(() => (player = GameObject.Find("Player").transform) != null && player.GetChild(0).GetComponent<Animator>().stateName == "player_events", 400)) fail("the player did not land");
		say("landed at " + player.position);

		moveLight_script beam = GameObject.Find("lightBeam").GetComponent<moveLight_script>();
		MeshRenderer beamMesh = beam.transform.GetChild(4).GetComponent<MeshRenderer>();
		frames(40);
		Input.SetAxis("Horizontal", 1);
		if (!until(() => beamMesh.enabled, 300)) fail("the player did not cross the screen");
		say("crossed the screen edge to " + player.position + "; the beam shows at node " + beam.index);
		release();
		frames(40);

		Transform path = GameObject.Find("Path").transform;
		for (int node = 0; node < path.childCount; node++) {
			Vector3 spot = path.GetChild(node).GetChild(0).position;
			int from = beam.index;
			if (!until(() => { steer(spot); return beam.index != from || sceneData.endOfLevelReached; }, 600)) fail("node " + node + " not reached");
			if (sceneData.endOfLevelReached) say("reached node " + node + ": level end, Level_1_completed = " + PlayerPrefs.GetInt("Level_1_completed"));
			else say("reached node " + node + ": the beam moves on to node " + beam.index);
		}
		release();

		GameObject endMenu = GameObject.Find("menu").transform.GetChild(2).gameObject;
		if (!until(() => endMenu.activeSelf, 1200)) fail("the end menu did not open");
		say("the player rises to y " + player.position.y.ToString("F1") + "; end menu open");

		GameObject.Find("menu").GetComponent<menuFunction_script>().backToMainMenu();
		say("keys saved: currentLevel = " + PlayerPrefs.GetInt("currentLevel") + ", level_index_1 = " + PlayerPrefs.GetInt("level_index_1") + ", player_health = " + PlayerPrefs.GetInt("player_health"));
		if (!until(() => Application.loadedLevel == 0, 200)) fail("the main menu did not load");
		say("level loaded: 0 " + Application.loadedLevelName);
		foreach (string e in Debug.errors) say("engine error: " + e.Replace("\n", " "));
	}
}
