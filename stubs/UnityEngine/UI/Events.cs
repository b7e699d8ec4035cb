// Stand-in for UnityEngine.Events: UnityEvent and UnityAction, listeners added in code and run by Invoke.
namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public abstract class UnityEventBase
	{
		// Persistent listeners come from the inspector; scenes here are built in code, so there are none.
		public int GetPersistentEventCount() => 0;
		public abstract void RemoveAllListeners();
	}

	public class UnityEvent : UnityEventBase
	{
		UnityAction calls;
		public void AddListener(UnityAction call) => calls += call;
		public void RemoveListener(UnityAction call) => calls -= call;
		public override void RemoveAllListeners() => calls = null;
		public void Invoke() => calls?.Invoke();
	}

	public class UnityEvent<T0> : UnityEventBase
	{
		UnityAction<T0> calls;
		public void AddListener(UnityAction<T0> call) => calls += call;
		public void RemoveListener(UnityAction<T0> call) => calls -= call;
		public override void RemoveAllListeners() => calls = null;
		public void Invoke(T0 arg0) => calls?.Invoke(arg0);
	}
}
