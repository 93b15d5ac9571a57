// Stand-in for the Unity engine (namespace UnityEngine): not Unity, a plain .NET replacement with
// only the members the game's scripts call, plus the host's side (Engine) that runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;
using N = System.Numerics;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		internal bool destroyed;

		// A destroyed object counts as null, as in Unity.
		public static implicit operator bool (Object o) => !(o is null) && !o.destroyed;
		public static bool operator == (Object a, Object b) => a ? ReferenceEquals (a, b) : !b;
		public static bool operator != (Object a, Object b) => !(a == b);

		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation)
		{
			// Unlike Unity, only GameObjects can be copied here. Cloned components get no Awake,
			// and each one is a shallow copy whose references still point at the original's
			// objects, whereas Unity repoints them at the clone's own children.
			GameObject copy = ((GameObject)original).Clone ();
			copy.name += "(Clone)";
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			return copy;
		}
		/// <summary>
		/// Removal waits for the end of the frame, as in Unity, but because of the cast, destroying
		/// a component throws here, where Unity would remove just that component.
		/// </summary>
		public static void Destroy (Object obj) => Engine.doomed.Add ((GameObject)obj);
		public static void DontDestroyOnLoad (Object obj) => ((GameObject)obj).kept = true;
		public static T[] FindObjectsOfType<T> () where T : Component =>
			GameObject.Active.SelectMany (o => o.components.OfType<T> ()).ToArray ();
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component> ();
		internal bool kept;
		public string tag = "Untagged";
		public bool activeSelf { get; private set; } = true;
		public bool activeInHierarchy => activeSelf && (!transform.parent || transform.parent.gameObject.activeInHierarchy);
		public Transform transform { get; }
		public GameObject gameObject => this;

		public GameObject (string name)
		{
			this.name = name;
			transform = Add (new RectTransform ());
			Engine.objects.Add (this);
		}
		/// <summary>
		/// Only sets the flag; unlike Unity, no OnEnable or OnDisable is sent.
		/// </summary>
		public void SetActive (bool value) => activeSelf = value;
		public T GetComponent<T> () where T : Component => components.OfType<T> ().FirstOrDefault ();
		public T AddComponent<T> () where T : Component, new ()
		{
			T component = Add (new T ());
			(component as MonoBehaviour)?.Send ("Awake");
			return component;
		}
		T Add<T> (T component) where T : Component
		{
			component.gameObject = this;
			components.Add (component);
			return component;
		}
		internal GameObject Clone ()
		{
			GameObject copy = new GameObject (name) { tag = tag, activeSelf = activeSelf };
			copy.transform.position = transform.position;
			copy.transform.rotation = transform.rotation;
			copy.transform.localScale = transform.localScale;
			foreach (Component component in components.Skip (1)) copy.Add (component.Copy ());
			foreach (Transform child in transform.children) child.gameObject.Clone ().transform.SetParent (copy.transform);
			return copy;
		}

		internal static IEnumerable<GameObject> Active => Engine.objects.Where (o => o.activeInHierarchy);
		public static GameObject Find (string name) => Active.FirstOrDefault (o => o.name == name);
		public static GameObject FindWithTag (string tag) => Active.FirstOrDefault (o => o.tag == tag);
		public static GameObject FindGameObjectWithTag (string tag) => FindWithTag (tag);
		public static GameObject[] FindGameObjectsWithTag (string tag) => Active.Where (o => o.tag == tag).ToArray ();
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public string tag { get => gameObject.tag; set => gameObject.tag = value; }
		public T GetComponent<T> () where T : Component => gameObject.GetComponent<T> ();
		internal virtual Component Copy () => (Component)MemberwiseClone ();
	}

	public class MonoBehaviour : Component
	{
		internal bool started;

		public Coroutine StartCoroutine (IEnumerator routine)
		{
			Coroutine coroutine = new Coroutine { owner = this, routine = routine };
			Engine.routines.Add (coroutine);
			coroutine.Step ();
			return coroutine;
		}
		public void StopCoroutine (Coroutine coroutine) => Engine.routines.Remove (coroutine);
		internal void Send (string message, params object[] args) =>
			GetType ().GetMethod (message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				?.Invoke (this, BindingFlags.DoNotWrapExceptions, null, args, null);
		internal override Component Copy ()
		{
			MonoBehaviour copy = (MonoBehaviour)base.Copy ();
			copy.started = false;
			return copy;
		}
	}

	public class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal int frame;
		internal double resumeAt;

		internal void Step ()
		{
			frame = Engine.frame;
			// Anything yielded other than WaitForSeconds resumes on the next frame; Unity instead
			// waits for a yielded coroutine to finish.
			if (!routine.MoveNext ()) Engine.routines.Remove (this);
			else resumeAt = routine.Current is WaitForSeconds wait ? Engine.clock + wait.seconds : 0;
		}
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	// Every object's transform is a RectTransform. A child keeps its offset from its parent.
	public class Transform : Component
	{
		Vector3 local;
		internal readonly List<Transform> children = new List<Transform> ();
		public Transform parent { get; private set; }
		public Quaternion rotation = Quaternion.identity;
		public Vector3 localScale = new Vector3 (1, 1, 1);
		public Vector3 position
		{
			// World position is the parent's position plus the offset, ignoring the parent's
			// rotation and scale, which Unity applies.
			get => parent ? parent.position + local : local;
			set => local = parent ? value - parent.position : value;
		}
		public void SetParent (Transform newParent)
		{
			Vector3 world = position;
			parent?.children.Remove (this);
			parent = newParent;
			newParent?.children.Add (this);
			position = world;
		}
		public Transform GetChild (int index) => children[index];
		public void LookAt (Vector3 target) => rotation = Quaternion.LookRotation (target - position);
	}

	public class RectTransform : Transform { }

	public struct Vector3
	{
		public float x, y, z;
		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 operator + (Vector3 a, Vector3 b) => new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator - (Vector3 a, Vector3 b) => new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator * (Vector3 a, float f) => new Vector3 (a.x * f, a.y * f, a.z * f);
		public static bool operator == (Vector3 a, Vector3 b) => a.x == b.x && a.y == b.y && a.z == b.z;
		public static bool operator != (Vector3 a, Vector3 b) => !(a == b);
		public static implicit operator N.Vector3 (Vector3 v) => new N.Vector3 (v.x, v.y, v.z);
		public static implicit operator Vector3 (N.Vector3 v) => new Vector3 (v.X, v.Y, v.Z);
		public static float Distance (Vector3 a, Vector3 b) => N.Vector3.Distance (a, b);
		public static Vector3 MoveTowards (Vector3 current, Vector3 target, float maxDistanceDelta)
		{
			N.Vector3 from = current, gap = (N.Vector3)target - from;
			float distance = gap.Length ();
			return distance <= maxDistanceDelta ? target : from + gap / distance * maxDistanceDelta;
		}
		public override string ToString () => string.Format (CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
	}

	public struct Quaternion
	{
		const float Degrees = 180f / MathF.PI;
		public float x, y, z, w;
		Quaternion (N.Quaternion q) { x = q.X; y = q.Y; z = q.Z; w = q.W; }
		N.Quaternion Numerics => new N.Quaternion (x, y, z, w);

		public static Quaternion identity => new Quaternion (N.Quaternion.Identity);
		public static Quaternion Euler (float x, float y, float z) =>
			new Quaternion (N.Quaternion.CreateFromYawPitchRoll (y / Degrees, x / Degrees, z / Degrees));
		public static Quaternion Euler (Vector3 euler) => Euler (euler.x, euler.y, euler.z);
		public Vector3 eulerAngles => new Vector3 (
			Angle (MathF.Asin (Math.Clamp (2 * (w * x - y * z), -1, 1))),
			Angle (MathF.Atan2 (2 * (w * y + x * z), 1 - 2 * (x * x + y * y))),
			Angle (MathF.Atan2 (2 * (w * z + x * y), 1 - 2 * (x * x + z * z))));
		static float Angle (float radians) => (radians * Degrees + 360) % 360;
		public static Quaternion Lerp (Quaternion a, Quaternion b, float t) =>
			new Quaternion (N.Quaternion.Lerp (a.Numerics, b.Numerics, Math.Clamp (t, 0, 1)));
		public static Quaternion LookRotation (Vector3 forward)
		{
			float length = ((N.Vector3)forward).Length ();
			return length == 0 ? identity : Euler (-MathF.Asin (forward.y / length) * Degrees, MathF.Atan2 (forward.x, forward.z) * Degrees, 0);
		}
	}

	public static class Mathf
	{
		public static float Lerp (float a, float b, float t) => a + (b - a) * Math.Clamp (t, 0, 1);
	}

	public static class Random
	{
		static System.Random generator = new System.Random ();
		public static void InitState (int seed) => generator = new System.Random (seed);
		public static int Range (int min, int max) => generator.Next (min, max);
	}

	public static class Time
	{
		public static float deltaTime;
		public static float timeScale = 1;
	}

	// Kept in playerprefs.txt in the working folder, one key=value a line, so they outlast a run.
	public static class PlayerPrefs
	{
		const string Store = "playerprefs.txt";
		static Dictionary<string, string> prefs;
		static Dictionary<string, string> Prefs => prefs ??= Pairs.Read (Store);

		public static int GetInt (string key) => Prefs.TryGetValue (key, out string value) ? int.Parse (value, CultureInfo.InvariantCulture) : 0;
		public static void SetInt (string key, int value) => SetString (key, value.ToString (CultureInfo.InvariantCulture));
		public static string GetString (string key) => Prefs.GetValueOrDefault (key, "");
		public static void SetString (string key, string value) { Prefs[key] = value; Write (); }
		public static void DeleteAll () { Prefs.Clear (); Write (); }
		static void Write () => Pairs.Write (Store, Prefs);
	}

	// A text file of one key=value a line, as PlayerPrefs and the ES2 replacement keep them.
	internal static class Pairs
	{
		internal static Dictionary<string, string> Read (string file) => File.Exists (file)
			? File.ReadAllLines (file).Select (line => line.Split ('=', 2)).ToDictionary (pair => pair[0], pair => pair[1])
			: new Dictionary<string, string> ();
		internal static void Write (string file, Dictionary<string, string> pairs) =>
			File.WriteAllLines (file, pairs.Select (pair => pair.Key + "=" + pair.Value));
	}

	public static class Input
	{
		internal static bool buttonDown;
		public static Vector3 mousePosition;
		public static bool GetMouseButtonDown (int button) => button == 0 && buttonDown;
	}

	// A plain top-down camera, one pixel a unit.
	public class Camera : Component
	{
		public static Camera main => GameObject.FindWithTag ("MainCamera")?.GetComponent<Camera> ();
		public Ray ScreenPointToRay (Vector3 point) =>
			new Ray (new Vector3 (transform.position.x + point.x, transform.position.y, transform.position.z + point.y), new Vector3 (0, -1, 0));
		public Vector3 WorldToScreenPoint (Vector3 world) =>
			new Vector3 (world.x - transform.position.x, world.z - transform.position.z, transform.position.y - world.y);
	}

	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray (Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
	}

	public struct RaycastHit
	{
		public Transform transform;
	}

	// Every collider is a sphere trigger round its object's position.
	public class Collider : Component
	{
		public float radius = 0.5f;
	}

	public static class Physics
	{
		public static bool Raycast (Ray ray, out RaycastHit hit)
		{
			hit = new RaycastHit ();
			float nearest = float.MaxValue;
			foreach (Collider collider in Object.FindObjectsOfType<Collider> ())
			{
				N.Vector3 toCentre = collider.transform.position - ray.origin;
				float along = N.Vector3.Dot (toCentre, N.Vector3.Normalize (ray.direction));
				float inside = collider.radius * collider.radius - (toCentre.LengthSquared () - along * along);
				if (inside < 0 || along + MathF.Sqrt (inside) < 0 || along - MathF.Sqrt (inside) >= nearest) continue;
				nearest = along - MathF.Sqrt (inside);
				hit.transform = collider.transform;
			}
			return hit.transform;
		}
	}

	public class AudioClip : Object { }

	public class AudioSource : Component
	{
		public float volume = 1;
		/// <summary>
		/// Plays nothing, unlike Unity, which plays the clip.
		/// </summary>
		public void PlayOneShot (AudioClip clip) { }
	}

	public class CanvasGroup : Component
	{
		public float alpha = 1;
		public bool interactable = true;
	}

	public static class Application
	{
		/// <summary>
		/// Prints the address instead of opening it, as Unity would.
		/// </summary>
		public static void OpenURL (string url) => Console.WriteLine ("OpenURL " + url);
		public static void Quit ()
		{
			// Only sends OnApplicationQuit; unlike a Unity player, the process keeps running.
			foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour> ()) behaviour.Send ("OnApplicationQuit");
		}
	}

	// The host's side, not Unity API: the example and the tests run the frames through it.
	public static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject> ();
		internal static readonly List<GameObject> doomed = new List<GameObject> ();
		internal static readonly List<Coroutine> routines = new List<Coroutine> ();
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)> ();
		static Vector3? click;
		internal static int frame;
		internal static double clock;

		public static void Click (Vector3 screenPoint) => click = screenPoint;

		public static void Frame (float seconds)
		{
			frame++;
			Time.deltaTime = seconds * Time.timeScale;
			clock += Time.deltaTime;
			Input.buttonDown = click.HasValue;
			Input.mousePosition = click ?? Input.mousePosition;
			click = null;

			foreach (MonoBehaviour behaviour in Behaviours (objects).Where (b => !b.started))
			{
				behaviour.started = true;
				behaviour.Send ("Start");
			}
			PhysicsStep ();
			foreach (MonoBehaviour behaviour in Behaviours (objects).Where (b => b.started)) behaviour.Send ("Update");
			foreach (Coroutine coroutine in routines.ToList ())
			{
				if (!routines.Contains (coroutine) || coroutine.frame == frame || clock < coroutine.resumeAt) continue;
				if (coroutine.owner && coroutine.owner.gameObject.activeInHierarchy) coroutine.Step ();
				else routines.Remove (coroutine);
			}
			foreach (GameObject obj in doomed.ToList ()) Remove (obj);
			doomed.Clear ();
		}

		public static void Reset ()
		{
			foreach (GameObject obj in objects.ToList ()) Remove (obj);
			doomed.Clear ();
			routines.Clear ();
			touching.Clear ();
			click = null;
			Time.timeScale = 1;
			SceneManager.sceneLoaded = null;
		}

		// Destroys at once every object whose root is not kept by DontDestroyOnLoad.
		internal static void Unload ()
		{
			foreach (GameObject obj in objects.ToList ())
			{
				Transform root = obj.transform;
				while (root.parent) root = root.parent;
				if (!root.gameObject.kept && !obj.destroyed) Remove (obj);
			}
		}

		// A snapshot of the behaviours, each checked again when its turn comes.
		static IEnumerable<MonoBehaviour> Behaviours (IEnumerable<GameObject> from) =>
			from.SelectMany (o => o.components.OfType<MonoBehaviour> ()).ToList ().Where (b => b && b.gameObject.activeInHierarchy);

		static void PhysicsStep ()
		{
			List<Collider> colliders = Object.FindObjectsOfType<Collider> ().ToList ();
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)> ();
			for (int i = 0; i < colliders.Count; i++)
				for (int j = i + 1; j < colliders.Count; j++)
					if (Vector3.Distance (colliders[i].transform.position, colliders[j].transform.position) <= colliders[i].radius + colliders[j].radius)
						now.Add ((colliders[i], colliders[j]));
			foreach ((Collider, Collider) pair in now) Touch (pair, touching.Contains (pair) ? "OnTriggerStay" : "OnTriggerEnter");
			foreach ((Collider, Collider) pair in touching.Where (pair => !now.Contains (pair))) Touch (pair, "OnTriggerExit");
			touching = now;
		}

		static void Touch ((Collider a, Collider b) pair, string message)
		{
			foreach (MonoBehaviour behaviour in Behaviours (new[] { pair.a.gameObject }).Where (b => b.started)) behaviour.Send (message, pair.b);
			foreach (MonoBehaviour behaviour in Behaviours (new[] { pair.b.gameObject }).Where (b => b.started)) behaviour.Send (message, pair.a);
		}

		static void Remove (GameObject obj)
		{
			foreach (Transform child in obj.transform.children.ToList ()) Remove (child.gameObject);
			obj.transform.parent?.children.Remove (obj.transform);
			obj.destroyed = true;
			foreach (Component component in obj.components) component.destroyed = true;
			objects.Remove (obj);
		}
	}
}
