// Stand-in for the engine's built-in components (colliders, rigidbody, camera, renderer, audio):
// only the members the game's scripts call. Nothing is drawn or heard.
using System.Linq;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool isTrigger;
		public bool enabled = true;
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size;
		public override Bounds bounds { get { return new Bounds(transform.position + center, size); } }
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
	}

	public class Collision
	{
		public GameObject gameObject { get; internal set; }
	}

	public class Camera : Component
	{
		/// <summary>Half the height of the view, in world units.</summary>
		public float orthographicSize = 240;

		public static Camera mainCamera
		{
			get
			{
				GameObject tagged = Engine.Scene.FirstOrDefault(go => go.active && go.tag == "MainCamera");
				return tagged == null ? null : tagged.GetComponent<Camera>();
			}
		}

		/// <summary>Orthographic: (0,0) is the bottom-left of the view around the camera, the screen size its top-right.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 point)
		{
			float height = 2 * orthographicSize, width = height * Screen.width / Screen.height;
			Vector3 at = transform.position;
			return new Vector3(at.x + (point.x / Screen.width - 0.5f) * width, at.y + (point.y / Screen.height - 0.5f) * height, at.z + point.z);
		}

		internal bool Sees(Vector3 point)
		{
			Vector3 min = ScreenToWorldPoint(new Vector3(0, 0, 0)), max = ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
			return point.x >= min.x && point.x <= max.x && point.y >= min.y && point.y <= max.y;
		}
	}

	public class Renderer : Component
	{
		/// <summary>True while the object is in the main camera's view.</summary>
		public bool isVisible
		{
			get { Camera camera = Camera.mainCamera; return camera != null && camera.Sees(transform.position); }
		}
	}

	public class GUIText : Component { }

	public class AudioClip : Object
	{
		public float length;
		public AudioClip(string name, float length) { this.name = name; this.length = length; }
	}

	public class AudioSource : Component
	{
		public AudioClip clip;
		public bool loop;
		float endTime = -1;

		public void Play() { endTime = clip == null ? -1 : Engine.RealTime + clip.length; }

		/// <summary>True until the clip's length has passed, or for good while loop is set; no clip, no playing.</summary>
		public bool isPlaying { get { return clip != null && endTime >= 0 && (loop || Engine.RealTime < endTime); } }
	}

	public static class AudioListener
	{
		public static float volume = 1;
	}
}
