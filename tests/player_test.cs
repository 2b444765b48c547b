using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Walk and run, dash, fall and land.</summary>
public class player_test : noEngineErrors {


	[Fact]
	public void theStickWalksAndRunsFacingItsWay () {
		scenes.landed();
		Input.SetAxis("Horizontal", 1);
		gameHost.frames(30);
		Assert.Equal(23f, scenes.velocity.x, 2);
		Assert.Equal(90f, scenes.player.eulerAngles.y, 2);
		Assert.True(scenes.player.position.x > 8);

		// Half tilt caps the speed at 5.
		Input.SetAxis("Horizontal", 0.5f);
		gameHost.frames(3);
		Assert.Equal(5f, scenes.velocity.x, 2);

		// Full tilt the other way, holding B: the cap eases down toward 3.
		Input.SetAxis("Horizontal", -1);
		Input.SetButton("bButton", true);
		gameHost.frames(60);
		Assert.Equal(270f, scenes.player.eulerAngles.y, 2);
		Assert.InRange(scenes.velocity.x, -3.2f, -3f);
		Assert.Equal("player_idle", scenes.anim.stateName);
	}

	[Fact]
	public void releasingTheStickSlowsTheWalkToAStop () {
		scenes.landed();
		Input.SetAxis("Horizontal", 1);
		gameHost.frames(30);
		Input.SetAxis("Horizontal", 0);
		gameHost.frames(10);
		// 50 a second off the speed, 1 a frame; the velocity follows a fixed step later.
		Assert.Equal(14f, scenes.velocity.x, 1);
		gameHost.frames(15);
		Assert.Equal(0f, scenes.velocity.x, 3);
	}

	[Fact]
	public void aDashesAt35WithAOneSecondCooldownAndItsEventsSpawnGhostsSmokeAndTrail () {
		scenes.landed();
		Input.SetAxis("Horizontal", 1);
		gameHost.frames(2);
		Input.SetAxis("Horizontal", 0);
		gameHost.frames(10);

		scenes.press("aButton");
		gameHost.frames(2);
		Assert.Equal("player_actions", scenes.anim.stateName);
		Assert.InRange(scenes.velocity.x, 33f, 35f);
		Transform trail = GameObject.Find("player_trail").transform;
		Assert.Equal(scenes.player, trail.parent);
		Assert.True(trail.GetComponent<TrailRenderer>().enabled);
		GameObject smoke = GameObject.Find("dashFx_01");
		Assert.NotNull(smoke);
		float cutoff = smoke.GetComponent<Renderer>().material.GetFloat("_Cutoff");
		Assert.InRange(cutoff, 0.25f, 0.3f);
		gameHost.frames(4);
		Assert.NotEmpty(Object.FindObjectsOfType<dashGhost_script>());
		Assert.True(smoke.GetComponent<Renderer>().material.GetFloat("_Cutoff") > cutoff);

		// The trail is handed back to PopUp after 0.356 s; the ghosts remove themselves.
		gameHost.frames(20);
		Assert.Equal(GameObject.Find("PopUp").transform, trail.parent);
		Assert.Empty(Object.FindObjectsOfType<dashGhost_script>());

		// Pressed again 0.8 s after the dash: refused. After 1 s: a new dash.
		gameHost.frames(10);
		Assert.Equal("player_idle", scenes.anim.stateName);
		scenes.press("aButton");
		gameHost.frames(2);
		Assert.Equal("player_idle", scenes.anim.stateName);
		gameHost.frames(12);
		scenes.press("aButton");
		gameHost.frames(2);
		Assert.Equal("player_actions", scenes.anim.stateName);
	}

	[Fact]
	public void thePlayerFallsInLandsOnTheFloorWithSmokeRingAndQuake () {
		gameHost.start(1);
		gameHost.frame();
		Assert.Equal(15f, scenes.player.position.y, 3);
		Assert.Equal("player_falling", scenes.anim.stateName);
		Assert.True(gameHost.until(() => scenes.anim.stateName == "player_events", 300));
		gameHost.frame();
		Assert.False(sceneData.playerIsFalling);
		Assert.Equal(1.38f, scenes.player.position.y, 2);
		Assert.Equal(0f, scenes.velocity.y);

		// The landing clip's events: the smoke emitters sized by the fall, the impact ring and the quake.
		Transform emitter = GameObject.Find("smokeEmitter").transform;
		ParticleSystem smoke = emitter.GetChild(0).GetComponent<ParticleSystem>();
		Assert.True(smoke.isPlaying);
		Assert.True(smoke.startSize > 1f);
		Assert.Equal(scenes.player.position.y - 1.5f, emitter.position.y, 3);
		Assert.Single(Object.FindObjectsOfType<player_impact_script>(), r => r.name == "playerImpact(Clone)");
		// The distortion ring under the smoke plays from the landing's strength, capped at 55.
		Transform ring = emitter.GetChild(3);
		Assert.True(ring.localScale.x > 2f);
		Assert.InRange(ring.GetComponent<Renderer>().material.GetFloat("_BumpAmt"), 1f, 55f);
		float x = scenes.beam.transform.position.x;
		Assert.Contains(Enumerable.Range(0, 10).Select(i => { gameHost.frame(); return scenes.mainCamera.position.x; }), cx => Mathf.Abs(cx - x) > 1e-3f);
	}

	[Fact]
	public void walkingOffALedgeFallsToTheFloorBelow () {
		scenes.landed(() => levelBuilder.block("platform", new Vector3(0, 1, 0), new Vector3(6, 2, 6), 8));
		Assert.Equal(3.38f, scenes.player.position.y, 2);
		Input.SetAxis("Horizontal", 1);
		Assert.True(gameHost.until(() => scenes.anim.stateName == "player_actions", 60));
		Assert.True(gameHost.until(() => scenes.anim.stateName == "player_falling", 60));
		Assert.True(gameHost.until(() => scenes.anim.stateName == "player_events", 60));
		Assert.Equal(1.38f, scenes.player.position.y, 2);
		Assert.True(scenes.player.position.x > 3.5f);
	}
}
