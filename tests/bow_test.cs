using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>B bends the bow, releasing fires an arrow that flies, trails, hits and retargets.</summary>
public class bow_test : noEngineErrors {

	static arrow_script arrow { get { return Object.FindObjectsOfType<arrow_script>().FirstOrDefault(); } }

	/// <summary>Level 1 with the bow taken, the player turned to face +x.</summary>
	static void armed (System.Action more = null) {
		scenes.landed(() => {
			scenes.move.hasBow = true;
			if (more != null) more();
		});
		scenes.turnRight();
	}

	[Fact]
	public void bBendsReleaseFiresAnArrowThatTrailsHitsAndTurnsCameraAndBeamToItsTarget () {
		GameObject target = null;
		armed(() => {
			target = levelBuilder.block("target", new Vector3(14, 1.5f, 0), new Vector3(4, 3, 4), 14);
			target.tag = "cameraTargettable";
		});
		Input.SetButton("bButton", true);
		gameHost.frames(25);
		Assert.Equal("player_bowBended", scenes.anim.stateName);
		Assert.NotNull(GameObject.Find("bow"));
		float draw = scenes.move.arrowSpeed;
		Assert.InRange(draw, 22f, 25f);
		Input.SetButton("bButton", false);
		Assert.True(gameHost.until(() => arrow != null, 5));
		gameHost.frames(2);
		Assert.Equal("arrow", arrow.name);
		// It takes the draw as it stands when it starts: four units a second for each.
		Assert.InRange(arrow.GetComponent<Rigidbody>().velocity.x, draw * 4, (draw + 4) * 4);
		Assert.True(scenes.velocity.x < 0);
		particleArrow_script trace = Object.FindObjectsOfType<particleArrow_script>().First();
		float y = trace.transform.position.y, alpha = trace.GetComponent<SpriteRenderer>().color.a;

		Assert.True(gameHost.until(() => arrow.GetComponent<Rigidbody>().isKinematic, 20));
		Assert.Equal(arrow.transform.position, GameObject.Find("swordShatter").transform.position);
		Assert.True(arrow.GetComponent<AudioSource>().isPlaying);
		Assert.True(scenes.beam.followingTarget);
		Assert.Equal(target.transform, scenes.mainCamera.GetComponent<cameraFollow_script>().target);
		Assert.Equal(target.transform.position.x, scenes.beam.transform.position.x);
		Assert.True(trace.transform.position.y > y);
		Assert.True(trace.GetComponent<SpriteRenderer>().color.a < alpha);
		// It fades out where it struck.
		Assert.True(gameHost.until(() => arrow == null, 120));
	}

	[Fact]
	public void theDrawStopsAt80AnArrowLeavingTheViewGoesAndAnEarlyReleaseCancels () {
		armed();
		Transform middle = GameObject.Find("bowString").transform.GetChild(0);
		middle.localPosition = new Vector3(0, 0, -0.8f);
		gameHost.frame();
		Assert.Equal(middle.localPosition, GameObject.Find("bowString").GetComponent<LineRenderer>().GetPosition(1));

		scenes.press("bButton");
		gameHost.frames(3);
		Assert.Equal("player_idle", scenes.anim.stateName);
		Assert.Null(arrow);

		Input.SetButton("bButton", true);
		gameHost.frames(100);
		Assert.Equal(80f, scenes.move.arrowSpeed);
		Input.SetButton("bButton", false);
		Assert.True(gameHost.until(() => arrow != null, 5));
		// With nothing to hit it leaves the view at 320 a second and goes, long before a fade would end.
		Assert.True(gameHost.until(() => arrow == null, 30));
	}
}
