// Stand-in for the Unity engine: the frame loop that the player drives, and the engine's services
// (time, screen, touches, console, preferences, the browser, JSON, views and web requests).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>The engine's own loop: the player loads scenes and runs frames through it.</summary>
	public static class Engine
	{
		internal class Routine { public MonoBehaviour owner; public IEnumerator routine; public float until; public int frame; }

		internal static readonly List<GameObject> roots = new List<GameObject>();
		internal static readonly List<Routine> routines = new List<Routine>();
		internal static readonly Dictionary<GameObject, float> destroying = new Dictionary<GameObject, float>();
		internal static string pendingScene;
		static int frame;

		/// <summary>The scenes by name, each built by the player as the engine would load it.</summary>
		public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		/// <summary>Called once a frame after the scripts, with the frame's time: the tween library's update.</summary>
		public static Action<float> lateUpdate = delegate { };
		public static Action reset = delegate { };

		/// <summary>Every object in the scene, parents before children.</summary>
		public static IEnumerable<GameObject> All(bool activeOnly)
		{
			var stack = new Stack<GameObject>(roots.AsEnumerable().Reverse());
			while (stack.Count > 0)
			{
				GameObject g = stack.Pop();
				if (activeOnly && !g.activeSelf) continue;
				yield return g;
				foreach (Transform c in g.transform.children.AsEnumerable().Reverse()) stack.Push(c.gameObject);
			}
		}

		/// <summary>Empties the scene, the preferences and the clock, as a fresh start of the program.</summary>
		public static void Reset()
		{
			roots.Clear(); routines.Clear(); destroying.Clear(); PlayerPrefs.prefs.Clear();
			Time.time = 0; Input.touches = new Touch[0]; pendingScene = null;
			reset();
		}

		/// <summary>Prints an exception as the engine's console does; the loop goes on.</summary>
		internal static void Safely(Action action)
		{
			try { action(); }
			catch (Exception e)
			{
				while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
				Console.WriteLine(e.GetType().Name + ": " + e.Message);
			}
		}

		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static void Call(MonoBehaviour b, string name)
		{
			if (!methods.TryGetValue((b.GetType(), name), out MethodInfo m))
				methods[(b.GetType(), name)] = m = b.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (m != null) Safely(() => m.Invoke(b, null));
		}

		/// <summary>Moves a coroutine to its next yield; false once it has ended or thrown.</summary>
		internal static bool Step(Routine r)
		{
			bool more = false;
			Safely(() => more = r.routine.MoveNext());
			r.frame = frame;
			r.until = more && r.routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0;
			return more;
		}

		public static void Frame(float deltaTime)
		{
			frame++;
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			var scripts = All(true).SelectMany(g => g.GetComponents<MonoBehaviour>()).Where(b => b.enabled).ToList();
			foreach (var b in scripts.Where(b => !b.started)) { b.started = true; Call(b, "Start"); }
			foreach (var b in scripts) Call(b, "Update");
			foreach (Routine r in routines.ToList())
			{
				if (r.owner.gameObject.destroyed || !r.owner.gameObject.activeInHierarchy) routines.Remove(r);
				else if (r.frame != frame && Time.time >= r.until && !Step(r)) routines.Remove(r);
			}
			lateUpdate(deltaTime);
			Camera camera = Camera.main;
			foreach (GameObject g in All(false).ToList())
			{
				Renderer renderer = g.GetComponent<Renderer>();
				if (renderer == null) continue;
				bool visible = camera != null && g.activeInHierarchy && renderer.enabled && camera.Sees(g.transform.position);
				if (visible != renderer.visible) { renderer.visible = visible; g.SendMessage(visible ? "OnBecameVisible" : "OnBecameInvisible"); }
			}
			foreach (var d in destroying.Where(d => d.Value <= Time.time).ToList()) { destroying.Remove(d.Key); Remove(d.Key); }
			if (pendingScene != null)
			{
				string scene = pendingScene;
				pendingScene = null;
				roots.ToList().ForEach(Remove);
				scenes[scene]();
			}
		}

		static void Remove(GameObject g)
		{
			MarkDestroyed(g);
			if (g.transform.parent == null) roots.Remove(g); else g.transform.parent.children.Remove(g.transform);
		}

		static void MarkDestroyed(GameObject g)
		{
			g.destroyed = true;
			foreach (Transform c in g.transform.children) MarkDestroyed(c.gameObject);
		}

		/// <summary>
		/// A listener for a view's "Component.Method": the first such component on the object or
		/// above it, called with the event's value where the method takes one.
		/// </summary>
		internal static Action<object> Listener(GameObject go, string target)
		{
			string[] parts = target.Split('.');
			return value =>
			{
				for (Transform t = go.transform; t != null; t = t.parent)
				{
					Component c = t.gameObject.components.FirstOrDefault(x => x.GetType().Name == parts[0]);
					if (c == null) continue;
					MethodInfo m = c.GetType().GetMethod(parts[1]);
					m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { value });
					return;
				}
			};
		}
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
	}

	public static class Screen
	{
		public static int width = 750, height = 1334;
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		public static Touch[] touches = new Touch[0];
		public static int touchCount => touches.Length;
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
		public static void LogError(object message) => Console.WriteLine("Error: " + message);
	}

	public static class PlayerPrefs
	{
		internal static readonly Dictionary<string, string> prefs = new Dictionary<string, string>();
		public static string GetString(string key, string defaultValue) => prefs.TryGetValue(key, out string v) ? v : defaultValue;
		public static void SetString(string key, string value) => prefs[key] = value;
	}

	public static class Application
	{
		/// <summary>The device's browser: the address is printed.</summary>
		public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
	}

	public static class JsonUtility
	{
		static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
		public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
	}

	public class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	/// <summary>Views read from Resources/NAME.json beside the program; Instantiate builds their tree.</summary>
	public static class Resources
	{
		internal class Prefab : Object { public JsonElement node; }

		static readonly Dictionary<string, Prefab> loaded = new Dictionary<string, Prefab>();
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

		/// <summary>Each view is read once; later loads give the same prefab.</summary>
		public static Object Load(string name)
		{
			if (loaded.TryGetValue(name, out Prefab prefab)) return prefab;
			string path = Path.Combine(AppContext.BaseDirectory, "Resources", name + ".json");
			if (!File.Exists(path)) return null;
			return loaded[name] = new Prefab { name = name, node = JsonDocument.Parse(File.ReadAllText(path)).RootElement };
		}

		/// <summary>
		/// A node has a name, a tag, children, and its components by type name, each with its
		/// members: a string, number or bool; a sprite's name; the path of an object under the
		/// root (a component: that object's of the member's type); or "Component.Method" for an event.
		/// </summary>
		internal static GameObject Build(Prefab prefab)
		{
			var members = new List<(Component, JsonProperty)>();
			GameObject root = Node(prefab.node, members);
			foreach (var (c, p) in members) Assign(c, p, root);
			return root;
		}

		static GameObject Node(JsonElement node, List<(Component, JsonProperty)> members)
		{
			var go = new GameObject(node.GetProperty("name").GetString());
			foreach (JsonProperty p in node.EnumerateObject())
			{
				if (p.Name == "tag") go.tag = p.Value.GetString();
				else if (p.Name == "children")
					foreach (JsonElement child in p.Value.EnumerateArray()) Node(child, members).transform.SetParent(go.transform, false);
				else if (p.Name != "name")
				{
					if (!types.TryGetValue(p.Name, out Type type))
						types[p.Name] = type = AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetName().Name is "UnityEngine" or "Assembly-CSharp").Select(a => a.GetTypes().FirstOrDefault(t => t.Name == p.Name)).First(t => t != null);
					Component c = go.components.FirstOrDefault(x => x.GetType() == type) ?? go.AddComponent(type);
					members.AddRange(p.Value.EnumerateObject().Select(m => (c, m)));
				}
			}
			return go;
		}

		static void Assign(Component c, JsonProperty p, GameObject root)
		{
			FieldInfo field = c.GetType().GetField(p.Name);
			Type type = field.FieldType;
			JsonElement v = p.Value;
			object value = field.GetValue(c);
			if (value is Events.UnityEventBase e) { e.Add(Engine.Listener(c.gameObject, v.GetString())); return; }
			if (type == typeof(string)) value = v.GetString();
			else if (type == typeof(Sprite)) value = new Sprite(v.GetString());
			else if (typeof(Object).IsAssignableFrom(type))
			{
				GameObject target = v.GetString() == "" ? root : root.transform.FindChild(v.GetString()).gameObject;
				value = type == typeof(GameObject) ? target : target.components.FirstOrDefault(type.IsInstanceOfType);
			}
			else value = v.Deserialize(type);
			field.SetValue(c, value);
		}
	}

	public class WWWForm
	{
		internal readonly Dictionary<string, string> fields = new Dictionary<string, string>();
		public void AddField(string fieldName, string value) => fields[fieldName] = value;
	}

	/// <summary>
	/// A real HTTP GET, or a POST of the form's fields, made in the constructor. The setting
	/// http_proxy, where given, is the proxy that every request goes through.
	/// </summary>
	public class WWW
	{
		public string error, text;
		byte[] bytes = new byte[0];

		public WWW(string url, WWWForm form = null)
		{
			string proxy = Environment.GetEnvironmentVariable("http_proxy");
			var handler = new HttpClientHandler { UseProxy = proxy != null, Proxy = proxy == null ? null : new WebProxy(proxy) };
			using (var client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(10) })
			{
				try
				{
					HttpResponseMessage r = form == null ? client.GetAsync(url).Result : client.PostAsync(url, new FormUrlEncodedContent(form.fields)).Result;
					bytes = r.Content.ReadAsByteArrayAsync().Result;
					text = Encoding.UTF8.GetString(bytes);
					if (!r.IsSuccessStatusCode) error = (int)r.StatusCode + " " + r.ReasonPhrase;
				}
				catch (Exception e) { error = e.GetBaseException().Message; }
			}
		}

		/// <summary>The PNG received: its width and height are read from its header.</summary>
		public Texture2D textureNonReadable => bytes.Length < 24 ? new Texture2D(0, 0)
			: new Texture2D(bytes[16] << 24 | bytes[17] << 16 | bytes[18] << 8 | bytes[19], bytes[20] << 24 | bytes[21] << 16 | bytes[22] << 8 | bytes[23]);
	}
}
