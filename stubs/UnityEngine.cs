// Stand-in for the Unity engine (UnityEngine), a host that is not rebuilt here: only the members
// that src/ and the example call, with a small frame loop (Engine.Frame) in place of Unity's.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;

namespace UnityEngine
{
	// The frame loop that Unity runs: a scene is the list of objects, a frame is one Update each.
	public static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();

		public static void Frame (float deltaTime)
		{
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			foreach (GameObject go in objects.ToArray())
				foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToArray())
					b.Tick();
		}

		// Unloads the scene: every object is destroyed.
		public static void Reset ()
		{
			foreach (GameObject go in objects.ToArray())
				Object.Destroy(go);
		}
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
	}

	public class Object
	{
		public string name;
		internal bool destroyed;

		static bool Alive (Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
		// As in Unity, a destroyed object compares equal to null.
		public static bool operator == (Object a, Object b) { return Alive(a) && Alive(b) ? ReferenceEquals(a, b) : Alive(a) == Alive(b); }
		public static bool operator != (Object a, Object b) { return !(a == b); }
		public override bool Equals (object o) { return this == o as Object; }
		public override int GetHashCode () { return base.GetHashCode(); }

		public static void Destroy (Object obj)
		{
			GameObject go = obj as GameObject;
			// Only GameObjects can be destroyed here, while Unity's Destroy also removes a single
			// component.
			if (go == null)
				return;
			go.destroyed = true;
			// The object is destroyed at once and no OnDisable is sent first. Unity waits until
			// the end of the frame and disables an active object before OnDestroy.
			Engine.objects.Remove(go);
			foreach (Component c in go.components)
			{
				c.destroyed = true;
				c.Send("OnDestroy");
			}
		}

		// Copies the object with copies of its components; it wakes when it is active.
		public static GameObject Instantiate (GameObject original)
		{
			// The copy gets a fresh Transform at the origin, while Unity copies the original's
			// position, rotation and scale.
			GameObject go = new GameObject(original.name);
			go.SetActive(false);
			foreach (Component c in original.components.Where(c => !(c is Transform)))
			{
				Component copy = (Component)c.MemberwiseClone();
				copy.gameObject = go;
				go.components.Add(copy);
			}
			go.SetActive(original.activeSelf);
			return go;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		bool active = true;

		public GameObject (string name = "GameObject")
		{
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.objects.Add(this);
		}

		public Transform transform { get; private set; }
		public bool activeSelf { get { return active; } }

		public T AddComponent<T> () where T : Component, new()
		{
			T c = new T();
			c.gameObject = this;
			components.Add(c);
			if (active)
				c.Wake();
			return c;
		}

		public T GetComponent<T> () { return components.OfType<T>().FirstOrDefault(); }

		public void SetActive (bool value)
		{
			if (active == value)
				return;
			active = value;
			foreach (Component c in components.ToArray())
				if (value) c.Wake(); else c.Sleep();
		}

		internal void SendMessage (string message)
		{
			foreach (Component c in components.ToArray())
				c.Send(message);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public T GetComponent<T> () { return gameObject.GetComponent<T>(); }

		internal virtual void Wake () { }
		internal virtual void Sleep () { }

		// Calls a message method such as Awake or Update, public or not, as Unity does; an exception
		// is logged and the frame goes on.
		internal void Send (string message)
		{
			MethodInfo m = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
			try { if (m != null) m.Invoke(this, null); }
			catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
		}
	}

	public class Behaviour : Component
	{
		bool is_enabled = true, awake;

		public bool enabled
		{
			get { return is_enabled; }
			set
			{
				if (is_enabled == value)
					return;
				is_enabled = value;
				if (awake && gameObject.activeSelf)
					Send(value ? "OnEnable" : "OnDisable");
			}
		}

		internal override void Wake ()
		{
			if (!awake)
			{
				awake = true;
				Send("Awake");
			}
			if (is_enabled)
				Send("OnEnable");
		}

		internal override void Sleep ()
		{
			if (is_enabled)
				Send("OnDisable");
		}
	}

	public class MonoBehaviour : Behaviour
	{
		bool started;

		internal void Tick ()
		{
			// Only Start and Update are run here, while Unity also runs FixedUpdate and
			// LateUpdate.
			if (destroyed || !gameObject.activeSelf || !enabled)
				return;
			if (!started)
			{
				started = true;
				Send("Start");
				if (destroyed || !gameObject.activeSelf || !enabled)
					return;
			}
			Send("Update");
		}
	}

	public class Transform : Component
	{
		public Vector3 position;
		public Quaternion rotation = Quaternion.identity;
		public Vector3 localScale = new Vector3(1, 1, 1);

		// There is no parenting: local and world rotation are one.
		public Quaternion localRotation { get { return rotation; } set { rotation = value; } }

		public void Translate (Vector3 translation) { position = position + rotation * translation; }
		public void Rotate (Vector3 eulers) { rotation = rotation * Quaternion.Euler(eulers.x, eulers.y, eulers.z); }
	}

	public struct Vector2
	{
		public float x, y;
		public Vector2 (float x, float y) { this.x = x; this.y = y; }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 up { get { return new Vector3(0, 1, 0); } }
		public static Vector3 right { get { return new Vector3(1, 0, 0); } }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }

		public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator - (Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator - (Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator * (Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator * (float d, Vector3 a) { return a * d; }
		public static Vector3 operator / (Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }

		public static Vector3 Cross (Vector3 a, Vector3 b)
		{
			return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		}

		public override string ToString () { return "(" + x + ", " + y + ", " + z + ")"; }
	}

	public struct Quaternion
	{
		public float x, y, z, w;
		public Quaternion (float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		static Quaternion Axis (float ax, float ay, float az, float degrees)
		{
			double half = degrees * Mathf.Deg2Rad / 2, s = Math.Sin(half);
			return new Quaternion((float)(ax * s), (float)(ay * s), (float)(az * s), (float)Math.Cos(half));
		}

		// Unity's order: z first, then x, then y.
		public static Quaternion Euler (float x, float y, float z) { return Axis(0, 1, 0, y) * Axis(1, 0, 0, x) * Axis(0, 0, 1, z); }

		public Vector3 eulerAngles
		{
			get
			{
				double ex = Math.Asin(Math.Clamp(2 * (w * x - y * z), -1.0, 1.0));
				double ey = Math.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y));
				double ez = Math.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z));
				return new Vector3(Degrees(ex), Degrees(ey), Degrees(ez));
			}
		}

		static float Degrees (double radians)
		{
			double d = radians * Mathf.Rad2Deg % 360;
			return (float)(d < 0 ? d + 360 : d);
		}

		public static Quaternion operator * (Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator * (Quaternion q, Vector3 v)
		{
			Quaternion r = q * new Quaternion(v.x, v.y, v.z, 0) * new Quaternion(-q.x, -q.y, -q.z, q.w);
			return new Vector3(r.x, r.y, r.z);
		}
	}

	public static class Mathf
	{
		public const float Deg2Rad = (float)(Math.PI / 180);
		public const float Rad2Deg = (float)(180 / Math.PI);

		public static float Lerp (float a, float b, float t) { return a + (b - a) * Math.Clamp(t, 0f, 1f); }

		public static float DeltaAngle (float current, float target)
		{
			float d = (target - current) % 360;
			if (d < 0) d += 360;
			return d > 180 ? d - 360 : d;
		}
	}

	public struct Bounds
	{
		public Vector3 center, size;
		public Bounds (Vector3 center, Vector3 size) { this.center = center; this.size = size; }
		public Vector3 min { get { return center - size / 2; } }
		public Vector3 max { get { return center + size / 2; } }
	}

	public class Material
	{
		readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>(), scales = new Dictionary<string, Vector2>();
		public void SetTextureOffset (string name, Vector2 value) { offsets[name] = value; }
		public void SetTextureScale (string name, Vector2 value) { scales[name] = value; }
		public Vector2 GetTextureOffset (string name) { return offsets[name]; }
		public Vector2 GetTextureScale (string name) { return scales[name]; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material = new Material();

		// A text's bounds are centred on its object, each character 0.1 wide.
		public Bounds bounds
		{
			get
			{
				TextMesh tm = GetComponent<TextMesh>();
				return new Bounds(transform.position, new Vector3(tm == null ? 0 : tm.text.Length * 0.1f, 0, 0));
			}
		}

		// Stands in for the camera: the renderer comes into view.
		public void BecomeVisible () { gameObject.SendMessage("OnBecameVisible"); }
	}

	public class TextMesh : Component
	{
		public string text = "";
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class BoxCollider : Collider { }

	public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
	public enum ForceMode { Impulse }

	public class Rigidbody : Component
	{
		public bool isKinematic;
		public float mass = 1;
		public RigidbodyInterpolation interpolation;
		public Vector3 velocity;

		public void AddForce (Vector3 force, ForceMode mode)
		{
			if (!isKinematic)
				velocity = velocity + force / mass;
		}

		// Pushes away from the centre, weaker with distance, nothing outside the radius.
		public void AddExplosionForce (float force, Vector3 position, float radius)
		{
			Vector3 d = transform.position - position;
			float distance = d.magnitude;
			if (!isKinematic && distance > 0 && distance <= radius)
				velocity = velocity + d / distance * (force * (1 - distance / radius) / mass);
		}
	}

	public class Animator : Behaviour
	{
		public string state;
		public float normalizedTime;
		/// <summary>
		/// The transition time is ignored and the state changes at once, while Unity blends over
		/// that time.
		/// </summary>
		public void CrossFade (string stateName, float transitionDuration) { state = stateName; normalizedTime = 0; }
		/// <summary>
		/// The layer argument is ignored, while Unity plays the state on that layer.
		/// </summary>
		public void Play (string stateName, int layer, float normalizedTime) { state = stateName; this.normalizedTime = normalizedTime; }
	}

	public class AudioClip : Object { }

	// The speaker: it keeps what was played.
	public class AudioSource : Behaviour
	{
		public readonly List<AudioClip> played = new List<AudioClip>();
		/// <summary>
		/// Nothing is heard; the clip is only added to the played list.
		/// </summary>
		public void PlayOneShot (AudioClip clip) { played.Add(clip); }
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class ContextMenuAttribute : Attribute
	{
		public ContextMenuAttribute (string itemName) { }
	}

	public static class Debug
	{
		public static void Log (object message) { Console.WriteLine(message); }
		public static void LogWarning (object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError (object message) { Console.WriteLine("Error: " + message); }
	}

	public static class Random
	{
		static readonly System.Random rnd = new System.Random();
		public static int Range (int min, int max) { return rnd.Next(min, max); }
		/// <summary>
		/// This float range never reaches max, while Unity's float Range can return max itself.
		/// </summary>
		public static float Range (float min, float max) { return min + (float)rnd.NextDouble() * (max - min); }
	}

	public enum RuntimePlatform { LinuxPlayer, Android, IPhonePlayer, OSXPlayer, tvOS }

	public static class Application
	{
		public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
	}

	public struct NetworkPlayer
	{
		// This machine's IPv4 address.
		public string ipAddress
		{
			get
			{
				IPAddress ip = Dns.GetHostAddresses(Dns.GetHostName()).FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a));
				return (ip ?? IPAddress.Loopback).ToString();
			}
		}
	}

	public static class Network
	{
		public static NetworkPlayer player { get { return new NetworkPlayer(); } }
	}

	// Kept in memory for the run.
	public static class PlayerPrefs
	{
		static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
		public static int GetInt (string key, int defaultValue) { int v; return ints.TryGetValue(key, out v) ? v : defaultValue; }
		public static void SetInt (string key, int value) { ints[key] = value; }
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		/// <summary>
		/// Only logs the name, while Unity unloads the current scene and loads the named one.
		/// </summary>
		public static void LoadScene (string sceneName) { Debug.Log("LoadScene: " + sceneName); }
	}
}
