// Stand-in for the game engine (UnityEngine): the frame loop, time, levels, input and the
// application. Engine.Step runs frames for the host and the tests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal class Invocation { public MonoBehaviour target; public string method; public float time; }
		internal static List<Invocation> invokes = new List<Invocation>();
		internal static List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		internal static string pendingLevel;
		public static bool quit;
		public static List<Exception> errors = new List<Exception>();
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static List<Touch> nextTouches = new List<Touch>();
		static List<Touch> held = new List<Touch>();
		static KeyCode? nextKey;

		/// <summary>A touch for the next frame; a touch that has begun stays, stationary, until it ends.</summary>
		public static void QueueTouch(Vector2 pixel, TouchPhase phase)
		{
			nextTouches.Add(new Touch { position = pixel, phase = phase, fingerId = nextTouches.Count });
		}
		public static void QueueKey(KeyCode key) { nextKey = key; }

		/// <summary>Runs frames: input, Start of the new behaviours, then Update, physics, animation, invokes, destroys, then a level load.</summary>
		public static void Step(int frames = 1)
		{
			for (int f = 0; f < frames && !quit; f++) {
				foreach (Touch t in held)
					if (!nextTouches.Exists(n => n.fingerId == t.fingerId))
						nextTouches.Add(new Touch { position = t.position, phase = TouchPhase.Stationary, fingerId = t.fingerId });
				Input.touches = nextTouches.ToArray();
				held = nextTouches.FindAll(t => t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled);
				nextTouches = new List<Touch>();
				Input.keyDown = nextKey;
				nextKey = null;
				Time.frameCount++;
				Time.time += Time.deltaTime;

				List<Component> scripts = Scripts();
				foreach (Component c in scripts)
					if (!c.started && Running(c)) { c.started = true; Call(c, "Start", null); }
				foreach (Component c in scripts)
					if (c.started && Running(c)) Call(c, "Update", null);
				Physics.Step();
				foreach (Animator a in All<Animator>()) a.Step();
				foreach (Invocation i in invokes.ToArray())
					if (i.time <= Time.time) {
						invokes.Remove(i);
						if (i.target) Call(i.target, i.method, null);
					}
				foreach (var d in destroyQueue.ToArray())
					if (d.Value <= Time.time) {
						destroyQueue.Remove(d);
						Object.DestroyImmediate(d.Key);
					}
				if (pendingLevel != null) LoadLevel();
			}
		}

		static List<Component> Scripts()
		{
			return All<MonoBehaviour>().Cast<Component>().ToList();
		}
		static bool Running(Component c)
		{
			return !c.destroyed && ((Behaviour)c).enabled && c.gameObject.activeInHierarchy;
		}
		internal static List<T> All<T>()
		{
			List<T> list = new List<T>();
			foreach (GameObject go in GameObject.all.ToArray())
				foreach (Component c in go.components) if (c is T) list.Add((T)(object)c);
			return list;
		}

		/// <summary>Destroys every object not kept across loads and builds the level's layout.</summary>
		public static void LoadLevel(string name = null)
		{
			if (name != null) pendingLevel = name;
			string level = pendingLevel;
			pendingLevel = null;
			foreach (GameObject go in GameObject.all.ToArray())
				if (go.transform.parent == null && !go.keep) Object.DestroyImmediate(go);
			invokes.RemoveAll(i => !i.target);
			destroyQueue.Clear();
			Application.loadedLevelName = level;
			Layout.Build(Layout.Get("Scenes/" + level));
		}

		internal static void AwakeTree(GameObject go)
		{
			if (Layout.building || !go.activeInHierarchy) return;
			foreach (Component c in go.components.ToArray()) Awake(c);
			foreach (Transform t in go.transform.children.ToArray()) AwakeTree(t.gameObject);
		}
		internal static void Awake(Component c)
		{
			if (c.awoken || c.destroyed) return;
			c.awoken = true;
			if (c is MonoBehaviour) Call(c, "Awake", null);
		}

		/// <summary>Calls a message method by name: the most derived declaration wins, private ones included.</summary>
		internal static void Call(Component c, string name, object arg)
		{
			MethodInfo m;
			if (!methods.TryGetValue((c.GetType(), name), out m)) {
				for (Type t = c.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
				methods[(c.GetType(), name)] = m;
			}
			if (m == null) return;
			try {
				m.Invoke(c, m.GetParameters().Length == 0 ? null : new object[] { arg });
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException);
			}
		}
	}

	public static class Time
	{
		/// <summary>
		/// Every frame lasts exactly 1/60 s here, so Time.time advances by that much per Step,
		/// unlike Unity, which measures the real time between frames.
		/// </summary>
		public static float deltaTime { get { return 1f / 60f; } }
		public static float smoothDeltaTime { get { return 1f / 60f; } }
		public static float time;
		public static int frameCount;
	}

	public static class Screen
	{
		/// <summary>
		/// The screen is always 1280 by 720 here, unlike Unity, which reports the actual window or
		/// display size.
		/// </summary>
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
	}

	public static class Application
	{
		public static int targetFrameRate;
		public static string loadedLevelName;
		static string dataPath;
		public static string persistentDataPath {
			// Without a set path this gives the current working directory, unlike Unity, which
			// gives a per-platform folder for the user's data.
			get { return dataPath ?? Directory.GetCurrentDirectory(); }
			set { dataPath = value; }
		}
		public static void LoadLevel(string name) { Engine.pendingLevel = name; }
		/// <summary>
		/// Only prints the address to standard output, unlike Unity, which opens it in the browser.
		/// </summary>
		public static void OpenURL(string url) { Console.Out.WriteLine("OpenURL " + url); }
		public static void Quit() { Engine.quit = true; }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void LogException(Exception e)
		{
			Engine.errors.Add(e);
			Console.Error.WriteLine(e);
		}
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
		public int fingerId;
	}

	public static class Input
	{
		public static Touch[] touches = new Touch[0];
		internal static KeyCode? keyDown;
		public static bool anyKeyDown { get { return keyDown != null; } }
		public static bool GetKeyDown(KeyCode key) { return keyDown == key; }
		public static int touchCount { get { return touches.Length; } }
	}

	public enum KeyCode
	{
		Escape = 27
	}
}
