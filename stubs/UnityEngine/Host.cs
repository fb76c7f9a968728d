// Stand-in for the Unity engine's player loop and its host-driven services (UnityEngine): the
// lifecycle messages, Instantiate and Destroy, level loading, Time, Input, GUI, Screen,
// Application, QualitySettings, Debug and Gizmos. Unity can't run here; the example or a test
// plays the host through Host and the setters marked for it.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine {

	/// <summary>
	/// The engine's loop. Each component of an active object gets, once, Awake, then Main, then
	/// Start before its first Update; each frame runs FixedUpdate for each fixed step due, then
	/// Update, then OnGUI. Only the host calls these members.
	/// </summary>
	public static class Host {
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly HashSet<Component> awoken = new HashSet<Component>();
		static readonly HashSet<Component> started = new HashSet<Component>();
		static readonly List<Object> doomed = new List<Object>();
		static readonly Dictionary<int, Action> levels = new Dictionary<int, Action>();
		static int levelToLoad = -1;
		static bool inFrame;
		static double fixedClock;

		internal static void Register (GameObject go) { objects.Add(go); }

		/// <summary>
		/// Marks a hierarchy the host built as a prefab: it is not live and gets no messages.
		/// </summary>
		public static GameObject Prefab (GameObject root) {
			foreach (GameObject go in Tree(root)) {
				go.prefab = true;
				objects.Remove(go);
			}
			return root;
		}

		/// <summary>
		/// Registers the builder of a level, which Application.LoadLevel runs again.
		/// </summary>
		public static void Level (int index, Action build) { levels[index] = build; }

		/// <summary>
		/// Starts a level afresh: the scene, time, input and GUI are reset, then the builder runs.
		/// </summary>
		public static void Load (int index) {
			Clear();
			Time.Reset();
			Input.Reset();
			GUI.EndFrame();
			fixedClock = 0;
			Application.loadedLevel = index;
			levels[index]();
		}

		/// <summary>
		/// Runs one frame of deltaTime real seconds; Time.deltaTime is scaled by timeScale, as Unity's is.
		/// </summary>
		public static void Frame (float deltaTime = 0.01f) {
			inFrame = true;
			Time.deltaTime = deltaTime * Time.timeScale;
			Time.time += Time.deltaTime;
			foreach (GameObject go in Live())
				Awaken(go);
			StartPending();
			fixedClock += deltaTime * Time.timeScale;
			while (Time.fixedDeltaTime > 0 && fixedClock >= Time.fixedDeltaTime - 1E-07) {
				fixedClock -= Time.fixedDeltaTime;
				Broadcast("FixedUpdate");
				foreach (Component c in Scene())
					if (c is Rigidbody body)
						body.transform.position += body.velocity * Time.fixedDeltaTime;
					else if (c is WheelCollider wheel)
						wheel.Simulate();
			}
			Broadcast("Update");
			Broadcast("OnGUI");
			GUI.EndFrame();
			inFrame = false;
			foreach (Object o in doomed.ToArray())
				Remove(o);
			doomed.Clear();
			if (levelToLoad >= 0) {
				int index = levelToLoad;
				levelToLoad = -1;
				Clear();
				Application.loadedLevel = index;
				levels[index]();
			}
			Input.EndFrame();
		}

		internal static IEnumerable<Component> Scene () {
			foreach (GameObject go in Live())
				foreach (Component c in go.components.ToArray())
					if (c)
						yield return c;
		}

		internal static GameObject Find (string name) {
			return Array.Find(Live(), go => go.name == name);
		}

		internal static void QueueLoad (int index) { levelToLoad = index; }

		internal static void Activated (GameObject go) {
			if (inFrame)
				Awaken(go);
		}

		static void Clear () {
			foreach (GameObject go in objects.ToArray())
				if (!go.transform.root.gameObject.keptOnLoad)
					Remove(go);
		}

		static IEnumerable<GameObject> Tree (GameObject root) {
			yield return root;
			foreach (Transform child in root.transform.children.ToArray())
				foreach (GameObject go in Tree(child.gameObject))
					yield return go;
		}

		static GameObject[] Live () {
			return objects.FindAll(go => go && go.activeInHierarchy).ToArray();
		}

		static void Awaken (GameObject root) {
			foreach (GameObject go in Tree(root))
				if (go.activeInHierarchy)
					foreach (Component c in go.components.ToArray())
						if (awoken.Add(c)) {
							Call(c, "Awake", null);
							Call(c, "Main", null);
						}
		}

		static void StartPending () {
			foreach (GameObject go in Live())
				foreach (Component c in go.components.ToArray())
					if (c is MonoBehaviour mb && mb.enabled && awoken.Contains(c) && started.Add(c))
						Call(c, "Start", null);
		}

		static void Broadcast (string message) {
			foreach (GameObject go in Live())
				foreach (Component c in go.components.ToArray())
					if (c is MonoBehaviour mb && mb && mb.enabled && started.Contains(c) && go.activeInHierarchy)
						Call(c, message, null);
		}

		/// <summary>
		/// Calls a message where the component's class declares it, public or not.
		/// </summary>
		internal static void Call (Component c, string message, object arg) {
			for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					int count = m.GetParameters().Length;
					if (m.Name != message || count > 1 || (count == 1 && arg == null))
						continue;
					try {
						m.Invoke(c, count == 0 ? null : new[] { arg });
					} catch (TargetInvocationException e) {
						ExceptionDispatchInfo.Capture(e.InnerException).Throw();
					}
					return;
				}
			}
		}

		internal static Object Instantiate (Object original, Vector3 position, Quaternion rotation) {
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = Clone(source.transform, null, map);
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component from && !(from is Transform))
					CopyFields(from, (Component)pair.Value, map);
			copy.name = source.name + "(Clone)";
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			if (copy.activeInHierarchy)
				Awaken(copy);
			return map[original];
		}

		static GameObject Clone (Transform source, Transform parent, Dictionary<Object, Object> map) {
			GameObject go = new GameObject(source.gameObject.name);
			go.layer = source.gameObject.layer;
			go.tag = source.gameObject.tag;
			go.SetActive(source.gameObject.activeSelf);
			map[source.gameObject] = go;
			map[source] = go.transform;
			go.transform.parent = parent;
			go.transform.localPosition = source.localPosition;
			go.transform.localRotation = source.localRotation;
			for (int i = 1; i < source.gameObject.components.Count; i++)
				map[source.gameObject.components[i]] = go.AddComponent(source.gameObject.components[i].GetType());
			foreach (Transform child in source.children)
				Clone(child, go.transform, map);
			return go;
		}

		// Scripts copy their serialised fields, as Unity's Instantiate does; the engine's own
		// components copy their whole state.
		static void CopyFields (Component from, Component to, Dictionary<Object, Object> map) {
			for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType) {
				bool engine = t.Assembly == typeof(Host).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (engine || (f.IsPublic && !f.IsNotSerialized))
						f.SetValue(to, Remap(f.GetValue(from), map));
			}
		}

		static object Remap (object value, Dictionary<Object, Object> map) {
			if (value is Object o)
				return map.TryGetValue(o, out Object copy) ? copy : o;
			if (value is System.Array array) {
				System.Array copy = (System.Array)array.Clone();
				for (int i = 0; i < copy.Length; i++)
					copy.SetValue(Remap(array.GetValue(i), map), i);
				return copy;
			}
			return value;
		}

		internal static void Destroy (Object obj) {
			if (obj && !doomed.Contains(obj))
				doomed.Add(obj);
		}

		static void Remove (Object obj) {
			if (!obj)
				return;
			if (obj is Component c) {
				if (awoken.Contains(c))
					Call(c, "OnDestroy", null);
				c.destroyed = true;
				awoken.Remove(c);
				started.Remove(c);
				if (c is Transform)
					Remove(c.gameObject);
				return;
			}
			GameObject root = (GameObject)obj;
			foreach (GameObject go in Tree(root)) {
				foreach (Component comp in go.components)
					if (!(comp is Transform))
						Remove(comp);
				go.transform.destroyed = true;
				go.destroyed = true;
				objects.Remove(go);
			}
			root.transform.parent?.children.Remove(root.transform);
		}
	}

	public static class Time {
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float timeScale = 1;
		public static float fixedDeltaTime = 0.02f;

		internal static void Reset () {
			deltaTime = 0.02f;
			time = 0;
			timeScale = 1;
			fixedDeltaTime = 0.02f;
		}
	}

	/// <summary>
	/// Axes and buttons as the host sets them; a button's down and up edges hold for the frame of
	/// the change, and an unknown axis reads 0.
	/// </summary>
	public static class Input {
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static readonly HashSet<string> held = new HashSet<string>();
		static readonly HashSet<string> heldBefore = new HashSet<string>();

		public static void SetAxis (string axisName, float value) { axes[axisName] = value; }
		public static void SetButton (string buttonName, bool down) {
			if (down)
				held.Add(buttonName);
			else
				held.Remove(buttonName);
		}

		public static float GetAxis (string axisName) { return axisName != null && axes.TryGetValue(axisName, out float v) ? v : 0; }
		public static bool GetButton (string buttonName) { return buttonName != null && held.Contains(buttonName); }
		public static bool GetButtonDown (string buttonName) { return GetButton(buttonName) && !heldBefore.Contains(buttonName); }
		public static bool GetButtonUp (string buttonName) { return buttonName != null && !held.Contains(buttonName) && heldBefore.Contains(buttonName); }

		internal static void EndFrame () {
			heldBefore.Clear();
			heldBefore.UnionWith(held);
		}

		internal static void Reset () {
			axes.Clear();
			held.Clear();
			heldBefore.Clear();
		}
	}

	/// <summary>
	/// A button answers true when the host clicked its text in this frame; a slider answers the
	/// value the host dragged it to in this frame, found by the label drawn before it, else the
	/// value passed in.
	/// </summary>
	public static class GUI {
		static readonly HashSet<string> clicked = new HashSet<string>();
		static readonly Dictionary<string, float> sliders = new Dictionary<string, float>();
		static string lastLabel;

		public static void Click (string text) { clicked.Add(text); }
		public static void SetSlider (string label, float value) { sliders[label] = value; }

		public static void Label (Rect position, string text) { lastLabel = text; }
		public static bool Button (Rect position, string text) { return clicked.Contains(text); }
		public static float HorizontalSlider (Rect position, float value, float leftValue, float rightValue) {
			return lastLabel != null && sliders.TryGetValue(lastLabel, out float set) ? set : value;
		}

		internal static void EndFrame () {
			clicked.Clear();
			sliders.Clear();
			lastLabel = null;
		}
	}

	public static class Screen {
		public static int width = 800;
		public static int height = 600;
	}

	public static class Application {
		public static int loadedLevel { get; internal set; }
		public static int targetFrameRate;
		public static bool quitRequested { get; private set; }

		/// <summary>
		/// At the end of the frame every object not kept by DontDestroyOnLoad is destroyed and the
		/// level's builder runs again.
		/// </summary>
		public static void LoadLevel (int index) { Host.QueueLoad(index); }
		public static void Quit () { quitRequested = true; }
	}

	public static class QualitySettings {
		static int level;

		public static int GetQualityLevel () { return level; }
		public static void SetQualityLevel (int index) { level = index; }
	}

	public static class Debug {
		/// <summary>
		/// Every message logged, for a test to read.
		/// </summary>
		public static readonly List<string> messages = new List<string>();

		public static void Log (object message) { Write("Log", message); }
		public static void LogWarning (object message) { Write("Warning", message); }
		public static void LogError (object message) { Write("Error", message); }
		public static void DrawRay (Vector3 start, Vector3 dir, Color color) { }

		static void Write (string kind, object message) {
			messages.Add(message.ToString());
			Console.WriteLine(kind + ": " + message);
		}
	}

	public static class Gizmos {
		public static Color color;
		public static Matrix4x4 matrix;

		public static void DrawLine (Vector3 from, Vector3 to) { }
		public static void DrawRay (Vector3 from, Vector3 direction) { }
		public static void DrawFrustum (Vector3 center, float fov, float maxRange, float minRange, float aspect) { }
	}

	public class HideInInspector : Attribute { }
}
