// Stand-in for the Unity engine (UnityEngine): a plain scene of objects and components, the frame
// loop (Awake, Start, Update, FixedUpdate, coroutines, Invoke), PlayerPrefs, Resources and the few
// services these scripts call. `Engine` is the host's side: it runs frames and resets the world.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine.UI { }
namespace UnityEngine.SceneManagement { }
namespace Parse { }
namespace Com.LuisPedroFonseca.ProCamera2D { }

namespace UnityEngine
{
	public static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject>();
		static List<Action> later = new List<Action>();
		internal static List<Routine> routines = new List<Routine>();

		/// <summary>Runs an action at the next frame, as a native callback arrives.</summary>
		public static void Later(Action action) { later.Add(action); }

		public static IEnumerable<GameObject> Objects { get { return objects.ToArray(); } }

		internal static IEnumerable<MonoBehaviour> Live()
		{
			// Disabled behaviours are included, since the filter checks only for awoken components
			// on active, living objects; Unity skips Update and FixedUpdate on a behaviour whose
			// enabled is false.
			return objects.ToArray().Where(o => o.activeSelf && o).SelectMany(o => o.components.ToArray()).OfType<MonoBehaviour>().Where(c => c && c.awoken);
		}

		public static void Frame()
		{
			Time.time += Time.deltaTime;
			List<Action> due = later;
			later = new List<Action>();
			foreach (Action a in due) a();
			foreach (MonoBehaviour c in Live().Where(c => !c.started)) { c.started = true; c.Call("Start"); }
			// Each frame runs FixedUpdate exactly once, and Time.time grows by a fixed deltaTime
			// of 0.02. Unity runs FixedUpdate zero or more times per frame on its own timestep and
			// measures deltaTime from real frames.
			foreach (MonoBehaviour c in Live()) c.Call("FixedUpdate");
			foreach (MonoBehaviour c in Live()) c.Call("Update");
			foreach (Routine r in routines.ToArray()) if (!r.endOfFrame && r.wakeAt <= Time.time) r.Step();
			foreach (Routine r in routines.ToArray()) if (r.endOfFrame) r.Step();
			Input.keysUp.Clear();
		}

		/// <summary>Sends a message to every live component, as Unity does for application events.</summary>
		public static void Broadcast(string message, params object[] args)
		{
			foreach (MonoBehaviour c in Live()) c.Call(message, args);
		}

