/*
 * Checks the main camera's follow, quake, bloom flash, level-end orbit with its music fade,
 * letterboxing and the layer switching of out-of-view colliders. The behind helper gives the
 * resting spot the follow should reach: the target's x, the camera height, and 68 back in z.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The camera follows, quakes, flashes, orbits at the level end, fades its sound and letterboxes.</summary>
public class camera_test : noEngineErrors {

	static Vector3 behind (Transform target) { return new Vector3(target.position.x, levelBuilder.cameraHeight, target.position.z - 68); }

	[Fact]
	public void itFollowsItsTarget68BehindQuakesAndFlashes () {
		scenes.landed();
		Transform cam = scenes.mainCamera;
		Assert.Equal(behind(scenes.beam.transform), cam.position);
		Assert.False(Cursor.visible);

		cam.gameObject.SendMessage("setQuake", 0.5f);
		// A hundred frames of x after a 0.5 quake: some of the first 15 must leave 8, the resting
		// x here, and the last must be back on it.
		float[] xs = Enumerable.Range(0, 100).Select(i => { gameHost.frame(); return cam.position.x; }).ToArray();
		Assert.Contains(xs.Take(15), x => Mathf.Abs(x - 8) > 0.01f);
		// The shake dies out in 20 frames; the follow eases the camera back.
		Assert.Equal(8f, xs[99], 3);

		cam.gameObject.SendMessage("setIntensity", 1f);
		cameraBloom_script bloom = cam.GetComponent<cameraBloom_script>();
		Assert.Equal(1f, bloom.intensity);
		gameHost.frames(20);
		Assert.Equal(0.5f, bloom.intensity, 2);
		gameHost.frames(20);
		Assert.Equal(0f, bloom.intensity, 3);

		// A new target is eased to at twice the frame time, then snapped to within 0.05.
		Transform node = GameObject.Find("Path").transform.GetChild(1);
		cam.GetComponent<cameraFollow_script>().setTarget(node);
		gameHost.frame();
		// After one frame, the camera must have closed at least 3% of the gap between the two
		// resting spots.
		Assert.True(Vector3.Distance(cam.position, behind(node)) < Vector3.Distance(behind(scenes.beam.transform), behind(node)) * 0.97f);
		gameHost.frames(300);
		Assert.Equal(behind(node), cam.position);
	}

	[Fact]
	public void atTheLevelEndItOrbitsTheLastNodeAndFadesItsSoundForTheEndSound () {
		scenes.landed();
		scenes.showBeam();
		for (int i = 0; i < 3; i++) scenes.walkToNode(i);
		Transform cam = scenes.mainCamera;
		Vector3 last = GameObject.Find("Path").transform.GetChild(2).position;
		// The orbit is measured in the ground plane only; its radius must hold to two decimals
		// while the heading changes.
		float radius = Vector2.Distance(new Vector2(cam.position.x, cam.position.z), new Vector2(last.x, last.z));
		float heading = cam.eulerAngles.y;
		gameHost.frames(60);
		Assert.Equal(radius, Vector2.Distance(new Vector2(cam.position.x, cam.position.z), new Vector2(last.x, last.z)), 2);
		Assert.NotEqual(heading, cam.eulerAngles.y);
		Assert.True(cam.GetChild(0).GetComponent<AudioSource>().isPlaying);
		// The music fades at 0.15 a second.
		Assert.InRange(cam.GetComponent<AudioSource>().volume, 1f - 0.15f * 63 * 0.02f, 1f - 0.15f * 60 * 0.02f);
	}

	[Fact]
	public void itLetterboxesOtherScreenShapesTo16By10 () {
		gameHost.start(1);
		Screen.width = 1920;
		Screen.height = 1080;
		gameHost.frame();
		Rect wide = Camera.main.rect;
		// 1920×1080 is 1.78 wide, wider than 1.6, so the width becomes 1.6 / 1.78 = 0.9, leaving
		// bars of 0.05 on each side.
		Assert.Equal(0.9f, wide.width, 3);
		Assert.Equal(0.05f, wide.x, 3);
		Assert.Equal(1f, wide.height);
		Assert.Equal(1.6f, Camera.main.aspect, 3);

		gameHost.start(1);
		Screen.width = 1280;
		Screen.height = 1024;
		gameHost.frame();
		Rect tall = Camera.main.rect;
		Assert.Equal(1f, tall.width);
		// 1280×1024 is 1.25, so the height becomes 1.25 / 1.6 = 0.78125, centred at y = (1 -
		// 0.78125) / 2 = 0.109375.
		Assert.Equal(0.78125f, tall.height, 4);
		Assert.Equal(0.109375f, tall.y, 4);
		Assert.Equal(1.6f, Camera.main.aspect, 3);
	}

	[Fact]
	public void collidersOutOfItsViewLeaveTheirLayerUntilItComesOver () {
		GameObject near = null, far = null;
		scenes.landed(() => {
			near = levelBuilder.block("nearRock", new Vector3(2, 0.5f, 6), Vector3.one, 13);
			far = levelBuilder.block("farRock", new Vector3(70, 0.5f, 0), Vector3.one, 13);
		});
		// The near rock keeps layer 13; the one at x 70 is moved to 16 and given
		// collider_outOfScreen_script.
		Assert.Equal(13, near.layer);
		Assert.Equal(16, far.layer);
		Assert.NotNull(far.GetComponent<collider_outOfScreen_script>());
		Assert.Equal(8, GameObject.Find("ground").layer);

		scenes.mainCamera.GetComponent<cameraFollow_script>().setTarget(far.transform);
		Assert.True(gameHost.until(() => far.layer == 13, 300));
		Assert.Equal(16, near.layer);
	}
}
