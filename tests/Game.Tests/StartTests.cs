/*
 * Runs the game from a data file as a person would and checks each way it starts. A new player
 * registers into the tutorial, a veteran reaches the main menu with the top bar filled, a restart
 * reuses the stored user id, and an unreachable server shows the connection error popup. Each test
 * owns its Game in a using block.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	// The start's jobs, from the console player's start as a person would run them.
	public class StartTests
	{
		[Fact]
		public void ANewPlayerRegistersAndTheTutorialBegins()
		{
			using (var game = new Game("new_player.json"))
			{
				// Passes 1800 as RunUntil's second argument and waits for both the tutorial scene
				// and an init_state command among the received messages.
				Assert.True(Game.RunUntil(() => SceneManager.GetActiveScene().name == "TutorialHangarScene" && game.Received().Any(r => r.Contains("\"cmd\":\"init_state\"")), 1800));
				Assert.False(string.IsNullOrEmpty(PlayerPrefs.GetString("userId")));
				// A request ending in "/tw/" carries no user id, unlike the returning login
				// checked in the next test.
				Assert.Contains(game.Received(), r => r.EndsWith("/tw/"));
				Assert.Equal(1, PlayerManager.Instance.player.Level);
			}
		}

		[Fact]
		public void APlayerPastTheTutorialReachesTheMainMenuWithItsStateInTheTopBar()
		{
			using (var game = new Game("veteran.json"))
			{
				Assert.True(Game.RunUntil(() => MainMenuController.Instance != null && Game.TextOf("TopBar/lblPlayerName") == "Veteran"));
				Assert.Empty(game.Exceptions);
				Assert.Equal(4, GameDataManager.Instance.titanTypesPlain.Select(t => t.titanClass).Distinct().Count());
				Assert.Equal("MainMenuSceneAndroid", SceneManager.GetActiveScene().name);
				Assert.Equal("4,200", Game.TextOf("TopBar/lblTitanium"));
				Assert.Equal("2,100", Game.TextOf("TopBar/lblUranium"));
				Assert.Equal("300", Game.TextOf("TopBar/lblCredits"));
			}
		}

		[Fact]
		public void TheSameDataFolderLogsInAgainAsTheReturningPlayer()
		{
			using (var game = new Game("veteran.json"))
			{
				Assert.True(Game.RunUntil(() => MainMenuController.Instance != null));
				string id = PlayerPrefs.GetString("userId");
				// Restarting within the same Game should reuse the stored userId and send it after
				// "/tw/".
				game.Start("veteran.json");
				Assert.True(Game.RunUntil(() => MainMenuController.Instance != null && Game.TextOf("TopBar/lblPlayerName") == "Veteran"));
				Assert.Equal(id, PlayerPrefs.GetString("userId"));
				Assert.Contains(game.Received(), r => r.EndsWith("/tw/" + id));
				Assert.DoesNotContain(game.Received(), r => r.EndsWith("/tw/"));
			}
		}

		[Fact]
		public void AnUnreachableServerShowsTheConnectionLostPopup()
		{
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:9");
			using (new Game(null, false))
			{
				Assert.True(Game.RunUntil(() => UnityEngine.Object.FindObjectsOfType<PopupAlert>().Any(p => p.lblTitle.text == "CONNECTION ERROR")));
				Assert.Equal("LoginScene", SceneManager.GetActiveScene().name);
			}
		}
	}
}
