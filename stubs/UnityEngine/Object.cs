// Stand-in for the engine (see README): objects, game objects, components, scripts and their messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string objectName;
		internal bool destroyed;
		internal bool destroyPending;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		public static bool operator ==(Object a, Object b) {
			if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object o) { return o is Object && this == (Object)o; }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		/// <summary>
		/// Returns only the name, where Unity appends the object's type in parentheses.
		/// </summary>
		public override string ToString() { return name; }

		/// <summary>Takes effect at the end of the frame.</summary>
		public static void Destroy(Object obj) {
			if (IsNull(obj) || obj.destroyPending) return;
			obj.destroyPending = true;
			Engine.destroyQueue.Add(obj);
		}

		public static T Instantiate<T>(T original) where T : Object {
			GameObject g = original as GameObject;
			if (g != null) return Instantiate(original, g.transform.position, g.transform.rotation);
			Component c = original as Component;
			if (c != null) return Instantiate(original, c.transform.position, c.transform.rotation);
			return (T)original.CloneAsset();
		}

		/// <summary>Copies a game object, or a component's game object, with its children and components.</summary>
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
			Component oc = original as Component;
			GameObject root = oc != null ? oc.gameObject : original as GameObject;
			if (root == null) return (T)original.CloneAsset();
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<Component> pairs = new List<Component>();
			GameObject copy = CloneTree(root, null, map, pairs);
			copy.name = root.name + "(Clone)";
			foreach (Component src in pairs) ((Component)map[src]).CopyFrom(src, map);
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			Engine.Register(copy);
			return (T)map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<Component> pairs) {
			GameObject g = new GameObject(src.name, src.transform is RectTransform, false);
			g.tag = src.tag;
			g.layer = src.layer;
			g.activeSelfValue = src.activeSelf;
			map[src] = g;
			map[src.transform] = g.transform;
			g.transform.SetParentLocal(parent);
			g.transform.localPosition = src.transform.localPosition;
			g.transform.localRotation = src.transform.localRotation;
			g.transform.localScale = src.transform.localScale;
			foreach (Component c in src.components) {
				if (c is Transform) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				g.Attach(n);
				map[c] = n;
				pairs.Add(c);
			}
			for (int i = 0; i < src.transform.childCount; i++) CloneTree(src.transform.GetChild(i).gameObject, g.transform, map, pairs);
			return g;
		}

		internal virtual Object CloneAsset() {
			Object o = (Object)MemberwiseClone();
			o.destroyed = false;
			o.destroyPending = false;
			return o;
		}

		/// <summary>
		/// Collects components only, so FindObjectsOfType&lt;GameObject&gt;() comes back empty
		/// here, while Unity returns the active game objects.
		/// </summary>
		public static T[] FindObjectsOfType<T>() where T : Object {
			List<T> found = new List<T>();
			foreach (GameObject g in Engine.LiveObjects())
				foreach (Component c in g.components)
					if (c is T) found.Add((T)(object)c);
			return found.ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfValue = true;
		internal bool prefab;
		Transform transformValue;

		public string tag = "Untagged";
		public int layer;

		public GameObject(string name) : this(name, false, true) { }
		public GameObject(string name, params Type[] components) : this(name, components.Contains(typeof(RectTransform)), true) {
			foreach (Type t in components)
				if (t != typeof(Transform) && t != typeof(RectTransform)) AddComponent(t);
		}

		internal GameObject(string name, bool rect, bool register) {
			this.name = name;
			transformValue = rect ? new RectTransform() : new Transform();
			Attach(transformValue);
			if (register) Engine.Register(this);
		}

		internal void Attach(Component c) {
			c.gameObjectValue = this;
			components.Add(c);
		}

		public Transform transform { get { return transformValue; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeSelfValue; } }
		public bool activeInHierarchy {
			get {
				for (Transform t = transformValue; t != null; t = t.parent)
					if (!t.gameObject.activeSelfValue) return false;
				return true;
			}
		}

		/// <summary>Calls OnEnable or OnDisable below this object as its active state in the hierarchy changes.</summary>
		public void SetActive(bool value) {
			if (value == activeSelfValue) return;
			bool was = activeInHierarchy;
			activeSelfValue = value;
			bool now = activeInHierarchy;
			if (was != now && !prefab && !destroyed) Engine.ActiveChanged(this, now);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type t) {
			Component c = (Component)Activator.CreateInstance(t, true);
			Attach(c);
			Engine.Added(c);
			return c;
		}

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public Component GetComponent(Type t) {
			foreach (Component c in components)
				if (t.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}

		public void SendMessage(string methodName) { Engine.SendMessage(this, methodName, false, null); }
		public void SendMessage(string methodName, object value) { Engine.SendMessage(this, methodName, true, value); }

		/// <summary>The first active object of that name in the scene.</summary>
		public static GameObject Find(string name) {
			// Matches the name only, where Unity also accepts a path through the hierarchy
			// separated by '/'.
			foreach (GameObject g in Engine.LiveObjects())
				if (g.name == name) return g;
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag) {
			// A tag that is not defined yields an empty array here, unlike Unity, which throws a
			// UnityException.
			return Engine.LiveObjects().Where(g => g.tag == tag).ToArray();
		}
	}

	public class Component : Object
	{
		internal GameObject gameObjectValue;
		internal bool awoken;

		public GameObject gameObject { get { return gameObjectValue; } }
		public Transform transform { get { return gameObjectValue.transform; } }
		public string tag { get { return gameObjectValue.tag; } set { gameObjectValue.tag = value; } }
		public override string name { get { return gameObjectValue.name; } set { gameObjectValue.name = value; } }

		public T GetComponent<T>() where T : Component { return gameObjectValue.GetComponent<T>(); }
		public void SendMessage(string methodName) { gameObjectValue.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { gameObjectValue.SendMessage(methodName, value); }

		/// <summary>Copies the source's fields into this copy, pointing references into the copied hierarchy at the copy.</summary>
		internal virtual void CopyFrom(Component src, Dictionary<Object, Object> map) {
			for (Type t = GetType(); t != typeof(Component) && t != typeof(MonoBehaviour) && t != typeof(Behaviour); t = t.BaseType) {
				bool engineType = t.Assembly == typeof(Component).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					// A script keeps what the engine serialises: public and [SerializeField] fields.
					if (!engineType && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					if (f.IsInitOnly) continue;
					f.SetValue(this, CopyValue(f.GetValue(src), map));
				}
			}
		}

		static object CopyValue(object v, Dictionary<Object, Object> map) {
			Object o = v as Object;
			if (o != null) return map.TryGetValue(o, out Object m) ? m : o;
			Array a = v as Array;
			if (a != null) {
				Array n = (Array)a.Clone();
				for (int i = 0; i < n.Length; i++) n.SetValue(CopyValue(n.GetValue(i), map), i);
				return n;
			}
			// Lists and dictionaries get a shallow copy whose entries are not remapped to the
			// clone, and other class instances stay shared with the original; Unity remaps
			// references inside lists, gives the clone its own copy of a serializable class, and
			// does not carry dictionaries over.
			if (v is IDictionary || (v is IList && !(v is Array))) return Activator.CreateInstance(v.GetType(), v);
			return v;
		}
	}

	public class Behaviour : Component
	{
		internal bool enabledValue = true;

		public bool enabled {
			get { return enabledValue; }
			set {
				if (value == enabledValue) return;
				enabledValue = value;
				if (awoken && gameObject.activeInHierarchy && !gameObject.prefab) Engine.Call(this, value ? "OnEnable" : "OnDisable");
			}
		}

		internal override void CopyFrom(Component src, Dictionary<Object, Object> map) {
			enabledValue = ((Behaviour)src).enabledValue;
			base.CopyFrom(src, map);
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value) {
			MethodInfo m = Engine.FindMethod(GetType(), methodName);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) {
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
			return StartCoroutine((IEnumerator)m.Invoke(this, args));
		}
		public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutines(this, c => c.routine == routine); }
		public void StopAllCoroutines() { Engine.StopCoroutines(this, c => true); }

		public void Invoke(string methodName, float time) { Engine.invokes.Add(new Engine.Invocation { owner = this, method = methodName, at = Time.time + time }); }

		public static void print(object message) { Debug.Log(message); }
	}

	public class Transform : Component, IEnumerable
	{
		Transform parentValue;
		readonly List<Transform> children = new List<Transform>();
		Vector3 localPositionValue;
		Quaternion localRotationValue = Quaternion.identity;
		Vector3 localScaleValue = Vector3.one;

		public Vector3 localPosition { get { return localPositionValue; } set { localPositionValue = value; } }
		public Quaternion localRotation { get { return localRotationValue; } set { localRotationValue = value; } }
		public Vector3 localScale { get { return localScaleValue; } set { localScaleValue = value; } }
		public Vector3 localEulerAngles { get { return localRotationValue.eulerAngles; } set { localRotationValue = Quaternion.Euler(value); } }

		public Vector3 lossyScale {
			get { return parentValue == null ? localScaleValue : Vector3.Scale(parentValue.lossyScale, localScaleValue); }
		}

		public Vector3 position {
			get { return parentValue == null ? localPositionValue : parentValue.TransformPoint(localPositionValue); }
			set { localPositionValue = parentValue == null ? value : parentValue.InverseTransformPoint(value); }
		}

		public Quaternion rotation {
			get { return parentValue == null ? localRotationValue : parentValue.rotation * localRotationValue; }
			set { localRotationValue = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		/// <summary>Keeps the world pose.</summary>
		public Transform parent {
			get { return parentValue; }
			set {
				if (value == parentValue) return;
				Vector3 p = position;
				Quaternion r = rotation;
				Vector3 s = lossyScale;
				SetParentLocal(value);
				position = p;
				rotation = r;
				Vector3 ps = value == null ? Vector3.one : value.lossyScale;
				localScale = new Vector3(ps.x != 0 ? s.x / ps.x : s.x, ps.y != 0 ? s.y / ps.y : s.y, ps.z != 0 ? s.z / ps.z : s.z);
			}
		}

		public void SetParent(Transform p) { parent = p; }
		public void SetParent(Transform p, bool worldPositionStays) { if (worldPositionStays) parent = p; else SetParentLocal(p); }

		internal void SetParentLocal(Transform p) {
			bool was = gameObject.activeInHierarchy;
			if (parentValue != null) parentValue.children.Remove(this);
			parentValue = p;
			if (p != null) p.children.Add(this);
			bool now = gameObject.activeInHierarchy;
			if (was != now && !gameObject.prefab && !gameObject.destroyed) Engine.ActiveChanged(gameObject, now);
		}

		internal void Detach() { if (parentValue != null) parentValue.children.Remove(this); parentValue = null; }

		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) {
			if (index < 0 || index >= children.Count) throw new UnityException("Transform child out of bounds");
			return children[index];
		}
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
		public Vector3 InverseTransformPoint(Vector3 p) {
			Vector3 l = Quaternion.Inverse(rotation) * (p - position);
			Vector3 s = lossyScale;
			return new Vector3(s.x != 0 ? l.x / s.x : 0, s.y != 0 ? l.y / s.y : 0, s.z != 0 ? l.z / s.z : 0);
		}
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }

		public void Translate(Vector3 translation) { position += rotation * translation; }
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }
		public void Rotate(Vector3 eulers) { localRotation = localRotation * Quaternion.Euler(eulers); }
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }

		public void RotateAround(Vector3 point, Vector3 axis, float angle) {
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			position = point + q * (position - point);
			rotation = q * rotation;
		}

		public void LookAt(Transform target) { LookAt(target.position); }
		public void LookAt(Vector3 worldPosition) {
			Vector3 d = worldPosition - position;
			if (d != Vector3.zero) rotation = Quaternion.LookRotation(d);
		}

		internal override void CopyFrom(Component src, Dictionary<Object, Object> map) { }
	}

	/// <summary>The transform that a UI object carries instead.</summary>
	public class RectTransform : Transform
	{
	}

	public class UnityException : Exception
	{
		public UnityException(string message) : base(message) { }
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForFixedUpdate : YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal object waitFor;
		internal float resumeAt;
		internal bool done;
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		/// <summary>
		/// The type is ignored: AddComponent here never adds the required components, as Unity
		/// does.
		/// </summary>
		public RequireComponent(Type requiredComponent) { }
	}
}
