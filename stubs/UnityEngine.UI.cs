// Stand-in for Unity's UI, events and scene modules (UnityEngine.UI, UnityEngine.Events,
// UnityEngine.SceneManagement), and the empty EventSystems and Purchasing namespaces that
// UIScript imports and never uses. Not Unity: only the members the scripts and the host call.
using System;

namespace UnityEngine.UI
{
	public class Text : Component
	{
		public string text = "";
	}

	public class Slider : Component
	{
		public float value;
	}

	public class Button : Component
	{
		public Events.UnityEvent onClick = new Events.UnityEvent ();
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction ();

	public class UnityEvent
	{
		UnityAction listeners;
		public void AddListener (UnityAction call) => listeners += call;
		public void Invoke () => listeners?.Invoke ();
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name;
	}

	public static class SceneManager
	{
		static Scene active;

		// The host's side: the example builds a scene here when it loads.
		public static Action<Scene> sceneLoaded;

		public static Scene GetActiveScene () => active;
		public static void LoadScene (string name)
		{
			Engine.Unload ();
			active = new Scene { name = name };
			sceneLoaded?.Invoke (active);
		}
	}
}

namespace UnityEngine.EventSystems { }

namespace UnityEngine.Purchasing { }
