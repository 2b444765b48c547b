using UnityEngine;
using Xunit;

/// <summary>X swings the sword; hits place the shatter and flash, cut bamboo and retarget on socles.</summary>
public class sword_test : noEngineErrors {

	/// <summary>Level 1 with the sword taken, the player turned to face +x.</summary>
	static void armed (System.Action more = null) {
		scenes.landed(() => {
			scenes.move.hasSword = true;
			if (more != null) more();
		});
		scenes.turnRight();
		Assert.Equal(90f, scenes.player.eulerAngles.y, 2);
	}

	[Fact]
	public void xSwingsTheSwordThatCutsBambooWithShatterFlashAndSound () {
		GameObject bamboo = null;
		armed(() => {
			bamboo = levelBuilder.make("bamboo", null, new Vector3(4, 2, 0), typeof(BoxCollider), typeof(MeshRenderer), typeof(bamboo_script));
			bamboo.transform.localScale = new Vector3(0.5f, 4, 0.5f);
		});
		scenes.press("xButton");
		Assert.NotNull(GameObject.Find("sword"));
		Assert.True(gameHost.until(() => !bamboo.GetComponent<Collider>().enabled, 20));
		Assert.Equal("player_attacking", scenes.anim.stateName);
		Transform shatter = GameObject.Find("swordShatter").transform;
		Assert.Equal(3.75f, shatter.position.x, 2);
		Assert.True(shatter.GetComponent<ParticleSystem>().isPlaying);
		Assert.Equal(shatter.position, GameObject.Find("swordImpact").transform.position);
		Assert.True(GameObject.Find("swordImpact").GetComponent<Renderer>().material.GetColor("_TintColor").a > 0.8f);
		Assert.True(GameObject.Find("sword").GetComponent<AudioSource>().isPlaying);

		// The cut piece slides away from the player and lies down, then stays as scenery.
		gameHost.frames(30);
		Assert.True(bamboo.transform.position.x > 4.5f);
		Assert.InRange(bamboo.transform.eulerAngles.x, 265f, 271f);
		Assert.Null(bamboo.GetComponent<Collider>());
		Assert.Null(bamboo.GetComponent<bamboo_script>());
	}

	[Fact]
	public void aSecondSwingWithin07sChainsAndTheLungeNeedsFloorAhead () {
		armed(() => {
			GameObject.Find("ground").SetActive(false);
			levelBuilder.block("bank", new Vector3(-4.25f, -0.5f, 0), new Vector3(11.5f, 1, 10), 8);
		});
		// At the bank's edge, facing off it: the swings stay on the spot.
		float x = scenes.player.position.x;
		scenes.press("xButton");
		gameHost.frames(2);
		Assert.Equal("player_attacking", scenes.anim.stateName);
		Assert.Equal(0f, scenes.anim.GetFloat("attackIndex"));
		Assert.Equal(0f, scenes.velocity.x);
		gameHost.frames(13);
		scenes.press("xButton");
		Assert.Equal(1f, scenes.anim.GetFloat("attackIndex"));
		// After the second swing the window is 0.7 s: a press at 0.3 s is refused, one after it starts over.
		gameHost.frames(14);
		scenes.press("xButton");
		Assert.Equal(1f, scenes.anim.GetFloat("attackIndex"));
		gameHost.frames(25);
		scenes.press("xButton");
		Assert.Equal(0f, scenes.anim.GetFloat("attackIndex"));
		Assert.Equal(x, scenes.player.position.x, 3);

		// Facing back over the bank, the swing lunges.
		gameHost.frames(40);
		Input.SetAxis("Horizontal", -1);
		gameHost.frames(3);
		gameHost.release();
		gameHost.frames(10);
		scenes.press("xButton");
		gameHost.frames(2);
		Assert.Equal(-40f, scenes.velocity.x, 1);
	}

	[Fact]
	public void hittingACameraTargetSocleRecoilsAndTurnsCameraAndBeamToIt () {
		GameObject socle = null;
		armed(() => {
			socle = levelBuilder.block("socle", new Vector3(4.5f, 1, 0), new Vector3(1, 2, 1), 14);
			socle.tag = "cameraTargettable";
		});
		scenes.press("xButton");
		Assert.True(gameHost.until(() => scenes.anim.stateName == "player_events", 20));
		Assert.Equal(4f, scenes.anim.GetFloat("eventIndex"));
		gameHost.frames(2);
		Assert.True(scenes.velocity.x < 0);
		Assert.True(scenes.beam.followingTarget);
		Assert.Equal(socle.transform, scenes.mainCamera.GetComponent<cameraFollow_script>().target);
		Assert.Equal(socle.transform, sceneData.currentCameraTarget);
		Assert.Equal(socle.transform.position + new Vector3(0, 19.28f, 0), scenes.beam.transform.position);
	}
}
