// Stand-in for the Unity engine's UI: namespaces UnityEngine.UI, UnityEngine.Events,
// UnityEngine.EventSystems and UnityEngine.SceneManagement, with the members src/ and the player use.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public abstract class UnityEventBase
	{
		readonly List<Action<object>> calls = new List<Action<object>>();
		internal void Add(Action<object> call) => calls.Add(call);
		/// <summary>Calls each listener; what one throws is printed, as the engine's console does.</summary>
		protected void Send(object value) { foreach (var c in calls.ToArray()) Engine.Safely(() => c(value)); }
	}

	public class UnityEvent : UnityEventBase
	{
		public void AddListener(Action call) => Add(_ => call());
		public void Invoke() => Send(null);
	}

	public class UnityEvent<T> : UnityEventBase
	{
		public void Invoke(T value) => Send(value);
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public class Text : Behaviour
	{
		public string text = "";
		public Color color = Color.white;
	}

	public class Image : Behaviour
	{
		public Sprite sprite;
	}

	public class RawImage : Behaviour
	{
		public Texture texture;
	}

	public class LayoutElement : Behaviour
	{
		public float preferredWidth, preferredHeight;
	}

	public class CanvasScaler : Behaviour
	{
		public float scaleFactor = 1;
	}

	/// <summary>A disabled button, or one on an inactive object, does not answer a press.</summary>
	public class Button : Behaviour
	{
		public UnityEvent onClick = new UnityEvent();
		public Image image => GetComponent<Image>();
		public void Press() { if (enabled && gameObject.activeInHierarchy) onClick.Invoke(); }
	}

	public class Toggle : Behaviour
	{
		bool on;
		public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
		public bool isOn
		{
			get => on;
			set { if (on != value) { on = value; onValueChanged.Invoke(value); } }
		}
	}

	public class InputField : Behaviour
	{
		string value = "";
		public UnityEvent<string> onValueChanged = new UnityEvent<string>();
		public string text
		{
			get => value;
			set { if (this.value != value) { this.value = value; onValueChanged.Invoke(value); } }
		}
	}
}

namespace UnityEngine.EventSystems
{
	public class EventSystem : Behaviour
	{
		public static EventSystem current { get; private set; }
		public EventSystem() { current = this; }

		/// <summary>The player presses UI objects by name, never through a touch, so no touch is over one.</summary>
		public bool IsPointerOverGameObject(int pointerId) => false;
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		/// <summary>At the end of the frame the scene's objects go and the named scene is built.</summary>
		public static void LoadScene(string sceneName) => Engine.pendingScene = sceneName;
	}
}
