/*
 * Drives the player into a boss hand trigger and into a boss projectile, then checks the health
 * bar object "hb". The arm takes 10 and knocks the player into a turned, pushed-back reaction, and
 * a second contact lands only after 0.7 s. The bar shows when the player is hit and then fades.
 * With health saved as 5, one projectile hit brings it to 0. The light and music then dim, the
 * player goes through dying to dead, the death menu opens and the stick stops moving the player.
 */
using UnityEngine;
using Xunit;

/// <summary>Damage lowers and shows the bar; at 0 the player dies and the death menu opens.</summary>
public class health_test : noEngineErrors {

	/// <summary>
	/// The bar is looked up by name on every read, so each test reads the bar of the scene it has
	/// just started.
	/// </summary>
	static healthBar_script bar { get { return GameObject.Find("hb").GetComponent<healthBar_script>(); } }

	/// <summary>A boss arm six levels under its root at x = -7, reaching to x = -4..-2.</summary>
	static Transform arm () {
		Transform t = levelBuilder.make("boss", null, new Vector3(-7, 0, 0)).transform;
		// Each bone becomes the child of the one before, which leaves the hand six levels below
		// the boss root; the 2-wide trigger box centred on the hand gives the -4..-2 reach.
		foreach (string bone in new[] { "hips", "spine", "chest", "shoulder", "upperArm" }) t = levelBuilder.make(bone, t).transform;
		GameObject a = levelBuilder.make("hand", t, new Vector3(4, 1.5f, 0), typeof(BoxCollider), typeof(Boss_ArmAttack_script));
		a.GetComponent<BoxCollider>().isTrigger = true;
		a.GetComponent<BoxCollider>().size = new Vector3(2, 3, 2);
		return a.transform;
	}

	[Fact]
	public void theBossArmHitsAtMostOnceIn07sAndTheBarShowsAndFades () {
		Transform hand = null;
		// The arm is built in landed's before callback, so it exists before the first frame runs.
		scenes.landed(() => hand = arm());
		Input.SetAxis("Horizontal", -1);
		// Walking left, the player meets the hand within 60 frames, and the hit takes health from
		// 100 to 90, which also scales the fill to 0.9.
		Assert.True(gameHost.until(() => bar.health < 100, 60));
		gameHost.release();
		Assert.Equal(90, bar.health);
		Transform fill = GameObject.Find("hb").transform.GetChild(0);
		Assert.Equal(0.9f, fill.localScale.x, 4);
		Assert.True(GameObject.Find("hb").GetComponent<SpriteRenderer>().material.color.a > 0.9f);
		// The expected height, 5.88, is the player's landed height of 1.38 plus 4.5.
		Assert.Equal(new Vector3(0, 1.38f + 4.5f, 0).y, GameObject.Find("hb").transform.position.y, 2);
		gameHost.frames(2);
		Assert.Equal("player_events", scenes.anim.stateName);
		Assert.Equal(1f, scenes.anim.GetFloat("eventIndex"));
		Assert.InRange(scenes.player.eulerAngles.y, 269f, 271f);
		Assert.True(scenes.velocity.x > 0);

		// Back in the arm at 0.64 s, when the player's own reaction is over: the arm waits out its 0.7 s.
		Assert.True(gameHost.until(() => scenes.anim.stateName == "player_idle", 40));
		scenes.player.position = new Vector3(hand.position.x, 1.38f, 0);
		gameHost.frame();
		Assert.Equal(90, bar.health);
		// Stepping out to x = 3 for three frames and back gives a fresh entry; by then 0.7 s have
		// passed since the first hit, so health drops to 80.
		scenes.player.position = new Vector3(3, 1.38f, 0);
		gameHost.frames(3);
		scenes.player.position = new Vector3(hand.position.x, 1.38f, 0);
		gameHost.frame();
		Assert.Equal(80, bar.health);

		// The bar fades out by 0.02 a frame.
		gameHost.frames(52);
		// At 0.02 a frame, 52 frames remove 1.04, which is more than the full alpha of 1.
		Assert.Equal(0f, GameObject.Find("hb").GetComponent<SpriteRenderer>().material.color.a);
	}

	[Fact]
	public void aBossProjectileDamagesFiveAndAtZeroThePlayerDiesTheLightsAndSoundGoAndTheDeathMenuOpens () {
		scenes.landed(() => {
			// Health is saved as 5 before the first frame, so the bar starts at 5 and a single
			// projectile hit of 5 takes it to 0.
			PlayerPrefs.SetInt("player_health", 5);
			GameObject shot = levelBuilder.make("Boss_projectile", null, new Vector3(3, 1.5f, 0), typeof(BoxCollider), typeof(MeshRenderer), typeof(Boss_projectilePrefab_script));
			shot.GetComponent<BoxCollider>().isTrigger = true;
		});
		Assert.Equal(5, bar.health);
		Light light = scenes.beam.transform.GetChild(0).GetComponent<Light>();
		AudioSource music = scenes.mainCamera.GetComponent<AudioSource>();
		Input.SetAxis("Horizontal", 1);
		Assert.True(gameHost.until(() => sceneData.playerDead, 60));
		gameHost.release();
		Assert.Equal(0, bar.health);
		// Intensity is sampled at the moment of death, so the next check shows the light falling
		// after death.
		float lit = light.intensity;
		Assert.True(gameHost.until(() => scenes.anim.stateName == "player_dying", 30));
		Assert.True(light.intensity < lit);
		Assert.True(music.volume < 1f);
		Transform deathMenu = scenes.menu.transform.GetChild(1);
		Assert.False(deathMenu.gameObject.activeSelf);
		Assert.True(gameHost.until(() => deathMenu.gameObject.activeSelf, 60));
		gameHost.frames(10);
		Assert.Equal("player_dead", scenes.anim.stateName);
		// Dead, the stick no longer moves the player.
		Vector3 at = scenes.player.position;
		Input.SetAxis("Horizontal", -1);
		gameHost.frames(20);
		// A band of half a unit either side allows a little drift but rules out 20 frames of
		// walking.
		Assert.InRange(scenes.player.position.x, at.x - 0.5f, at.x + 0.5f);
	}
}
