// Stand-in for the engine (see README): box colliders, rigid bodies moved by their velocity, ray and line casts
// against collider bounds, and the trigger and collision messages of touching bounds. No gravity, no push-apart.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		/// <summary>The rigid body on this object or the nearest one above it.</summary>
		public Rigidbody attachedRigidbody {
			get {
				for (Transform t = transform; t != null; t = t.parent) {
					Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
					if (rb != null) return rb;
				}
				return null;
			}
		}
	}

	/// <summary>Axis-aligned: its size is scaled by the world scale, its rotation is not taken in.</summary>
	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		public override Bounds bounds {
			get {
				Vector3 s = Vector3.Scale(transform.lossyScale, size);
				return new Bounds(transform.TransformPoint(center), new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
			}
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public bool isKinematic;

		/// <summary>Force in self space over one fixed step, on a mass of 1.</summary>
		public void AddRelativeForce(Vector3 force) { velocity += transform.rotation * force * (Engine.step * Time.timeScale); }
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;

		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public struct ContactPoint
	{
		public Vector3 point;
		public Vector3 normal;
	}

	public class Collision
	{
		public Collider collider;
		public ContactPoint[] contacts;

		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
	}

	public static class Physics
	{
		static Dictionary<long, bool> contacts = new Dictionary<long, bool>();
		static readonly Dictionary<long, KeyValuePair<Collider, Collider>> pairs = new Dictionary<long, KeyValuePair<Collider, Collider>>();
		static readonly Dictionary<Collider, int> ids = new Dictionary<Collider, int>();

		static readonly HashSet<int> ignored = new HashSet<int>();

		internal static void Reset() { contacts.Clear(); pairs.Clear(); ids.Clear(); }
		internal static void ResetSettings() { ignored.Clear(); }

		/// <summary>The project's layer collision matrix: colliders on these two layers don't meet.</summary>
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true) {
			int key = Math.Min(layer1, layer2) * 32 + Math.Max(layer1, layer2);
			if (ignore) ignored.Add(key); else ignored.Remove(key);
		}

		static bool Meet(Collider a, Collider b) {
			int l1 = a.gameObject.layer, l2 = b.gameObject.layer;
			return !ignored.Contains(Math.Min(l1, l2) * 32 + Math.Max(l1, l2));
		}

		static IEnumerable<Collider> Live(int layerMask) {
			return Engine.Components<Collider>().Where(c => c.enabled && ((1 << c.gameObject.layer) & layerMask) != 0);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask) {
			RaycastHit hit;
			return Raycast(origin, direction, out hit, maxDistance, layerMask);
		}

		/// <summary>The nearest enabled collider that the ray enters within maxDistance; one the ray starts inside is not hit.</summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) {
			hitInfo = new RaycastHit();
			Vector3 dir = direction.normalized;
			if (dir == Vector3.zero) return false;
			bool any = false;
			float best = float.PositiveInfinity;
			foreach (Collider c in Live(layerMask)) {
				Bounds b = c.bounds;
				if (b.Contains(origin)) continue;
				float d;
				if (!b.IntersectRay(origin, dir, out d) || d > maxDistance || d >= best) continue;
				best = d;
				any = true;
				hitInfo.collider = c;
				hitInfo.distance = d;
				hitInfo.point = origin + dir * d;
			}
			return any;
		}

		public static bool Linecast(Vector3 start, Vector3 end, int layerMask) {
			RaycastHit hit;
			return Raycast(start, end - start, out hit, Vector3.Distance(start, end), layerMask);
		}

		static int Id(Collider c) {
			int id;
			if (!ids.TryGetValue(c, out id)) { id = ids.Count; ids[c] = id; }
			return id;
		}

		/// <summary>Moves bodies by their velocity, then sends enter, stay and exit messages for touching bounds.</summary>
		internal static void Step() {
			float dt = Engine.step * Time.timeScale;
			foreach (Rigidbody rb in Engine.Components<Rigidbody>())
				if (!rb.isKinematic) rb.transform.position += rb.velocity * dt;

			List<Collider> cols = Engine.Components<Collider>().Where(c => c.enabled).ToList();
			Dictionary<long, bool> now = new Dictionary<long, bool>();
			for (int i = 0; i < cols.Count; i++) {
				for (int j = i + 1; j < cols.Count; j++) {
					Collider a = cols[i], b = cols[j];
					Rigidbody bodyA = a.attachedRigidbody, bodyB = b.attachedRigidbody;
					if (bodyA == null && bodyB == null) continue;
					if (bodyA != null && bodyA == bodyB) continue;
					if (!Meet(a, b)) continue;
					if (!a.bounds.Intersects(b.bounds)) continue;
					int ia = Id(a), ib = Id(b);
					long key = ia < ib ? ((long)ia << 32) | (uint)ib : ((long)ib << 32) | (uint)ia;
					now[key] = a.isTrigger || b.isTrigger;
					pairs[key] = new KeyValuePair<Collider, Collider>(a, b);
				}
			}
			foreach (KeyValuePair<long, bool> p in now) {
				KeyValuePair<Collider, Collider> ab = pairs[p.Key];
				bool was = contacts.ContainsKey(p.Key);
				Send(ab.Key, ab.Value, p.Value, was ? "Stay" : "Enter");
			}
			foreach (KeyValuePair<long, bool> p in contacts) {
				if (now.ContainsKey(p.Key)) continue;
				KeyValuePair<Collider, Collider> ab = pairs[p.Key];
				if (ab.Key == null || ab.Value == null) continue;
				Send(ab.Key, ab.Value, p.Value, "Exit");
			}
			contacts = now;
		}

		static void Send(Collider a, Collider b, bool trigger, string phase) {
			if (trigger) {
				Message(a, "OnTrigger" + phase, b);
				Message(b, "OnTrigger" + phase, a);
			} else {
				Message(a, "OnCollision" + phase, Hit(a, b));
				Message(b, "OnCollision" + phase, Hit(b, a));
			}
		}

		static void Message(Collider to, string message, object arg) {
			if (to == null || !to.gameObject.activeInHierarchy) return;
			foreach (MonoBehaviour m in to.gameObject.components.OfType<MonoBehaviour>().ToList())
				if (!m.destroyed && m.awoken) Engine.Call(m, message, arg);
		}

		/// <summary>What self meets in other; the normal runs along the axis of least overlap, from other toward self.</summary>
		static Collision Hit(Collider self, Collider other) {
			Bounds a = self.bounds, b = other.bounds;
			Vector3 lo = Vector3.Max(a.min, b.min), hi = Vector3.Min(a.max, b.max);
			Vector3 ov = hi - lo;
			Vector3 d = a.center - b.center;
			Vector3 n;
			if (ov.x <= ov.y && ov.x <= ov.z) n = new Vector3(d.x >= 0 ? 1 : -1, 0, 0);
			else if (ov.y <= ov.z) n = new Vector3(0, d.y >= 0 ? 1 : -1, 0);
			else n = new Vector3(0, 0, d.z >= 0 ? 1 : -1);
			return new Collision { collider = other, contacts = new[] { new ContactPoint { point = (lo + hi) * 0.5f, normal = n } } };
		}
	}
}
