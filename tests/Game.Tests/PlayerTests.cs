using System;
using SimpleJSON;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The player's state as every screen reads it, built as PlayerManager.Init builds it from the veteran's login state.
	public class PlayerTests : IClassFixture<PlayerTests.LoggedIn>
	{
		public sealed class LoggedIn : IDisposable
		{
			readonly Game _game = new Game("veteran.json");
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
		public void AStateParsedIntoAPlayerIsSavedBackUnchanged()
		{
			PlayerManager.Instance.player.SaveData();
			string stored = PlayerPrefs.GetString("storedPlayer");
			Fresh().SaveData();
			Assert.Equal(stored, PlayerPrefs.GetString("storedPlayer"));
			Assert.Equal(4200, JSON.Parse(stored)["resources"]["t"].AsInt);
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
			Assert.Equal(5, missing);
			Assert.True(player.RemoveResources(t, 0, 0, save: false));
			Assert.Equal(0, player.GetTitanium());
			Assert.Equal(credits, player.GetCredits());
		}

		[Fact]
		public void BuildingsMapsAndLevelAreAsTheStateSays()
		{
			var player = Fresh();
			Assert.Equal(3, player.GetBuildingLevelByBuildingType(BuildingType.HANGAR));
			Assert.Equal(2, player.GetBuildingLevelByBuildingType(BuildingType.FORGE));
			Assert.True(player.CanPlayLevel(4));
			Assert.True(player.CanPlayLevel(5));
			Assert.False(player.CanPlayLevel(6));
			Assert.True(player.SectorComplete(1));
			Assert.False(player.SectorComplete(2));
			Assert.Equal(1, player.GetCompletedLevelsForSector(2));
			Assert.Equal(8, player.Level);
		}
	}
}
