/*
 * Static handler stack with a lazily created listener that survives scene loads and checks Escape
 * every frame, calling only the newest handler.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// The device's back button: the last registered handler gets it, and is dropped when it returns true.
public class ReturnHandlersManager : MonoBehaviour
{
	private static readonly List<Func<bool>> _handlers = new List<Func<bool>>();
	private static bool _inited;
	private static ReturnHandlersManager _listener;

	public static void SetInited(bool inited)
	{
		_inited = inited;
	}

	public static void RegisterHandler(Func<bool> handler, bool force = false)
	{
		// Until SetInited(true) is called, registrations are ignored unless forced.
		if (!_inited && !force)
			return;
		// Removing before adding moves a handler that is already registered to the top instead of
		// listing it twice.
		_handlers.Remove(handler);
		_handlers.Add(handler);
		if (_listener == null) {
			GameObject go = new GameObject("ReturnHandlersManager");
			DontDestroyOnLoad(go);
			_listener = go.AddComponent<ReturnHandlersManager>();
		}
	}

	public static void UnRegisterHandler(Func<bool> handler)
	{
		_handlers.Remove(handler);
	}

	void Update()
	{
		if (!Input.GetKeyDown(KeyCode.Escape) || _handlers.Count == 0)
			return;
		Func<bool> handler = _handlers[_handlers.Count - 1];
		// A handler returning false stays on top and gets the next press too.
		if (handler())
			_handlers.Remove(handler);
	}
}
