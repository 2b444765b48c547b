// Stand-in for the engine (see README): the frame loop that the host drives, and the engine's static services.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// The host's side of the engine: levels, prefabs and one call per frame. In a frame: wake new components,
	/// Start, FixedUpdate, the physics step, WaitForFixedUpdate, Update, Invoke timers, coroutines, the animator
	/// update, visibility messages, deferred destroys, then a level load if one was asked for.
	/// </summary>
	public static class Engine
	{
		public const float step = 0.02f;

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Component> all = new List<Component>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly Dictionary<int, KeyValuePair<string, Action>> levels = new Dictionary<int, KeyValuePair<string, Action>>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static int levelToLoad = -1;
		static bool live;

		internal class Invocation
		{
			public MonoBehaviour owner;
			public string method;
			public float at;
		}

		/// <summary>Forgets the scene, levels, time, input, saved keys and logs.</summary>
		public static void Reset() {
			foreach (GameObject g in objects.ToList()) g.destroyed = true;
			objects.Clear();
			all.Clear();
			coroutines.Clear();
			destroyQueue.Clear();
			invokes.Clear();
			levels.Clear();
			levelToLoad = -1;
			Physics.Reset();
			Physics.ResetSettings();
			Time.Reset();
			Input.Reset();
			PlayerPrefs.DeleteAll();
			Debug.Reset();
			Application.Reset();
			Screen.width = 1280;
			Screen.height = 800;
			Cursor.visible = true;
		}

		public static void RegisterLevel(int index, string name, Action build) { levels[index] = new KeyValuePair<string, Action>(name, build); }

		/// <summary>Keeps an object and its children out of the scene: only its Instantiate copies take part.</summary>
		public static void MarkPrefab(GameObject g) {
			g.prefab = true;
			for (int i = 0; i < g.transform.childCount; i++) MarkPrefab(g.transform.GetChild(i).gameObject);
		}

		/// <summary>Destroys the scene and builds level i through its loader; its objects wake at the next frame.</summary>
		public static void LoadLevel(int i) {
			if (!levels.ContainsKey(i)) {
				Debug.LogError("Level " + i + " couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			foreach (GameObject g in objects.ToList()) {
				g.destroyed = true;
				foreach (Component c in g.components) c.destroyed = true;
			}
			objects.Clear();
			all.Clear();
			coroutines.Clear();
			invokes.Clear();
			destroyQueue.Clear();
			Physics.Reset();
			Application.loadedLevel = i;
			Application.loadedLevelName = levels[i].Key;
			bool wasLive = live;
			live = false;
			levels[i].Value();
			live = wasLive;
		}

		internal static void RequestLoad(int i) { levelToLoad = i; }

		public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }

		public static void Frame() {
			live = true;
			try {
				Time.BeginFrame();
				WakePending();
				// FixedUpdate and the physics step run exactly once per frame whenever time is
				// running, unlike Unity, which runs them as many times as whole fixed steps fit
				// into the elapsed time, zero or more per frame.
				bool fixedStep = Time.timeScale > 0;
				if (fixedStep) {
					StartPending();
					ForEachScript("FixedUpdate");
					Time.fixedTime += Time.deltaTime;
					Physics.Step();
					RunCoroutines(true);
				}
				StartPending();
				ForEachScript("Update");
				RunInvokes();
				RunCoroutines(false);
				foreach (Animator a in Components<Animator>()) a.Advance(Time.deltaTime);
				UpdateVisibility();
				FlushDestroys();
				Input.EndFrame();
			} finally {
				live = false;
			}
			if (levelToLoad >= 0) {
				int i = levelToLoad;
				levelToLoad = -1;
				LoadLevel(i);
			}
		}

		internal static IEnumerable<GameObject> LiveObjects() {
			return objects.Where(g => !g.destroyed && !g.prefab && g.activeInHierarchy).ToList();
		}

		internal static IEnumerable<T> Components<T>(bool awokenOnly = true) where T : Component {
			return all.OfType<T>().Where(c => !c.destroyed && (c.awoken || !awokenOnly) && !c.gameObject.prefab && c.gameObject.activeInHierarchy).ToList();
		}

		internal static void Register(GameObject root) {
			Stack<GameObject> todo = new Stack<GameObject>();
			List<GameObject> found = new List<GameObject>();
			todo.Push(root);
			while (todo.Count > 0) {
				GameObject g = todo.Pop();
				found.Add(g);
				for (int i = g.transform.childCount - 1; i >= 0; i--) todo.Push(g.transform.GetChild(i).gameObject);
			}
			foreach (GameObject g in found) {
				if (!objects.Contains(g)) objects.Add(g);
				foreach (Component c in g.components) if (!all.Contains(c)) all.Add(c);
			}
			if (live) foreach (GameObject g in found) Wake(g);
		}

		internal static void Added(Component c) {
			all.Add(c);
			if (live && c.gameObject.activeInHierarchy && !c.gameObject.prefab) WakeOne(c);
		}

		static void WakePending() {
			foreach (Component c in all.ToList())
				if (!c.awoken && !c.destroyed && !c.gameObject.prefab && c.gameObject.activeInHierarchy) WakeOne(c);
		}

		static void Wake(GameObject g) {
			if (g.prefab || g.destroyed || !g.activeInHierarchy) return;
			foreach (Component c in g.components.ToList()) if (!c.awoken) WakeOne(c);
		}

		static void WakeOne(Component c) {
			c.awoken = true;
			Call(c, "Awake");
			Behaviour b = c as Behaviour;
			if (b != null && b.enabledValue && !c.destroyed) Call(c, "OnEnable");
		}

		internal static void ActiveChanged(GameObject g, bool active) {
			List<GameObject> below = new List<GameObject>();
			Collect(g, below);
			foreach (GameObject o in below) {
				if (active && !o.activeInHierarchy) continue;
				foreach (Component c in o.components.ToList()) {
					if (active) {
						if (!c.awoken) { if (live) WakeOne(c); }
						else if (c is Behaviour && ((Behaviour)c).enabledValue) Call(c, "OnEnable");
					} else if (c.awoken) {
						if (c is Behaviour && ((Behaviour)c).enabledValue) Call(c, "OnDisable");
						if (c is MonoBehaviour) StopCoroutines((MonoBehaviour)c, x => true);
					}
				}
			}
		}

		static void Collect(GameObject g, List<GameObject> into) {
			into.Add(g);
			for (int i = 0; i < g.transform.childCount; i++) Collect(g.transform.GetChild(i).gameObject, into);
		}

		static bool Runs(MonoBehaviour m) {
			return m.awoken && !m.destroyed && m.enabledValue && !m.gameObject.prefab && !m.gameObject.destroyed && m.gameObject.activeInHierarchy;
		}

		static void StartPending() {
			foreach (MonoBehaviour m in all.OfType<MonoBehaviour>().ToList()) {
				if (m.started || !Runs(m)) continue;
				m.started = true;
				Call(m, "Start");
			}
		}

		static void ForEachScript(string message) {
			foreach (MonoBehaviour m in all.OfType<MonoBehaviour>().ToList())
				if (m.started && Runs(m)) Call(m, message);
		}

		internal static MethodInfo FindMethod(Type t, string name) {
			string key = t.FullName + "." + name;
			MethodInfo m;
			if (methods.TryGetValue(key, out m)) return m;
			for (Type k = t; k != null && m == null; k = k.BaseType)
				m = k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
			methods[key] = m;
			return m;
		}

		static MethodInfo FindMethod(Type t, string name, bool hasValue, object value) {
			for (Type k = t; k != null; k = k.BaseType) {
				MethodInfo[] found = k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && x.GetParameters().Length <= 1).ToArray();
				if (found.Length == 0) continue;
				MethodInfo fits = found.FirstOrDefault(x => x.GetParameters().Length == 1 && hasValue && Takes(x.GetParameters()[0].ParameterType, value));
				return fits ?? found.FirstOrDefault(x => x.GetParameters().Length == 0) ?? found[0];
			}
			return null;
		}

		static bool Takes(Type p, object value) { return value == null ? !p.IsValueType : p.IsInstanceOfType(value); }

		/// <summary>Calls an engine message on one component if its script has it; a coroutine message is started.</summary>
		internal static bool Call(Component c, string message, params object[] args) {
			MonoBehaviour m = c as MonoBehaviour;
			if (m == null) return false;
			MethodInfo mi = FindMethod(m.GetType(), message);
			if (mi == null) return false;
			Invoke(m, mi, mi.GetParameters().Length == 0 ? null : args);
			return true;
		}

		static void Invoke(MonoBehaviour m, MethodInfo mi, object[] args) {
			object result;
			try {
				result = mi.Invoke(m, args);
			} catch (TargetInvocationException e) {
				// As the engine does: the script's exception is logged and the frame goes on.
				Debug.LogException(e.InnerException);
				return;
			}
			IEnumerator routine = result as IEnumerator;
			if (routine != null) StartCoroutine(m, routine);
		}

		/// <summary>Calls the method on every script of an active object; a value it can't take is not passed.</summary>
		internal static void SendMessage(GameObject g, string name, bool hasValue, object value) {
			if (g.prefab || g.destroyed || !g.activeInHierarchy) return;
			bool received = false;
			foreach (MonoBehaviour m in g.components.OfType<MonoBehaviour>().ToList()) {
				if (m.destroyed) continue;
				MethodInfo mi = FindMethod(m.GetType(), name, hasValue, value);
				if (mi == null) continue;
				received = true;
				ParameterInfo[] ps = mi.GetParameters();
				if (ps.Length == 1 && !(hasValue && Takes(ps[0].ParameterType, value))) {
					Debug.LogError("Failed to call function " + name + " of class " + m.GetType().Name + "\nCalling function " + name + " with no parameters but the function requires 1.");
					continue;
				}
				Invoke(m, mi, ps.Length == 0 ? null : new object[] { value });
			}
			if (!received) Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy || owner.gameObject.prefab) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = owner, routine = routine };
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which) {
			foreach (Coroutine c in coroutines.Where(x => x.owner == (object)owner && which(x)).ToList()) {
				c.done = true;
				coroutines.Remove(c);
			}
		}

		static void Advance(Coroutine c) {
			bool more;
			try {
				more = c.routine.MoveNext();
			} catch (Exception e) {
				Debug.LogException(e);
				more = false;
			}
			if (!more || c.done) {
				c.done = true;
				coroutines.Remove(c);
				return;
			}
			c.waitFor = c.routine.Current;
			WaitForSeconds w = c.waitFor as WaitForSeconds;
			if (w != null) c.resumeAt = Time.time + w.seconds;
		}

		static void RunCoroutines(bool afterFixedStep) {
			foreach (Coroutine c in coroutines.ToList()) {
				if (c.done || !coroutines.Contains(c)) continue;
				if (c.owner.destroyed || c.owner.gameObject.destroyed) { coroutines.Remove(c); continue; }
				object w = c.waitFor;
				bool ready;
				if (afterFixedStep) ready = w is WaitForFixedUpdate;
				else if (w is WaitForFixedUpdate) ready = false;
				else if (w is WaitForSeconds) ready = Time.time >= c.resumeAt - 1e-5f;
				else if (w is Coroutine) ready = ((Coroutine)w).done;
				else ready = true;
				if (ready) Advance(c);
			}
		}

		static void RunInvokes() {
			foreach (Invocation i in invokes.Where(x => Time.time >= x.at - 1e-5f).OrderBy(x => x.at).ToList()) {
				invokes.Remove(i);
				if (i.owner.destroyed || i.owner.gameObject.destroyed) continue;
				MethodInfo mi = FindMethod(i.owner.GetType(), i.method);
				if (mi == null) { Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called."); continue; }
				Invoke(i.owner, mi, null);
			}
		}

		static void UpdateVisibility() {
			// Only the main camera decides visibility here, unlike Unity, where a renderer counts
			// as visible if any camera sees it, the editor's scene view included.
			Camera cam = Camera.main;
			foreach (Renderer r in Components<Renderer>()) {
				bool v = r.enabled && cam != null && cam.Sees(r);
				if (v == r.visible) continue;
				r.visible = v;
				foreach (MonoBehaviour m in r.gameObject.components.OfType<MonoBehaviour>().ToList())
					if (!m.destroyed && m.awoken) Call(m, v ? "OnBecameVisible" : "OnBecameInvisible");
			}
		}

		static void FlushDestroys() {
			while (destroyQueue.Count > 0) {
				Object o = destroyQueue[0];
				destroyQueue.RemoveAt(0);
				GameObject g = o as GameObject;
				if (g != null) { DestroyObject(g); continue; }
				Component c = o as Component;
				if (c != null && !c.destroyed) {
					if (c is Transform) { DestroyObject(c.gameObject); continue; }
					if (c.awoken && c is Behaviour && ((Behaviour)c).enabledValue && c.gameObject.activeInHierarchy) Call(c, "OnDisable");
					c.destroyed = true;
					c.gameObject.components.Remove(c);
					all.Remove(c);
					if (c is MonoBehaviour) StopCoroutines((MonoBehaviour)c, x => true);
					continue;
				}
				o.destroyed = true;
			}
		}

		static void DestroyObject(GameObject g) {
			if (g.destroyed) return;
			List<GameObject> below = new List<GameObject>();
			Collect(g, below);
			g.transform.Detach();
			foreach (GameObject o in below) {
				o.destroyed = true;
				objects.Remove(o);
				foreach (Component c in o.components) {
					c.destroyed = true;
					all.Remove(c);
					if (c is MonoBehaviour) StopCoroutines((MonoBehaviour)c, x => true);
				}
			}
		}
	}

	public static class Time
	{
		static float scale = 1f;

		public static float deltaTime { get; private set; }
		public static float time { get; private set; }
		public static float fixedTime { get; internal set; }
		public static int frameCount { get; private set; }
		public static float timeScale { get { return scale; } set { scale = value; } }

		internal static void Reset() { deltaTime = 0; time = 0; fixedTime = 0; frameCount = 0; scale = 1f; }

		internal static void BeginFrame() {
			frameCount++;
			// Every frame lasts one fixed step of 0.02 times the time scale, unlike Unity, where
			// deltaTime is the measured duration of the last frame.
			deltaTime = Engine.step * scale;
			time += deltaTime;
		}
	}

	public static class Application
	{
		public static int loadedLevel { get; internal set; }
		public static string loadedLevelName { get; internal set; }
		/// <summary>Set by Quit for the host to read.</summary>
		public static bool quitRequested { get; private set; }

		internal static void Reset() { loadedLevel = 0; loadedLevelName = ""; quitRequested = false; }

		/// <summary>Loads at the end of the frame.</summary>
		public static void LoadLevel(int index) { Engine.RequestLoad(index); }
		/// <summary>
		/// Quit only raises a flag for the host, unlike Unity, where it closes the running player.
		/// </summary>
		public static void Quit() { quitRequested = true; }
	}

	public static class Screen
	{
		/// <summary>
		/// These are plain fields fixed at 1280 by 800 that any code can overwrite, unlike Unity,
		/// where width and height are read-only and follow the window.
		/// </summary>
		public static int width = 1280;
		public static int height = 800;
	}

	public static class Cursor
	{
		public static bool visible = true;
	}

	public static class Debug
	{
		/// <summary>
		/// Messages are kept in these lists for the host to read, unlike Unity, which writes them
		/// to its console and log file.
		/// </summary>
		public static readonly List<string> logs = new List<string>();
		public static readonly List<string> warnings = new List<string>();
		public static readonly List<string> errors = new List<string>();

		internal static void Reset() { logs.Clear(); warnings.Clear(); errors.Clear(); }

		public static void Log(object message) { logs.Add(message == null ? "Null" : message.ToString()); }
		public static void LogWarning(object message) { warnings.Add(message == null ? "Null" : message.ToString()); }
		public static void LogError(object message) { errors.Add(message == null ? "Null" : message.ToString()); }
		public static void LogException(Exception e) { errors.Add(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace); }
		/// <summary>
		/// This draws nothing, unlike Unity, which draws the line in the Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	}

	public static class PlayerPrefs
	{
		/// <summary>
		/// Keys live only in memory and Engine.Reset clears them, unlike Unity, which saves them
		/// between runs.
		/// </summary>
		static readonly Dictionary<string, object> keys = new Dictionary<string, object>();

		public static int GetInt(string key) { object v; return keys.TryGetValue(key, out v) && v is int ? (int)v : 0; }
		public static float GetFloat(string key) { object v; return keys.TryGetValue(key, out v) && v is float ? (float)v : 0f; }
		public static void SetInt(string key, int value) { keys[key] = value; }
		public static void SetFloat(string key, float value) { keys[key] = value; }
		public static bool HasKey(string key) { return keys.ContainsKey(key); }
		public static void DeleteKey(string key) { keys.Remove(key); }
		public static void DeleteAll() { keys.Clear(); }
	}

	public enum KeyCode
	{
		None = 0,
		Return = 13,
		Escape = 27,
	}

	/// <summary>The host sets axes, buttons and keys; a press or release reads as down or up for the next frame.</summary>
	public static class Input
	{
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static readonly HashSet<string> held = new HashSet<string>();
		static readonly HashSet<string> downs = new HashSet<string>();
		static readonly HashSet<string> ups = new HashSet<string>();
		internal static void Reset() { axes.Clear(); held.Clear(); downs.Clear(); ups.Clear(); }
		internal static void EndFrame() { downs.Clear(); ups.Clear(); }

		public static void SetAxis(string name, float value) { axes[name] = value; }
		public static void SetButton(string name, bool down) {
			if (down && held.Add(name)) downs.Add(name);
			if (!down && held.Remove(name)) ups.Add(name);
		}
		public static void SetKey(KeyCode key, bool down) { SetButton("key:" + key, down); }

		/// <summary>
		/// This returns the value the host set, at once and unsmoothed, and 0 for a name never set,
		/// unlike Unity, which smooths keyboard axes and throws for an axis that is not set up.
		/// </summary>
		public static float GetAxis(string name) { float v; return axes.TryGetValue(name, out v) ? v : 0f; }
		public static bool GetButton(string name) { return held.Contains(name); }
		public static bool GetButtonDown(string name) { return downs.Contains(name); }
		public static bool GetButtonUp(string name) { return ups.Contains(name); }
		public static bool GetKey(KeyCode key) { return GetButton("key:" + key); }
		public static bool GetKeyDown(KeyCode key) { return GetButtonDown("key:" + key); }
		/// <summary>No controller is connected to the stand-in.</summary>
		public static string[] GetJoystickNames() { return new string[0]; }
	}
}
