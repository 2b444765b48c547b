/*
 * Builds two twelve-plank fences in level 1, one at z = 20 and one at z = 70, then walks the
 * player right. The near fence's planks start sunk 6.4 and hold still while the player stands,
 * then rise with plank 0 ahead of plank 11, sound at both ends and lose their trigger component.
 * The far fence stays sunk and keeps its trigger.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>A fence's planks rise in sequence once the moving player comes within 35.</summary>
public class fences_test : noEngineErrors {

	/// <summary>
	/// Children are indexed in creation order, so GetChild(0) is the plank at x = -6 and
	/// GetChild(11) the one at x = 5; each plank's only child carries its sound.
	/// </summary>
	static Transform fence (Vector3 pos) {
		GameObject f = levelBuilder.make("fence", null, pos);
		for (int i = 0; i < 12; i++) {
			GameObject plank = levelBuilder.make("plank" + i, f.transform, new Vector3(i - 6, 0.69f, 0), typeof(MeshRenderer));
			levelBuilder.make("plankSound", plank.transform, typeof(AudioSource));
		}
		f.AddComponent<fencesDistanceTriggered_Script>();
		return f.transform;
	}

	[Fact]
	public void thePlanksRiseInSequenceOnceTheMovingPlayerComesNear () {
		scenes.landed();
		Transform near = fence(new Vector3(0, 0, 20));
		Transform far = fence(new Vector3(0, 0, 70));
		gameHost.frame();
		// Sunk 6.4, and still while the player stands within reach.
		Assert.True(near.Cast<Transform>().All(p => Mathf.Abs(p.position.y - (0.69f - 6.4f)) < 1e-4f));
		gameHost.frames(20);
		Assert.Equal(0.69f - 6.4f, near.GetChild(0).position.y, 4);

		// 25 frames a second: 0.1 s is less than a plank's rise.
		Time.timeScale = 2;
		Input.SetAxis("Horizontal", 1);
		// Two frames of push and then a release start the player toward the near fence, and three
		// more frames catch the rise part way, with plank 0 already above plank 11.
		gameHost.frames(2);
		gameHost.release();
		gameHost.frames(3);
		Assert.True(near.GetChild(0).position.y > near.GetChild(11).position.y);
		Assert.Equal(0f, scenes.anim.GetFloat("eventIndex"));
		Assert.Equal(near.position.z, scenes.move.lookAtTarget.z);
		Assert.True(scenes.mainCamera.GetComponent<cameraBloom_script>().intensity > 0.9f);

		gameHost.frames(30);
		Assert.True(near.Cast<Transform>().All(p => p.position.y == 0.69f));
		Assert.True(near.GetChild(0).GetChild(0).GetComponent<AudioSource>().isPlaying);
		Assert.True(near.GetChild(11).GetChild(0).GetComponent<AudioSource>().isPlaying);
		Assert.False(near.GetChild(5).GetChild(0).GetComponent<AudioSource>().isPlaying);
		// Once the near fence has fired, its trigger component is gone, while the far fence, never
		// reached, still has one.
		Assert.Null(near.GetComponent<fencesDistanceTriggered_Script>());
		Assert.Equal(0.69f - 6.4f, far.GetChild(0).position.y, 4);
		Assert.NotNull(far.GetComponent<fencesDistanceTriggered_Script>());
	}
}
