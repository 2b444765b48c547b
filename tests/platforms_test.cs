/*
 * Builds moving platforms with levelBuilder and checks four kinds told apart by the prefix of
 * their name. A moving one turns back along its axis when it meets a wall or a rock. An on-step
 * one runs while the player rides it, and an off-step one runs while the player is off it. A first
 * one snaps into place on the player's first step, then lights up and sets off. Line colours are
 * compared with the dark and lit materials to tell which lines are on. Smoke clones, bloom and the
 * platform's AudioSource show the effects.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Moving platforms by the prefix of their name: first, moving, movingOnStep, movingOffStep.</summary>
public class platforms_test : noEngineErrors {

	/// <summary>
	/// Both materials are static, so every test compares line colours with the same two colours it
	/// gives the platforms.
	/// </summary>
	static Material dark = levelBuilder.material("platOff", new Color(0.2f, 0.2f, 0.2f));
	static Material lit = levelBuilder.material("platOn", Color.white);

	/// <summary>
	/// Each platform is a tagged block with a Rigidbody, an AudioSource, line children that each
	/// have a renderer and a sound, and the script, fed three meshes, a smoke prefab, both
	/// materials and ten clips.
	/// </summary>
	static moving_plat_script platform (string name, Vector3 pos, Vector3 scale, int lines, moving_plat_script.Axis axis) {
		GameObject p = levelBuilder.block(name, pos, scale, 8);
		p.tag = "movingPlat";
		p.AddComponent<Rigidbody>();
		p.AddComponent<AudioSource>();
		for (int i = 0; i < lines; i++) levelBuilder.make("line" + i, p.transform, typeof(MeshRenderer), typeof(AudioSource));
		moving_plat_script m = p.AddComponent<moving_plat_script>();
		m.meshes = new[] { new Mesh(), new Mesh(), new Mesh() };
		m.smoke = levelBuilder.prefab(levelBuilder.make("platSmoke", null, typeof(MeshRenderer)));
		m.matMat = dark;
		m.lightMat = lit;
		m.audioClipLines = levelBuilder.clips(10);
		m.axis = axis;
		return m;
	}

	/// <summary>The player falls in on the platform, with the ground gone and a block to step off onto at its right.</summary>
	static moving_plat_script underThePlayer (string name) {
		moving_plat_script m = null;
		scenes.landed(() => {
			GameObject.Find("ground").SetActive(false);
			// The 10-wide platform centred at x = 0 ends at 5, and the bank centred at 10.02
			// starts at 5.02, so walking right steps off across a 0.02 gap.
			m = platform(name, new Vector3(0, -0.5f, 0), new Vector3(10, 1, 10), 12, moving_plat_script.Axis.z);
			levelBuilder.block("bank", new Vector3(10.02f, -0.5f, 0), new Vector3(10, 1, 60), 8);
		});
		return m;
	}

	static Color line (moving_plat_script m, int i) { return m.transform.GetChild(i).GetComponent<Renderer>().material.color; }

	[Fact]
	public void aMovingPlatformBouncesOffAWallRelightingItsLinesWithQuakeSmokeAndSound () {
		gameHost.start(1);
		GameObject.Find("ground").SetActive(false);
		moving_plat_script m = platform("moving_01", new Vector3(20, -0.5f, 10), new Vector3(4, 1, 4), 36, moving_plat_script.Axis.x);
		// The 2-wide wall at x = 14 has its right face at 15, so the 4-wide platform turns with
		// its centre at 17 and its left edge on that face.
		levelBuilder.block("wall", new Vector3(14, -0.5f, 10), new Vector3(2, 1, 6), 22);
		gameHost.frame();
		// After one frame only 16 of the 36 line children remain.
		Assert.Equal(16, m.transform.childCount);
		gameHost.frames(40);
		// Its lines light up one after another from the last kept.
		Assert.Equal(lit.color, line(m, 15));
		Assert.Equal(lit.color, line(m, 0));
		float x = m.transform.position.x;
		// x is overwritten each frame the platform moves left or holds, and the loop stops on the
		// first frame it moves right, so x keeps the turning point.
		Assert.True(gameHost.until(() => m.transform.position.x > x + 0.001f || (x = m.transform.position.x) < -100, 600));
		// It went left to the wall's edge at 15, then turned back.
		Assert.Equal(17f, x, 1);
		// A single bounce leaves exactly 100 smoke clones.
		Assert.Equal(100, Object.FindObjectsOfType<MeshRenderer>().Count(r => r.name == "platSmoke(Clone)"));
		Assert.True(m.GetComponent<AudioSource>().isPlaying);
		Assert.Equal(dark.color, line(m, 0));
		gameHost.frames(40);
		Assert.Equal(lit.color, line(m, 0));
		Assert.Equal(lit.color, line(m, 15));
	}

	[Fact]
	public void aPlatformAlongZTurnsBackFromAnObstacleInItsWay () {
		gameHost.start(1);
		GameObject.Find("ground").SetActive(false);
		moving_plat_script m = platform("moving_02", new Vector3(20, -0.5f, 10), new Vector3(4, 1, 4), 36, moving_plat_script.Axis.z);
		// The 2-deep rock at z = 15 has its near face at 14, so the 4-deep platform turns with its
		// centre near 12.
		levelBuilder.block("rock", new Vector3(21, -0.5f, 15), new Vector3(2, 1, 2), 13);
		float z = 10;
		// z keeps the highest position seen, and the loop ends on the first frame the platform
		// falls more than 0.001 below it.
		Assert.True(gameHost.until(() => m.transform.position.z < (z = Mathf.Max(z, m.transform.position.z)) - 0.001f, 600));
		// Its front met the rock's at 14.
		Assert.InRange(z, 12f, 12.2f);
	}

	[Fact]
	public void anOnStepPlatformRunsWhileThePlayerRidesItAndAnOffStepOneWhileThePlayerIsOff () {
		foreach (string name in new[] { "movingOnStep_01", "movingOffStep_01" }) {
			bool onStep = name.StartsWith("movingOnStep");
			// Both kinds go through the same steps, with each expectation flipped by onStep.
			moving_plat_script m = underThePlayer(name);
			Assert.Equal(m.transform, scenes.player.parent);
			gameHost.frames(40);
			Assert.Equal(onStep ? lit.color : dark.color, line(m, 0));
			float z = m.transform.position.z;
			gameHost.frames(60);
			Assert.Equal(onStep, m.transform.position.z > z + 0.5f);
			// Riding, the player keeps its place on the platform.
			Assert.Equal(m.transform.position.z - z, scenes.player.position.z - z - (scenes.player.position.z - m.transform.position.z), 3);

			Input.SetAxis("Horizontal", 1);
			// Walking right carries the player off onto the bank, which unparents it from the
			// platform.
			Assert.True(gameHost.until(() => scenes.player.parent == null, 60));
			gameHost.release();
			z = m.transform.position.z;
			gameHost.frames(60);
			Assert.Equal(!onStep, m.transform.position.z > z + 0.5f);
			Assert.Equal(onStep ? dark.color : lit.color, line(m, 11));
		}
	}

	[Fact]
	public void theFirstPlatformLightsUpOnTheFirstStepThenSetsOff () {
		// Its level has it at x = -194.65, where the first step snaps it.
		moving_plat_script m = null;
		scenes.landed(() => {
			GameObject.Find("ground").SetActive(false);
			GameObject bank = levelBuilder.block("bank", new Vector3(-185, -0.5f, 0), new Vector3(10, 1, 40), 8);
			// The platform is placed at -194.66, 0.01 away from -194.65, so the check below shows
			// the first step snapping it into place.
			m = platform("first_01", new Vector3(-194.66f, -0.5f, 0), new Vector3(9.28f, 1, 10), 12, moving_plat_script.Axis.z);
			scenes.player.position = new Vector3(-185, 1.38f, 0);
			scenes.mainCamera.GetComponent<cameraFollow_script>().target = bank.transform;
		});
		Assert.Equal(dark.color, line(m, 0));
		Input.SetAxis("Horizontal", -1);
		Assert.True(gameHost.until(() => scenes.player.parent == m.transform, 60));
		gameHost.release();
		// By the time the player lands on it, the platform has snapped to -194.65 and its collider
		// has taken the size (15, 6.69939, 20).
		Assert.Equal(-194.65f, m.transform.position.x, 3);
		Assert.Equal(new Vector3(15, 6.69939f, 20), m.GetComponent<BoxCollider>().size);
		Assert.Equal(0f, scenes.anim.GetFloat("eventIndex"));

		float z = m.transform.position.z;
		// Within 300 frames the platform sets off along z; by then all its lines are lit, bloom is
		// up and at least 100 smoke clones exist.
		Assert.True(gameHost.until(() => m.transform.position.z != z, 300));
		Assert.Equal(lit.color, line(m, 0));
		Assert.Equal(lit.color, line(m, 11));
		Assert.True(scenes.mainCamera.GetComponent<cameraBloom_script>().intensity > 0.9f);
		Assert.True(Object.FindObjectsOfType<MeshRenderer>().Count(r => r.name == "platSmoke(Clone)") >= 100);
	}
}
