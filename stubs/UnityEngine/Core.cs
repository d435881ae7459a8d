// Stand-in for the Unity engine's scene graph and frame loop: Object, GameObject, Component, Transform,
// Behaviour, MonoBehaviour (messages by name, Invoke, coroutines), Time, and PlayerLoop, the frame driver
// the host calls (no rendering; simulated time only).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Imitates Unity's scene objects and frame loop in plain C#. Each new GameObject registers in
	/// PlayerLoop.objects. Activating objects and enabling scripts calls Awake, OnEnable and
	/// OnDisable by reflection. Each PlayerLoop.Step advances simulated time, then runs due
	/// invokes, delayed platform answers and coroutines, then Start, Update and LateUpdate, and
	/// ends with queued destroys. A destroyed object compares equal to null, so scripts' null
	/// checks behave as in Unity.
	/// </summary>
	public class Object
	{
		internal bool destroyed;
		public virtual string name { get; set; }

		// As in Unity, a destroyed object compares equal to null.
		public static bool operator ==(Object a, Object b)
		{
			bool an = (object)a == null || a.destroyed, bn = (object)b == null || b.destroyed;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		/// <summary>
		/// Equals compares references only, so a destroyed object's Equals(null) is false here.
		/// Unity's Equals treats a destroyed object the same way as its == operator does.
		/// </summary>
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static void Destroy(Object obj)
		{
			if (obj != null && !PlayerLoop.destroys.Contains(obj)) PlayerLoop.destroys.Add(obj);
		}

		// The game destroys whole game objects only.
		public static void DestroyImmediate(Object obj)
		{
			GameObject g = (GameObject)obj;
			if (g == null) return;
			if (g.activeInHierarchy) PlayerLoop.Deactivate(g);
			PlayerLoop.Kill(g);
			g.transform.Attach(null);
		}

		// One scene only: nothing is ever unloaded.
		public static void DontDestroyOnLoad(Object target) { }

		// Deep copy of a GameObject hierarchy (the game copies nothing else); references that point
		// inside the copied hierarchy are pointed at their copies.
		public static Object Instantiate(Object original, Transform parent)
		{
			GameObject src = (GameObject)original;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var pairs = new List<Component>();
			GameObject copy = CloneTree(src, map, pairs);
			for (int i = 0; i < pairs.Count; i += 2) CopyFields(pairs[i], pairs[i + 1], map);
			copy.name = src.name + "(Clone)";
			copy.transform.Attach(parent);
			if (copy.activeInHierarchy) PlayerLoop.Activate(copy);
			return copy;
		}

		static GameObject CloneTree(GameObject s, Dictionary<object, object> map, List<Component> pairs)
		{
			GameObject g = new GameObject(s.name);
			g.activeSelf = s.activeSelf;
			Transform st = s.transform, gt = g.transform;
			gt.localPosition = st.localPosition;
			gt.localScale = st.localScale;
			gt.localEulerAngles = st.localEulerAngles;
			map[s] = g;
			map[st] = gt;
			foreach (Component c in s.components)
			{
				if (c is Transform) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.gameObject = g;
				g.components.Add(n);
				map[c] = n;
				pairs.Add(c);
				pairs.Add(n);
			}
			foreach (Transform child in st.children) CloneTree(child.gameObject, map, pairs).transform.Attach(gt);
			return g;
		}

		/// <summary>
		/// Every instance field is copied here, private and non-serialized ones included, whereas
		/// Unity's Instantiate copies only serialized data and leaves other fields at their
		/// defaults.
		/// </summary>
		static void CopyFields(Component from, Component to, Dictionary<object, object> map)
		{
			for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					f.SetValue(to, Remap(f.GetValue(from), map));
		}

		static object Remap(object v, Dictionary<object, object> map)
		{
			object m;
			if (v == null) return null;
			if (map.TryGetValue(v, out m)) return m;
			Array a = v as Array;
			if (a != null)
			{
				a = (Array)a.Clone();
				if (!a.GetType().GetElementType().IsValueType)
					for (int i = 0; i < a.Length; i++) a.SetValue(Remap(a.GetValue(i), map), i);
				return a;
			}
			Type t = v.GetType();
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList l = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) l.Add(Remap(e, map));
				return l;
			}
			return v;
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		public Transform transform { get; private set; }
		public bool activeSelf { get; internal set; }

		public GameObject(string name)
		{
			this.name = name;
			activeSelf = true;
			transform = new Transform();
			transform.gameObject = this;
			components.Add(transform);
			PlayerLoop.objects.Add(this);
		}

		public bool activeInHierarchy
		{
			get { return activeSelf && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (activeSelf == value) return;
			bool before = activeInHierarchy;
			activeSelf = value;
			PlayerLoop.Changed(this, before);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			MonoBehaviour m = c as MonoBehaviour;
			if (m != null && activeInHierarchy) m.Wake();
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components) if (c is T) return (T)(object)c;
			return default(T);
		}
		public Component GetComponent(Type type)
		{
			return components.FirstOrDefault(type.IsInstanceOfType);
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var found = new List<T>();
			Collect(this, includeInactive, found);
			return found.ToArray();
		}
		static void Collect<T>(GameObject g, bool includeInactive, List<T> found)
		{
			if (!includeInactive && !g.activeInHierarchy) return;
			foreach (Component c in g.components) if (c is T) found.Add((T)(object)c);
			foreach (Transform t in g.transform.children) Collect(t.gameObject, includeInactive, found);
		}

		// Calls the named method on every script of an active object (the argument is passed when the method takes one).
		public void SendMessage(string methodName, object value = null)
		{
			if (!activeInHierarchy) return;
			// A method that no script defines is skipped silently here, while Unity's SendMessage,
			// with its default option, logs an error when nobody receives the message.
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour && !c.destroyed) PlayerLoop.Send(c, methodName, value);
		}
	}

	public class Component : Object
	{
		internal bool awoken, enabledSent, started, startQueued;

		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
	}

	// Positions have no rotation: world position = parent's position + parent's lossy scale * localPosition.
	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform _parent;
		public Vector3 localPosition { get; set; }
		public Vector3 localScale { get; set; } = Vector3.one;
		public Vector3 localEulerAngles { get; set; }

		public Vector3 position
		{
			get { return _parent == null ? localPosition : _parent.position + Vector3.Scale(_parent.lossyScale, localPosition); }
			set { localPosition = _parent == null ? value : Divide(value - _parent.position, _parent.lossyScale); }
		}
		public Vector3 lossyScale
		{
			get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); }
		}
		static Vector3 Divide(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
		}

		// Setting the parent keeps the local values.
		public Transform parent
		{
			get { return _parent; }
			set
			{
				bool before = gameObject.activeInHierarchy;
				// Unity's parent setter keeps the world position and changes the local values
				// instead, so positions can differ from the engine after a reparent.
				Attach(value);
				PlayerLoop.Changed(gameObject, before);
			}
		}

		internal void Attach(Transform p)
		{
			if (_parent != null) _parent.children.Remove(this);
			_parent = p;
			if (p != null) p.children.Add(this);
		}

		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		// Finds a child by name, or by a path of names separated by '/'.
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				t = t.children.FirstOrDefault(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}
	}

	public class Behaviour : Component
	{
		bool _enabled = true;
		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				MonoBehaviour m = this as MonoBehaviour;
				if (m == null || !gameObject.activeInHierarchy) return;
				if (value) m.Wake(); else m.Sleep(false);
			}
		}
		public bool isActiveAndEnabled { get { return _enabled && !destroyed && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		// Awake once, then OnEnable if enabled; Start waits for the next frame.
		internal void Wake()
		{
			if (!awoken)
			{
				awoken = true;
				PlayerLoop.Send(this, "Awake");
			}
			if (enabled && !enabledSent && gameObject.activeInHierarchy && !destroyed)
			{
				enabledSent = true;
				PlayerLoop.Send(this, "OnEnable");
				if (!started && !startQueued)
				{
					startQueued = true;
					PlayerLoop.starts.Add(this);
				}
			}
		}

		internal void Sleep(bool stopCoroutines)
		{
			if (stopCoroutines) StopAllCoroutines();
			if (!enabledSent) return;
			enabledSent = false;
			PlayerLoop.Send(this, "OnDisable");
		}

		public void Invoke(string methodName, float time)
		{
			PlayerLoop.invokes.Add(new PlayerLoop.Invocation { owner = this, method = methodName, at = PlayerLoop.now + time });
		}
		public void CancelInvoke(string methodName) { PlayerLoop.invokes.RemoveAll(i => i.owner == this && i.method == methodName); }

		// Runs the routine up to its first yield at once; the rest runs in later frames.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { owner = this, routine = routine };
			PlayerLoop.coroutines.Add(c);
			c.Advance();
			return c;
		}
		public void StopAllCoroutines()
		{
			foreach (Coroutine c in PlayerLoop.coroutines) if (c.owner == this) c.done = true;
		}
	}

	public class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
		internal double resumeAt;

		internal bool Ready { get { return PlayerLoop.now >= resumeAt - PlayerLoop.Epsilon; } }

		internal void Advance()
		{
			bool more;
			try { more = routine.MoveNext(); }
			catch (Exception e) { PlayerLoop.Report(e); more = false; }
			if (!more) { done = true; return; }
			// The game yields WaitForSeconds or a finished request (next frame).
			WaitForSeconds w = routine.Current as WaitForSeconds;
			// Any other yielded value, a nested Coroutine included, resumes on the next frame
			// here, whereas Unity waits until that coroutine has finished.
			resumeAt = PlayerLoop.now + (w != null ? w.seconds : 0);
		}
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public static class Time
	{
		public static float time { get { return (float)PlayerLoop.now; } }
		public static float deltaTime { get; internal set; }
	}

	// The frame driver the host calls, and the registry of live objects.
	public static class PlayerLoop
	{
		internal class Invocation { public MonoBehaviour owner; public string method; public double at; }

		internal const double Epsilon = 1e-4;
		internal static double now;
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<MonoBehaviour> starts = new List<MonoBehaviour>();
		internal static readonly List<Object> destroys = new List<Object>();
		// Answers of the platform's services (sign-in) that come a moment after they are asked for.
		internal static readonly List<KeyValuePair<double, Action>> later = new List<KeyValuePair<double, Action>>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		// Exceptions thrown by scripts' messages, invokes and coroutines: logged and kept here (as Unity logs and goes on).
		public static readonly List<Exception> Errors = new List<Exception>();

		// One frame: time advances, then due invokes and coroutines, Start, Update, LateUpdate, deferred destroys.
		public static void Step(float seconds = 0.02f)
		{
			now += seconds;
			Time.deltaTime = seconds;
			foreach (Invocation i in invokes.Where(i => i.at <= now + Epsilon).OrderBy(i => i.at).ToArray())
				if (invokes.Remove(i) && !i.owner.destroyed) Send(i.owner, i.method);
			foreach (KeyValuePair<double, Action> l in later.Where(l => l.Key <= now + Epsilon).ToArray())
			{
				later.Remove(l);
				try { l.Value(); } catch (Exception e) { Report(e); }
			}
			// Coroutines resume here, before Start and Update. Unity resumes yield-null and
			// WaitForSeconds coroutines after Update and before LateUpdate, so the order of
			// effects within a frame can differ.
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (!c.done && (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)) c.done = true;
				if (!c.done && c.Ready) c.Advance();
			}
			coroutines.RemoveAll(c => c.done);
			while (starts.Count > 0)
			{
				MonoBehaviour[] batch = starts.ToArray();
				starts.Clear();
				foreach (MonoBehaviour m in batch)
				{
					m.startQueued = false;
					if (m.started || !m.isActiveAndEnabled) continue;
					m.started = true;
					Send(m, "Start");
				}
			}
			Broadcast("Update");
			Broadcast("LateUpdate");
			Object[] dead = destroys.ToArray();
			destroys.Clear();
			foreach (Object o in dead) Object.DestroyImmediate(o);
		}

		// Steps 0.02 s frames until that much simulated time has passed.
		public static void Run(float seconds)
		{
			for (int n = (int)Math.Ceiling(seconds / 0.02 - 1e-3); n > 0; n--) Step();
		}

		// For tests: every object is gone at once (no messages), queues are empty, time is 0, nobody is signed in.
		public static void Reset()
		{
			foreach (GameObject g in objects)
			{
				g.destroyed = true;
				foreach (Component c in g.components) c.destroyed = true;
			}
			objects.Clear();
			invokes.Clear();
			coroutines.Clear();
			starts.Clear();
			destroys.Clear();
			later.Clear();
			Errors.Clear();
			Social.SignOut();
			PlayerPrefs.Forget();
			now = 0;
			Time.deltaTime = 0;
		}

		static void Broadcast(string message)
		{
			foreach (GameObject g in objects.ToArray())
				foreach (Component c in g.components.ToArray())
				{
					MonoBehaviour m = c as MonoBehaviour;
					if (m != null && m.started && m.isActiveAndEnabled) Send(m, message);
				}
		}

		// Hierarchy order: the object's scripts in the order added, then its active children in order.
		internal static void Activate(GameObject g)
		{
			foreach (Component c in g.components.ToArray())
			{
				if (!g.activeInHierarchy) return;
				MonoBehaviour m = c as MonoBehaviour;
				if (m != null && !m.destroyed) m.Wake();
			}
			foreach (Transform t in g.transform.children.ToArray())
				if (t.gameObject.activeSelf && g.activeInHierarchy) Activate(t.gameObject);
		}

		internal static void Deactivate(GameObject g)
		{
			foreach (Component c in g.components.ToArray())
				if (c is MonoBehaviour) ((MonoBehaviour)c).Sleep(true);
			foreach (Transform t in g.transform.children.ToArray())
				if (t.gameObject.activeSelf) Deactivate(t.gameObject);
		}

		internal static void Changed(GameObject g, bool wasActive)
		{
			bool active = g.activeInHierarchy;
			if (active && !wasActive) Activate(g);
			else if (!active && wasActive) Deactivate(g);
		}

		// OnDestroy for the scripts that woke, then the whole hierarchy is gone.
		internal static void Kill(GameObject g)
		{
			foreach (Component c in g.components.ToArray())
				if (c.awoken) Send(c, "OnDestroy");
			foreach (Transform t in g.transform.children.ToArray()) Kill(t.gameObject);
			foreach (Component c in g.components) c.destroyed = true;
			g.destroyed = true;
			objects.Remove(g);
			invokes.RemoveAll(i => ReferenceEquals(i.owner.gameObject, g));
		}

		// Calls a method by name (public or private, declared on the class or a base class) with no
		// argument, or with the given one when the method takes one.
		internal static void Send(object target, string name, object arg = null)
		{
			MethodInfo m = Find(target.GetType(), name, arg == null ? 0 : 1) ?? Find(target.GetType(), name, arg == null ? 1 : 0);
			if (m == null) return;
			try { m.Invoke(target, m.GetParameters().Length == 0 ? null : new object[] { arg }); }
			catch (TargetInvocationException e) { Report(e.InnerException); }
		}

		static MethodInfo Find(Type type, string name, int args)
		{
			string key = type.FullName + ":" + name + ":" + args;
			MethodInfo found;
			if (methods.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args);
			methods[key] = found;
			return found;
		}

		internal static void Report(Exception e)
		{
			Errors.Add(e);
			Debug.LogError(e);
		}
	}
}