		public static void Reset()
		{
			foreach (GameObject o in objects) { o.destroyed = true; }
			objects.Clear(); later.Clear(); routines.Clear(); Input.keysUp.Clear();
			Time.time = 0; AudioListener.volume = 1; Application.quitRequested = false;
			PlayerPrefs.DeleteAll();
		}
	}

	public class Object
	{
		internal bool destroyed;
		public string name;

		internal virtual bool IsAlive { get { return !destroyed; } }

		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && o.IsAlive; }
		public static bool operator ==(Object a, Object b)
		{
			if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) return !a && !b;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object other) { return other is Object o ? this == o : base.Equals(other); }
		public override int GetHashCode() { return base.GetHashCode(); }

		public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return Engine.objects.Where(o => o.activeSelf).SelectMany(o => o.components).OfType<T>().Where(c => c).ToArray();
		}

		public static void Destroy(Object obj)
		{
			// Destruction takes effect at once here, whereas Unity delays it until after the
			// current Update loop.
			obj.destroyed = true;
			if (obj is GameObject go) Engine.objects.Remove(go);
			else if (obj is Component c) c.gameObject.components.Remove(c);
		}
	}

	public class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		bool active = true;

		public GameObject(string name = "GameObject")
		{
			this.name = name;
			Engine.objects.Add(this);
			AddComponent<Transform>();
		}

		public bool activeSelf { get { return active; } }
		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return GetComponent<Transform>(); } }

		public void SetActive(bool value)
		{
			active = value;
			// Only Awake is sent, and only the first time. OnEnable and OnDisable never run, and
			// coroutines go on while the object is inactive, whereas Unity sends both messages and
			// stops the object's coroutines on deactivation.
			if (value) foreach (MonoBehaviour c in components.OfType<MonoBehaviour>().ToArray()) c.Wake();
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T();
			c.gameObject = this;
			c.name = name;
			components.Add(c);
			if (active && c is MonoBehaviour m) m.Wake();
			return c;
		}

		public T GetComponent<T>() where T : Component { return components.OfType<T>().FirstOrDefault(); }

		public static GameObject Find(string name) { return Engine.objects.FirstOrDefault(o => o.active && o.name == name); }

		public void SendMessage(string methodName, object value = null)
		{
			// A message that no component takes is dropped silently, whereas Unity's default
			// option logs an error.
			foreach (MonoBehaviour c in components.OfType<MonoBehaviour>().ToArray()) c.Call(methodName, value == null ? new object[0] : new[] { value });
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;
		internal override bool IsAlive { get { return !destroyed && gameObject; } }
		public Transform transform { get { return gameObject.transform; } }
		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
	}

	public class Transform : Component
	{
		public Transform parent;
		public Vector3 position;
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class Coroutine { }

	class Routine : Coroutine
	{
		internal IEnumerator body;
		internal MonoBehaviour owner;
		internal float wakeAt;
		internal bool endOfFrame;

		internal void Step()
		{
			if (!owner || !body.MoveNext()) { Engine.routines.Remove(this); return; }
			endOfFrame = body.Current is WaitForEndOfFrame;
			wakeAt = body.Current is WaitForSeconds w ? Time.time + w.seconds : Time.time + Time.deltaTime;
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;

		internal void Wake()
		{
			if (awoken) return;
			awoken = true;
			Call("Awake");
		}

		internal object Call(string method, params object[] args)
		{
			MethodInfo m = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m == null || m.GetParameters().Length != args.Length) return null;
			try { return m.Invoke(this, args); }
			catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); return null; }
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Routine r = new Routine { body = routine, owner = this };
			Engine.routines.Add(r);
			r.Step();
			return r;
		}

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine((IEnumerator)Call(methodName)); }

		public void Invoke(string methodName, float time) { StartCoroutine(Invoked(methodName, time)); }

		IEnumerator Invoked(string methodName, float time)
		{
			yield return new WaitForSeconds(time);
			Call(methodName);
		}
	}

	public class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class WaitForEndOfFrame { }

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static implicit operator Vector4(Vector3 v) { return new Vector4(v.x, v.y, v.z, 0); }
		public override string ToString() { return "(" + x + ", " + y + ", " + z + ")"; }
	}

	public struct Vector4
	{
		public float x, y, z, w;
		public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static implicit operator Vector3(Vector4 v) { return new Vector3(v.x, v.y, v.z); }
	}

	public class Material : Object
	{
		Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
		public Material() { }
		public Material(Material source) { name = source.name; vectors = new Dictionary<string, Vector4>(source.vectors); }
		public Vector4 GetVector(string property) { Vector4 v; vectors.TryGetValue(property, out v); return v; }
		public void SetVector(string property, Vector4 value) { vectors[property] = value; }
	}

	public class Renderer : Component
	{
		public Material sharedMaterial;
		Material own;
		/// <summary>
		/// The copy keeps the shared material's name, whereas Unity appends " (Instance)".
		/// </summary>
		public Material material { get { return own ?? (own = new Material(sharedMaterial)); } }
	}

	public class Texture : Object { }

	public class TextAsset : Object
	{
		public string text;
	}

	public static class Resources
	{
		public static T Load<T>(string path) where T : Object
		{
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
			string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
			if (file == null) return null;
			// Types other than TextAsset come back as new empty instances with only a name set,
			// whereas Unity loads the asset's data.
			Object asset = typeof(T) == typeof(TextAsset) ? new TextAsset { text = File.ReadAllText(file) } : (Object)Activator.CreateInstance(typeof(T));
			asset.name = Path.GetFileName(path);
			return asset as T;
		}
	}

	public static class JsonUtility
	{
		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			using (JsonDocument doc = JsonDocument.Parse(json)) Fill(doc.RootElement, objectToOverwrite);
		}

		static void Fill(JsonElement json, object target)
		{
			for (Type t = target.GetType(); t != null; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && json.TryGetProperty(f.Name, out JsonElement value))
						f.SetValue(target, Read(value, f.FieldType));
		}

		static object Read(JsonElement value, Type type)
		{
			if (type.IsArray)
			{
				Array array = Array.CreateInstance(type.GetElementType(), value.GetArrayLength());
				int i = 0;
				foreach (JsonElement item in value.EnumerateArray()) array.SetValue(Read(item, type.GetElementType()), i++);
				return array;
			}
			if (type.IsEnum) return value.ValueKind == JsonValueKind.String ? Enum.Parse(type, value.GetString()) : Enum.ToObject(type, value.GetInt32());
			if (type == typeof(string)) return value.GetString();
			if (type == typeof(bool)) return value.GetBoolean();
			if (type.IsPrimitive) return Convert.ChangeType(value.GetDouble(), type);
			object obj = Activator.CreateInstance(type, true);
			Fill(value, obj);
			return obj;
		}
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;

		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null)
				{
					values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
				}
				return values;
			}
		}

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static string Get(string key) { string v; Values.TryGetValue(key, out v); return v; }

		public static int GetInt(string key, int defaultValue = 0) { string v = Get(key); return v == null ? defaultValue : int.Parse(v); }
		public static float GetFloat(string key, float defaultValue = 0) { string v = Get(key); return v == null ? defaultValue : float.Parse(v, System.Globalization.CultureInfo.InvariantCulture); }
		public static string GetString(string key, string defaultValue = "") { return Get(key) ?? defaultValue; }
		public static void SetInt(string key, int value) { Values[key] = value.ToString(); }
		public static void SetFloat(string key, float value) { Values[key] = value.ToString(System.Globalization.CultureInfo.InvariantCulture); }
		public static void SetString(string key, string value) { Values[key] = value; }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteAll() { values = new Dictionary<string, string>(); }

		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
		}
	}

	public enum RuntimePlatform { OSXPlayer, WindowsPlayer, LinuxPlayer, IPhonePlayer, Android }

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		static RuntimePlatform? platformSet;
		static NetworkReachability? reachabilitySet;
		internal static bool quitRequested;

		public static RuntimePlatform platform
		{
			get { return platformSet ?? (OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer); }
			// Settable so the host can pose as any platform; in Unity this property is read-only.
			set { platformSet = value; }
		}

		public static NetworkReachability internetReachability
		{
			get { return reachabilitySet ?? (NetworkInterface.GetIsNetworkAvailable() ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable); }
			set { reachabilitySet = value; }
		}

		public static string persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "unity3d", AppDomain.CurrentDomain.FriendlyName);

		public static bool isQuitting { get { return quitRequested; } }

		/// <summary>
		/// Only a flag is raised: frames keep running and OnApplicationQuit is not sent, whereas
		/// Unity closes the player and sends that message.
		/// </summary>
		public static void Quit() { quitRequested = true; }
	}

	public static class Time
	{
		public static float time;
		public static float deltaTime = 0.02f;
	}

	public enum KeyCode { Escape }

	public static class Input
	{
		internal static HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
		/// <summary>Host side: the key is released during the next frame.</summary>
		public static void ReleaseKey(KeyCode key) { keysUp.Add(key); }
		public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }
	}

	public static class Debug
	{
		public static bool logging = true;
		public static void Log(object message) { if (logging) Console.WriteLine(message); }
	}

	public static class AudioListener
	{
		public static float volume = 1;
	}

	public static class Mathf
	{
		public static int Clamp(int value, int min, int max) { return Math.Max(min, Math.Min(max, value)); }
	}

	public static class Random
	{
		static System.Random random = new System.Random();
		public static void InitState(int seed) { random = new System.Random(seed); }
		/// <summary>
		/// Draws come from System.Random, so a given seed yields other numbers than Unity's
		/// generator does.
		/// </summary>
		public static int Range(int min, int max) { return random.Next(min, max); }
	}
}
