// Stands in for the Unity player loop: messages, coroutines, scenes, time and input, driven by the console host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.UI;

namespace UnityEngine
{
	public static class ConsoleEngine
	{
		internal static readonly List<GameObject> all = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> routines = new List<Coroutine>();
		internal static readonly List<Collider2D> colliders = new List<Collider2D>();
		internal static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D>();
		internal static readonly List<Animator> animators = new List<Animator>();
		internal static readonly List<(Object obj, double due)> destroyQueue = new List<(Object, double)>();
		internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly Dictionary<(Type, string), (MethodInfo, int)> msgCache = new Dictionary<(Type, string), (MethodInfo, int)>();
		internal static bool building, inEndOfFrame;
		internal static string activeScene = "", pendingScene;
		static double fixedAcc;

		public static bool QuitRequested { get; set; }
		public static bool NetworkOn { get; set; } = true;

		public static void Print(string line) { Console.Out.WriteLine(line); Console.Out.Flush(); }
		public static void RegisterScene(string name, Action build) { scenes[name] = build; }
		public static void LoadFirstScene(string name) { Build(name); }

		public static void MarkPrefab(GameObject go)
		{
			go.transform.SetParent(null, false);
			MarkAsset(go.transform);
			all.RemoveAll(g => g.asset);
			behaviours.RemoveAll(c => c.go.asset);
			pendingStart.RemoveAll(c => c.go.asset);
			colliders.RemoveAll(c => c.go.asset);
			bodies.RemoveAll(c => c.go.asset);
			animators.RemoveAll(c => c.go.asset);
		}
		static void MarkAsset(Transform t) { t.go.asset = true; foreach (Transform c in t.children) MarkAsset(c); }

		public static IEnumerable<GameObject> Roots() { return all.FindAll(g => !g.destroyed && g.transform.parent == null); }

		public static GameObject Find(string pathOrName)
		{
			string[] parts = pathOrName.Split('/');
			foreach (GameObject go in all)
			{
				if (go.name != parts[parts.Length - 1] || !go.activeInHierarchy) continue;
				Transform t = go.transform;
				int i = parts.Length - 2;
				for (; i >= 0; i--) { t = t.parent; if (t == null || t.name != parts[i]) break; }
				if (i < 0) return go;
			}
			return null;
		}

		public static void Tap(GameObject go)
		{
			try
			{
				Button b = go.GetComponent<Button>();
				Toggle tg = go.GetComponent<Toggle>();
				if (b != null) { if (b.interactable && b.enabled) b.onClick.Invoke(); }
				else if (tg != null) { if (tg.interactable && tg.enabled) tg.isOn = !tg.isOn; }
				else if (go.GetComponent<InputField>() == null) SendAll(go, "OnMouseUpAsButton", null, false);
			}
			catch (Exception e) { Report(e); }
			Frame();
		}

