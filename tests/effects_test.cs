/*
 * Sets up small scenes of effect scripts on objects from shown, which gives each a MeshRenderer
 * with a white material named after it and adds the listed scripts. Each test then steps frames
 * and checks what the scripts did: floor placement, render queues, scrolling, parallax, light
 * flicker, fading marks and smokes, landing emitters, child activation, following and sound
 * picking. Objects made inside scenes.landed go in before the level's first frames, while those
 * made afterwards join a running scene; the mark test uses both.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The scene effects, each on a scene made for it in level 1.</summary>
public class effects_test : noEngineErrors {

	static GameObject shown (string name, Vector3 pos, params System.Type[] scripts) {
		GameObject g = levelBuilder.make(name, null, pos, typeof(MeshRenderer));
		g.GetComponent<Renderer>().material = levelBuilder.material(name, Color.white);
		foreach (System.Type t in scripts) g.AddComponent(t);
		return g;
	}

	[Fact]
	public void floorsAndDecorStandOnTheGroundAndRenderQueuesAreSet () {
		gameHost.start(1);
		Material groundMat = levelBuilder.material("groundMat", Color.black);
		// The rock, at scale y 3 on layer 13, is expected to end at y 1.5, half its scale above
		// zero.
		GameObject rock = shown("rock", new Vector3(2, 7, 2));
		rock.transform.localScale = new Vector3(1, 3, 1);
		rock.layer = 13;
		rock.tag = "floorAndDecor";
		GameObject slab = shown("slab", new Vector3(4, 5, 2));
		slab.transform.localScale = new Vector3(4, 2, 4);
		slab.layer = 8;
		slab.tag = "floorAndDecor";
		// The slab, at scale y 2 on layer 8, is expected at -1, with its top at zero and the
		// floor's black groundMat; the post, at scale y 5, is expected at 2.5.
		shown("floor", Vector3.zero).AddComponent<floor_script>().groundMat = groundMat;
		GameObject post = shown("post", new Vector3(0, 9, 5), typeof(putOnFloor_script));
		post.transform.localScale = new Vector3(1, 5, 1);
		GameObject sky = shown("sky", Vector3.zero, typeof(SetRenderQueue_script));
		GameObject glass = shown("glass", Vector3.zero);
		glass.GetComponent<Renderer>().sharedMaterials = new[] { levelBuilder.material("glass0", Color.white), levelBuilder.material("glass1", Color.white) };
		glass.AddComponent<Set_Render_Queue_script>();
		gameHost.frame();
		Assert.Equal(1.5f, rock.transform.position.y, 4);
		Assert.Equal(-1f, slab.transform.position.y, 4);
		Assert.Equal(Color.black, slab.GetComponent<Renderer>().material.color);
		Assert.Equal(2.5f, post.transform.position.y, 4);
		// The sky's queue must be 100, and glass's two materials must get 3000 and 2000 in that
		// order.
		Assert.Equal(100, sky.GetComponent<Renderer>().material.renderQueue);
		Assert.Equal(3000, glass.GetComponent<Renderer>().materials[0].renderQueue);
		Assert.Equal(2000, glass.GetComponent<Renderer>().materials[1].renderQueue);
	}

	[Fact]
	public void theCascadeScrollsTheForegroundMovesAgainstTheCameraWhileSeenAndTheLightRangeWavers () {
		scenes.landed(() => {
			shown("cascade", new Vector3(0, 0, 10), typeof(cascade_script));
			GameObject front = levelBuilder.make("foreground", null);
			shown("bush", new Vector3(4, 1, 0), typeof(foreGround_parallax_script)).transform.SetParent(front.transform, true);
			shown("tower", new Vector3(60, 1, 0), typeof(foreGround_parallax_script)).transform.SetParent(front.transform, true);
			GameObject shining = levelBuilder.make("ShiningParticles", null);
			shown("sparkle", new Vector3(2, 1, 2), typeof(foreGround_parallax_script)).transform.SetParent(shining.transform, true);
			levelBuilder.make("torch", null, typeof(Light), typeof(randomizeLightIntensity_script));
		});
		Material water = GameObject.Find("cascade").GetComponent<Renderer>().material;
		float offset = water.GetTextureOffset("_MainTex").y;
		gameHost.frame();
		// Each frame, the cascade lowers the main texture's y offset by 0.01, and the bump map
		// carries the same offset.
		Assert.Equal(offset - 0.01f, water.GetTextureOffset("_MainTex").y, 4);
		Assert.Equal(water.GetTextureOffset("_MainTex"), water.GetTextureOffset("_BumpMap"));
		// The sparkle under ShiningParticles, though it carries the parallax script, is checked
		// for a fixed turn of (30, 0, 45).
		Assert.Equal(new Vector3(30, 0, 45), GameObject.Find("sparkle").transform.eulerAngles);

		// The camera eases 10 to the right: the bush in view moves left by 0.1 to 0.4 of that, the tower out of view stays.
		Transform bush = GameObject.Find("bush").transform, tower = GameObject.Find("tower").transform;
		Vector3 b = bush.position, t = tower.position;
		// A node at x 18 is 10 right of the camera's resting x of 8; 300 frames let the follow
		// settle there.
		GameObject node = levelBuilder.make("aim", null, new Vector3(18, 0, 4));
		scenes.mainCamera.GetComponent<cameraFollow_script>().setTarget(node.transform);
		gameHost.frames(300);
		// The bounds work out to 0.99 to 4.01, with 0.01 of slack at each end.
		Assert.InRange(b.x - bush.position.x, 0.1f * 10 - 0.01f, 0.4f * 10 + 0.01f);
		Assert.Equal(t, tower.position);

		// The torch's range starts between 8 and 10 and must change within the next 20 frames.
		float range = GameObject.Find("torch").GetComponent<Light>().range;
		Assert.InRange(range, 8f, 10f);
		Assert.Contains(Enumerable.Range(0, 20).Select(i => { gameHost.frame(); return GameObject.Find("torch").GetComponent<Light>().range; }), r => r != range);
	}

	[Fact]
	public void marksFadeAwaySmokesGrowFadeOrSinkAndTheLandingEmittersPuffForHalfASecond () {
		// The reusable mark is in the scene from its load: its first OnEnable comes before its Start.
		GameObject reusable = null;
		scenes.landed(() => {
			reusable = shown("mark2", new Vector3(0, 6, 0));
			shown("dot2", Vector3.zero).transform.SetParent(reusable.transform, false);
			reusable.AddComponent<exclamationMark_V2_script>();
		});
		reusable.transform.rotation = Quaternion.Euler(0, 40, 0);
		exclamationMark_V2_script v2 = reusable.GetComponent<exclamationMark_V2_script>();
		GameObject mark = shown("mark", new Vector3(0, 6, 0), typeof(exclamationMark_script));
		shown("dot", Vector3.zero).transform.SetParent(mark.transform, false);
		GameObject dash = shown("dashSmoke", new Vector3(0, 1, 0), typeof(dashSmoke_script));
		dash.GetComponent<dashSmoke_script>().dir = new Vector3(1, 5, 0);
		GameObject smoke = levelBuilder.make("runSmoke", null, typeof(MeshRenderer));
		smoke.AddComponent<runSmoke_script>().materials = new[] { levelBuilder.material("puff", Color.white) };
		// One frame after being added, the mark is moved under the player with tint alpha 0.98,
		// the reusable mark's 40-degree turn is undone, and the run smoke joins the smokes holder
		// at a scale from 0.055 to 0.11.
		gameHost.frame();
		Assert.Equal(scenes.player, mark.transform.parent);
		Assert.Equal(0.98f, mark.GetComponent<Renderer>().material.GetColor("_TintColor").a, 3);
		Assert.Equal(Vector3.zero, reusable.transform.eulerAngles);
		Assert.Equal("smokes", smoke.transform.parent.name);
		Assert.InRange(smoke.transform.localScale.x, 0.05f * 1.1f, 0.1f * 1.1f);
		gameHost.frames(15);
		// Sinking 8 a second, it is gone past 0.65 below where it began.
		Assert.True(dash == null);

		// fadeCor is called directly; 45 frames later the reusable mark must only be deactivated,
		// while the plain mark and the run smoke are destroyed.
		v2.fadeCor();
		gameHost.frames(45);
		Assert.False(reusable.activeSelf);
		// Destroyed objects are checked with == null, Unity's overloaded equality, because the C#
		// reference itself stays set after Destroy.
		Assert.True(mark == null);
		Assert.True(smoke == null);
		// Reactivating must restore full alpha both on the mark and on its dot child.
		reusable.SetActive(true);
		Assert.Equal(1f, reusable.GetComponent<Renderer>().material.GetColor("_TintColor").a);
		Assert.Equal(1f, reusable.transform.GetChild(0).GetComponent<Renderer>().material.GetColor("_TintColor").a);
		// A copy made in play, long after the load, wakes with OnEnable before its Start too.
		GameObject copy = Object.Instantiate(reusable);
		gameHost.frame();
		copy.GetComponent<exclamationMark_V2_script>().fadeCor();
		gameHost.frames(45);
		copy.SetActive(true);
		Assert.Equal(1f, copy.GetComponent<Renderer>().material.GetColor("_TintColor").a);

		// emitCubeSmokes puts the emitter at the player's x and z at height 0.8 and starts its
		// first three children; 26 frames, just past half a second at 0.02 s, stop all three.
		Transform emitter = GameObject.Find("decorSmokeEmitter").transform;
		emitter.gameObject.SendMessage("emitCubeSmokes", scenes.player);
		Assert.Equal(new Vector3(scenes.player.position.x, 0.8f, scenes.player.position.z), emitter.position);
		Assert.All(Enumerable.Range(0, 3), i => Assert.True(emitter.GetChild(i).GetComponent<ParticleSystem>().isPlaying));
		gameHost.frames(26);
		Assert.All(Enumerable.Range(0, 3), i => Assert.False(emitter.GetChild(i).GetComponent<ParticleSystem>().isPlaying));
	}

	[Fact]
	public void childrenWakeFollowersFollowAndAnimationSoundsPickFromTheirRanges () {
		gameHost.start(1);
		// activeOnAwake_script must switch both hidden children on within 5 frames.
		GameObject holder = levelBuilder.make("holder", null, typeof(activeOnAwake_script));
		levelBuilder.make("hidden0", holder.transform).SetActive(false);
		levelBuilder.make("hidden1", holder.transform).SetActive(false);
		GameObject follower = levelBuilder.make("follower", null, new Vector3(0, 3, 0), typeof(followObject_script));
		// The follower keeps its own height of 3 and takes the player's x and z.
		follower.GetComponent<followObject_script>().objectToFollow = scenes.player;
		GameObject voice = levelBuilder.make("voice", null, typeof(AudioSource));
		AudioClip[] sounds = levelBuilder.clips(22);
		voice.AddComponent<playSoundInAnim_script>().sounds = sounds;
		gameHost.frames(5);
		Assert.True(holder.transform.Cast<Transform>().All(c => c.gameObject.activeSelf));
		Assert.Equal(new Vector3(scenes.player.position.x, 3, scenes.player.position.z), follower.transform.position);

		AudioSource source = voice.GetComponent<AudioSource>();
		voice.SendMessage("playSound", 5);
		Assert.Equal(sounds[5], source.clip);
		// Each call is tried 30 times, and every clip it sets must fall in its index range, ends
		// included.
		foreach (var range in new[] { new { call = "playRandomSound", min = 2, max = 4 }, new { call = "swooshSound", min = 8, max = 16 }, new { call = "playDashSound", min = 19, max = 21 } }) {
			for (int i = 0; i < 30; i++) {
				voice.SendMessage(range.call);
				Assert.InRange(System.Array.IndexOf(sounds, source.clip), range.min, range.max);
			}
		}
		Assert.True(source.isPlaying);
	}
}
