// Stand-in for the engine's player loop: the scene, the frame (Start, Update, OnGUI, contacts,
// deferred Destroy and level switch), messages found by name, pause and quit. The host drives it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public const float FrameStep = 1f / 60;

		static readonly List<GameObject> scene = new List<GameObject>();
		static readonly HashSet<Object> doomed = new HashSet<Object>();
		static Dictionary<KeyValuePair<Collider, Collider>, bool> touching = new Dictionary<KeyValuePair<Collider, Collider>, bool>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		internal static string nextLevel, guiClick;

		/// <summary>Builds the named scene's objects; false for a name the host does not know.</summary>
		public static Func<string, bool> SceneBuilder;
		public static string PrefsFile = "PlayerPrefs.json";
		/// <summary>Where the log and the Java stand-ins print.</summary>
		public static System.IO.TextWriter Out = Console.Out;
		public static readonly List<string> Errors = new List<string>();
		public static bool QuitRequested { get; private set; }
		/// <summary>Unscaled time: audio keeps playing while the game is paused.</summary>
		public static float RealTime { get; private set; }

		internal static IEnumerable<GameObject> Scene { get { return scene; } }

		internal static void Enter(GameObject go) { go.inScene = true; scene.Add(go); }

		/// <summary>An object outside the scene: never updated or found, copied by Instantiate.</summary>
		public static GameObject Prefab(string name) { return new GameObject(name, false); }

		public static void LoadScene(string name)
		{
			foreach (GameObject go in scene) go.destroyed = true;
			scene.Clear();
			touching.Clear();
			if (!SceneBuilder(name)) throw new ArgumentException("No scene named " + name);
			Application.loadedLevelName = name;
			foreach (GameObject go in scene.ToArray()) Awake(go);
		}

		/// <summary>One frame: Start before each component's first Update, Update, OnGUI, contacts, then
		/// the Destroy calls and the level switch of this frame.</summary>
		public static void Step()
		{
			RealTime += FrameStep;
			Time.deltaTime = FrameStep * Time.timeScale;
			Time.time += Time.deltaTime;
			GameObject[] objects = scene.ToArray();
			foreach (GameObject go in objects)
				foreach (MonoBehaviour behaviour in go.components.OfType<MonoBehaviour>().ToArray())
				{
					if (!behaviour.started && Live(go, behaviour)) { behaviour.started = true; Call(behaviour, "Start"); }
					if (Live(go, behaviour)) Call(behaviour, "Update");
				}
			foreach (GameObject go in objects) Send(go, "OnGUI");
			guiClick = null;
			Contacts();
			Input.down.Clear();
			Input.tapped = false;
			EndOfFrame();
		}

		static void EndOfFrame()
		{
			foreach (Object obj in doomed.ToArray())
			{
				GameObject go = obj as GameObject;
				if (go != null) Remove(go);
				else if (obj is Component) { ((Component) obj).gameObject.components.Remove((Component) obj); obj.destroyed = true; }
			}
			doomed.Clear();
			if (nextLevel != null)
			{
				string level = nextLevel;
				nextLevel = null;
				LoadScene(level);
			}
		}

		static void Remove(GameObject go)
		{
			foreach (Transform child in go.transform.children.ToArray()) Remove(child.gameObject);
			go.destroyed = true;
			scene.Remove(go);
			if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
		}

		internal static void Destroy(Object obj) { if (!ReferenceEquals(obj, null)) doomed.Add(obj); }

		static bool Live(GameObject go, MonoBehaviour behaviour)
		{
			return go.active && go.inScene && !go.destroyed && !Doomed(go) && !doomed.Contains(behaviour);
		}

		/// <summary>An object being destroyed (with its parent) stays until the end of the frame but gets no more calls.</summary>
		static bool Doomed(GameObject go)
		{
			for (Transform t = go.transform; t != null; t = t.parent) if (doomed.Contains(t.gameObject)) return true;
			return false;
		}

		/// <summary>Every pair of enabled box colliders on active objects, one with a Rigidbody, whose bounds
		/// begin to overlap, or whose overlap turns from trigger into solid, gets OnTriggerEnter when either
		/// is a trigger, else OnCollisionEnter, on both objects.</summary>
		static void Contacts()
		{
			BoxCollider[] colliders = scene.Where(go => go.active).SelectMany(go => go.components.OfType<BoxCollider>()).Where(c => c.enabled).ToArray();
			bool[] bodies = colliders.Select(c => c.GetComponent<Rigidbody>() != null).ToArray();
			var now = new Dictionary<KeyValuePair<Collider, Collider>, bool>();
			for (int i = 0; i < colliders.Length; i++)
				for (int j = 0; j < colliders.Length; j++)
				{
					BoxCollider a = colliders[i], b = colliders[j];
					if (!bodies[i] || (bodies[j] && j <= i) || a.gameObject == b.gameObject || !a.bounds.Overlaps(b.bounds)) continue;
					var pair = new KeyValuePair<Collider, Collider>(a, b);
					bool trigger = a.isTrigger || b.isTrigger, wasTrigger;
					bool known = touching.TryGetValue(pair, out wasTrigger);
					now[pair] = trigger;
					if (known && !(wasTrigger && !trigger)) continue;
					if (trigger)
					{
						Send(a.gameObject, "OnTriggerEnter", b);
						Send(b.gameObject, "OnTriggerEnter", a);
					}
					else
					{
						Send(a.gameObject, "OnCollisionEnter", new Collision { gameObject = b.gameObject });
						Send(b.gameObject, "OnCollisionEnter", new Collision { gameObject = a.gameObject });
					}
				}
			touching = now;
		}

		static void Send(GameObject go, string method, params object[] args)
		{
			if (!go.active || go.destroyed || Doomed(go)) return;
			foreach (MonoBehaviour behaviour in go.components.OfType<MonoBehaviour>().ToArray()) Call(behaviour, method, args);
		}

		static void Awake(GameObject go)
		{
			foreach (MonoBehaviour behaviour in go.components.OfType<MonoBehaviour>().ToArray()) Call(behaviour, "Awake");
		}

		/// <summary>Calls the named method, whatever its access, with as many of args as it takes; an
		/// exception is logged and the frame goes on. False when the component has no such method.</summary>
		public static bool Call(object target, string name, params object[] args)
		{
			Type type = target.GetType();
			string key = type.FullName + "." + name + "/" + args.Length;
			MethodInfo method;
			if (!methods.TryGetValue(key, out method))
			{
				for (Type t = type; method == null && t != null; t = t.BaseType)
					method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(m => m.Name == name && m.GetParameters().Length <= args.Length)
						.OrderByDescending(m => m.GetParameters().Length).FirstOrDefault();
				methods[key] = method;
			}
			if (method == null) return false;
			try
			{
				method.Invoke(target, args.Take(method.GetParameters().Length).ToArray());
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(type.Name + "." + name + ": " + e.InnerException.GetType().Name + ": " + e.InnerException.Message);
			}
			return true;
		}

		/// <summary>Copies a prefab (or scene object) into the scene, active, named name(Clone): children keep
		/// their names, every component's fields are copied and references inside the copy point at the copy.</summary>
		internal static GameObject Copy(GameObject original)
		{
			var map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(original, map);
			copy.name = original.name + "(Clone)";
			copy.active = true;
			foreach (KeyValuePair<Object, Object> pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
				for (Type t = pair.Key.GetType(); t != typeof(Component) && t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						object value = field.GetValue(pair.Key);
						Object inside;
						if (value is Object && map.TryGetValue((Object) value, out inside)) value = inside;
						// Like the engine's own copy: values, strings, object references and arrays; other state
						// (lists, generators) comes from the new component's own initialisers.
						if (value == null || value is ValueType || value is string || value is Object || value is Array)
							field.SetValue(pair.Value, value);
					}
			Awake(copy);
			foreach (Transform child in copy.transform.children) Awake(child.gameObject);
			return copy;
		}

		static GameObject CopyTree(GameObject original, Dictionary<Object, Object> map)
		{
			var copy = new GameObject(original.name) { tag = original.tag, active = original.active };
			copy.transform.localScale = original.transform.localScale;
			copy.transform.localPosition = original.transform.localPosition;
			map[original] = copy;
			map[original.transform] = copy.transform;
			foreach (Component component in original.components)
			{
				var clone = (Component) Activator.CreateInstance(component.GetType(), true);
				clone.gameObject = copy;
				copy.components.Add(clone);
				map[component] = clone;
			}
			foreach (Transform child in original.transform.children)
			{
				GameObject childCopy = CopyTree(child.gameObject, map);
				childCopy.transform.parent = copy.transform;
				childCopy.transform.localPosition = child.localPosition;
			}
			return copy;
		}

		/// <summary>OnApplicationPause(pause) to every active scene object, as when the app goes to the background and back.</summary>
		public static void Pause(bool pause)
		{
			foreach (GameObject go in scene.ToArray()) Send(go, "OnApplicationPause", pause);
		}

		/// <summary>OnApplicationQuit to every active scene object, then the host's loop ends.</summary>
		public static void Quit()
		{
			foreach (GameObject go in scene.ToArray()) Send(go, "OnApplicationQuit");
			QuitRequested = true;
		}

		// The host's typed input, seen by the next frame.
		public static void Press(KeyCode key) { Input.down.Add(key); }
		public static void Hold(KeyCode key) { Input.down.Add(key); Input.held.Add(key); }
		public static void Release(KeyCode key) { Input.held.Remove(key); }
		public static void Tap() { Input.tapped = true; }
		public static void ClickGui(string label) { guiClick = label; }

		/// <summary>Back to a fresh start: no scene, time at zero, no input, no errors (tests).</summary>
		public static void Reset()
		{
			foreach (GameObject go in scene) go.destroyed = true;
			scene.Clear();
			touching.Clear();
			doomed.Clear();
			Errors.Clear();
			Input.held.Clear();
			Input.down.Clear();
			Input.acceleration = Vector3.zero;
			Time.timeScale = 1;
			Time.time = 0;
			AudioListener.volume = 1;
			PlayerPrefs.Forget();
			nextLevel = null;
			QuitRequested = false;
		}
	}
}
