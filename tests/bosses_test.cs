/*
 * Drives the two boss scripts through their fights on hand-built rigs. The boss and level6Boss
 * helpers create the child hierarchies the scripts need. Each test then moves the player with
 * placePlayer, presses buttons or sends the scripts' messages directly, and steps frames until the
 * Animator reaches an expected state. The clip helper turns the AudioSource's current clip back
 * into an index in the script's sounds array, so sound choices can be checked as ranges. All tests
 * but one build their boss inside scenes.landed; the remaining one builds it right after
 * gameHost.start, while the player is still falling.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The boss fight and the level 6 boss.</summary>
public class bosses_test : noEngineErrors {

	/// <summary>
	/// Builds a straight line of children, each parented to the one before, and returns the
	/// deepest; chain(armature, "spine", "chest", "neck") yields armature/spine/chest/neck and
	/// hands back neck, which the rigs then hang jaw, horns and head from.
	/// </summary>
	static Transform chain (Transform parent, params string[] names) {
		foreach (string n in names) parent = levelBuilder.make(n, parent).transform;
		return parent;
	}

	/// <summary>Boss_script's rig as its Start reads it, with a ring of eight projectiles.</summary>
	static GameObject boss () {
		// The boss starts at x 8 with a box 3 units on each side, the same size as in level6Boss;
		// the contact check in the search test puts the player 2 behind its centre.
		GameObject b = levelBuilder.make("boss", null, new Vector3(8, 1.5f, 0), typeof(Animator), typeof(AudioSource), typeof(BoxCollider));
		b.GetComponent<BoxCollider>().size = new Vector3(3, 3, 3);
		Transform model = levelBuilder.make("bossModel", b.transform).transform;
		levelBuilder.make("mesh", model);
		Transform armature = levelBuilder.make("armature", model).transform;
		Transform neck = chain(armature, "spine", "chest", "neck");
		levelBuilder.make("jaw", neck);
		levelBuilder.make("horns", neck);
		chain(neck, "head", "face");
		// The trail renderer goes on a feet object under armature/legs/leg/foot, the innermost end
		// of the leg chain.
		levelBuilder.make("feet", chain(armature, "legs", "leg", "foot"), typeof(TrailRenderer));
		levelBuilder.make("exclamationMark", b.transform);
		// Eleven clips, indices 0 to 10; the tests read them back through clip(): 0 to 1 on
		// damage, 2 to 4 on attack, 6 to 9 on protect and 10 on search.
		b.AddComponent<Boss_script>().sounds = levelBuilder.clips(11);
		// The ring is a separate root object, not a child of the boss; the ring test expects
		// shootProjectiles to move it to (8, -4.5, 0), under the boss and at this same height.
		GameObject ring = levelBuilder.make("Boss_projectiles", null, new Vector3(0, -4.5f, 0));
		for (int i = 0; i < 8; i++) {
			// Eight children, projectile0 to projectile7 in order; the ring test reads them by
			// GetChild index and expects child i to be turned to 45 × i degrees.
			GameObject p = levelBuilder.make("projectile" + i, ring.transform, typeof(BoxCollider), typeof(MeshRenderer), typeof(Boss_projectilePrefab_script));
			p.GetComponent<BoxCollider>().isTrigger = true;
		}
		return b;
	}

	/// <summary>Level6_Boss_script's rig: the eye five levels down.</summary>
	static GameObject level6Boss (Vector3 pos) {
		// The position comes from the caller: (8, 1.5, 0) near the player in one test, and z 45 in
		// the other so that the boss starts far enough away to dash.
		GameObject b = levelBuilder.make("level6Boss", null, pos, typeof(Animator), typeof(AudioSource), typeof(BoxCollider));
		b.GetComponent<BoxCollider>().size = new Vector3(3, 3, 3);
		Transform spine = chain(b.transform, "model", "armature");
		levelBuilder.make("hipL", spine);
		levelBuilder.make("hipR", spine);
		Transform neck = chain(spine, "spine", "neck");
		levelBuilder.make("jaw", neck);
		levelBuilder.make("horn", neck);
		chain(neck, "head", "eye");
		// Five clips; the tests expect 3, 4 and 2 from the attack sound cycle and 1 on a hit from
		// behind.
		b.AddComponent<Level6_Boss_script>().sounds = levelBuilder.clips(5);
		return b;
	}

	static Animator animator (GameObject g) { return g.GetComponent<Animator>(); }

	/// <summary>
	/// Bearing from t to p in degrees, 0 when p is straight ahead and up to 180 when it is behind.
	/// The target is moved to t's height, so a player standing lower than the boss adds nothing to
	/// the angle.
	/// </summary>
	static float angleTo (Transform t, Vector3 p) {
		return Vector3.Angle(t.forward, new Vector3(p.x, t.position.y, p.z) - t.position);
	}

	/// <summary>Puts the player where the boss looks (distance ahead, or behind when negative), facing it.</summary>
	static void placePlayer (Transform b, float ahead) {
		// A negative distance steps backwards along forward, so -3.5 puts the player 3.5 behind
		// the boss; the frame at the end lets the scripts see the new place before any check.
		Vector3 p = b.position + b.forward * ahead;
		scenes.player.position = new Vector3(p.x, 1.38f, p.z);
		scenes.player.LookAt(new Vector3(b.position.x, 1.38f, b.position.z));
		gameHost.frame();
	}

	/// <summary>
	/// Index of the clip now set on the boss's AudioSource within the sounds of whichever boss
	/// script it carries, with Boss_script checked first; a clip not in the array gives -1, which
	/// fails every range check below.
	/// </summary>
	static int clip (GameObject b) {
		AudioClip c = b.GetComponent<AudioSource>().clip;
		return b.GetComponent<Boss_script>() != null ? System.Array.IndexOf(b.GetComponent<Boss_script>().sounds, c) : System.Array.IndexOf(b.GetComponent<Level6_Boss_script>().sounds, c);
	}

	[Fact]
	public void theBossTurnsToThePlayerAndEachHitFromBehindTakesItToItsNextPhase () {
		GameObject b = null;
		scenes.landed(() => { scenes.move.hasSword = true; b = boss(); });
		// Right after landing, the boss has already turned to within 35 degrees of the player.
		Assert.True(angleTo(b.transform, scenes.player.position) <= 35);
		// Phase 0 only watches.
		gameHost.frames(100);
		Assert.Equal("boss_idle", animator(b).stateName);

		// At 3.5 behind, out of its view, the sword press lands a hit; damage must start within 5
		// frames and return to idle within 60.
		placePlayer(b.transform, -3.5f);
		scenes.press("xButton");
		Assert.True(gameHost.until(() => animator(b).stateName == "boss_damage", 5));
		Assert.InRange(clip(b), 0, 1);
		Assert.True(gameHost.until(() => animator(b).stateName == "boss_idle", 60));

		// Phase 1: near and in view for 80 frames, it strikes, with its sound and a camera quake.
		placePlayer(b.transform, 6);
		Assert.True(gameHost.until(() => animator(b).stateName == "boss_attack", 120));
		Assert.InRange(clip(b), 2, 4);
		// The camera rests at x 8 here; any of the next 30 frames with its x more than 0.01 away
		// from that shows the quake.
		Assert.Contains(Enumerable.Range(0, 30).Select(i => { gameHost.frame(); return scenes.mainCamera.position.x; }), x => Mathf.Abs(x - 8) > 0.01f);

		// The sword is out now: from further behind, the swing's lunge carries it in.
		Assert.True(gameHost.until(() => animator(b).stateName == "boss_idle", 60));
		// At 6 behind, the player starts out of reach, so damage is allowed 8 frames instead of 5
		// to cover the lunge.
		placePlayer(b.transform, -6f);
		scenes.press("xButton");
		Assert.True(gameHost.until(() => animator(b).stateName == "boss_damage", 8));
		Assert.True(gameHost.until(() => animator(b).stateName == "boss_idle", 60));

		// Phase 2: a player beyond 20 is dashed at.
		scenes.player.position = new Vector3(-6, 1.38f, -15);
		Assert.True(gameHost.until(() => animator(b).stateName == "boss_dashing", 150));
		// The gap when the dash starts; by the time of the attack, the boss must have closed more
		// than half of it.
		float far = Vector3.Distance(b.transform.position, scenes.player.position);
		Assert.True(gameHost.until(() => animator(b).stateName == "boss_attack", 100));
		Assert.True(Vector3.Distance(b.transform.position, scenes.player.position) < far * 0.5f);
	}

	[Fact]
	public void theRingSpreadsAt45DegreesLaunchesAndRelaunchesInPlace () {
		GameObject b = null;
		scenes.landed(() => b = boss());
		Transform ring = GameObject.Find("Boss_projectiles").transform;
		// Child i must face 45 × i degrees about y, to two decimals, so the eight cover 0 to 315
		// in even steps.
		Assert.All(Enumerable.Range(0, 8), i => Assert.Equal(45f * i, ring.GetChild(i).eulerAngles.y, 2));
		Assert.All(ring.Cast<Transform>(), p => Assert.False(p.gameObject.activeSelf));

		b.SendMessage("shootProjectiles");
		Assert.Equal(new Vector3(8, -4.5f, 0), ring.position);
		// Every projectile must be on layer 20 as soon as it is launched.
		Assert.All(ring.Cast<Transform>(), p => Assert.Equal(20, p.gameObject.layer));
		gameHost.frames(10);
		// Progress is measured along each projectile's own forward from the ring centre, so one
		// check holds for all eight headings; 10 frames must carry each more than 10 out.
		Assert.All(ring.Cast<Transform>(), p => Assert.True(Vector3.Dot(p.position - ring.position, p.forward) > 10));

		// Relaunched from the ring's centre: its first glide step of 2 at height 6.
		b.SendMessage("shootProjectiles");
		Assert.All(ring.Cast<Transform>(), p => Assert.Equal(2f, Vector3.Dot(p.position - ring.position, p.forward), 3));
		Assert.All(ring.Cast<Transform>(), p => Assert.Equal(6f, p.position.y, 3));
		gameHost.frames(10);
		// The relaunched flight must reach the same 10 within 10 frames, so a relaunch restarts
		// the motion rather than leaving the projectiles where they were set.
		Assert.All(ring.Cast<Transform>(), p => Assert.True(Vector3.Dot(p.position - ring.position, p.forward) > 10));
	}

	[Fact]
	public void aScreenCrossingSendsItSearchingAFrontHitIsBlockedAndContactHurtsThePlayer () {
		GameObject b = null;
		scenes.landed(() => { scenes.move.hasSword = true; b = boss(); });
		// Out of its view, behind it.
		placePlayer(b.transform, -4f);
		// The crossing flag is held for one frame and then cleared, so the boss sees a single
		// crossing rather than a lasting state.
		sceneData.playerHasCrossedScreen = true;
		gameHost.frame();
		sceneData.playerHasCrossedScreen = false;
		gameHost.frame();
		Assert.Equal("boss_searching", animator(b).stateName);
		// Search plays the last of the 11 clips, at half pitch.
		Assert.Equal(10, clip(b));
		Assert.Equal(0.5f, b.GetComponent<AudioSource>().pitch, 3);
		// Touching it hurts the player and ends the search.
		placePlayer(b.transform, -2f);
		// The player's health bar reads 95 after this single frame of contact.
		Assert.Equal(95, GameObject.Find("hb").GetComponent<healthBar_script>().health);
		gameHost.frame();
		Assert.Equal("boss_idle", animator(b).stateName);

		// Forty frames pass before the front hit; at 3.5 in front, inside its view, the hit is
		// blocked rather than taken.
		gameHost.frames(40);
		placePlayer(b.transform, 3.5f);
		scenes.press("xButton");
		Assert.True(gameHost.until(() => animator(b).stateName == "boss_protect", 5));
		Assert.InRange(clip(b), 6, 9);
	}

	[Fact]
	public void theLevel6BossWaitsOutTheFallThenTurnsAndStrikesAfter70StepsNear () {
		GameObject b = null;
		// The level is only started, not landed, so the player is still falling when the boss is
		// built.
		gameHost.start(1);
		b = level6Boss(new Vector3(8, 1.5f, 0));
		gameHost.frames(5);
		// Rotation is sampled after 5 frames and must be unchanged 55 frames later, while
		// sceneData.playerIsFalling is still true.
		Quaternion start = b.transform.rotation;
		gameHost.frames(55);
		Assert.True(sceneData.playerIsFalling);
		Assert.Equal(start, b.transform.rotation);
		// After the landing, the boss has up to 300 frames to turn, close in and strike; the
		// attack must come within 40 degrees of facing the player and start with clip 3.
		Assert.True(gameHost.until(() => animator(b).stateName == "boss_attack", 300));
		Assert.True(angleTo(b.transform, scenes.player.position) < 40);
		Assert.Equal(3, clip(b));
		// Its attack clip looks again at its end; the sounds cycle 3, 4, 2.
		Assert.True(gameHost.until(() => animator(b).stateName == "boss_idle", 60));
		b.SendMessage("playAttackSound");
		Assert.Equal(4, clip(b));
		b.SendMessage("playAttackSound");
		Assert.Equal(2, clip(b));
		// With playerDead set, the boss must not turn even to a player moved to z 15; the flag is
		// set back to false before the test ends.
		sceneData.playerDead = true;
		Quaternion frozen = b.transform.rotation;
		scenes.player.position = new Vector3(8, 1.38f, 15);
		gameHost.frames(20);
		Assert.Equal(frozen, b.transform.rotation);
		sceneData.playerDead = false;
	}

	[Fact]
	public void theLevel6BossDashesAtAFarPlayerAndIsPushedByHitsCounteringTheThirdFromTheFront () {
		GameObject b = null;
		Collider sword = null;
		scenes.landed(() => {
			// The player's sword collider is found during setup and later passed straight to
			// OnTriggerEnter to stand for the hits of a swing.
			sword = GameObject.Find("sword").GetComponent<Collider>();
			b = level6Boss(new Vector3(8, 1.5f, 45));
		});
		Assert.True(gameHost.until(() => animator(b).stateName == "boss_dashing", 30));
		Assert.True(gameHost.until(() => animator(b).stateName == "boss_attack", 200));
		// Distance is taken to the player's x and z at the boss's height of 1.5, so only the
		// ground gap counts; the dash must stop the boss between 5 and 20.5 away.
		Assert.InRange(Vector3.Distance(b.transform.position, new Vector3(scenes.player.position.x, 1.5f, scenes.player.position.z)), 5f, 20.5f);
		gameHost.frames(60);

		// Three blocked hits from the front: nudged back twice, then it counters.
		placePlayer(b.transform, 3f);
		// The position before the first hit; ten frames after it, the boss must be farther from
		// the player than this was.
		Vector3 before = b.transform.position;
		b.SendMessage("OnTriggerEnter", sword);
		gameHost.frames(2);
		Assert.Equal("boss_protect", animator(b).stateName);
		gameHost.frames(10);
		Assert.True(Vector3.Distance(b.transform.position, scenes.player.position) > Vector3.Distance(before, scenes.player.position));
		b.SendMessage("OnTriggerEnter", sword);
		gameHost.frames(2);
		Assert.Equal("boss_protect", animator(b).stateName);
		// The third hit is checked after a single frame: the counter switches to attack at once
		// instead of a third protect.
		b.SendMessage("OnTriggerEnter", sword);
		gameHost.frame();
		Assert.Equal("boss_attack", animator(b).stateName);

		// From behind: it turns away from the sword and is pushed on.
		gameHost.frames(60);
		placePlayer(b.transform, -3f);
		before = b.transform.position;
		b.SendMessage("OnTriggerEnter", sword);
		gameHost.frames(10);
		Assert.Equal("boss_damage", animator(b).stateName);
		// Over 150 degrees means it now faces away from the player who struck from behind, and the
		// push carries it more than 5 farther off.
		Assert.True(angleTo(b.transform, scenes.player.position) > 150);
		Assert.True(Vector3.Distance(b.transform.position, scenes.player.position) > Vector3.Distance(before, scenes.player.position) + 5);
		Assert.Equal(1, clip(b));
	}
}
