/*
 * Checks resource limits on a player parsed from the veteran's login state. The shared LoggedIn
 * fixture starts one game and waits for the main menu, and Fresh then builds a separate Player
 * from the connection's stored state.
 */
using System;
using SimpleJSON;
using Xunit;

namespace Game.Tests
{
	// The player's state as every screen reads it, built as PlayerManager.Init builds it from the veteran's login state.
	public class PlayerTests : IClassFixture<PlayerTests.LoggedIn>
	{
		public sealed class LoggedIn : IDisposable
		{
			readonly Game _game = new Game("veteran.json");
			/// <summary>
			/// The assert fails the fixture if the main menu never appears, so no test in the class
			/// runs without a logged-in game.
			/// </summary>
			public LoggedIn() { Assert.True(Game.RunUntil(() => MainMenuController.Instance != null)); }
			public void Dispose() => _game.Dispose();
		}

		static Player Fresh()
		{
			var player = new Player();
			player.ParseUserData(JSON.Parse(ConnectionManager.Instance.objData["state"].ToString()).AsObject);
			return player;
		}

		[Fact]
		public void ResourcesStopAtTheStorageAndAreRefusedWhenShort()
		{
			var player = Fresh();
			player.AddResources(1000000, 1000000);
			Assert.Equal(player.GetMaximumTitaniumStorage(), player.GetTitanium());
			Assert.Equal(player.GetMaximumUraniumStorage(), player.GetUranium());
			int t = player.GetTitanium(), credits = player.GetCredits();
			Assert.False(player.RemoveResources(0, 0, credits + 1, save: false));
			Assert.False(player.ResourcesAvailable(0, 0, credits + 5, out _, out _, out int missing));
			// Asking for 5 credits over the balance reports exactly 5 missing.
			Assert.Equal(5, missing);
			// Removing exactly the held titanium succeeds, empties it and leaves credits
			// untouched.
			Assert.True(player.RemoveResources(t, 0, 0, save: false));
			Assert.Equal(0, player.GetTitanium());
			Assert.Equal(credits, player.GetCredits());
		}
	}
}
