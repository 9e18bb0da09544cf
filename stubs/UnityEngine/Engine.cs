// Stand-in for Unity's player loop (not Unity's code): Engine control, messages, coroutines, scenes, Time, Input, Screen, Application, Debug.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public static string AssetsRoot;
		public static Dictionary<string, string[]> SceneTable;
		public static bool QuitRequested;
		public static List<Touch> Touches = new List<Touch>();
		public static HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();
		public static string SceneName;
		public static List<GameObject> Roots => roots.ToList();

		internal static List<GameObject> roots = new List<GameObject>();
		internal static HashSet<GameObject> kept = new HashSet<GameObject>();
		internal static List<Object> endDestroy = new List<Object>();
		internal static List<(Object obj, double at)> timedDestroy = new List<(Object, double)>();
		internal static List<Routine> routines = new List<Routine>();
		internal static List<Action> later = new List<Action>();
		internal static string pendingScene;
		internal static AsyncOperation loading;
		internal static bool inFixed;
		internal static double acc;

		static Engine() => Reset();

		public static void Reset()
		{
			AssetsRoot = Path.Combine(AppContext.BaseDirectory, "Assets");
			SceneTable = new Dictionary<string, string[]>();
			QuitRequested = false;
			Touches = new List<Touch>(); KeysDown = new HashSet<KeyCode>();
			SceneName = null;
			roots = new List<GameObject>(); kept = new HashSet<GameObject>();
			endDestroy = new List<Object>(); timedDestroy = new List<(Object, double)>();
			routines = new List<Routine>(); later = new List<Action>();
			pendingScene = null; loading = null; inFixed = false; acc = 0;
			Prefab.assets.Clear();
			Time.Reset();
			Random.rng = new System.Random();
			Application.Reset();
			Screen.sleepTimeout = 0;
			Purchasing.TestStore.Reset();
		}

		public static void LoadScene(string name)
		{
			foreach (var r in roots.ToArray()) if (!kept.Contains(r)) DestroyNow(r);
			SceneName = name;
			if (!SceneTable.TryGetValue(name, out var paths)) { Debug.LogError("Scene not in the scene table: " + name); return; }
			foreach (var path in paths)
			{
				var asset = Prefab.Load(path);
				if (asset == null) Debug.LogError("Missing scene prefab: " + path);
				else Object.Instantiate(asset);
			}
		}

		public static void Frame()
		{
			Time.Step();
			foreach (var a in Take(later)) Guard(a, "callback");
			if (loading != null)
			{
				// The first frame after LoadSceneAsync sets progress to 0.9, and a later frame
				// loads the scene once allowSceneActivation is true, with no real loading time.
				if (loading.progress < .9f) loading.progress = .9f;
				else if (loading.allowSceneActivation) { var op = loading; loading = null; LoadScene(op.scene); op.progress = 1; op.isDone = true; }
			}
			foreach (var mb in Live()) if (!mb.started && mb.isActiveAndEnabled) { mb.started = true; Send(mb, "Start"); }
			// Each frame adds timeScale/60 s to the accumulator. At the default fixedDeltaTime of
			// 0.02, that gives 5 FixedUpdate passes every 6 frames, whereas Unity uses measured
			// frame times.
			for (acc += Time.timeScale / 60.0; acc >= Time.fixedDeltaTime - 1e-6; acc -= Time.fixedDeltaTime)
			{
				Time.fixedTime += Time.fixedDeltaTime;
				inFixed = true;
				foreach (var mb in Live()) if (mb.started && mb.isActiveAndEnabled) Send(mb, "FixedUpdate");
				inFixed = false;
			}
			foreach (var mb in Live())
			{
				if (!mb.isActiveAndEnabled) continue;
				if (!mb.started) { mb.started = true; Send(mb, "Start"); }
				if (mb.isActiveAndEnabled) Send(mb, "Update");
			}
			foreach (var r in routines.ToArray()) r.Tick();
			routines.RemoveAll(r => r.handle.done);
			foreach (var mb in Live()) if (mb.started && mb.isActiveAndEnabled) Send(mb, "LateUpdate");
			foreach (var t in timedDestroy.Where(t => t.at <= Time.now + 1e-9).ToList()) { timedDestroy.Remove(t); endDestroy.Add(t.obj); }
			while (endDestroy.Count > 0) foreach (var o in Take(endDestroy)) if (o) DestroyNow(o);
			if (pendingScene != null) { var s = pendingScene; pendingScene = null; LoadScene(s); }
			Touches.Clear(); KeysDown.Clear();
		}

		static List<T> Take<T>(List<T> l) { var c = l.ToList(); l.Clear(); return c; }

		internal static List<MonoBehaviour> Live()
		{
			var l = new List<MonoBehaviour>();
			foreach (var r in roots.ToArray()) foreach (var g in r.Walk(false)) l.AddRange(g.comps.OfType<MonoBehaviour>().Where(m => m.en));
			return l;
		}

		// Messages: instance methods found by name on the runtime type (private ones too), no parameters.
		internal const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		internal static MethodInfo Method(Type t, string name)
		{
			if (methods.TryGetValue((t, name), out var m)) return m;
			for (var b = t; m == null && b != null && b != typeof(MonoBehaviour); b = b.BaseType)
				m = b.GetMethods(AnyInstance | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name && (x.GetParameters().Length == 0 || name == "OnApplicationFocus"));
			return methods[(t, name)] = m;
		}
		public static void Send(MonoBehaviour mb, string msg, object arg = null)
		{
			var m = Method(mb.GetType(), msg);
			if (m == null || mb.destroyed) return;
			// Messages with parameters are never found except OnApplicationFocus. A message
			// written as an IEnumerator is only called, and its enumerator is dropped, so its body
			// never runs; Unity would start it as a coroutine.
			Guard(() => m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { arg }, null), mb.GetType().Name + "." + msg);
		}
		static void Guard(Action a, string where)
		{
			try { a(); }
			catch (Exception e) { Debug.LogError(where + ": " + e); }
		}

		// Activation: Awake and OnEnable as objects become active in the hierarchy; OnDisable as they leave it.
		internal static void Refresh(GameObject go, bool was)
		{
			bool now = go.activeInHierarchy;
			if (!was && now) Activate(go);
			else if (was && !now) foreach (var g in go.Walk(true).ToList()) foreach (var mb in g.comps.OfType<MonoBehaviour>().ToList()) Disable(mb);
		}
		internal static void Activate(GameObject root)
		{
			foreach (var g in root.Walk(false).ToList())
				foreach (var mb in g.comps.OfType<MonoBehaviour>().ToList())
				{
					if (!g.activeInHierarchy || mb.destroyed) continue;
					if (!mb.awoken) { mb.awoken = true; Send(mb, "Awake"); }
					if (mb.en && !mb.onEnabled && g.activeInHierarchy) { mb.onEnabled = true; Send(mb, "OnEnable"); }
				}
		}
		static void Disable(MonoBehaviour mb)
		{
			if (!mb.onEnabled) return;
			mb.onEnabled = false;
			Send(mb, "OnDisable");
		}
		internal static void EnableChanged(MonoBehaviour mb)
		{
			if (!mb.en) Disable(mb);
			else if (mb.go.activeInHierarchy) Activate(mb.go);
		}

		internal static void DestroyNow(Object o)
		{
			if (o is GameObject go)
			{
				var all = go.Walk(true).ToList();
				bool was = go.activeInHierarchy;
				if (was) foreach (var g in all) foreach (var mb in g.comps.OfType<MonoBehaviour>().ToList()) Disable(mb);
				foreach (var g in all) foreach (var mb in g.comps.OfType<MonoBehaviour>().ToList()) if (mb.awoken) Send(mb, "OnDestroy");
				if (go.destroyed) return;
				go.tr.Attach(null);
				roots.Remove(go); kept.Remove(go);
				foreach (var g in all) { g.destroyed = true; foreach (var c in g.comps) c.destroyed = true; }
			}
			else if (o is Component c && !(c is Transform))
			{
				if (c is MonoBehaviour mb) { Disable(mb); if (mb.awoken) Send(mb, "OnDestroy"); }
				c.go.comps.Remove(c);
				c.destroyed = true;
			}
			else if (o is Transform t) DestroyNow(t.go);
			else if (o != null) o.destroyed = true;
		}

		// Coroutines: yield null, WaitForSeconds, nested IEnumerator, Coroutine, AsyncOperation.
		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator e)
		{
			var r = new Routine { owner = owner };
			r.stack.Push(e);
			routines.Add(r);
			r.Run();
			return r.handle;
		}
		internal class Routine
		{
			internal MonoBehaviour owner;
			internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
			internal Coroutine handle = new Coroutine();
			object wait;
			double until;
			int frame;
			internal void Tick()
			{
				if (handle.done) return;
				if (!owner || !owner.gameObject.activeInHierarchy) { handle.done = true; return; }
				if (frame == Time.frameCount) return;
				if (wait is WaitForSeconds && Time.now + 1e-9 < until || wait is Coroutine c && !c.done || wait is AsyncOperation op && !op.isDone) return;
				Run();
			}
			internal void Run()
			{
				frame = Time.frameCount;
				wait = null;
				while (!handle.done)
				{
					bool more;
					try { more = stack.Peek().MoveNext(); }
					catch (Exception e) { Debug.LogError("Coroutine: " + e); handle.done = true; return; }
					if (!more) { stack.Pop(); if (stack.Count == 0) handle.done = true; continue; }
					var y = stack.Peek().Current;
					if (y is IEnumerator ie) { stack.Push(ie); continue; }
					if (y is WaitForSeconds w) until = Time.now + w.s;
					wait = y;
					return;
				}
			}
		}
	}

	public static class Time
	{
		static float dt;
		internal static double now, unow;
		public static float timeScale = 1, fixedDeltaTime = .02f;
		public static float time => Engine.inFixed ? fixedTime : (float)now;
		public static float unscaledTime => (float)unow;
		public static float fixedTime { get; internal set; }
		public static int frameCount { get; private set; }
		public static float deltaTime => Engine.inFixed ? fixedDeltaTime : dt;
		/// <summary>
		/// Always 1/60 s here; Unity measures the real frame time.
		/// </summary>
		public static float unscaledDeltaTime => 1f / 60;
		internal static void Reset() { dt = fixedTime = 0; now = unow = 0; frameCount = 0; timeScale = 1; fixedDeltaTime = .02f; }
		internal static void Step()
		{
			dt = timeScale / 60f;
			now += timeScale / 60.0; unow += 1 / 60.0; frameCount++;
		}
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch
	{
		public int tapCount;
		public Vector2 position;
		public TouchPhase phase;
	}
	public enum KeyCode { None, Escape = 27 }

	public static class Input
	{
		public static int touchCount => Engine.Touches.Count;
		public static Touch GetTouch(int i) => Engine.Touches[i];
		public static bool GetKeyDown(KeyCode k) => Engine.KeysDown.Contains(k);
		/// <summary>
		/// Always zero, unlike Unity, which reads the device's sensor.
		/// </summary>
		public static Vector3 acceleration => Vector3.zero;
	}

	public static class Screen
	{
		/// <summary>
		/// The screen size is fixed and never changes, unlike a real device screen.
		/// </summary>
		public static int width => 1280;
		public static int height => 720;
		public static int sleepTimeout;
	}

	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor = 7, IPhonePlayer, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer }
	public enum SystemLanguage { Arabic = 1, Chinese = 6, Dutch = 9, English, French = 14, German, Italian = 21, Japanese, Korean, Portuguese = 28, Russian = 30, Spanish = 34, Thai = 36, ChineseSimplified = 40, ChineseTraditional, Unknown }

	public static class Application
	{
		static string data;
		public static RuntimePlatform platform { get; set; }
		public static SystemLanguage systemLanguage { get; set; }
		public static int targetFrameRate;
		public static string bundleIdentifier => "jp.hokansenki.game";
		public static string persistentDataPath
		{
			get { Directory.CreateDirectory(data); return data; }
			set => data = Path.GetFullPath(value);
		}
		public static void Quit() => Engine.QuitRequested = true;
		internal static void Reset()
		{
			platform = RuntimePlatform.Android;
			systemLanguage = SystemLanguage.English;
			persistentDataPath = "savedata";
			targetFrameRate = -1;
		}
	}

	public static class Debug
	{
		/// <summary>
		/// Log messages are dropped while warnings and errors go to standard error; Unity logs all
		/// three.
		/// </summary>
		public static void Log(object m) { }
		public static void LogWarning(object m) => Console.Error.WriteLine("Warning: " + m);
		public static void LogError(object m) => Console.Error.WriteLine("Error: " + m);
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static void LoadScene(string name) => Engine.pendingScene = name;
		public static AsyncOperation LoadSceneAsync(string name) => Engine.loading = new AsyncOperation { scene = name };
	}
}

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		internal string scene;
		public bool allowSceneActivation = true;
		public float progress { get; internal set; }
		public bool isDone { get; internal set; }
	}
}
