// Stand-in for the engine's object model (Object, GameObject, Component, MonoBehaviour, Transform):
// only the members the game's scripts call, with the Unity 3 rules they rely on. It draws nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		readonly int id = ++nextId;
		string objectName;
		internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		public int GetInstanceID() { return id; }

		// A destroyed object compares equal to null, as in the engine.
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = ReferenceEquals(a, null) || a.destroyed, bNull = ReferenceEquals(b, null) || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object other) { return ReferenceEquals(this, other); }
		public override int GetHashCode() { return id; }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			// The cast means only a GameObject can be copied here, and the rotation argument is
			// ignored; Unity also accepts a component and applies the rotation.
			GameObject copy = Engine.Copy((GameObject) original);
			copy.transform.position = position;
			return copy;
		}

		public static void Destroy(Object obj) { Engine.Destroy(obj); }
		public static void DestroyObject(Object obj) { Engine.Destroy(obj); }

		public static Object[] FindSceneObjectsOfType(Type type)
		{
			IEnumerable<GameObject> live = Engine.Scene.Where(go => go.active);
			return type == typeof(GameObject) ? live.ToArray<Object>() : live.SelectMany(go => go.components).Where(type.IsInstanceOfType).ToArray<Object>();
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool inScene;

		public string tag = "Untagged";
		public bool active = true;
		public Transform transform { get; private set; }

		/// <summary>Makes a scene object, as in the engine; Engine.Prefab makes one outside the scene.</summary>
		public GameObject(string name) : this(name, true) { }

		internal GameObject(string name, bool inScene)
		{
			this.name = name;
			transform = new Transform { gameObject = this };
			if (inScene) Engine.Enter(this);
		}

		public Collider collider { get { return GetComponent<Collider>(); } }

		public T GetComponent<T>() where T : class { return GetComponent(typeof(T)) as T; }
		public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }

		public T AddComponent<T>() where T : Component
		{
			T component = (T) Activator.CreateInstance(typeof(T), true);
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			object[] args = value == null ? new object[0] : new[] { value };
			bool received = false;
			foreach (Component component in components.OfType<MonoBehaviour>().ToArray())
				received |= Engine.Call(component, methodName, args);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver on " + name + "!");
		}

		public static GameObject Find(string name)
		{
			// Only an exact name matches here; Unity also accepts a "parent/child" path.
			return Engine.Scene.FirstOrDefault(go => go.active && go.name == name);
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public T GetComponent<T>() where T : class { return gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }

		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
	}

	public class MonoBehaviour : Component
	{
		internal bool started;
	}

	public sealed class Transform : Component
	{
		Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		internal Vector3 localPosition;

		public Vector3 localScale = new Vector3(1, 1, 1);

		/// <summary>A child's world position is its parent's plus its own offset.</summary>
		public Vector3 position
		{
			// Parent rotation and scale play no part here, unlike Unity; only the offsets add up.
			get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
			set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
		}

		/// <summary>Setting the parent keeps the world position.</summary>
		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				Vector3 world = position;
				if (parentTransform != null) parentTransform.children.Remove(this);
				parentTransform = value;
				if (value != null) value.children.Add(this);
				position = world;
			}
		}

		/// <summary>
		/// Only direct children are searched, by exact name; Unity's Find also follows "a/b" paths.
		/// </summary>
		public Transform Find(string name) { return children.FirstOrDefault(child => child.gameObject.name == name); }
		public Transform FindChild(string name) { return Find(name); }
		public Transform GetChild(int index) { return children[index]; }
		public int GetChildCount() { return children.Count; }

		public void Translate(Vector3 translation) { position += translation; }
		public void Translate(float x, float y, float z) { position += new Vector3(x, y, z); }

		/// <summary>Turns the position about point in the plane of the screen (the axis is taken as z).</summary>
		public void RotateAround(Vector3 point, Vector3 axis, float angle)
		{
			// Only the sign of axis.z is used and the orientation is left unchanged; an axis with
			// z = 0 gives no turn, unlike Unity, which turns about any axis.
			double radians = angle * Math.PI / 180 * Math.Sign(axis.z);
			Vector3 offset = position - point;
			float cos = (float) Math.Cos(radians), sin = (float) Math.Sin(radians);
			position = point + new Vector3(offset.x * cos - offset.y * sin, offset.x * sin + offset.y * cos, offset.z);
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }
}
