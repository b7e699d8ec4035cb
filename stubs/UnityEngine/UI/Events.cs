// Stand-in for UnityEngine.Events: UnityEvent and UnityAction, listeners added in code and the inspector's persistent ones, run by Invoke.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase
	{
		// Persistent listeners (an object and its method, as the inspector stores them); Instantiate points them at the copy's objects.
		// A listener may hold the inspector's argument (an int, a string, an object), passed in place of the event's own.
		internal List<(Object target, MethodInfo method, object argument)> persistent = new List<(Object, MethodInfo, object)>();
		public int GetPersistentEventCount() => persistent.Count;
		public void AddPersistentListener(Object target, MethodInfo method, object argument = null) => persistent.Add((target, method, argument));
		public abstract void RemoveAllListeners();

		protected void InvokePersistent(params object[] args)
		{
			foreach (var (t, m, a) in persistent.ToArray())
				if (t)
					try { m.Invoke(t, m.GetParameters().Length == 0 ? null : a != null ? new[] { a } : args); }
					catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Throw(e.InnerException); }
		}
	}

	public class UnityEvent : UnityEventBase
	{
		UnityAction calls;
		public void AddListener(UnityAction call) => calls += call;
		public void RemoveListener(UnityAction call) => calls -= call;
		public override void RemoveAllListeners() => calls = null;
		public void Invoke() { InvokePersistent(); calls?.Invoke(); }
	}

	public class UnityEvent<T0> : UnityEventBase
	{
		UnityAction<T0> calls;
		public void AddListener(UnityAction<T0> call) => calls += call;
		public void RemoveListener(UnityAction<T0> call) => calls -= call;
		public override void RemoveAllListeners() => calls = null;
		public void Invoke(T0 arg0) { InvokePersistent(arg0); calls?.Invoke(arg0); }
	}
}