		public static void KeyDown(KeyCode key) { keys.Add(key); }
		public static void SetFocus(bool focus) { Broadcast("OnApplicationFocus", focus); Frame(); }
		public static void SetPause(bool pause) { Broadcast("OnApplicationPause", pause); Frame(); }
		public static void Quit() { Broadcast("OnApplicationQuit", null); PlayerPrefs.Save(); }
		static void Broadcast(string msg, object arg)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray()) if (mb.awoken && !mb.destroyed && mb.go.activeInHierarchy) Send(mb, msg, arg);
		}
		static void SendAll(GameObject go, string msg, object arg, bool enabledOnly)
		{
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed && (!enabledOnly || mb.enabled)) Send(mb, msg, arg);
		}

		public static void Wait(float seconds)
		{
			int n = Math.Max(1, (int)Math.Ceiling(seconds * 60 - 1e-4));
			for (int i = 0; i < n; i++) Frame();
		}

		public static void Frame()
		{
			if (pendingScene != null) { string s = pendingScene; pendingScene = null; UnloadScene(); Build(s); }
			Time.frameCount++;
			Time.deltaTime = Time.timeScale / 60f;
			Time.timeAsDouble += Time.deltaTime;
			Time.unscaledTime += 1 / 60f;
			RunStarts();
			fixedAcc += Time.deltaTime;
			float dt = Time.deltaTime;
			while (fixedAcc >= Time.fixedDeltaTime - 1e-6)
			{
				fixedAcc -= Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				foreach (MonoBehaviour mb in behaviours.ToArray()) if (Runnable(mb)) Send(mb, "FixedUpdate");
				Rigidbody2D.Step(Time.fixedDeltaTime);
			}
			Time.deltaTime = dt;
			foreach (MonoBehaviour mb in behaviours.ToArray()) if (Runnable(mb)) Send(mb, "Update");
			foreach (Coroutine c in routines.ToArray()) if (c.Ready()) c.Step();
			foreach (Animator a in animators.ToArray()) a.Tick(dt);
			inEndOfFrame = true;
			foreach (Coroutine c in routines.ToArray()) if (c.wait == Coroutine.Wait.EndOfFrame && c.frame <= Time.frameCount && !c.done) c.Step();
			inEndOfFrame = false;
			for (bool any = true; any;)
			{
				any = false;
				foreach (var d in destroyQueue.ToArray())
					if (d.due <= Time.timeAsDouble + 1e-6) { destroyQueue.Remove(d); DestroyNow(d.obj); any = true; }
			}
			keys.Clear();
			Compact();
		}

		static bool Runnable(MonoBehaviour mb)
		{
			if (mb.destroyed || !mb.awoken || !mb.enabledFlag || !mb.go.activeInHierarchy) return false;
			if (!mb.started) { mb.started = true; Send(mb, "Start"); }
			return !mb.destroyed && mb.enabledFlag && mb.go.activeInHierarchy;
		}

		static void RunStarts()
		{
			foreach (MonoBehaviour mb in pendingStart.ToArray())
				if (!mb.started && !mb.destroyed && mb.enabledFlag && mb.go.activeInHierarchy) { mb.started = true; Send(mb, "Start"); }
			pendingStart.RemoveAll(mb => mb.started || mb.destroyed);
		}

		static void Compact()
		{
			all.RemoveAll(g => g.destroyed);
			behaviours.RemoveAll(c => c.destroyed);
			colliders.RemoveAll(c => c.destroyed);
			bodies.RemoveAll(c => c.destroyed);
			animators.RemoveAll(c => c.destroyed);
			routines.RemoveAll(c => c.done);
		}

		internal static void LoadScene(string name)
		{
			if (string.IsNullOrEmpty(name)) name = activeScene;
			if (!scenes.ContainsKey(name)) { Print("Error: Scene '" + name + "' couldn't be loaded because it has not been added to the build settings"); return; }
			pendingScene = name;
		}

		static void UnloadScene()
		{
			foreach (GameObject go in all.ToArray()) if (!go.destroyed && go.transform.parent == null && !go.dontDestroy) DestroyNow(go);
			Compact();
		}

		static void Build(string name)
		{
			activeScene = name;
			building = true;
			try { scenes[name](); }
			finally { building = false; }
			foreach (GameObject go in all.ToArray()) if (go.activeInHierarchy) ActivateOne(go);
		}

		internal static void Register(Component c)
		{
			if (c is MonoBehaviour mb) behaviours.Add(mb);
			else if (c is Collider2D col) colliders.Add(col);
			else if (c is Rigidbody2D rb) bodies.Add(rb);
			else if (c is Animator an) animators.Add(an);
		}

		static void Subtree(Transform t, List<GameObject> list, bool activeOnly)
		{
			list.Add(t.go);
			foreach (Transform c in t.children) if (!activeOnly || c.go.activeSelfFlag) Subtree(c, list, activeOnly);
		}

		internal static void Activate(GameObject root)
		{
			var list = new List<GameObject>();
			Subtree(root.transform, list, true);
			foreach (GameObject go in list) if (go.activeInHierarchy) ActivateOne(go);
		}
		internal static void ActivateOne(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour mb) { if (!go.activeInHierarchy) return; ActivateOne(mb); }
		}
		internal static void ActivateOne(MonoBehaviour mb)
		{
			if (mb.destroyed) return;
			if (!mb.awoken) { mb.awoken = true; pendingStart.Add(mb); Send(mb, "Awake"); }
			if (mb.enabledFlag && !mb.enableSent && !mb.destroyed && mb.go.activeInHierarchy) { mb.enableSent = true; Send(mb, "OnEnable"); }
		}

		internal static void Deactivate(GameObject root)
		{
			var list = new List<GameObject>();
			Subtree(root.transform, list, true);
			foreach (GameObject go in list)
				foreach (Component c in go.components.ToArray())
					if (c is MonoBehaviour mb)
					{
						mb.StopAllCoroutines();
						if (mb.enableSent) { mb.enableSent = false; Send(mb, "OnDisable"); }
					}
		}

		internal static void DestroyNow(Object obj)
		{
			if ((object)obj == null || obj.destroyed) return;
			if (obj is GameObject root)
			{
				if (root.activeInHierarchy) Deactivate(root);
				var list = new List<GameObject>();
				Subtree(root.transform, list, false);
				foreach (GameObject go in list)
					foreach (Component c in go.components.ToArray())
						if (c is MonoBehaviour mb && mb.awoken) { mb.StopAllCoroutines(); Send(mb, "OnDestroy"); }
				foreach (GameObject go in list) { go.destroyed = true; foreach (Component c in go.components) c.destroyed = true; }
				root.transform._parent?.children.Remove(root.transform);
				root.transform._parent = null;
			}
			else if (obj is Component c && !(c is Transform))
			{
				if (c is MonoBehaviour mb)
				{
					mb.StopAllCoroutines();
					if (mb.enableSent) { mb.enableSent = false; Send(mb, "OnDisable"); }
					if (mb.awoken) Send(mb, "OnDestroy");
				}
				c.destroyed = true;
				c.go.components.Remove(c);
			}
			else if (!(obj is Component)) obj.destroyed = true;
		}

		internal static void Send(MonoBehaviour mb, string name, object arg = null)
		{
			Type t = mb.GetType();
			if (!msgCache.TryGetValue((t, name), out var m))
			{
				for (Type k = t; k != null && m.Item1 == null && k != typeof(MonoBehaviour); k = k.BaseType)
					foreach (MethodInfo mi in k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (mi.Name == name && !mi.ContainsGenericParameters && mi.GetParameters().Length <= (name.StartsWith("OnApplicationP") || name.StartsWith("OnApplicationF") || name.StartsWith("OnCollision") ? 1 : 0)) { m = (mi, mi.GetParameters().Length); break; }
				msgCache[(t, name)] = m;
			}
			if (m.Item1 == null) return;
			try
			{
				object r = m.Item1.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, m.Item2 == 0 ? null : new[] { arg }, null);
				if (r is IEnumerator e) mb.StartCoroutine(e);
			}
			catch (Exception e) { Report(e); }
		}

		internal static void Report(Exception e)
		{
			if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			Print("Exception: " + e.GetType().Name + ": " + e.Message);
			string st = e.StackTrace;
			if (!string.IsNullOrEmpty(st)) Print(st.Split('\n')[0].Trim());
		}
	}

	public static class Time
	{
		/// <summary>
		/// Each frame sets this to timeScale/60, as if the game always ran at exactly 60 frames per
		/// second; Unity uses the real time since the last frame.
		/// </summary>
		public static float deltaTime { get; internal set; } = 1 / 60f;
		public static float time { get { return (float)timeAsDouble; } }
		public static double timeAsDouble { get; internal set; }
		/// <summary>
		/// This stub advances it by exactly 1/60 each frame, whatever the real elapsed time, while
		/// Unity follows the real clock.
		/// </summary>
		public static float unscaledTime { get; internal set; }
		/// <summary>
		/// This stub fixes it at 0.02 with no setter, while Unity lets scripts change
		/// fixedDeltaTime.
		/// </summary>
		public static float fixedDeltaTime { get { return 0.02f; } }
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; internal set; }
	}

	/// <summary>
	/// Only Escape is defined in this stub, while Unity's KeyCode has a value for every key.
	/// </summary>
	public enum KeyCode { Escape = 27 }

	public static class Input
	{
		public static bool GetKeyDown(KeyCode key) { return ConsoleEngine.keys.Contains(key); }
		public static bool multiTouchEnabled { get; set; } = true;
	}

	public class YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	/// <summary>
	/// This stub leaves it empty, and Coroutine.Step treats it like yield null, so a coroutine that
	/// yields one resumes on the next frame; Unity waits until the operation completes.
	/// </summary>
	public class AsyncOperation : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal enum Wait { Frame, Seconds, EndOfFrame, Child }
		internal MonoBehaviour owner;
		IEnumerator body;
		internal Wait wait;
		internal int frame;
		double resumeAt;
		internal bool done;
		List<Coroutine> waiters;

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator body)
		{
			var c = new Coroutine { owner = owner, body = body };
			owner.routines.Add(c);
			ConsoleEngine.routines.Add(c);
			c.Step();
			return c;
		}

		internal bool Ready()
		{
			if (done || frame >= Time.frameCount) return false;
			return wait == Wait.Frame || (wait == Wait.Seconds && Time.timeAsDouble + 1e-6 >= resumeAt);
		}

		internal void Step()
		{
			bool more;
			try { more = body.MoveNext(); }
			catch (Exception e) { ConsoleEngine.Report(e); more = false; }
			if (done) return;
			if (!more) { Finish(true); return; }
			object y = body.Current;
			frame = Time.frameCount;
			wait = Wait.Frame;
			if (y is WaitForSeconds ws) { wait = Wait.Seconds; resumeAt = Time.timeAsDouble + ws.seconds; }
			else if (y is WaitForEndOfFrame) { wait = Wait.EndOfFrame; if (ConsoleEngine.inEndOfFrame) frame++; }
			else if (y is IEnumerator e) y = Start(owner, e);
			if (y is Coroutine c && !c.done) { wait = Wait.Child; (c.waiters ??= new List<Coroutine>()).Add(this); }
		}

		internal void Stop() { if (!done) Finish(false); }
		void Finish(bool natural)
		{
			done = true;
			owner.routines.Remove(this);
			if (natural && waiters != null) foreach (Coroutine w in waiters) if (!w.done && w.wait == Wait.Child) w.Step();
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() { return new Scene { name = ConsoleEngine.activeScene }; }
		public static void LoadScene(string sceneName) { ConsoleEngine.LoadScene(sceneName); }
	}
}
