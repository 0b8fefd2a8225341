// Stands in for Unity's player loop (UnityEngine): time, input, physics contacts, scenes, saved
// preferences, resources, audio and UI. The host (Host below) plays the engine's part: it steps
// frames, presses keys and reports contacts; no physics engine decides them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	// What lives in the scene, and what is waiting for a frame.
	internal static class World
	{
		internal class Invocation
		{
			public MonoBehaviour target;
			public string method;
			public float due;
		}

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> pendingDestroy = new List<Object>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
		internal static string pendingScene;
		internal static string activeScene = string.Empty;

		internal static bool Alive(Component c)
		{
			return c != null && !pendingDestroy.Contains(c) && !pendingDestroy.Contains(c.gameObject) && c.gameObject.activeInHierarchy;
		}
	}

	// The host's part of the engine.
	public static class Host
	{
		// Forgets every object, timer and key, as a fresh start of the player does.
		public static void Reset()
		{
			World.objects.Clear();
			World.pendingDestroy.Clear();
			World.invokes.Clear();
			World.coroutines.Clear();
			World.held.Clear();
			World.down.Clear();
			World.pendingScene = null;
			World.activeScene = string.Empty;
			Time.timeScale = 1;
			Time.deltaTime = 0;
			Time.time = 0;
		}

		// The key goes down at the next frame.
		public static void Press(KeyCode key) { World.down.Add(key); }
		public static void Hold(KeyCode key) { World.held.Add(key); }
		public static void Release(KeyCode key) { World.held.Remove(key); }

		// One frame: Start for new scripts, FixedUpdate, the rigidbodies' motion, Update, the
		// invokes that fall due, the coroutines; then the destroyed objects go and a scene asked
		// for is loaded.
		public static void Step(float dt)
		{
			Time.deltaTime = dt * Time.timeScale;
			Time.time += Time.deltaTime;
			List<MonoBehaviour> scripts = World.objects.SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
			foreach (MonoBehaviour m in scripts.Where(World.Alive)) {
				if (!m.started) {
					m.started = true;
					Component.Send(m, "Start");
				}
			}
			foreach (MonoBehaviour m in scripts.Where(World.Alive)) {
				Component.Send(m, "FixedUpdate");
			}
			foreach (Rigidbody r in World.objects.SelectMany(o => o.components).OfType<Rigidbody>().ToList()) {
				r.transform.position += r.velocity * Time.deltaTime;
			}
			foreach (MonoBehaviour m in scripts.Where(World.Alive)) {
				Component.Send(m, "Update");
			}
			World.Invocation due;
			while ((due = World.invokes.Where(i => i.due <= Time.time).OrderBy(i => i.due).FirstOrDefault()) != null) {
				World.invokes.Remove(due);
				if (World.Alive(due.target)) {
					Component.Send(due.target, due.method);
				}
			}
			foreach (Coroutine c in World.coroutines.ToList()) {
				if (!World.Alive(c.owner) || !c.routine.MoveNext()) {
					World.coroutines.Remove(c);
				}
			}
			foreach (Object o in World.pendingDestroy.ToList()) {
				Object.DestroyImmediate(o);
			}
			World.pendingDestroy.Clear();
			World.down.Clear();
			if (World.pendingScene != null) {
				SceneManager.Load();
			}
		}

		// Runs frames of dt for the given time.
		public static void Run(float seconds, float dt)
		{
			for (float t = 0; t < seconds - dt / 2; t += dt) {
				Step(dt);
			}
		}

		// A contact between two objects: each one's scripts get OnCollisionEnter, naming the
		// other's collider at each of the contact's points.
		public static void Collide(GameObject a, GameObject b, int points = 1)
		{
			SendContact(a, "OnCollisionEnter", new Collision(b.GetComponent<Collider>(), points));
			SendContact(b, "OnCollisionEnter", new Collision(a.GetComponent<Collider>(), points));
		}

		// An object entering a trigger: each one's scripts get OnTriggerEnter with the other's
		// collider.
		public static void Trigger(GameObject a, GameObject trigger)
		{
			SendContact(a, "OnTriggerEnter", trigger.GetComponent<Collider>());
			SendContact(trigger, "OnTriggerEnter", a.GetComponent<Collider>());
		}

		private static void SendContact(GameObject go, string message, object arg)
		{
			foreach (MonoBehaviour m in go.components.OfType<MonoBehaviour>().ToList()) {
				Component.Send(m, message, arg);
			}
		}
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float timeScale { get; set; } = 1;
	}

	public enum KeyCode
	{
		Space = 32,
		Escape = 27,
		UpArrow = 273,
		RightArrow = 275,
		LeftArrow = 276
	}

	public static class Input
	{
		public static bool GetKeyDown(KeyCode key) { return World.down.Contains(key); }
		public static bool GetKey(KeyCode key) { return World.held.Contains(key) || World.down.Contains(key); }
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
	}

	public class PhysicMaterial : Object
	{
	}

	public class Collider : Component
	{
	}

	public class BoxCollider : Collider
	{
		public PhysicMaterial sharedMaterial;
	}

	public struct ContactPoint
	{
		public Collider otherCollider;
	}

	public class Collision
	{
		public Collision(Collider other, int points)
		{
			contacts = Enumerable.Repeat(new ContactPoint { otherCollider = other }, points).ToArray();
		}

		public ContactPoint[] contacts { get; }
	}

	// PlayerPrefs are kept in a file in the working folder, so that a later start reads them.
	public static class PlayerPrefs
	{
		private const string FILE = "PlayerPrefs.json";

		private static Dictionary<string, float> Read()
		{
			return File.Exists(FILE) ? JsonConvert.DeserializeObject<Dictionary<string, float>>(File.ReadAllText(FILE)) : new Dictionary<string, float>();
		}

		public static float GetFloat(string key, float defaultValue)
		{
			return Read().TryGetValue(key, out float v) ? v : defaultValue;
		}

		public static void SetFloat(string key, float value)
		{
			Dictionary<string, float> prefs = Read();
			prefs[key] = value;
			File.WriteAllText(FILE, JsonConvert.SerializeObject(prefs, Formatting.Indented));
		}
	}

	public static class Resources
	{
		// Looks for the file under Resources beside the build, whatever its extension.
		public static Object Load(string path, Type systemTypeInstance)
		{
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
			string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
			if (file == null || systemTypeInstance != typeof(AudioClip)) {
				return null;
			}
			return new AudioClip { name = Path.GetFileNameWithoutExtension(file) };
		}
	}

	public static class Application
	{
		// The Assets folder of the working folder.
		public static string dataPath { get { return Path.Combine(Directory.GetCurrentDirectory(), "Assets"); } }
	}

	// There is no renderer here: gizmos draw nothing.
	public static class Gizmos
	{
		public static void DrawSphere(Vector3 center, float radius) { }
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Component
	{
		public AudioClip clip;
		public bool loop;
		// What the host hears: every clip PlayOneShot played, in order.
		public readonly List<AudioClip> playedOneShots = new List<AudioClip>();

		public bool isPlaying { get; private set; }

		public void Play() { isPlaying = true; }
		public void PlayOneShot(AudioClip clip) { playedOneShots.Add(clip); }
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		private readonly Dictionary<string, float> floats = new Dictionary<string, float>();

		public bool SetFloat(string name, float value)
		{
			floats[name] = value;
			return true;
		}

		public bool GetFloat(string name, out float value) { return floats.TryGetValue(name, out value); }
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0
	}

	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		// Tells the host that a scene was loaded, so that it builds that scene's objects.
		public static event Action<Scene, LoadSceneMode> sceneLoaded;

		public static Scene GetActiveScene() { return new Scene { name = World.activeScene }; }

		// The scene is loaded at the end of the frame.
		public static void LoadScene(string sceneName) { World.pendingScene = sceneName; }

		// The objects not kept by DontDestroyOnLoad go, and the active scene takes the name.
		internal static void Load()
		{
			string name = World.pendingScene;
			World.pendingScene = null;
			foreach (GameObject go in World.objects.Where(o => o.transform.parent == null && !o.keptOnLoad).ToList()) {
				Object.DestroyImmediate(go);
			}
			World.activeScene = name;
			sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single);
		}
	}
}

namespace UnityEngine.UI
{
	public class Slider : MonoBehaviour
	{
		private float sliderValue;

		// The slider's UI event, raised when its value changes.
		public Action<float> onValueChanged;

		public float value
		{
			get { return sliderValue; }
			set {
				if (value != sliderValue) {
					sliderValue = value;
					onValueChanged?.Invoke(value);
				}
			}
		}
	}

	public class Toggle : MonoBehaviour
	{
		public bool isOn;
	}

	public class Text : MonoBehaviour
	{
		public string text = string.Empty;
	}

	public class Image : MonoBehaviour
	{
		public float fillAmount = 1;
	}
}
