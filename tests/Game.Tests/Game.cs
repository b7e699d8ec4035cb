using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	// Starts the game as the console player does: a fresh data folder, the server stand-in with a player state, scene 0.
	public sealed class Game : IDisposable, ILogHandler
	{
		// The exceptions the game's scripts threw (the engine logs them and goes on, as Unity does).
		public readonly System.Collections.Generic.List<Exception> Exceptions = new System.Collections.Generic.List<Exception>();
		/// <summary>
		/// Each Game gets its own folder, so saved data never passes from one test to the next;
		/// Dispose deletes it.
		/// </summary>
		public readonly string Data = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		IDisposable _server;

		// The game's and its plug-ins' static fields as a fresh process has them: each Start restores them, as a new run of the app would.
		static readonly System.Collections.Generic.List<(System.Reflection.FieldInfo field, object value)> statics = Snapshot();

		/// <summary>
		/// Runs once, on the first use of Game, before any test has started the game.
		/// </summary>
		static System.Collections.Generic.List<(System.Reflection.FieldInfo, object)> Snapshot()
		{
			var all = new System.Collections.Generic.List<(System.Reflection.FieldInfo, object)>();
			foreach (var type in typeof(ConnectionManager).Assembly.GetTypes().Concat(typeof(LeanTween).Assembly.GetTypes()).Where(t => !t.ContainsGenericParameters))
			{
				// Forcing the class constructor first means the snapshot holds each field's
				// initial value, not a default that a later first use would replace.
				System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(type.TypeHandle);
				// Literal constants are skipped because they have no storage and cannot be set.
				foreach (var f in type.GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
					if (!f.IsLiteral) all.Add((f, Copy(f.GetValue(null))));
			}
			return all;
		}

		/// <summary>
		/// Arrays, dictionaries and generic lists get a new container, so the game changing them
		/// leaves the snapshot as it was; the elements themselves are shared, as is any other
		/// value.
		/// </summary>
		static object Copy(object value)
		{
			switch (value)
			{
				case Array array: return array.Clone();
				case System.Collections.IDictionary dict:
					var d = (System.Collections.IDictionary)Activator.CreateInstance(value.GetType());
					foreach (System.Collections.DictionaryEntry e in dict) d[e.Key] = e.Value;
					return d;
				case System.Collections.IList list when value.GetType().IsGenericType:
					var l = (System.Collections.IList)Activator.CreateInstance(value.GetType());
					foreach (var item in list) l.Add(item);
					return l;
				default: return value;
			}
		}

		public Game(string state = "new_player.json", bool server = true)
		{
			Start(state, server);
		}

		public void Start(string state, bool server = true)
		{
			// The old server and sockets go before the statics are restored, so no late callback
			// writes into the fresh state.
			_server?.Dispose();
			WebsocketsManager.CleanUp(); // the last run's sockets closed, as the game's quit would: a late connect reaches none of its handlers
			PlayerLoop.ResetAll();
			foreach (var (field, value) in statics)
			{
				// Readonly fields cannot be reassigned, so their dictionaries and growable lists
				// are refilled in place, and any other readonly field keeps what the last run
				// left.
				if (!field.IsInitOnly) field.SetValue(null, Copy(value));
				else if (field.GetValue(null) is System.Collections.IDictionary dict) { dict.Clear(); foreach (System.Collections.DictionaryEntry e in (System.Collections.IDictionary)value) dict[e.Key] = e.Value; }
				else if (field.GetValue(null) is System.Collections.IList list && !list.IsFixedSize) { list.Clear(); foreach (var item in (System.Collections.IList)value) list.Add(item); }
			}
			Resources.prefabBuilders.Clear();
			Environment.SetEnvironmentVariable("UNITY_LOG", "0");
			// Every log now comes here: plain messages are dropped and exceptions are collected in
			// Exceptions.
			Debug.unityLogger.logHandler = this;
			// A null state starts the server without a state file, so the login goes by what is
			// already saved.
			_server = UnityPlayer.Program.Start(Data, server, state == null ? null : Path.Combine(GameServer.Server.StatesDir, state));
		}

		public GameServer.Server Server => (GameServer.Server)_server;

		// What the server stand-in has received: "host/path" of each HTTP request, "ws TEXT" of each WebSocket message.
		public string[] Received()
		{
			// The copy is taken under the list's lock, so a request arriving meanwhile cannot
			// change it mid-copy.
			lock (Server.Received) return Server.Received.ToArray();
		}

		// Runs frames, each lasting its real time as on a device, until done holds (true) or the frames run out (false).
		public static bool RunUntil(Func<bool> done, int frames = 900)
		{
			// The condition is checked before each frame and once after the last, so a condition
			// met on the final frame still counts.
			for (int i = 0; i < frames; i++)
			{
				if (done()) return true;
				PlayerLoop.RunFrame();
				// Sleeping for the frame's length keeps timers and network replies on real time.
				System.Threading.Thread.Sleep(TimeSpan.FromSeconds(PlayerLoop.frameStep));
			}
			return done();
		}

		// A person's tap on the object at path, then the frames that follow it.
		public static void Tap(string path, int frames = 15)
		{
			Assert.True(UnityPlayer.Program.Find(path) != null, "no object " + path);
			UnityPlayer.Program.Click(path);
			RunUntil(() => false, frames);
		}

		// Whether the server stand-in got a WebSocket message or an HTTP request holding text.
		public bool Got(string text) => Received().Any(r => r.Contains(text));

		public static string TextOf(string path) => GameObject.Find(path)?.GetComponent<UnityEngine.UI.Text>()?.text;

		public void LogFormat(LogType logType, UnityEngine.Object context, string format, params object[] args) { }
		public void LogException(Exception exception, UnityEngine.Object context) => Exceptions.Add(exception);

		public void Dispose()
		{
			_server?.Dispose();
			WebsocketsManager.CleanUp();
			PlayerLoop.ResetAll();
			// A folder still in use is left behind rather than failing the test.
			try { Directory.Delete(Data, true); } catch (IOException) { }
		}
	}
}
