using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	// Starts the game as the console player does: a fresh data folder, the server stand-in with a player state, scene 0.
	public sealed class Game : IDisposable
	{
		public readonly string Data = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		IDisposable _server;

		public Game(string state = "new_player.json")
		{
			Start(state);
		}

		public void Start(string state, bool server = true)
		{
			_server?.Dispose();
			PlayerLoop.ResetAll();
			Environment.SetEnvironmentVariable("UNITY_LOG", "0");
			_server = UnityPlayer.Program.Start(Data, server, state == null ? null : Path.Combine(GameServer.Server.StatesDir, state));
		}

		// Runs frames until done holds (true) or the frames run out (false).
		public static bool RunUntil(Func<bool> done, int frames = 3000)
		{
			for (int i = 0; i < frames; i++)
			{
				if (done()) return true;
				PlayerLoop.RunFrame();
			}
			return done();
		}

		public void Dispose()
		{
			_server?.Dispose();
			PlayerLoop.ResetAll();
			try { Directory.Delete(Data, true); } catch (IOException) { }
		}
	}
}
