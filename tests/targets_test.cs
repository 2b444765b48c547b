/*
 * Builds small scenes on a landed level and drives input frame by frame to check how camera
 * targets, the beam and scene lights react: a sword hit on a switch raises sunk targets, a socle
 * ends beam following, a level 6 stop dims the beam light, and the sun fades along the path. Each
 * test adds its objects inside the scenes.landed callback, then asserts on positions, beam state,
 * camera target and light intensity as gameHost advances frames.
 */
using UnityEngine;
using Xunit;

/// <summary>The camera targets that the beam switches between.</summary>
public class targets_test : noEngineErrors {

	[Fact]
	public void theOtherTargetsSinkUntilTheSwordHitsTheirSwitch () {
		// Both targets go to the switch as one array, so the single hit below must raise each of
		// them.
		GameObject[] targets = new GameObject[2];
		GameObject sw = null;
		scenes.landed(() => {
			scenes.move.hasSword = true;
			for (int i = 0; i < 2; i++) {
				targets[i] = levelBuilder.make("target" + i, null, new Vector3(-6 + 4 * i, 2, 8), typeof(cameraTargettable_script));
				targets[i].tag = "cameraTargettable";
			}
			sw = levelBuilder.make("targetSwitch", null, new Vector3(1, 1.5f, 0), typeof(BoxCollider));
			sw.GetComponent<BoxCollider>().isTrigger = true;
			sw.AddComponent<activateOtherCameraTargettable_script>().cameraTargettable = targets;
		});
		// The targets are created at y 2 but read -5.95 here, so they have already been lowered by
		// the time landing finishes.
		Assert.Equal(-5.95f, targets[0].transform.position.y);
		Assert.Equal(-5.95f, targets[1].transform.position.y);

		// X swings the sword into the switch.
		Input.SetAxis("Horizontal", 1);
		// One frame of right input, then release, turns the player toward the switch at x 1 before
		// X is pressed.
		gameHost.frame();
		gameHost.release();
		scenes.press("xButton");
		// Exact equality with 2 holds only once the rise has ended on the placed height, within
		// the until limit of 10.
		Assert.True(gameHost.until(() => targets[0].transform.position.y == 2, 10));
		Assert.Equal(2f, targets[1].transform.position.y);
		// The switch script is gone after it fires, so a later hit finds nothing to trigger; one
		// frame on, the player is in an event state.
		Assert.Null(sw.GetComponent<activateOtherCameraTargettable_script>());
		gameHost.frame();
		Assert.Equal("player_events", scenes.anim.stateName);
	}

	[Fact]
	public void aFollowingBeamGoesBackToItsPathAtTheSocleThePlayerComesTo () {
		GameObject socle = null;
		scenes.landed(() => {
			// The holder named 1 at x 4 carries the socle, and beam.index is expected to be 1 once
			// following stops.
			GameObject holder = levelBuilder.make("1", null, new Vector3(4, 0, 0));
			socle = levelBuilder.make("socle", holder.transform, typeof(socle_followingTargetSwitch));
			socle.layer = 14;
		});
		scenes.beam.followingTarget = true;
		scenes.mainCamera.GetComponent<cameraFollow_script>().setTarget(scenes.player);
		Input.SetAxis("Horizontal", 1);
		// Following must end while the player is still between 0 and the socle's x of 4, and the
		// camera goes back from the player to the beam.
		Assert.True(gameHost.until(() => !scenes.beam.followingTarget, 60));
		Assert.InRange(scenes.player.position.x, 0f, 4f);
		Assert.Equal(1, scenes.beam.index);
		Assert.Equal(scenes.beam.transform, scenes.mainCamera.GetComponent<cameraFollow_script>().target);
	}

	[Fact]
	public void theLevel6LightDimsAsThePlayerNearsAndStopsTheBeamWithin50 () {
		scenes.landed(() => levelBuilder.make("beamStop", null, new Vector3(0, 0, 60), typeof(Level6_turnOffLight_StopLightBeam_script)));
		Light point = scenes.beam.transform.GetChild(0).GetComponent<Light>();
		// 60 away at the start: dist - 50 = 10 of 60 maps to 1 + 4 / 6.
		Assert.Equal(1f + 4f / 6f, point.intensity, 2);
		Input.SetAxis("Vertical", 1);
		// Walking forward closes the 60 gap; by the time the beam follows, the light is near 1 and
		// the stop script has removed itself.
		Assert.True(gameHost.until(() => scenes.beam.followingTarget, 60));
		gameHost.release();
		Assert.InRange(point.intensity, 1f, 1.1f);
		Assert.Equal(1f, moveLight_script.startIntensity);
		Assert.False(scenes.beam.transform.GetChild(4).gameObject.activeSelf);
		Assert.False(scenes.beam.transform.GetChild(5).gameObject.activeSelf);
		Assert.Null(GameObject.Find("beamStop").GetComponent<Level6_turnOffLight_StopLightBeam_script>());
	}

	[Fact]
	public void theSunFadesInAwayFromThePathsStartAndOutNearItsEnd () {
		Light sun = null;
		scenes.landed(() => {
			Transform path = GameObject.Find("Path").transform;
			// The three path points are moved so that the distances the sun fades over are known.
			path.GetChild(0).position = new Vector3(-250, 0, 0);
			path.GetChild(1).position = new Vector3(0, 0, -10);
			path.GetChild(2).position = new Vector3(300, 0, 0);
			scenes.mainCamera.GetComponent<cameraFollow_script>().target = scenes.player;
			sun = levelBuilder.make("sun", null, typeof(Light), typeof(sunTuringOn_script)).GetComponent<Light>();
		});
		// Level 1 fades over the 100 before 270: at the start it is off.
		Assert.Equal(0f, sun.intensity);
		// As the first crossing does in level 1, so that the beam publishes where it is.
		scenes.beam.transform.GetChild(4).GetComponent<MeshRenderer>().enabled = true;
		// goTo moves the beam along the path to point 1, and one frame lets the sun read the new
		// position.
		scenes.beam.gameObject.SendMessage("goTo", 1);
		gameHost.frame();
		// 250 from the start maps to 0.8, 300 from the end is past its fade.
		Assert.Equal(0.08f, sun.intensity, 3);
		scenes.beam.gameObject.SendMessage("goTo", 2);
		gameHost.frame();
		Assert.Equal(0f, sun.intensity);
	}
}
