/*
 * Builds door groups by hand and checks how button_script, the doors' Animators and doorMat_script
 * work together. Stepping on a button sinks it, whitens its line and sets isTriggered on every
 * door in its group, and its timerLimit then closes them. A beam reaching the button's index sets
 * the limit to 0 and keeps the doors open. The tests find doors and sides by child index, so the
 * order in which doors builds the group matters.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>A pressed button opens its doors for its time, or for good once the beam reaches it; the door mat.</summary>
public class doors_test : noEngineErrors {

	/// <summary>
	/// Shared off and on materials; rune and line colours are compared against these two.
	/// </summary>
	static Material red = levelBuilder.material("doorOff", new Color(1, 0, 0));
	static Material white = levelBuilder.material("doorOn", Color.white);

	/// <summary>A door group as the game joins it: its doors first, each with its animator, mat and two sides, then
	/// the button with its line, then the frame.</summary>
	static button_script doors (string buttonName, int doorCount, int index) {
		GameObject group = levelBuilder.make("doorGroup", null, new Vector3(3, 0, 0));
		for (int i = 0; i < doorCount; i++) {
			// Doors sit one unit apart at local (2 + i, 1, 4), so with the group at x 3, door0 is
			// at x 5.
			GameObject door = levelBuilder.make("door" + i, group.transform, new Vector3(2 + i, 1, 4), typeof(Animator), typeof(AudioSource));
			for (int side = 0; side < 2; side++) {
				// Side 0 is rightSide at +0.5 with three parts, and side 1 is leftSide at -0.5
				// with four; the rune goes under part 2 + side, the last part of each, so the clip
				// test reaches it at GetChild(1).GetChild(3).GetChild(0).
				GameObject s = levelBuilder.make(side == 0 ? "rightSide" : "leftSide", door.transform, new Vector3(side == 0 ? 0.5f : -0.5f, 0, 0));
				for (int part = 0; part < 3 + side; part++) levelBuilder.make("part" + part, s.transform, typeof(MeshRenderer));
				levelBuilder.make("rune", s.transform.GetChild(2 + side), typeof(MeshRenderer));
			}
			doorMat_script mat = door.AddComponent<doorMat_script>();
			mat.mat = red;
			mat.white = white;
			mat.sound = levelBuilder.clips(2);
			mat.smoke = levelBuilder.prefab(levelBuilder.make("matSmoke", null, typeof(MeshRenderer)));
		}
		// Added after every door, so doors are children 0 to doorCount - 1; it rests at y 0.2 and
		// is expected at -0.1 while pressed.
		GameObject button = levelBuilder.make(buttonName, group.transform, new Vector3(0, 0.2f, 0), typeof(BoxCollider), typeof(AudioSource));
		button.transform.localScale = new Vector3(2, 0.4f, 2);
		button.GetComponent<BoxCollider>().isTrigger = true;
		levelBuilder.make("line", button.transform, typeof(MeshRenderer)).GetComponent<Renderer>().material = red;
		button_script b = button.AddComponent<button_script>();
		// A limit of 2, for which the first test expects closing 100 to 140 frames after stepping
		// off.
		b.timerLimit = 2;
		b.index = index;
		b.mat = red;
		b.white = white;
		levelBuilder.make("frame", group.transform);
		return b;
	}

	[Fact]
	public void stepping_onTheFirstButtonOpensItsDoorForItsTimeThenItCloses () {
		button_script button = null;
		scenes.landed(() => button = doors("firstButton", 1, 5));
		Animator door = button.transform.parent.GetChild(0).GetComponent<Animator>();
		Input.SetAxis("Horizontal", 1);
		Assert.True(gameHost.until(() => door.GetBool("isTriggered"), 60));
		gameHost.release();
		Assert.Equal(-0.1f, button.transform.position.y, 3);
		Assert.True(button.GetComponent<AudioSource>().isPlaying);
		Assert.Equal(Color.white, button.transform.GetChild(0).GetComponent<Renderer>().material.color);
		// The player is turned to look at the opened door, and on the next frame the event
		// animation with index 0 follows.
		Assert.Equal(door.transform.position.x, scenes.move.lookAtTarget.x);
		gameHost.frame();
		Assert.Equal("player_events", scenes.anim.stateName);
		Assert.Equal(0f, scenes.anim.GetFloat("eventIndex"));

		// The time counts from stepping off.
		int frames = 0;
		Assert.True(gameHost.until(() => { frames++; return !door.GetBool("isTriggered"); }, 300));
		Assert.InRange(frames, 100, 140);
		Assert.Equal(0.2f, button.transform.position.y, 3);
		Assert.Equal(red.color, button.transform.GetChild(0).GetComponent<Renderer>().material.color);
	}

	[Fact]
	public void onceTheBeamReachesItsIndexTheButtonKeepsBothDoorsOpen () {
		button_script button = null;
		scenes.landed(() => button = doors("button", 2, 1));
		Animator[] pair = { button.transform.parent.GetChild(0).GetComponent<Animator>(), button.transform.parent.GetChild(1).GetComponent<Animator>() };
		Assert.False(pair[0].GetBool("isTriggered"));
		// goTo with 1, the button's index, must open both doors within 3 frames and set timerLimit
		// to 0.
		scenes.beam.gameObject.SendMessage("goTo", 1);
		gameHost.frames(3);
		Assert.True(pair.All(d => d.GetBool("isTriggered")));
		Assert.Equal(0f, button.timerLimit);
		gameHost.frames(200);
		Assert.True(pair.All(d => d.GetBool("isTriggered")));
		Assert.Equal(-0.1f, button.transform.position.y, 3);
	}

	[Fact]
	public void theDoorsClipsSlideItsSidesLightTheMatSmokeSoundAndQuakeThenCloseIt () {
		button_script button = null;
		scenes.landed(() => button = doors("button", 1, 5));
		Transform door = button.transform.parent.GetChild(0);
		Renderer rune = door.GetChild(1).GetChild(3).GetChild(0).GetComponent<Renderer>();
		AudioSource audio = door.GetComponent<AudioSource>();
		AudioClip[] sound = door.GetComponent<doorMat_script>().sound;
		Assert.Equal(red.color, rune.material.color);
		Input.SetAxis("Horizontal", 1);
		Assert.True(gameHost.until(() => door.GetComponent<Animator>().GetBool("isTriggered"), 60));
		Assert.True(gameHost.until(() => scenes.player.position.x > 4.5f, 60));
		gameHost.release();
		float[] cameraX = Enumerable.Range(0, 10).Select(i => { gameHost.frame(); return scenes.mainCamera.position.x; }).ToArray();
		Assert.Contains(cameraX, x => Mathf.Abs(x - 8) > 0.01f);
		Assert.Equal(Color.white, rune.material.color);
		// One door's opening spawns 60 matSmoke clones.
		Assert.Equal(60, Object.FindObjectsOfType<MeshRenderer>().Count(r => r.name == "matSmoke(Clone)"));
		Assert.Equal(sound[0], audio.clip);
		Assert.True(audio.isPlaying);
		gameHost.frames(50);
		// Fifty frames on, the sides have slid from ±0.5 to ±1.5.
		Assert.Equal(1.5f, door.GetChild(0).localPosition.x, 3);
		Assert.Equal(-1.5f, door.GetChild(1).localPosition.x, 3);

		Assert.True(gameHost.until(() => !door.GetComponent<Animator>().GetBool("isTriggered"), 300));
		// Fifty-five frames after isTriggered clears, the rune is red, the second clip is set and
		// the sides are back at ±0.5.
		gameHost.frames(55);
		Assert.Equal(red.color, rune.material.color);
		Assert.Equal(sound[1], audio.clip);
		Assert.Equal(0.5f, door.GetChild(0).localPosition.x, 3);
		Assert.Equal(-0.5f, door.GetChild(1).localPosition.x, 3);
	}
}
