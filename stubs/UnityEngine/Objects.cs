// Stand-in for the Unity engine: objects, components, the hierarchy, cameras, colliders and renderers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string _name;
		public virtual string name { get => _name; set => _name = value; }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			// The cast means only a Resources.Prefab can be copied here, and anything else throws;
			// Unity's Instantiate clones any object, including components and live game objects.
			GameObject copy = Resources.Build((Resources.Prefab)original);
			copy.name = original.name + "(Clone)";
			copy.transform.position = position;
			copy.transform.eulerAngles = rotation.eulerAngles;
			return copy;
		}

		/// <summary>A game object goes at the end of the frame, or after t seconds; the first call counts.</summary>
		public static void Destroy(Object obj, float t = 0) => Engine.destroying.TryAdd((GameObject)obj, Time.time + t);
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool destroyed;
		public bool activeSelf { get; private set; } = true;
		public string tag = "Untagged";
		public Transform transform => (Transform)components[0];
		public GameObject gameObject => this;

		public GameObject(string name)
		{
			this.name = name;
			AddComponent<RectTransform>();
			Engine.roots.Add(this);
		}

		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		/// <summary>
		/// Only the flag changes here; Unity also runs OnEnable or OnDisable on the object's
		/// scripts when the active state changes.
		/// </summary>
		public void SetActive(bool value) => activeSelf = value;

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			components.Add(c);
			return c;
		}
		public T GetComponent<T>() => GetComponents<T>().FirstOrDefault();
		public T[] GetComponents<T>() => components.OfType<T>().ToArray();

		/// <summary>Calls the named method, public or not, on every script of this object.</summary>
		public void SendMessage(string methodName, object value = null)
		{
			foreach (var b in GetComponents<MonoBehaviour>())
			{
				MethodInfo m = b.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				// A method that no script has is passed over silently here; under Unity's default,
				// SendMessageOptions.RequireReceiver, a message with no receiver logs an error.
				if (m != null) Engine.Safely(() => m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { value }));
			}
		}

		public static GameObject Find(string name) => Engine.All(true).FirstOrDefault(g => g.name == name);
		public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.All(true).Where(g => g.tag == tag).ToArray();
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T[] GetComponents<T>() => gameObject.GetComponents<T>();
	}

	/// <summary>Position is the parent's position plus localPosition; scale and rotation are not passed down.</summary>
	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		public Transform parent { get; private set; }
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Vector3 eulerAngles;

		public Vector3 position
		{
			get => parent == null ? localPosition : parent.position + localPosition;
			set => localPosition = parent == null ? value : value - parent.position;
		}

		public void SetParent(Transform p, bool worldPositionStays = true)
		{
			Vector3 world = position;
			if (parent == null) Engine.roots.Remove(gameObject); else parent.children.Remove(this);
			parent = p;
			if (p == null) Engine.roots.Add(gameObject); else p.children.Add(this);
			if (worldPositionStays) position = world;
		}

		/// <summary>The child at this path of names, such as "Review/Star1", or null.</summary>
		public Transform FindChild(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
				if ((t = t.children.FirstOrDefault(c => c.name == part)) == null) return null;
			return t;
		}

		public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
	}

	/// <summary>Every object here has one; anchoredPosition is localPosition's x and y.</summary>
	public class RectTransform : Transform
	{
		public Vector2 anchoredPosition
		{
			get => localPosition;
			set => localPosition = new Vector3(value.x, value.y, localPosition.z);
		}
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// This is a plain field here, so switching it runs no OnEnable or OnDisable, as Unity's
		/// enabled property does for scripts.
		/// </summary>
		public bool enabled = true;
	}

	public class Coroutine { }

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		/// <summary>Runs the routine up to its first yield now; the frame loop goes on with it.</summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var r = new Engine.Routine { owner = this, routine = routine };
			if (Engine.Step(r)) Engine.routines.Add(r);
			return new Coroutine();
		}
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60;

		public static Camera main => Engine.All(true).Where(g => g.tag == "MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);

		/// <summary>Forward, right and up of a camera turned by its x (pitch) and y (yaw) angles.</summary>
		void Axes(out Vector3 forward, out Vector3 right, out Vector3 up)
		{
			Vector3 e = transform.eulerAngles * Mathf.Deg2Rad;
			forward = new Vector3(Mathf.Sin(e.y) * Mathf.Cos(e.x), -Mathf.Sin(e.x), Mathf.Cos(e.y) * Mathf.Cos(e.x));
			right = new Vector3(Mathf.Cos(e.y), 0, -Mathf.Sin(e.y));
			up = Vector3.Cross(forward, right);
		}

		float tanHalf => Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2);
		float aspect => (float)Screen.width / Screen.height;

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Axes(out Vector3 f, out Vector3 r, out Vector3 u);
			Vector3 d = p - transform.position;
			float z = Vector3.Dot(d, f);
			return new Vector3(0.5f + Vector3.Dot(d, r) / (z * tanHalf * aspect) / 2, 0.5f + Vector3.Dot(d, u) / (z * tanHalf) / 2, z);
		}

		public Ray ScreenPointToRay(Vector3 s)
		{
			Axes(out Vector3 f, out Vector3 r, out Vector3 u);
			Vector3 d = f + r * ((s.x / Screen.width * 2 - 1) * tanHalf * aspect) + u * ((s.y / Screen.height * 2 - 1) * tanHalf);
			return new Ray(transform.position, d.normalized);
		}

		internal bool Sees(Vector3 p)
		{
			Vector3 v = WorldToViewportPoint(p);
			return v.z > 0 && v.x >= 0 && v.x <= 1 && v.y >= 0 && v.y <= 1;
		}
	}

	public class Renderer : Behaviour
	{
		internal bool visible;

		/// <summary>A text mesh's bounds grow by characterSize for each character of its longest line.</summary>
		public Bounds bounds
		{
			get
			{
				TextMesh tm = GetComponent<TextMesh>();
				int longest = tm == null ? 0 : (tm.text ?? "").Split('\n').Max(l => l.Length);
				return new Bounds { size = new Vector3(longest * (tm?.characterSize ?? 0), 0, 0) };
			}
		}
	}

	public class TextMesh : Component
	{
		public string text = "";
		public float characterSize = 1;
	}

	public class Collider : Component { }

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}

	public static class Physics
	{
		/// <summary>The nearest active box collider the ray meets (slab test, boxes not rotated).</summary>
		public static bool Raycast(Ray ray, out RaycastHit hit)
		{
			hit = new RaycastHit { distance = float.PositiveInfinity };
			foreach (BoxCollider box in Engine.All(true).SelectMany(g => g.GetComponents<BoxCollider>()))
			{
				Vector3 s = box.transform.localScale, c = box.transform.position + box.center;
				float near = 0, far = float.PositiveInfinity;
				for (int i = 0; i < 3 && near <= far; i++)
				{
					float half = box.size[i] * s[i] / 2, o = ray.origin[i] - c[i], d = ray.direction[i];
					if (Math.Abs(d) < 1e-9) { if (Math.Abs(o) > half) near = float.PositiveInfinity; continue; }
					float t1 = (-half - o) / d, t2 = (half - o) / d;
					near = Math.Max(near, Math.Min(t1, t2));
					far = Math.Min(far, Math.Max(t1, t2));
				}
				if (near <= far && near < hit.distance) hit = new RaycastHit { collider = box, distance = near };
			}
			return hit.collider != null;
		}
	}

	public class Canvas : Behaviour { }

	public class Sprite : Object
	{
		public Sprite(string name) { this.name = name; }
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}
}
