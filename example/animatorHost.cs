using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The animator's part that the engine would play from its clips: a one-shot state returns to its next state after
/// its animClip time, a held state leaves when its condition holds, and the clips' event methods are sent to the
/// animator's object at their times.
/// </summary>
public static class animatorHost {

	class animClip {
		public float length;
		public string next;
		public Func<Animator, bool> leaveWhen;
		public Action<Animator> pose;
		public List<animEvent> events = new List<animEvent>();
	}

	class animEvent {
		public float time;
		public string method;
		public object value;
		public bool hasValue;
		public Func<Animator, bool> when;
	}

	static readonly Dictionary<string, animClip> clips = new Dictionary<string, animClip>();
	static readonly Dictionary<Animator, KeyValuePair<string, float>> seen = new Dictionary<Animator, KeyValuePair<string, float>>();
	static readonly Dictionary<Animator, Vector3[]> closedSides = new Dictionary<Animator, Vector3[]>();

	static animClip state (string name, float length, string next) {
		animClip c = new animClip { length = length, next = next };
		clips[name] = c;
		return c;
	}

	static animClip on (this animClip c, float time, string method, Func<Animator, bool> when = null) {
		c.events.Add(new animEvent { time = time, method = method, when = when });
		return c;
	}

	static animClip on (this animClip c, float time, string method, object value, Func<Animator, bool> when = null) {
		c.events.Add(new animEvent { time = time, method = method, value = value, hasValue = true, when = when });
		return c;
	}

	static bool dash (Animator a) { return a.GetFloat("actionIndex") != 0; }
	static Func<Animator, bool> eventIndex (float i) { return a => a.GetFloat("eventIndex") == i; }

	/// <summary>A door's two sides (children 0 and 1) slide apart by a side's width as open goes from 0 to 1.</summary>
	static void slide (Animator a, float open) {
		Transform right = a.transform.GetChild(0), left = a.transform.GetChild(1);
		float width = right.GetChild(0).GetComponent<Renderer>().bounds.size.x * Mathf.Clamp01(open);
		right.localPosition = closedSides[a][0] + new Vector3(width, 0, 0);
		left.localPosition = closedSides[a][1] - new Vector3(width, 0, 0);
	}

	static animatorHost () {
		state("player_actions", 0.5f, "player_idle")
			.on(0, "parentDashTrail", dash).on(0, "InstantiateSmokeDash", dash).on(0, "playDashSound", dash)
			.on(0.05f, "InstantiateGhost", 0.6f, dash).on(0.1f, "InstantiateGhost", 0.4f, dash).on(0.15f, "InstantiateGhost", 0.2f, dash)
			.on(0.2f, "resetCloth");
		state("player_events", 0.6f, "player_idle")
			.on(0, "InstantiateExclamationMark", eventIndex(0))
			.on(0, "damageMaterialBright", 7f, eventIndex(1))
			.on(0, "emitLandingSmoke", eventIndex(2)).on(0, "InstantiateImpactInAnim", eventIndex(2));
		state("player_attacking", 0.4f, "player_idle").on(0, "swooshSound");
		state("player_bendingBow", 0.3f, "player_bowBended").on(0, "playRandomSound");
		state("player_bowBended", 0, "player_firingBow").leaveWhen = a => a.GetBool("fireArrow");
		state("player_firingBow", 0.3f, "player_idle").on(0, "instantiateArrow");
		state("player_grab", 0, "player_idle").leaveWhen = a => !a.GetBool("isGrabbing");
		state("player_dying", 1f, "player_dead").on(0.9f, "activeDeadMenu");
		state("player_end", 1f, "player_leavingLevel").on(0, "materialToWhite");

		// The bosses share their state names; each clip sends the events of the boss that plays it.
		Func<Animator, bool> boss = a => a.GetComponent<Boss_script>() != null;
		Func<Animator, bool> level6 = a => a.GetComponent<Level6_Boss_script>() != null;
		state("boss_idle", 0, "boss_dashing").leaveWhen = a => a.GetBool("dashing");
		state("boss_dashing", 0, "boss_idle").leaveWhen = a => boss(a) && !a.GetBool("dashing");
		state("boss_attack", 0.8f, "boss_idle")
			.on(0, "playAttackSound").on(0.4f, "shakeCamera", 0.5f, boss).on(0.4f, "bloomIntensity", 1f, boss).on(0.8f, "setLookingTrue", level6);
		state("boss_attack2", 1f, "boss_idle").on(0.5f, "shootProjectiles").on(0.5f, "shakeCamera", 1f);
		state("boss_protect", 0.5f, "boss_idle").on(0, "playProtectSound", boss).on(0.5f, "setLookingTrue", level6);
		state("boss_damage", 0.7f, "boss_idle").on(0, "playDamageSound").on(0.7f, "setLookingTrue", level6);
		state("boss_turningBack", 0, "boss_searching");

		// A door rests closed; its button's isTriggered opens it, lighting the mat, and holds it open until it turns false.
		state("door_closed", 0, "door_opening").leaveWhen = a => a.GetBool("isTriggered");
		state("door_opening", 1f, "door_open")
			.on(0, "setTargetLerp", 1f).on(0, "playSound", 0).on(0, "StartEmittingSmoke").on(0, "quake").pose = a => slide(a, a.stateTime);
		state("door_open", 0, "door_closing").leaveWhen = a => !a.GetBool("isTriggered");
		state("door_closing", 1f, "door_closed").on(0, "setTargetLerp", 0f).on(0, "playSound", 1).pose = a => slide(a, 1 - a.stateTime);
	}

	public static void reset () { seen.Clear(); closedSides.Clear(); }

	/// <summary>Runs after each frame: sends the events whose time has come and moves finished states on.</summary>
	public static void step () {
		foreach (Animator a in UnityEngine.Object.FindObjectsOfType<Animator>()) {
			// A boss's animator starts in its idle state.
			if (a.stateName == null && (a.GetComponent<Boss_script>() != null || a.GetComponent<Level6_Boss_script>() != null)) a.Play("boss_idle");
			// A door's animator starts closed, with its sides where the scene put them.
			if (a.stateName == null && a.GetComponent<doorMat_script>() != null && !closedSides.ContainsKey(a)) {
				closedSides[a] = new[] { a.transform.GetChild(0).localPosition, a.transform.GetChild(1).localPosition };
				a.Play("door_closed");
			}
			string s = a.stateName;
			animClip c;
			if (s == null || !clips.TryGetValue(s, out c)) continue;
			KeyValuePair<string, float> last;
			float from = seen.TryGetValue(a, out last) && last.Key == s && last.Value <= a.stateTime ? last.Value : -1f;
			seen[a] = new KeyValuePair<string, float>(s, a.stateTime);
			if (from == a.stateTime) continue;
			foreach (animEvent e in c.events) {
				if (e.time <= from || e.time > a.stateTime || (e.when != null && !e.when(a))) continue;
				if (e.hasValue) a.SendMessage(e.method, e.value);
				else a.SendMessage(e.method);
			}
			if (c.pose != null) c.pose(a);
			if ((c.length > 0 && a.stateTime >= c.length) || (c.leaveWhen != null && c.leaveWhen(a))) a.Play(c.next);
		}
	}
}
