// Stand-in for the engine (see README): cameras, renderers, materials, the animator's state, and the parts that
// only keep state (lights, audio, particles, cloth). Nothing is drawn or played.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>Orthographic only.</summary>
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public Rect rect = new Rect(0, 0, 1, 1);
		public int cullingMask = -1;

		/// <summary>The first enabled camera tagged MainCamera.</summary>
		public static Camera main {
			get { return Engine.Components<Camera>(false).FirstOrDefault(c => c.enabled && c.gameObject.tag == "MainCamera"); }
		}

		public float aspect { get { return (Screen.width * rect.width) / (Screen.height * rect.height); } }

		float pixelWidth { get { return Screen.width * rect.width; } }
		float pixelHeight { get { return Screen.height * rect.height; } }

		public Vector3 WorldToScreenPoint(Vector3 position) {
			Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float x = (l.x / (orthographicSize * aspect) * 0.5f + 0.5f) * pixelWidth + rect.x * Screen.width;
			float y = (l.y / orthographicSize * 0.5f + 0.5f) * pixelHeight + rect.y * Screen.height;
			return new Vector3(x, y, l.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position) {
			float lx = ((position.x - rect.x * Screen.width) / pixelWidth - 0.5f) * 2f * orthographicSize * aspect;
			float ly = ((position.y - rect.y * Screen.height) / pixelHeight - 0.5f) * 2f * orthographicSize;
			return transform.position + transform.rotation * new Vector3(lx, ly, position.z);
		}

		/// <summary>Whether a renderer's bounds overlap this camera's view box and its layer is drawn.</summary>
		internal bool Sees(Renderer r) {
			if ((cullingMask & (1 << r.gameObject.layer)) == 0) return false;
			Bounds b = r.bounds;
			Quaternion inv = Quaternion.Inverse(transform.rotation);
			Vector3 lo = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), hi = -lo;
			for (int i = 0; i < 8; i++) {
				Vector3 corner = b.center + new Vector3((i & 1) == 0 ? -b.extents.x : b.extents.x, (i & 2) == 0 ? -b.extents.y : b.extents.y, (i & 4) == 0 ? -b.extents.z : b.extents.z);
				Vector3 l = inv * (corner - transform.position);
				lo = Vector3.Min(lo, l);
				hi = Vector3.Max(hi, l);
			}
			float w = orthographicSize * aspect, h = orthographicSize;
			// Near and far are fixed at 0.3 and 1000, Unity's default clip planes, which a camera
			// in this stub cannot change.
			return hi.x >= -w && lo.x <= w && hi.y >= -h && lo.y <= h && hi.z >= 0.3f && lo.z <= 1000f;
		}
	}

	/// <summary>A renderer draws a unit cube under its transform: its bounds are that cube's, axis-aligned.</summary>
	public class Renderer : Component
	{
		public bool enabled = true;
		internal bool visible;
		Material[] shared = new Material[1];
		Material[] own;

		public bool isVisible { get { return visible; } }

		public Bounds bounds {
			get {
				Vector3 s = transform.lossyScale * 0.5f;
				Quaternion q = transform.rotation;
				Vector3 ax = q * new Vector3(s.x, 0, 0), ay = q * new Vector3(0, s.y, 0), az = q * new Vector3(0, 0, s.z);
				Vector3 e = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x), Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
				return new Bounds(transform.position, e * 2f);
			}
		}

		public Material sharedMaterial { get { return shared.Length > 0 ? shared[0] : null; } set { shared = new[] { value }; own = null; } }
		public Material[] sharedMaterials { get { return (Material[])shared.Clone(); } set { shared = (Material[])value.Clone(); own = null; } }

		/// <summary>The renderer's own copy of its shared material, made at first use.</summary>
		public Material material { get { return materials[0]; } set { sharedMaterial = value; } }

		public Material[] materials {
			get {
				if (own == null) own = shared.Select(m => m == null ? new Material("Default-Material") : new Material(m)).ToArray();
				return (Material[])own.Clone();
			}
			set { sharedMaterials = value; }
		}

		internal override void CopyFrom(Component src, Dictionary<Object, Object> map) {
			Renderer r = (Renderer)src;
			base.CopyFrom(src, map);
			shared = (Material[])(r.own ?? r.shared).Clone();
			own = null;
			visible = false;
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class LineRenderer : Renderer
	{
		public Vector3[] points = new Vector3[2];

		public void SetPosition(int index, Vector3 position) {
			// An index past the end grows the array in this stub, unlike Unity, which keeps a set
			// positionCount and reports an out-of-bounds index.
			if (index >= points.Length) Array.Resize(ref points, index + 1);
			points[index] = position;
		}
		public Vector3 GetPosition(int index) { return points[index]; }
	}

	public class TrailRenderer : Renderer
	{
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		/// <summary>
		/// The mesh getter gives the shared mesh itself here, unlike Unity, which makes the filter
		/// its own copy on first use.
		/// </summary>
		public Mesh mesh { get { return sharedMesh; } set { sharedMesh = value; } }
	}

	public class Mesh : Object
	{
		public Mesh() { name = "Mesh"; }
	}

	public class Texture : Object
	{
	}

	public class Texture2D : Texture
	{
		/// <summary>
		/// Width and height are ignored and kept nowhere in this stub, unlike Unity, whose texture
		/// reports them.
		/// </summary>
		public Texture2D(int width, int height) { name = "Texture2D"; }
	}

	public class Sprite : Object
	{
	}

	/// <summary>Named properties; color is "_Color".</summary>
	public class Material : Object
	{
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
		readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		readonly Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();

		public int renderQueue = 2000;

		public Material(string name) { this.name = name; }
		public Material(Material source) {
			name = source.name;
			renderQueue = source.renderQueue;
			colors = new Dictionary<string, Color>(source.colors);
			floats = new Dictionary<string, float>(source.floats);
			textures = new Dictionary<string, Texture>(source.textures);
			offsets = new Dictionary<string, Vector2>(source.offsets);
			scales = new Dictionary<string, Vector2>(source.scales);
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Vector2 mainTextureScale { get { Vector2 v; return scales.TryGetValue("_MainTex", out v) ? v : new Vector2(1, 1); } set { scales["_MainTex"] = value; } }

		public Color GetColor(string name) { Color c; return colors.TryGetValue(name, out c) ? c : new Color(0, 0, 0, 0); }
		public void SetColor(string name, Color value) { colors[name] = value; }
		public float GetFloat(string name) { float f; return floats.TryGetValue(name, out f) ? f : 0f; }
		public void SetFloat(string name, float value) { floats[name] = value; }
		public Texture GetTexture(string name) { Texture t; return textures.TryGetValue(name, out t) ? t : null; }
		public void SetTexture(string name, Texture value) { textures[name] = value; }
		public Vector2 GetTextureOffset(string name) { Vector2 v; return offsets.TryGetValue(name, out v) ? v : Vector2.zero; }
		public void SetTextureOffset(string name, Vector2 value) { offsets[name] = value; }

		/// <summary>Blends the colours and floats of start and end into this material.</summary>
		public void Lerp(Material start, Material end, float t) {
			foreach (string k in start.colors.Keys.Union(end.colors.Keys).ToList()) colors[k] = Color.Lerp(start.GetColor(k), end.GetColor(k), t);
			foreach (string k in start.floats.Keys.Union(end.floats.Keys).ToList()) floats[k] = Mathf.Lerp(start.GetFloat(k), end.GetFloat(k), t);
		}

		internal override Object CloneAsset() { return new Material(this); }
	}

	public class Light : Behaviour
	{
		public float intensity = 1f;
		public float range = 10f;
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool isPlaying { get; private set; }

		/// <summary>
		/// isPlaying turns true even with no clip and never turns false again here, unlike Unity,
		/// where it is false without a clip and after the clip ends.
		/// </summary>
		public void Play() { isPlaying = true; }
	}

	public class ParticleSystem : Component
	{
		public float startSize = 1f;
		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
	}

	public class Cloth : Behaviour
	{
	}

	public struct AnimatorStateInfo
	{
		public int fullPathHash;
	}

	/// <summary>
	/// Keeps the current state and the parameters. Play takes effect at that frame's animator update; the host plays
	/// clips, transitions and events, reading stateName and stateTime.
	/// </summary>
	public class Animator : Behaviour
	{
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		readonly Dictionary<string, int> ints = new Dictionary<string, int>();
		string pending;
		bool restart;

		/// <summary>The current state's name without its layer, and the seconds since it began.</summary>
		public string stateName { get; private set; }
		public float stateTime { get; private set; }

		public static int StringToHash(string name) {
			// FNV-1a: the same name always gives the same hash.
			unchecked {
				int h = (int)2166136261;
				foreach (char c in name) h = (h ^ c) * 16777619;
				return h;
			}
		}

		public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
		public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }
		public void Play(string stateName, int layer, float normalizedTime) {
			pending = stateName;
			// The layer is ignored, and any given normalizedTime only forces a restart from zero,
			// unlike Unity, which plays on that layer and starts the state at that fraction of its
			// length.
			restart = !float.IsNegativeInfinity(normalizedTime);
		}

		internal void Advance(float dt) {
			if (pending != null && (pending != stateName || restart)) {
				stateName = pending;
				stateTime = 0;
			} else {
				stateTime += dt;
			}
			pending = null;
			restart = false;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) {
			// The layer index is ignored and only fullPathHash is filled in, unlike Unity, which
			// reports the state of the given layer with its time and other fields.
			return new AnimatorStateInfo { fullPathHash = stateName == null ? 0 : StringToHash("BaseLayer." + stateName) };
		}

		public float GetFloat(string name) { float v; return floats.TryGetValue(name, out v) ? v : 0f; }
		public void SetFloat(string name, float value) { floats[name] = value; }
		public bool GetBool(string name) { bool v; return bools.TryGetValue(name, out v) && v; }
		public void SetBool(string name, bool value) { bools[name] = value; }
		public int GetInteger(string name) { int v; return ints.TryGetValue(name, out v) ? v : 0; }
		public void SetInteger(string name, int value) { ints[name] = value; }
	}
}
