/*
 * Drives the player over the edges of the playable area and checks the wrap, the respawn and the
 * bounce, along with the flash read through player emission and camera bloom. Each test lands,
 * holds an axis, and waits with gameHost.until for a jump in position or an animator state.
 */
using UnityEngine;
using Xunit;

/// <summary>Leaving the layer-29 area wraps the player to the opposite edge.</summary>
public class wrap_test : noEngineErrors {


	/// <summary>
	/// Red channel of the first player material's emission colour, used as a flash gauge beside
	/// camera bloom.
	/// </summary>
	static float emission { get { return scenes.anim.GetComponent<instantiate_in_anim_script>().playerMat[0].GetColor("_EmissionColor").r; } }
	static float bloom { get { return scenes.mainCamera.GetComponent<cameraBloom_script>().intensity; } }

	[Fact]
	public void leavingTheRightEdgeWrapsToTheLeftWithAFlash () {
		scenes.landed();
		Input.SetAxis("Horizontal", 1);
		float last = 0;
		// The lambda updates last only while no drop of over 20 is seen, so last keeps the x from
		// just before the wrap.
		Assert.True(gameHost.until(() => { bool jumped = scenes.player.position.x < last - 20; if (!jumped) last = scenes.player.position.x; return jumped; }, 200));
		// The view is 32 wide around the beam at x = 8: out past 24, in again one screen width to the left.
		Assert.True(last > 24);
		// For example, last 24.2 gives 24.2 + 0.46 - 32 = -7.34.
		Assert.Equal(last + 23f * 0.02f - 32f, scenes.player.position.x, 1);
		Assert.True(sceneData.playerHasCrossedScreen);
		Assert.True(bloom > 0.9f);
		Assert.True(emission > 6f);
		Assert.True(scenes.beam.transform.GetChild(4).GetComponent<MeshRenderer>().enabled);
		gameHost.frames(2);
		// The crossed flag is cleared again within two frames.
		Assert.False(sceneData.playerHasCrossedScreen);
	}

	[Fact]
	public void theSecondFallOutOfTheBottomRespawnsAtTheLedge () {
		scenes.landed(() => {
			GameObject.Find("ground").SetActive(false);
			levelBuilder.block("platform", new Vector3(0, -0.5f, 0), new Vector3(10, 1, 10), 8);
		});
		Input.SetAxis("Horizontal", -1);
		Assert.True(gameHost.until(() => scenes.anim.stateName == "player_actions", 60));
		gameHost.release();
		Assert.True(gameHost.until(() => scenes.anim.stateName == "player_falling", 60));
		// Off the left edge into the void, round to the right edge, down through the bottom twice.
		int outs = 0;
		float z = scenes.player.position.z;
		Assert.True(gameHost.until(() => {
			// A z rise of over 20 in one frame counts as a wrap out of the bottom; exactly one is
			// expected before the event state.
			if (scenes.player.position.z > z + 20) outs++;
			z = scenes.player.position.z;
			return scenes.anim.stateName == "player_events";
		}, 200));
		Assert.Equal(1, outs);
		Assert.InRange(scenes.player.position.x, -5f, 0f);
		Assert.Equal(1.38f, scenes.player.position.y, 2);
		Assert.Equal(Vector3.zero, scenes.velocity);
		Assert.Equal(1f, scenes.anim.GetFloat("eventIndex"));
		Assert.Equal(100, GameObject.Find("hb").GetComponent<healthBar_script>().health);
		Assert.True(bloom > 0.9f);
	}

	[Fact]
	public void anEdgeWhoseOtherSideIsBlockedBouncesWithAFlash () {
		// The wall sits opposite the right edge, so the wrap there finds its landing blocked.
		scenes.landed(() => levelBuilder.block("wall", new Vector3(-9, 1.5f, 0), new Vector3(2, 3, 8), 14));
		Input.SetAxis("Horizontal", 1);
		Assert.True(gameHost.until(() => scenes.anim.stateName == "player_events", 120));
		Assert.InRange(scenes.player.position.x, 20f, 24f);
		Assert.Equal(4f, scenes.anim.GetFloat("eventIndex"));
		Assert.Equal(2f, emission, 1);
		gameHost.frames(2);
		Assert.True(scenes.velocity.x < 0);
		gameHost.release();
		gameHost.frames(30);
		Assert.InRange(scenes.player.position.x, 15f, 22f);
	}
}
