// Stand-in for the Unity engine (UnityEngine.dll): the player's frame loop (script phases, coroutines, Invoke, deferred Destroy) and Time.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		/// <summary>
		/// Time in this stub advances by this fixed step every frame, however much real time
		/// passed, whereas Unity measures the actual frame time.
		/// </summary>
		public static float frameStep = 1f / 30f;
		internal static bool assetMode;
		internal static readonly List<GameObject> roots = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static readonly List<(Object obj, double at)> destroyQueue = new List<(Object, double)>();
		static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();

		internal class Invocation { public MonoBehaviour owner; public string method; public double at; public float repeat; }

		public static List<GameObject> Roots => roots.ToList();
		public static List<GameObject> AllObjects => roots.ToArray().SelectMany(g => g.Tree(true)).ToList();

		public static void Post(Action action) => posted.Enqueue(action);

		// A Post for work started now: what it brings after a ResetAll (a new run of the game) is dropped.
		public static Action<Action> Poster() { int at = runs; return a => { if (at == runs) Post(a); }; }
		static int runs;

		// Runs build with new GameObjects kept out of the scene, as prefab assets are (no scripts run on them).
		public static T Asset<T>(Func<T> build)
		{
			bool was = assetMode;
			assetMode = true;
			try { return build(); } finally { assetMode = was; }
		}

		public static void RunFrame()
		{
			Time.Advance(frameStep);
			while (posted.TryDequeue(out var a)) MonoBehaviour.Run(a);
			for (int pass = 0; pass < 10 && pendingStart.Count > 0; pass++)
			{
				var starts = pendingStart.ToArray();
				pendingStart.Clear();
				foreach (var mb in starts)
					if (mb.live && !mb.started && !mb.destroyed) { mb.started = true; mb.Call("Start"); }
			}
			while (Time.fixedTimeD + Time.fixedDeltaTime <= Time.timeD + 1e-6)
			{
				Time.fixedTimeD += Time.fixedDeltaTime;
				Phase("FixedUpdate");
				Resume(c => c.wait is WaitForFixedUpdate);
			}
			Phase("Update");
			foreach (var i in invokes.ToArray())
			{
				if (i.at > Time.timeD + 1e-6 || !invokes.Contains(i)) continue;
				if (i.repeat < 0) invokes.Remove(i); else i.at += Math.Max(i.repeat, 1e-3f);
				if (!i.owner.destroyed) i.owner.Call(i.method);
			}
			Resume(c => c.frame != Time.frameCount && c.Ready());
			Phase("LateUpdate");
			Resume(c => c.wait is WaitForEndOfFrame);
			var due = destroyQueue.FindAll(d => d.at <= Time.timeD + 1e-6);
			destroyQueue.RemoveAll(d => d.at <= Time.timeD + 1e-6);
			foreach (var d in due) Object.DestroyImmediate(d.obj);
			SceneManagement.SceneManager.EndOfFrame();
		}

		static void Phase(string method)
		{
			foreach (var mb in behaviours.ToArray())
				if (mb.live && mb.started && mb.Has(method)) mb.Call(method);
		}

		static void Resume(Func<Coroutine, bool> ready)
		{
			coroutines.RemoveAll(c => c.done);
			foreach (var c in coroutines.ToArray())
				if (!c.done && ready(c)) c.Step();
		}

		internal static void SendAll(string method, params object[] args)
		{
			foreach (var mb in behaviours.ToArray()) if (mb.live) mb.Call(method, args);
		}

		public static void ApplicationPause(bool paused) => SendAll("OnApplicationPause", paused);

		public static void ResetAll()
		{
			foreach (var g in roots.ToArray()) g.Kill();
			roots.Clear(); behaviours.Clear(); pendingStart.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear();
			runs++;
			while (posted.TryDequeue(out _)) { }
			Time.Reset();
			Input.tapFrame = -9;
			PlayerPrefs.cache = null;
			Resources.cache.Clear();
			SceneManagement.SceneManager.Reset();
			Application.quitRequested = false;
		}
	}

	public static class Time
	{
		internal static double timeD, unscaledD, levelStart, fixedTimeD;
		public static float timeScale = 1f;
		public static float fixedDeltaTime = 0.02f;
		public static float time => (float)timeD;
		/// <summary>
		/// Stays the frame's step even inside FixedUpdate, where Unity returns fixedDeltaTime
		/// instead.
		/// </summary>
		public static float deltaTime { get; private set; }
		public static float unscaledTime => (float)unscaledD;
		public static float unscaledDeltaTime { get; private set; }
		/// <summary>
		/// Grows only by the frame step in Advance, so it stands still within a frame, unlike
		/// Unity's real clock.
		/// </summary>
		public static float realtimeSinceStartup => (float)unscaledD;
		public static float timeSinceLevelLoad => (float)(timeD - levelStart);
		public static int frameCount { get; private set; }

		internal static void Advance(float step)
		{
			frameCount++;
			unscaledDeltaTime = step;
			unscaledD += step;
			deltaTime = step * timeScale;
			timeD += deltaTime;
		}

		internal static void Reset()
		{
			timeD = unscaledD = levelStart = fixedTimeD = 0;
			deltaTime = unscaledDeltaTime = 0;
			frameCount = 0;
			timeScale = 1f;
		}
	}
}
