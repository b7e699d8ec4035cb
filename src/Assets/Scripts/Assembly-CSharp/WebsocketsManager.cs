/*
 * Keeps one websocket per URL, shared by all its subscribers, and reconnects it when it is lost.
 * Init must run first, because connecting and the timers use the coroutine delegates it stores.
 * OpenWebsocket registers a subscriber and connects unless a connection or retry is already under
 * way. Connect's handlers pass open, message, close and error on to the subscribers. Any close,
 * error or timeout goes to Lost, which retries after a second up to the attempt limit and keeps
 * queued messages, then reports the error. Pausing drops every connection, and unpausing
 * reconnects those that still have subscribers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BestHTTP.WebSocket;
using SimpleJSON;
using UnityEngine;

public static class WebsocketsManager
{
	class Socket
	{
		public List<IRemoteDataSubscriber> subscribers = new List<IRemoteDataSubscriber>();
		public WebSocket ws;
		/// <summary>
		/// Holds the connect timeout or the retry delay; while it is set, OpenWebsocket treats the
		/// connection as already under way.
		/// </summary>
		public Coroutine timer;
		/// <summary>
		/// Retries used since the last open; opening, giving up and each fresh connect reset it.
		/// </summary>
		public int attempts;
		public List<string> pending = new List<string>(); // sent while the socket still connects: sent once it opens
	}

	static Dictionary<string, Socket> _sockets = new Dictionary<string, Socket>();
	static Func<IEnumerator, Coroutine> _startCoroutine;
	static Action<Coroutine> _stopCoroutine;
	static Action<string> _onOpened;
	static bool _reconnect;
	static float _timeout;
	static int _attempts;
	static bool _paused;

	public static void Init(Func<IEnumerator, Coroutine> startCoroutine, Action<Coroutine> stopCoroutine, bool reconnect, float timeout, int attempts)
	{
		_startCoroutine = startCoroutine;
		_stopCoroutine = stopCoroutine;
		SetReconnectData(reconnect, timeout, attempts);
	}

	public static void SetReconnectData(bool reconnect, float timeout, int attempts)
	{
		_reconnect = reconnect;
		_timeout = timeout;
		_attempts = attempts;
	}

	public static void CleanUp()
	{
		// Closes every websocket and forgets all URLs and their subscribers.
		foreach (Socket s in _sockets.Values)
		{
			Drop(s);
		}
		_sockets.Clear();
		_onOpened = null;
		_paused = false;
	}

	public static void ResetCallbacks()
	{
		_onOpened = null;
	}

	public static void AddOnWSOpenedCallback(Action<string> callback)
	{
		_onOpened += callback;
	}

	public static void OpenWebsocket(string url, IRemoteDataSubscriber subscriber)
	{
		Subscribe(url, subscriber);
		Socket s = _sockets[url];
		// With no websocket and no waiting retry, a fresh connect starts; a socket still
		// connecting just gains the subscriber, which OnOpen will reach.
		if (s.ws == null && s.timer == null)
		{
			s.attempts = 0;
			Connect(url, s);
		}
		else if (s.ws != null && s.ws.IsOpen)
		{
			subscriber.OnOpen(s.ws);
		}
	}

	public static void Subscribe(string url, IRemoteDataSubscriber subscriber)
	{
		Socket s;
		if (!_sockets.TryGetValue(url, out s))
		{
			_sockets[url] = s = new Socket();
		}
		if (!s.subscribers.Contains(subscriber))
		{
			s.subscribers.Add(subscriber);
		}
	}

	public static void UnSubscribe(string url, IRemoteDataSubscriber subscriber)
	{
		Socket s;
		if (_sockets.TryGetValue(url, out s))
		{
			s.subscribers.Remove(subscriber);
		}
	}

	public static void Send(string url, string message)
	{
		Socket s;
		if (_sockets.TryGetValue(url, out s) && s.ws != null && s.ws.IsOpen)
		{
			s.ws.Send(message);
		}
		else if (s != null && s.ws != null)
		{
			s.pending.Add(message);
		}
	}

	public static void Send(string url, JSONClass message)
	{
		Send(url, message.ToString());
	}

	public static bool IsOpen(string url)
	{
		Socket s;
		return _sockets.TryGetValue(url, out s) && s.ws != null && s.ws.IsOpen;
	}

	public static void OnPaused()
	{
		_paused = true;
		foreach (Socket s in _sockets.Values)
		{
			Drop(s);
		}
	}

	public static void OnUnPaused()
	{
		_paused = false;
		foreach (KeyValuePair<string, Socket> kv in _sockets)
		{
			if (kv.Value.ws == null && kv.Value.subscribers.Count > 0)
			{
				kv.Value.attempts = 0;
				Connect(kv.Key, kv.Value);
			}
		}
	}

	static void Connect(string url, Socket s)
	{
		WebSocket ws = s.ws = new WebSocket(new Uri(url));
		ws.StartPingThread = true;
		ws.OnOpen = w => {
			// A retry replaces s.ws, so events from an older websocket are ignored.
			if (s.ws != w) return;
			// Cancels the connect timeout.
			Stop(s);
			s.attempts = 0;
			if (_onOpened != null) _onOpened(url);
			Each(s, sub => sub.OnOpen(w));
			foreach (string m in s.pending) w.Send(m);
			s.pending.Clear();
		};
		ws.OnMessage = (w, m) => {
			// Each stops at the first subscriber that returns true; if none handles the message,
			// all of them get OnMessageNotHandled.
			if (s.ws == w && !Each(s, sub => sub.OnMessage(w, m)))
			{
				Each(s, sub => sub.OnMessageNotHandled(w, m));
			}
		};
		ws.OnClosed = (w, code, m) => {
			if (s.ws != w) return;
			// s.ws is cleared first, so the Drop inside Lost does not close this websocket again.
			s.ws = null;
			Each(s, sub => sub.OnClosed(w, code, m));
			Lost(url, s, w, new Exception("closed " + code + " " + m));
		};
		ws.OnError = (w, e) => {
			if (s.ws != w) return;
			s.ws = null;
			Lost(url, s, w, e);
		};
		ws.Open();
		s.timer = _startCoroutine(Timeout(url, s, ws));
	}

	static IEnumerator Timeout(string url, Socket s, WebSocket ws)
	{
		yield return new WaitForSeconds(_timeout);
		s.timer = null;
		// Fails only if this websocket is still current; an open would already have stopped this
		// coroutine.
		if (s.ws == ws)
		{
			Lost(url, s, ws, new TimeoutException(url));
		}
	}

	static void Lost(string url, Socket s, WebSocket ws, Exception e)
	{
		// Copied before Drop clears the list, so a retry keeps the queued messages.
		List<string> pending = new List<string>(s.pending);
		Drop(s);
		// While paused there is neither a retry nor an error; OnUnPaused reconnects.
		if (_paused)
		{
			return;
		}
		// The post-increment allows exactly _attempts retries: with 3, attempts 0, 1 and 2 retry,
		// and at 3 subscribers get OnError.
		if (_reconnect && s.attempts++ < _attempts)
		{
			s.pending.AddRange(pending);
			s.timer = _startCoroutine(Retry(url, s));
			return;
		}
		s.attempts = 0;
		Each(s, sub => sub.OnError(ws, e));
	}

	static IEnumerator Retry(string url, Socket s)
	{
		yield return new WaitForSeconds(1f);
		s.timer = null;
		Connect(url, s);
	}

	static void Stop(Socket s)
	{
		if (s.timer != null)
		{
			_stopCoroutine(s.timer);
			s.timer = null;
		}
	}

	static void Drop(Socket s)
	{
		Stop(s);
		s.pending.Clear();
		if (s.ws != null)
		{
			WebSocket ws = s.ws;
			// s.ws is cleared before Close, so the close handler sees another websocket and
			// ignores the event.
			s.ws = null;
			ws.Close();
		}
	}

	static bool Each(Socket s, Func<IRemoteDataSubscriber, bool> call)
	{
		// Iterates a copy, so a subscriber may unsubscribe during the call.
		foreach (IRemoteDataSubscriber sub in s.subscribers.ToArray())
		{
			if (call(sub)) return true;
		}
		return false;
	}
}
