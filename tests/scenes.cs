using System;
using UnityEngine;
using Xunit;

/// <summary>Each test ends by checking that its scene logged no engine error.</summary>
public abstract class noEngineErrors : IDisposable {
	public void Dispose () { Assert.True(Debug.errors.Count == 0, string.Join("\n", Debug.errors)); }
}

/// <summary>What the tests share: level 1 through the example's builders and host, and its parts by name.</summary>
static class scenes {
	public static Transform player { get { return GameObject.Find("Player").transform; } }
	public static player_move_script move { get { return player.GetComponent<player_move_script>(); } }
	public static Animator anim { get { return player.GetChild(0).GetComponent<Animator>(); } }
	public static Vector3 velocity { get { return player.GetComponent<Rigidbody>().velocity; } }
	public static moveLight_script beam { get { return GameObject.Find("lightBeam").GetComponent<moveLight_script>(); } }
	public static Transform mainCamera { get { return GameObject.Find("Main Camera").transform; } }
	public static menuFunction_script menu { get { return GameObject.Find("menu").GetComponent<menuFunction_script>(); } }

	/// <summary>Level 1 with the player fallen in, landed and idle; before runs ahead of the first frame.</summary>
	public static void landed (Action before = null) {
		gameHost.start(1);
		if (before != null) before();
		Assert.True(gameHost.until(() => anim.stateName == "player_idle", 400));
	}

	/// <summary>Turns the player to face +x with a short push of the stick.</summary>
	public static void turnRight () {
		Input.SetAxis("Horizontal", 1);
		gameHost.frames(3);
		gameHost.release();
		gameHost.frames(5);
	}

	/// <summary>Walks right until the first screen crossing shows the beam, as level 1 asks.</summary>
	public static void showBeam () {
		Input.SetAxis("Horizontal", 1);
		Assert.True(gameHost.until(() => beam.transform.GetChild(4).GetComponent<MeshRenderer>().enabled, 300));
		gameHost.release();
		gameHost.frames(40);
	}

	/// <summary>Steers to the spot of a Path node until the beam's index changes or the level ends.</summary>
	public static void walkToNode (int node) {
		Vector3 spot = GameObject.Find("Path").transform.GetChild(node).GetChild(0).position;
		int from = beam.index;
		Assert.True(gameHost.until(() => { gameHost.steer(spot); return beam.index != from || sceneData.endOfLevelReached; }, 600));
		gameHost.release();
	}

	/// <summary>Frames until level i has loaded.</summary>
	public static void loads (int level) {
		Assert.Null(GameObject.Find("EventSystem"));
		Assert.True(gameHost.until(() => Application.loadedLevel == level && GameObject.Find("EventSystem") != null, 200));
		gameHost.frame();
	}

	/// <summary>Presses a button for one frame.</summary>
	public static void press (string button) {
		Input.SetButton(button, true);
		gameHost.frame();
		Input.SetButton(button, false);
	}

	public static void press (KeyCode key) {
		Input.SetKey(key, true);
		gameHost.frame();
		Input.SetKey(key, false);
	}
}
