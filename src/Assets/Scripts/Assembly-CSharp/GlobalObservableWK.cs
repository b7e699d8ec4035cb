/*
 * Static registry from each message to its observer list. An observer is added at most once per
 * message, and Notify calls each one for that message in registration order.
 */
using System.Collections.Generic;

public static class GlobalObservableWK
{
	private static readonly Dictionary<EObserverMessageWK, List<IObserverWK>> _observers = new Dictionary<EObserverMessageWK, List<IObserverWK>>();

	public static void Register(EObserverMessageWK message, IObserverWK observer)
	{
		List<IObserverWK> list;
		if (!_observers.TryGetValue(message, out list))
			_observers[message] = list = new List<IObserverWK>();
		if (!list.Contains(observer))
			list.Add(observer);
	}

	public static void UnRegister(EObserverMessageWK message, IObserverWK observer)
	{
		List<IObserverWK> list;
		if (_observers.TryGetValue(message, out list))
			list.Remove(observer);
	}

	public static void Notify(EObserverMessageWK message, object sender, object data = null)
	{
		List<IObserverWK> list;
		if (!_observers.TryGetValue(message, out list))
			return;
		// The loop runs over a copy, so observers may register or unregister while being notified.
		foreach (IObserverWK observer in list.ToArray())
			observer.Notify(message, sender, data);
	}
}
