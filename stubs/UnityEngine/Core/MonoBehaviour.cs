// Stand-in for the Unity engine (UnityEngine.dll): MonoBehaviour with its reflected lifecycle, coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, live, started;

		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

		// Finds a method as Unity does: any visibility, on the class or its bases; argc -1 = none or one parameter.
		internal static MethodInfo FindMethod(Type type, string name, int argc)
		{
			lock (methods)
			{
				if (methods.TryGetValue((type, name, argc), out var m)) return m;
				for (var t = type; t != null && m == null; t = t.BaseType)
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(x => x.Name == name && (argc < 0 ? x.GetParameters().Length <= 1 : x.GetParameters().Length == argc));
				return methods[(type, name, argc)] = m;
			}
		}

		internal static void Run(Action a)
		{
			try { a(); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			catch (Exception e) { Debug.LogException(e); }
		}

		internal bool Has(string name) => FindMethod(GetType(), name, 0) != null;

		internal void Call(string name, params object[] args)
		{
			var m = FindMethod(GetType(), name, args.Length);
			if (m == null) return;
			Run(() =>
			{
				if (m.Invoke(this, args) is IEnumerator e) StartCoroutine(e);
			});
		}

		internal void Refresh()
		{
			bool goActive = !destroyed && gameObject.activeInHierarchy;
			if (goActive && !awoken) { awoken = true; Call("Awake"); }
			bool want = !destroyed && _enabled && gameObject.activeInHierarchy;
			if (want && !live)
			{
				live = true;
				if (!started) PlayerLoop.pendingStart.Add(this);
				Call("OnEnable");
			}
			else if (!want && live) { live = false; Call("OnDisable"); }
			if (!goActive) StopAllCoroutines();
		}

		internal override void Kill()
		{
			if (destroyed) return;
			destroyed = true;
			Refresh();
			if (awoken) Call("OnDestroy");
			CancelInvoke();
			Drop(PlayerLoop.behaviours, this);
			Drop(gameObject.components, this);
		}

		public static void print(object message) => Debug.Log(message);

		public Coroutine StartCoroutine(IEnumerator routine) => StartCoroutine(routine, null);
		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			// A method name that matches nothing throws a NullReferenceException here, whereas
			// Unity only logs that the coroutine couldn't be started.
			var m = FindMethod(GetType(), methodName, -1);
			var e = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
			return StartCoroutine(e, methodName);
		}

		Coroutine StartCoroutine(IEnumerator routine, string method)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = this, root = routine, method = method };
			c.stack.Push(routine);
			PlayerLoop.coroutines.Add(c);
			c.Step();
			return c;
		}

		public void StopCoroutine(Coroutine routine) { if (routine != null && routine.owner == this) routine.Stop(); }
		public void StopCoroutine(IEnumerator routine) => Stop(c => c.root == routine);
		public void StopCoroutine(string methodName) => Stop(c => c.method == methodName);
		public void StopAllCoroutines() => Stop(c => true);
		void Stop(Func<Coroutine, bool> which)
		{
			foreach (var c in PlayerLoop.coroutines.ToArray()) if (c.owner == this && which(c)) c.Stop();
		}

		public void Invoke(string methodName, float time) => InvokeRepeating(methodName, time, -1f);
		public void InvokeRepeating(string methodName, float time, float repeatRate) =>
			PlayerLoop.invokes.Add(new PlayerLoop.Invocation { owner = this, method = methodName, at = Time.timeD + time, repeat = repeatRate });
		public void CancelInvoke() => PlayerLoop.invokes.RemoveAll(i => i.owner == this);
		public void CancelInvoke(string methodName) => PlayerLoop.invokes.RemoveAll(i => i.owner == this && i.method == methodName);
		public bool IsInvoking() => PlayerLoop.invokes.Any(i => i.owner == this);
		public bool IsInvoking(string methodName) => PlayerLoop.invokes.Any(i => i.owner == this && i.method == methodName);
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator root;
		internal string method;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal double resumeAt;
		internal int frame = -1;
		internal bool done;
		internal readonly List<Coroutine> waiters = new List<Coroutine>();

		// Runs the routine until its next yield (nested enumerators run inside it) and records what it waits for.
		internal void Step()
		{
			frame = Time.frameCount;
			wait = null;
			while (!done)
			{
				var e = stack.Peek();
				bool more = false;
				MonoBehaviour.Run(() => more = e.MoveNext());
				if (done) return;
				if (!more)
				{
					stack.Pop();
					if (stack.Count == 0) { Finish(); return; }
					continue;
				}
				var y = e.Current;
				if (y is IEnumerator n && !(y is CustomYieldInstruction)) { stack.Push(n); continue; }
				wait = y;
				if (y is WaitForSeconds w) resumeAt = Time.timeD + w.seconds;
				else if (y is Coroutine c && !c.done) c.waiters.Add(this);
				return;
			}
		}

		internal bool Ready()
		{
			switch (wait)
			{
				case null: return true;
				case WaitForSeconds _: return Time.timeD >= resumeAt - 1e-6;
				case WaitForEndOfFrame _: case WaitForFixedUpdate _: return false;
				case CustomYieldInstruction y: return !y.keepWaiting;
				case Coroutine c: return c.done;
				case AsyncOperation a: return a.isDone;
			}
			var p = wait.GetType().GetProperty("isDone");
			return p == null || (bool)p.GetValue(wait);
		}

		internal void Stop() { done = true; stack.Clear(); }

		void Finish()
		{
			done = true;
			foreach (var w in waiters) if (!w.done && w.wait == this) w.Step();
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public virtual void Reset() { }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		float seconds, until = -1;
		public WaitForSecondsRealtime(float time) { seconds = time; }
		public override bool keepWaiting
		{
			get
			{
				if (until < 0) until = Time.realtimeSinceStartup + seconds;
				return Time.realtimeSinceStartup < until - 1e-6f;
			}
		}
	}

	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting => !predicate();
	}

	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting => predicate();
	}

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		/// <summary>
		/// Progress jumps from 0 to 1 here, whereas Unity reports fractional progress while
		/// loading; this stub also has no completed event or allowSceneActivation.
		/// </summary>
		public float progress => isDone ? 1f : 0f;
	}
}
