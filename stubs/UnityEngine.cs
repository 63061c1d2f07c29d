// Plain stand-in of the Unity engine (UnityEngine): objects, components, the frame loop, Invoke
// timers, coroutines and the small types the game calls. No renderer, no editor.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Runs the stand-in for example/: scenes built by name, frames of 1/60 s, taps, output lines.
	/// </summary>
	public static class Engine
	{
		public static readonly List<string> Log = new List<string> ();
		public static readonly Dictionary<string, int> Prefs = new Dictionary<string, int> ();
		internal static readonly List<GameObject> objects = new List<GameObject> ();
		internal static readonly List<Component> fresh = new List<Component> ();
		internal static readonly List<(MonoBehaviour owner, string method, float at)> timers = new List<(MonoBehaviour, string, float)> ();
		internal static readonly List<Routine> routines = new List<Routine> ();
		internal static readonly List<string> scenes = new List<string> ();
		static readonly Dictionary<string, Action> builders = new Dictionary<string, Action> ();
		internal static string scene;
		internal static int frame;
		internal static bool tap;

		/// <summary>The objects of the loaded scene.</summary>
		public static IEnumerable<GameObject> Objects => objects.Where (o => o != null);

		public static void Register (string name, Action build)
		{
			if (!scenes.Contains (name))
				scenes.Add (name);
			builders[name] = build;
		}

		/// <summary>A new run: time 0, no PlayerPrefs, no output, the fixed random seed, no scene.</summary>
		public static void Reset ()
		{
			Clear ();
			frame = 0;
			Log.Clear ();
			Prefs.Clear ();
			Random.rng = new System.Random (1);
		}

		static void Clear ()
		{
			foreach (var o in objects)
				o.Kill ();
			objects.Clear ();
			fresh.Clear ();
			timers.Clear ();
			routines.Clear ();
			Physics.touching.Clear ();
			DG.Tweening.Tween.all.Clear ();
		}

		/// <summary>
		/// This loads at once, unlike Unity, whose LoadScene finishes on the next frame; every
		/// object, timer, coroutine and tween is cleared first.
		/// </summary>
		internal static void Load (string name)
		{
			Clear ();
			scene = name;
			Say ("scene " + name);
			// A name with no builder leaves an empty scene here, while Unity refuses a scene
			// missing from the build and keeps the current one.
			if (builders.TryGetValue (name, out var build))
				build ();
		}

		/// <summary>Keeps a prefab out of the scene: it neither updates nor collides.</summary>
		public static void KeepOut (GameObject prefab)
		{
			objects.Remove (prefab);
			fresh.RemoveAll (c => c.gameObject == prefab);
			foreach (Transform child in prefab.transform)
				KeepOut (child.gameObject);
		}

		/// <summary>Sets a field by name, private ones too, as the scene loader does.</summary>
		public static void Set (object target, string field, object value)
		{
			target.GetType ().GetField (field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue (target, value);
		}

		public static void Say (string line)
		{
			line = $"{Time.time,6:0.00} {line}";
			Log.Add (line);
			Console.WriteLine (line);
		}

		/// <summary>One frame: Awake and Start of new components, Update, tweens, physics, timers, coroutines.</summary>
		public static void Frame (bool tapped = false)
		{
			frame++;
			tap = tapped;
			var ready = fresh.Where (c => c != null && c.gameObject.activeInHierarchy).ToList ();
			fresh.RemoveAll (c => c == null || ready.Contains (c));
			// Awake runs at the start of the next frame, together with Start, unlike Unity, which
			// calls Awake as soon as the component is added or its object is activated.
			ready.ForEach (c => Send (c, "Awake"));
			ready.ForEach (c => Send (c, "Start"));
			foreach (var o in objects.ToList ())
				foreach (var b in o.components.OfType<MonoBehaviour> ().ToList ())
					if (o.activeInHierarchy && b.enabled && !fresh.Contains (b))
						Send (b, "Update");
			DG.Tweening.Tween.Step (false);
			Physics.Step ();
			foreach (var t in timers.ToList ().Where (t => Time.time >= t.at - 0.0001f))
			{
				timers.Remove (t);
				Send (t.owner, t.method);
			}
			foreach (var r in routines.ToList ().Where (r => routines.Contains (r) && Time.time >= r.wake - 0.0001f))
				r.Next ();
			tap = false;
			objects.RemoveAll (o => o == null);
		}

		/// <summary>Calls a message such as Update or OnTriggerEnter by name, private ones too.</summary>
		internal static void Send (Component c, string name, object arg = null)
		{
			var m = c == null ? null : c.GetType ().GetMethod (name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			try
			{
				m?.Invoke (c, m.GetParameters ().Length == 0 ? null : new[] { arg });
			}
			catch (TargetInvocationException e)
			{
				Say ("exception " + e.InnerException.GetType ().Name + ": " + e.InnerException.Message);
			}
		}

		internal static void SendAll (GameObject o, string name, object arg)
		{
			foreach (var b in o.components.OfType<MonoBehaviour> ().ToList ())
				Send (b, name, arg);
		}
	}

	/// <summary>A running coroutine and the game time it waits for.</summary>
	internal class Routine
	{
		public MonoBehaviour owner;
		public IEnumerator body;
		public float wake;

		public void Next ()
		{
			if (owner == null || !body.MoveNext ())
			{
				Engine.routines.Remove (this);
				return;
			}
			wake = Time.time + (body.Current is WaitForSeconds w ? w.seconds : 0.001f);
		}
	}

	public class Object
	{
		public string name;
		internal bool dead;

		static bool Gone (Object o)
		{
			return ReferenceEquals (o, null) || o.dead;
		}

		/// <summary>A destroyed object equals null, as in Unity.</summary>
		public static bool operator == (Object a, Object b)
		{
			return Gone (a) ? Gone (b) : ReferenceEquals (a, b);
		}

		public static bool operator != (Object a, Object b)
		{
			return !(a == b);
		}

		/// <summary>
		/// Destruction happens at once and only for whole objects; Unity waits until the end of the
		/// frame and also removes a component passed to it.
		/// </summary>
		public static void Destroy (Object o)
		{
			(o as GameObject)?.Kill ();
		}

		public static GameObject Instantiate (GameObject original, Vector3 position, Quaternion rotation, Transform parent = null)
		{
			// Components are shallow copies, so a field pointing into the original still points
			// there, whereas Unity points it at the matching part of the copy.
			var copy = original.Clone (parent);
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			return copy;
		}
	}

	public class GameObject : Object
	{
		public string tag = "Untagged";
		public bool activeSelf { get; private set; } = true;
		public readonly Transform transform;
		internal readonly List<Component> components = new List<Component> ();

		public GameObject (string name)
		{
			this.name = name;
			transform = Add (new Transform ());
			Engine.objects.Add (this);
		}

		public bool activeInHierarchy => !dead && activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		/// <summary>Hiding an object stops its coroutines and those of its children.</summary>
		public void SetActive (bool value)
		{
			activeSelf = value;
			Engine.routines.RemoveAll (r => !r.owner.gameObject.activeInHierarchy);
		}

		public bool CompareTag (string t) => tag == t;

		public T GetComponent<T> () => components.OfType<T> ().FirstOrDefault ();

		public T[] GetComponents<T> () => components.OfType<T> ().ToArray ();

		public T AddComponent<T> () where T : Component, new() => Add (new T ());

		T Add<T> (T c) where T : Component
		{
			c.gameObject = this;
			components.Add (c);
			Engine.fresh.Add (c);
			return c;
		}

		public static GameObject Find (string name) => Engine.Objects.FirstOrDefault (o => o.name == name && o.activeInHierarchy);

		internal void Kill ()
		{
			dead = true;
			components.ForEach (c => c.dead = true);
			foreach (Transform child in transform)
				child.gameObject.Kill ();
		}

		internal GameObject Clone (Transform parent)
		{
			var copy = new GameObject (name) { tag = tag, activeSelf = activeSelf };
			copy.transform.SetParent (parent);
			copy.transform.localPosition = transform.localPosition;
			copy.transform.localRotation = transform.localRotation;
			copy.transform.localScale = transform.localScale;
			foreach (var c in components.Where (c => !(c is Transform)))
				copy.Add (c.Copy ());
			foreach (Transform child in transform)
				child.gameObject.Clone (copy.transform);
			return copy;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public string tag => gameObject.tag;

		public bool CompareTag (string t) => gameObject.CompareTag (t);

		public T GetComponent<T> () => gameObject.GetComponent<T> ();

		internal Component Copy () => (Component) MemberwiseClone ();
	}

	public class Transform : Component, IEnumerable
	{
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = new Vector3 (1, 1, 1);
		readonly List<Transform> children = new List<Transform> ();

		public Transform parent { get; private set; }

		public void SetParent (Transform p)
		{
			parent?.children.Remove (this);
			parent = p;
			p?.children.Add (this);
		}

		public Vector3 position
		{
			// Parent scale is ignored, unlike Unity's world position, which includes it.
			get { return parent == null ? localPosition : parent.position + parent.rotation * localPosition; }
			set { localPosition = parent == null ? value : Quaternion.Inverse (parent.rotation) * (value - parent.position); }
		}

		public Quaternion rotation
		{
			get { return parent == null ? localRotation : parent.rotation * localRotation; }
			set { localRotation = parent == null ? value : Quaternion.Inverse (parent.rotation) * value; }
		}

		public Transform GetChild (int index) => children[index];

		/// <summary>Turns about an axis in local space.</summary>
		public void Rotate (Vector3 axis, float angle)
		{
			localRotation = localRotation * Quaternion.AngleAxis (angle, axis);
		}

		public IEnumerator GetEnumerator () => children.Where (c => c != null).ToList ().GetEnumerator ();
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		/// <summary>Runs the coroutine to its first yield at once.</summary>
		public void StartCoroutine (IEnumerator body)
		{
			var r = new Routine { owner = this, body = body };
			Engine.routines.Add (r);
			r.Next ();
		}

		public void StopAllCoroutines ()
		{
			Engine.routines.RemoveAll (r => r.owner == this);
		}

		/// <summary>Calls the method by name after a delay, on a hidden object too.</summary>
		public void Invoke (string method, float delay)
		{
			Engine.timers.Add ((this, method, Time.time + delay));
		}

		public static void print (object message)
		{
			Debug.Log (message);
		}
	}

	public class WaitForSeconds
	{
		internal readonly float seconds;

		public WaitForSeconds (float seconds)
		{
			this.seconds = seconds;
		}
	}

	/// <summary>The stand-in has no time scale, so real time is game time.</summary>
	public class WaitForSecondsRealtime : WaitForSeconds
	{
		public WaitForSecondsRealtime (float seconds) : base (seconds)
		{
		}
	}

	public class SerializeField : Attribute
	{
	}

	public class HideInInspector : Attribute
	{
	}

	public class Camera : Behaviour
	{
		public Color backgroundColor;

		public static Camera main => Engine.Objects.Where (o => o.activeInHierarchy && o.CompareTag ("MainCamera")).Select (o => o.GetComponent<Camera> ()).FirstOrDefault ();
	}

	public class Material
	{
		public Color color;
	}

	public class MeshRenderer : Component
	{
		public bool enabled = true;
	}

	public class AudioSource : Behaviour
	{
		public bool mute;

		public void Play ()
		{
			if (!mute)
				Engine.Say ("sound " + gameObject.name);
		}
	}

	public static class Time
	{
		public static float fixedDeltaTime, maximumDeltaTime;
		/// <summary>
		/// Time advances exactly 1/60 s per frame, not by wall-clock time as in Unity.
		/// </summary>
		public static float time => Engine.frame / 60f;
		public static float deltaTime => 1 / 60f;
	}

	public static class Application
	{
		public static int targetFrameRate;
		/// <summary>
		/// The index follows registration order, not a build index as in Unity.
		/// </summary>
		public static int loadedLevel => Engine.scenes.IndexOf (Engine.scene);

		/// <summary>
		/// Prints the address instead of opening it.
		/// </summary>
		public static void OpenURL (string url) => Engine.Say ("url " + url);

		public static void LoadLevel (string name) => Engine.Load (name);

		public static void LoadLevel (int index) => Engine.Load (Engine.scenes[index]);
	}

	/// <summary>In memory for the run.</summary>
	public static class PlayerPrefs
	{
		public static int GetInt (string key, int defaultValue = 0) => Engine.Prefs.TryGetValue (key, out var v) ? v : defaultValue;

		public static void SetInt (string key, int value) => Engine.Prefs[key] = value;

		/// <summary>
		/// Writes nothing, while Unity saves the prefs to disk here.
		/// </summary>
		public static void Save ()
		{
		}
	}

	public static class Debug
	{
		public static void Log (object message) => Engine.Say ("log " + message);

		public static void LogWarning (object message) => Engine.Say ("warning " + message);
	}

	public static class Input
	{
		public static bool GetMouseButtonDown (int button) => button == 0 && Engine.tap;
	}

	/// <summary>A fixed seed, so a run repeats.</summary>
	public static class Random
	{
		internal static System.Random rng = new System.Random (1);

		public static int Range (int min, int max) => rng.Next (min, max);
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3 (float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero => new Vector3 (0, 0, 0);
		public static Vector3 up => new Vector3 (0, 1, 0);
		public float this[int i] => i == 0 ? x : i == 1 ? y : z;

		public static Vector3 operator + (Vector3 a, Vector3 b) => new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator - (Vector3 a, Vector3 b) => a + b * -1;
		public static Vector3 operator - (Vector3 a) => a * -1;
		public static Vector3 operator * (Vector3 a, float k) => new Vector3 (a.x * k, a.y * k, a.z * k);

		public static Vector3 Lerp (Vector3 a, Vector3 b, float t) => a + (b - a) * Math.Clamp (t, 0, 1);

		public override string ToString () => $"({x:0.00}, {y:0.00}, {z:0.00})";
	}

	public struct Quaternion
	{
		public float x, y, z, w;

		public Quaternion (float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity => new Quaternion (0, 0, 0, 1);

		/// <summary>Degrees about a unit axis.</summary>
		public static Quaternion AngleAxis (float angle, Vector3 axis)
		{
			float half = angle * MathF.PI / 360, s = MathF.Sin (half);
			return new Quaternion (axis.x * s, axis.y * s, axis.z * s, MathF.Cos (half));
		}

		public static Quaternion Euler (float x, float y, float z) => AngleAxis (y, Vector3.up) * AngleAxis (x, new Vector3 (1, 0, 0)) * AngleAxis (z, new Vector3 (0, 0, 1));

		public static Quaternion Inverse (Quaternion q) => new Quaternion (-q.x, -q.y, -q.z, q.w);

		public static Quaternion operator * (Quaternion a, Quaternion b) => new Quaternion (
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
			a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

		public static Vector3 operator * (Quaternion q, Vector3 v)
		{
			var p = q * new Quaternion (v.x, v.y, v.z, 0) * Inverse (q);
			return new Vector3 (p.x, p.y, p.z);
		}
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color (float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
	}

	public struct Color32
	{
		public byte r, g, b, a;

		public Color32 (byte r, byte g, byte b, byte a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static implicit operator Color (Color32 c) => new Color (c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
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
		public static void LoadScene (string name) => Engine.Load (name);

		public static Scene GetActiveScene () => new Scene { name = Engine.scene };
	}
}
