using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Y grabs a pushCube, pushes it along one axis and drops it; a crate off its ground topples and lands.</summary>
public class crates_test : noEngineErrors {

	static Transform crate (Vector3 pos) {
		GameObject holder = GameObject.Find("crates") ?? levelBuilder.make("crates", null);
		GameObject c = levelBuilder.block("pushCube1", pos, new Vector3(2, 2, 2), 23);
		c.transform.SetParent(holder.transform, true);
		c.tag = "pushable";
		c.AddComponent<AudioSource>();
		c.AddComponent<cube_script>().Smoke = levelBuilder.prefab(levelBuilder.make("dust", null, typeof(MeshRenderer)));
		return c.transform;
	}

	static Transform fakeGrab { get { return scenes.player.GetChild(2); } }

	/// <summary>Turns the player to face +x and holds Y.</summary>
	static void grab () {
		scenes.turnRight();
		Input.SetButton("yButton", true);
		gameHost.frames(2);
	}

	[Fact]
	public void yGrabsAndPushesACrateThatToppleOffItsGroundAndLandsWithDust () {
		scenes.landed(() => {
			GameObject.Find("ground").SetActive(false);
			levelBuilder.block("bank", new Vector3(0, -0.5f, 0), new Vector3(10, 1, 10), 8);
			levelBuilder.block("lowBank", new Vector3(10, -0.5f, -13), new Vector3(10, 1, 14), 8);
		});
		// Crates come in once the ground's layer is back, as they stand in a loaded level.
		Transform c = crate(new Vector3(3, 1, 0));
		grab();
		Assert.Equal("player_grab", scenes.anim.stateName);
		Assert.Equal(1f, scenes.player.position.x, 3);
		Assert.Equal(scenes.player, c.parent);
		Assert.True(fakeGrab.gameObject.activeSelf);
		Assert.Equal("fakeGrab (pushCube1)", fakeGrab.name);
		Assert.Equal(3f - 32f, fakeGrab.position.x, 3);

		Input.SetAxis("Horizontal", 1);
		Assert.True(gameHost.until(() => c.parent != scenes.player, 60));
		Assert.Equal(5f, c.position.x, 0);
		Assert.Contains(Object.FindObjectsOfType<MeshRenderer>(), r => r.name == "dust(Clone)");
		Assert.Equal("crates", c.parent.name);
		Assert.Equal(19, c.gameObject.layer);
		Assert.False(scenes.anim.GetBool("isGrabbing"));
		Input.SetButton("yButton", false);
		gameHost.release();

		Assert.True(gameHost.until(() => c.gameObject.layer == 23, 100));
		Assert.True(c.position.z < -6);
		Assert.Equal(Quaternion.identity, c.rotation);
		Transform dust = GameObject.Find("decorSmokeEmitter").transform;
		Assert.Equal(new Vector3(c.position.x, 0.8f, c.position.z), dust.position);
		Assert.True(dust.GetChild(0).GetComponent<ParticleSystem>().isPlaying);
		Assert.Equal(100f * 0.023076924f, dust.GetChild(0).GetComponent<ParticleSystem>().startSize, 4);
	}

	[Fact]
	public void releasingDropsTheCrateAndTheMenuSavesItsPlaceForTheNextLoad () {
		Engine.Reset();
		gameHost.start(1);
		Engine.RegisterLevel(5, "Level_5", () => { levelBuilder.level1(); crate(new Vector3(3, 1, 0)); });
		Engine.LoadLevel(5);
		Assert.True(gameHost.until(() => scenes.anim.stateName == "player_idle", 400));
		// At load the ground waits on layer 16 until the camera's trigger wakes, and a crate loaded with it
		// starts to fall: set it back on the ground.
		Transform c = GameObject.Find("pushCube1").transform;
		c.position = new Vector3(3, 1, 0);
		c.rotation = Quaternion.identity;
		gameHost.frame();
		grab();
		Input.SetAxis("Horizontal", 1);
		gameHost.frames(20);
		Input.SetButton("yButton", false);
		gameHost.release();
		gameHost.frame();
		Assert.Equal("crates", c.parent.name);
		Assert.False(fakeGrab.gameObject.activeSelf);
		Vector3 pushed = c.position;
		Assert.True(pushed.x > 3.5f);

		scenes.menu.quit();
		Assert.Equal(pushed.x, PlayerPrefs.GetFloat("level_5 pushCube1 posX"));
		Engine.LoadLevel(5);
		gameHost.frame();
		Assert.Equal(pushed, GameObject.Find("pushCube1").transform.position);
	}

	[Fact]
	public void theGhostOneScreenAwayTakesTheCrateWhenThePushCarriesItOutOfView () {
		scenes.landed(() => {
			GameObject.Find("ground").SetActive(false);
			levelBuilder.block("bank", new Vector3(20, -0.5f, 0), new Vector3(40, 1, 10), 8);
			scenes.player.position = new Vector3(16, 1.38f, 0);
		});
		Transform c = crate(new Vector3(19, 1, 0));
		grab();
		Input.SetAxis("Horizontal", 1);
		Assert.True(gameHost.until(() => !fakeGrab.gameObject.activeSelf, 200));
		// Off screen on the right, the crate comes in at its ghost's place on the left, where there is no ground.
		Assert.InRange(c.position.x, -8f, -6f);
		Assert.Equal("crates", c.parent.name);
		Assert.False(scenes.anim.GetBool("isGrabbing"));
	}
}
