using System;
using UnityEngine;
using Xunit;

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
