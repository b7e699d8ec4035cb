/*
 * Walks the base's buildings from the main menu with xUnit. Each test starts a Game from a player
 * state, taps UI paths, and asserts on top-bar texts, on the player model and on the fragments
 * that game.Got finds. InMainMenu waits for the menu and closes the goals popup. Tests that need a
 * changed player parse the server's veteran.json, edit it, write it to a temp file and pass that
 * path, deleting the file after the using block. The alliance tests share JoinIronPact, and the
 * wonder test uses AtTheWonder, which rewrites world.json and restarts the game on it.
 */
using System.Linq;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	// The base's jobs, a player past the tutorial clicking through them from the main menu.
	public class MenuJobsTests
	{
		/// <summary>
		/// state is a state name such as veteran.json or a full path to an edited temp copy. Either
		/// way the name shown must be the veteran's, and the goals popup is closed with a 60 wait.
		/// </summary>
		static Game InMainMenu(string state = "veteran.json")
		{
			var game = new Game(state);
			Assert.True(Game.RunUntil(() => MainMenuController.Instance != null && Game.TextOf("TopBar/lblPlayerName") == "Veteran"));
			Game.Tap("ConnectionManager/Canvas/popupAllGoals/close", 60);
			return game;
		}

		[Fact]
		public void TheHangarRepairsADamagedTitanForItsCost()
		{
			using (var game = InMainMenu())
			{
				Game.Tap("Canvas/MainMenu/mainPanel/hangar", 30);
				// Repairing titan_2 already shows 4,000 titanium right after the tap, while
				// repair_start reaching the server is awaited separately.
				Game.Tap("HANGAR(Clone)/mainPanel/normalPanel/scroll/center/titan_2/stand(Clone)/repairButtonTitan", 30);
				Assert.Equal("4,000", Game.TextOf("TopBar/lblTitanium"));
				Assert.True(Game.RunUntil(() => game.Got("\"cmd\":\"repair_start\"")));
			}
		}

		[Fact]
		public void RepairAllOnATabRepairsEachDamagedTitanForTheSummedCost()
		{
			using (var game = InMainMenu())
			{
				var titans = PlayerManager.Instance.player.titans;
				// Titan 2's armor is lowered in the loaded model itself, so no edited state file
				// is needed.
				titans["2"].armor = 300; // damaged, besides the veteran's destroyed titan 3
				Game.Tap("Canvas/MainMenu/mainPanel/hangar", 30);
				// The basic filter tab is selected, so Repair All acts on that tab's titans.
				Game.Tap("HANGAR(Clone)/mainPanel/filters/basic_x", 30);
				Game.Tap("HANGAR(Clone)/mainPanel/normalPanel/btnRepairAll", 30);
				// Titanium falls from 4,200 by 357 and uranium from 2,100 by 177.
				Assert.Equal(new[] { "3,843", "1,923" }, new[] { Game.TextOf("TopBar/lblTitanium"), Game.TextOf("TopBar/lblUranium") }); // 157 + 200, 77 + 100
				// The damaged titan is back at its full stats armor at once, while the destroyed
				// titan 3 gets a repair end time instead.
				Assert.Equal(titans["2"].stats.armor, titans["2"].armor);
				Assert.True(titans["3"].endRepairTs > 0);
			}
		}

		[Fact]
		public void TheExtractorsCollectWhatTheyGatheredAndCountItOnce()
		{
			using (var game = InMainMenu())
			{
				Game.Tap("Canvas/MainMenu/mainPanel/extractor_t", 30);
				// 4,200 plus the 5000 collected gives 9,200.
				Assert.Equal("9,200", Game.TextOf("TopBar/lblTitanium")); // full since long ago: extractors.json's max, 5000
				// After this single collection the goals' titanium counter holds 14000, so the
				// collected amount was counted once.
				Assert.Equal(14000, PlayerManager.Instance.player.goals.goalsData.titanium);
				Assert.True(Game.RunUntil(() => game.Got("\"cmd\":\"extractors_collect\",\"resource\":\"t\"")));
			}
		}

		[Fact]
		public void ARepairShortOfTitaniumIsPaidWithCredits()
		{
			// the veteran with 150 titanium: the healer's repair (200) is 50 short, 5 credits at T2C 10
			var state = System.Text.Json.Nodes.JsonNode.Parse(System.IO.File.ReadAllText(System.IO.Path.Combine(GameServer.Server.StatesDir, "veteran.json")));
			// Only the titanium is lowered, to 150; everything else in veteran.json is kept.
			state["resources"]["t"] = 150;
			string file = System.IO.Path.GetTempFileName();
			System.IO.File.WriteAllText(file, state.ToJsonString());
			using (var game = InMainMenu(file))
			{
				Game.Tap("Canvas/MainMenu/mainPanel/hangar", 30);
				Game.Tap("HANGAR(Clone)/mainPanel/normalPanel/scroll/center/titan_2/stand(Clone)/repairButtonTitan", 30);
				// The no-resources popup offers the shortfall for 5 credits, and no repair_start
				// may have been sent yet.
				Assert.Equal("5", Game.TextOf("CanvasPopups/canvas/PopupNoResources(Clone)/button/lblCredits"));
				Assert.False(game.Got("repair_start"));
				Game.Tap("CanvasPopups/canvas/PopupNoResources(Clone)/button", 30);
				// Paying spends the 5 credits, leaving 295, and spends all 150 titanium, shown as
				// 0.
				Assert.Equal(295, PlayerManager.Instance.player.GetCredits());
				Assert.Equal("0", Game.TextOf("TopBar/lblTitanium"));
				Assert.True(Game.RunUntil(() => game.Got("\"cmd\":\"repair_start\",\"titan\":3")));
			}
			// The temp state is deleted only after the using block has disposed the game.
			System.IO.File.Delete(file);
		}

		[Fact]
		public void TheFuserFusesTwoPiecesIntoATitan()
		{
			using (var game = InMainMenu())
			{
				Game.Tap("Canvas/MainMenu/mainPanel/hangar", 30);
				// The titan's stand is tapped twice, then btnLevelUp opens the fusion screen.
				Game.Tap("HANGAR(Clone)/mainPanel/normalPanel/scroll/center/titan_1/stand(Clone)", 10);
				Game.Tap("HANGAR(Clone)/mainPanel/normalPanel/scroll/center/titan_1/stand(Clone)", 30);
				Game.Tap("HANGAR(Clone)/assembler/btnLevelUp", 30);
				Game.Tap("HANGAR(Clone)/fusion/piecesPanel/inventory/twoButtonsRoot/pieceCard(Clone)#1", 10);
				Game.Tap("HANGAR(Clone)/fusion/piecesPanel/inventory/twoButtonsRoot/pieceCard(Clone)", 10);
				// The second card fills slot_1, the tap on slot_1 returns that piece, and the
				// first card is then put back in.
				Game.Tap("HANGAR(Clone)/fusion/piecesPanel/slot_1", 10); // a filled slot gives its piece back
				Game.Tap("HANGAR(Clone)/fusion/piecesPanel/inventory/twoButtonsRoot/pieceCard(Clone)", 10);
				var player = PlayerManager.Instance.player;
				// The counts of pieces, titanium and summed titan xp are taken just before fusing,
				// so the assertions measure only the fuse.
				int pieces = player.titanParts.Count, titanium = player.GetTitanium();
				uint xp = player.titans.Values.Aggregate(0u, (sum, t) => sum + t.xp);
				Game.Tap("HANGAR(Clone)/fusion/fuseButton", 30);
				Assert.True(Game.RunUntil(() => game.Got("\"cmd\":\"fuser_fuse\"")));
				// After the fuse the inventory holds two pieces fewer.
				Assert.Equal(pieces - 2, player.titanParts.Count); // the two materials fused away
				Assert.True(player.titans.Values.Aggregate(0u, (sum, t) => sum + t.xp) > xp && player.GetTitanium() < titanium); // into the titan's xp, for the fuse's cost
			}
		}

		[Fact]
		public void TheAcademyUpgradesAPilotsSkill()
		{
			using (var game = InMainMenu())
			{
				Game.Tap("Canvas/MainMenu/mainPanel/academy", 30);
				// The second pilot in the list is picked, and its first skill's cost button buys
				// the upgrade.
				Game.Tap("ACADEMY(Clone)/pilotsRoot/pilot(Clone)#1");
				Game.Tap("ACADEMY(Clone)/skillsPanel/skill_0/cost", 30);
				Assert.True(Game.RunUntil(() => game.Got("\"cmd\":\"skill_upgrade\",\"pilot\":\"sergio\"")));
				// The skill_upgrade for that pilot is awaited, then grace_shot must stand at level
				// 2.
				Assert.Equal(2, PlayerManager.Instance.player.pilots["sergio"].skills["grace_shot"]);
			}
		}

		// The alliance building opened, the player's profile made, the first alliance found (Iron Pact, 1) joined.
		static void JoinIronPact()
		{
			// Expects a player without a profile: the create-profile popup shows on opening, and
			// its create must be tapped before the find list appears.
			Game.Tap("Canvas/MainMenu/mainPanel/alliance", 10);
			Game.Tap("CanvasPopups/canvas/PopupCreateProfile(Clone)/create");
			Assert.True(Game.RunUntil(() => UnityPlayer.Program.Find("Canvas/Alliance/createFind/find/grid/bar(Clone)/btbJoinOrApply") != null));
			Game.Tap("Canvas/Alliance/createFind/find/grid/bar(Clone)/btbJoinOrApply", 60);
		}

		[Fact]
		public void APlayerJoinsAnAllianceAndLeavesIt()
		{
			using (var game = InMainMenu())
			{
				JoinIronPact();
				// The failure message joins all received traffic, so a failed join shows what was
				// sent.
				Assert.True(Game.RunUntil(() => game.Got("/alliance/join") && UnityPlayer.Program.Find("Canvas/Alliance/my/panelMy/btnLeaveAlliance") != null), string.Join(" ", game.Received()));
				Assert.Equal(new[] { "Ash Queen", "Veteran" }, UnityEngine.Object.FindObjectsOfType<AllianceMemberSlot>().Select(m => m.lblName.text).Where(n => n != "").OrderBy(n => n)); // Iron Pact's members, the player among them (the invite slot has no name)
				Game.Tap("Canvas/Alliance/my/panelMy/btnLeaveAlliance");
				Game.Tap("CanvasPopups/canvas/PopupYesNo(Clone)/btnYes");
				Assert.True(Game.RunUntil(() => game.Got("/alliance/leave")));
			}
		}

		[Fact]
		public void APlayerCreatesAnAllianceWithItsFlagForItsCost()
		{
			using (var game = InMainMenu())
			{
				const string create = "Canvas/Alliance/createFind/create/";
				Game.Tap("Canvas/MainMenu/mainPanel/alliance", 10);
				Game.Tap("CanvasPopups/canvas/PopupCreateProfile(Clone)/create");
				Assert.True(Game.RunUntil(() => UnityPlayer.Program.Find("Canvas/Alliance/createFind/createButton") != null));
				Game.Tap("Canvas/Alliance/createFind/createButton");
				// The type command writes the text into the named input field; its console output
				// goes to TextWriter.Null.
				UnityPlayer.Program.Execute("type " + create + "mainPanel/nameInput Red Giants", System.IO.TextWriter.Null);
				UnityPlayer.Program.Execute("type " + create + "mainPanel/mottoInput We stand tall", System.IO.TextWriter.Null);
				// One "next" on the flag symbol changes the flag before it is set; the model's
				// flag string is checked below.
				Game.Tap(create + "mainPanel/changeFlag", 5);
				Game.Tap(create + "flagPanel/flagPanelMain/flagSymbol/next", 5);
				Game.Tap(create + "flagPanel/setFlag", 5);
				Game.Tap(create + "mainPanel/createButton");
				// The created-alliance popup must show the typed name, and alliance_edit must have
				// been sent.
				Assert.True(Game.RunUntil(() => game.Got("\"cmd\":\"alliance_edit\"") && Game.TextOf("CanvasPopups/canvas/PopupAllianceCreated(Clone)/lblAllianceName") == "Red Giants"));
				// Creating costs 1,000 titanium and 500 uranium, from 4,200 and 2,100.
				Assert.Equal(new[] { "3,200", "1,600" }, new[] { Game.TextOf("TopBar/lblTitanium"), Game.TextOf("TopBar/lblUranium") });
				Assert.Equal("1_12_0_1_3_8", PlayerManager.Instance.player.allianceFlag.ToString());
				// The new alliance's name must be stored in the server's world.json.
				Assert.Contains("\"name\":\"Red Giants\"", System.IO.File.ReadAllText(System.IO.Path.Combine(game.Data, "server", "world.json")));
			}
		}

		[Fact]
		public void AnAllianceAtWarShowsTheWarMap()
		{
			using (var game = InMainMenu())
			{
				const string map = "Canvas/Alliance/my/panelWars/map/all/";
				JoinIronPact();
				Assert.True(Game.RunUntil(() => UnityPlayer.Program.Find("Canvas/Alliance/my/tabs/wars") != null));
				Game.Tap("Canvas/Alliance/my/tabs/wars", 60);
				Assert.True(Game.RunUntil(() => Game.TextOf(map + "country1/lblName") != null));
				// The two country names are sorted before comparing, so their order on the map
				// does not matter.
				Assert.Equal(new[] { "Iron Pact", "Steel Horde" }, new[] { Game.TextOf(map + "country0/lblName"), Game.TextOf(map + "country1/lblName") }.OrderBy(n => n));
				// The stage timer counts days and starts with "3d" here.
				Assert.StartsWith("3d", Game.TextOf("Canvas/Alliance/my/panelWars/map/lblTimerStages"));
				Game.Tap("Canvas/Alliance/my/panelWars/btnRewards");
				Assert.Equal("100", Game.TextOf("CanvasPopups/canvas/PopupAllianceWarsReward(Clone)/rewardPanel/lblCredits"));
				Game.Tap("CanvasPopups/canvas/PopupAllianceWarsReward(Clone)/close");
				// Attacking the other country opens a popup of its members, and attacking one of
				// them opens a battle.
				Game.Tap(map + "country1/btnAttack");
				Assert.True(Game.RunUntil(() => UnityPlayer.Program.Find("Canvas/Alliance/attackPopup/grid/memberSlot(Clone)/btnAttack") != null));
				Game.Tap("Canvas/Alliance/attackPopup/grid/memberSlot(Clone)/btnAttack");
				Assert.True(Game.RunUntil(() => UnityPlayer.Program.Find("BattleCanvas/pvpAttackButton") != null));
			}
		}

		[Fact]
		public void AWarWinOverAnotherAllianceMovesTheTrophiesAndGivesAFlag()
		{
			using (var game = InMainMenu())
			{
				JoinIronPact();
				Game.Tap("Canvas/Alliance/my/tabs/wars", 60);
				Assert.True(Game.RunUntil(() => Game.TextOf("Canvas/Alliance/my/panelWars/map/all/country1/lblName") == "Steel Horde"));
				Game.Tap("Canvas/Alliance/my/panelWars/map/all/country1/btnAttack");
				Assert.True(Game.RunUntil(() => UnityPlayer.Program.Find("Canvas/Alliance/attackPopup/grid/memberSlot(Clone)/btnAttack") != null));
				Game.Tap("Canvas/Alliance/attackPopup/grid/memberSlot(Clone)/btnAttack");
				Assert.True(Game.RunUntil(() => UnityPlayer.Program.Find("BattleCanvas/pvpAttackButton") != null));
				// Starts the battle as in a PvP attack: declines the booster, picks the first
				// titan, attacks and drops it.
				Game.Tap("BattleCanvas/pvpAttackButton", 10);
				Game.Tap("CanvasPopups/canvas/PopupVideoAdsBooster(Clone)/no", 10);
				Game.Tap("BattleCanvas/canvas3D/PopupSelectTeam(Clone)/gridTitansFromHangar/Viewport/Grid/titan(Clone)", 5);
				Game.Tap("BattleCanvas/canvas3D/PopupSelectTeam(Clone)/attackButton", 200);
				Game.Tap("slot(Clone)/mesh", 60);
				// the door falls to a blow as strong as its armor, as the titans' last hit ends it
				var door = GridControl.instance.doorObject.GetComponent<StatsControl>();
				// Damage equal to the door's own armor destroys it in one call, without waiting
				// for the titans.
				door.PerformDamage(door.armor, false, null);
				Assert.True(Game.RunUntil(() => game.Got("/pvp/result")));
				// The failure message gathers the trophies, the pvp traffic and the exception
				// messages.
				Assert.True(Game.RunUntil(() => PlayerManager.Instance.player.trophies > 620), "trophies " + PlayerManager.Instance.player.trophies + "; " + string.Join(" | ", game.Received().Where(r => r.Contains("pvp"))) + "; " + string.Join(" | ", game.Exceptions.Select(e => e.Message)));
				// The win gives alliance 1 one flag in world.json.
				Assert.Equal(1, (int)System.Text.Json.Nodes.JsonNode.Parse(System.IO.File.ReadAllText(System.IO.Path.Combine(game.Data, "server", "world.json")))["alliances"]["1"]["flags"]);
				// back in the base's PvP panel, a player's colony is attacked on the usual grid, not the alliances'
				const string collect = "Managers/canvasVictory/collectButton", colony = "Canvas/MainMenu/mainPanel/battlePanel(Clone)/pvpPanel/connectedPanel/colony1/attack";
				// Up to three rounds: wait for either the collect button or the colony's attack
				// button, and tap collect only while the colony is still absent.
				for (int tap = 0; tap < 3 && UnityPlayer.Program.Find(colony) == null; tap++)
					if (Game.RunUntil(() => UnityPlayer.Program.Find(collect) != null || UnityPlayer.Program.Find(colony) != null) && UnityPlayer.Program.Find(colony) == null) Game.Tap(collect, 60);
				Assert.True(Game.RunUntil(() => UnityPlayer.Program.Find(colony) != null));
				// A fixed 120 wait passes before the colony is tapped.
				Game.RunUntil(() => false, 120);
				Game.Tap(colony);
				Assert.True(Game.RunUntil(() => UnityPlayer.Program.Find("BattleCanvas/pvpAttackButton") != null));
				// 120 is the world height the usual PvP grid has.
				Assert.Equal(120, GridControl.WORLD_HEIGHT);
			}
		}

		// The war at its wonder stage (5 days on), the wonder and the alliances' map held by alliance owner, in the server's world file;
		// the game again on that world, the wars map's wonder tapped (its owner edits it, another alliance attacks it).
		static void AtTheWonder(Game game, string owner)
		{
			// Needs an alliance already joined, because the menu path then goes through the
			// alliance's wars tab.
			string file = System.IO.Path.Combine(game.Data, "server", "world.json");
			var world = System.Text.Json.Nodes.JsonNode.Parse(System.IO.File.ReadAllText(file));
			// The start moves back 5 days and a minute: 5 × 86400 s + 60.
			world["war"]["start"] = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 5 * 86400 - 60;
			// The greatest map string among the alliances by string comparison is given to every
			// alliance below, so all of them share one map.
			string map = world["alliances"].AsObject().Select(a => (string)a.Value["map"]).Max();
			foreach (var a in world["alliances"].AsObject()) { a.Value["wonders"] = a.Key == owner ? 1 : 0; a.Value["map"] = map; }
			world["lock"] = new System.Text.Json.Nodes.JsonObject(); // the last editing's lock over
			System.IO.File.WriteAllText(file, world.ToJsonString());
			// Restarts on veteran.json so the game reads the rewritten world.
			game.Start("veteran.json");
			Assert.True(Game.RunUntil(() => MainMenuController.Instance != null && Game.TextOf("TopBar/lblPlayerName") == "Veteran"));
			Game.Tap("ConnectionManager/Canvas/popupAllGoals/close", 60);
			Game.Tap("Canvas/MainMenu/mainPanel/alliance");
			Assert.True(Game.RunUntil(() => UnityPlayer.Program.Find("Canvas/Alliance/my/tabs/wars") != null));
			Game.Tap("Canvas/Alliance/my/tabs/wars", 60);
			// the popup of who holds the wonder closes on a tap
			Assert.True(Game.RunUntil(() => UnityPlayer.Program.Click("Canvas/Alliance/my/panelWars/map/wonderOccupiedPopup") && false || UnityPlayer.Program.Find("Canvas/Alliance/my/panelWars/map/all/wonder/btnAttack") != null));
			Game.Tap("Canvas/Alliance/my/panelWars/map/all/wonder/btnAttack");
		}

		[Fact]
		public void TheWondersOwnerEditsItsDefenseAndAnotherAllianceAttacksIt()
		{
			using (var game = InMainMenu())
			{
				JoinIronPact();
				// With alliance 1 as owner, tapping the wonder opens the defense editor instead of
				// a battle.
				AtTheWonder(game, "1");
				Assert.True(Game.RunUntil(() => UnityPlayer.Program.Find("Canvas/LoadingPanel/panel") == null && UnityPlayer.Program.Find("Managers/mainRoot/slot(Clone)") != null)); // the doors open on the editor
				Game.Tap("Canvas/DefenseEditor/bottomPanel/defenses/wall", 5);
				Game.Tap("Managers/mainRoot/slot(Clone)#0/SlotTurretsTarget", 10);
				// Leaving the editor returns to AllianceSceneAndroid, and the placed wall is saved
				// into world.json.
				Game.Tap("Canvas/DefenseEditor/buttonExit");
				Assert.True(Game.RunUntil(() => SceneManager.GetActiveScene().name == "AllianceSceneAndroid"));
				Assert.Contains("\"type\":\"wall\"", System.IO.File.ReadAllText(System.IO.Path.Combine(game.Data, "server", "world.json")));
				// With owner "2", the same tap opens an attack on the wonder, which is then given
				// up through retreat.
				AtTheWonder(game, "2");
				Assert.True(Game.RunUntil(() => UnityPlayer.Program.Find("BattleCanvas/pvpAttackButton") != null));
				Game.Tap("BattleCanvas/buttonExit", 10);
				Game.Tap("BattleCanvas/pausePopupRectTransform/retreat");
				Assert.True(Game.RunUntil(() => SceneManager.GetActiveScene().name == "AllianceSceneAndroid"));
				Assert.Contains("\"lock\":{}", System.IO.File.ReadAllText(System.IO.Path.Combine(game.Data, "server", "world.json"))); // the result taken, the wonder free
				Assert.Empty(game.Exceptions);
			}
		}

		[Fact]
		public void TheForgeOpensTheFreePackage()
		{
			using (var game = InMainMenu())
			{
				const string box = "Canvas/MainMenu/renderCanvas/forge(Clone)/mainPanel/scrollMain/buttonsRoot/box(Clone)";
				Game.Tap("Canvas/MainMenu/mainPanel/forge", 30);
				// The free tutorial package's button opens its box content before the claim.
				Game.Tap(box + "/SpecialForgeTutorialBattle03Free", 30);
				Assert.Equal("754", Game.TextOf(box + "/boxContent/piece/pieceTable/armor/lblArmor")); // the package's body piece
				int pieces = PlayerManager.Instance.player.titanParts.Count;
				ObmelorRandomManager.Instance.seed = "14"; // the session's seed from which the first roll is a piece
				Game.Tap(box + "/boxContent/tutorial_02_forge_package_id_claim", 30);
				Assert.True(Game.RunUntil(() => game.Got("\"cmd\":\"forge_package\"")));
				// The count only has to grow, so it does not depend on how many pieces the package
				// holds.
				Assert.True(PlayerManager.Instance.player.titanParts.Count > pieces); // the package's pieces are in the inventory
			}
		}

		[Fact]
		public void ARareForgedPieceShowsTheRatePopupBackInTheBase()
		{
			using (var game = InMainMenu())
			{
				const string forge = "Canvas/MainMenu/renderCanvas/forge(Clone)/", box = forge + "mainPanel/scrollMain/buttonsRoot/box(Clone)";
				Game.Tap("Canvas/MainMenu/mainPanel/forge", 30);
				Game.Tap(box + "/SpecialForgeTutorialBattle03Free", 30);
				// The seed is set before the claim, because the claim's roll reads it.
				ObmelorRandomManager.Instance.seed = "14"; // the session's seed from which the first roll is a rare piece
				Game.Tap(box + "/boxContent/tutorial_02_forge_package_id_claim", 30);
				// The first card of the forged result must be shown as RARE.
				Assert.Equal("RARE", Game.TextOf(forge + "detailPanel/scroll/rootToMove/card_0/lblRarity"));
				// Leaving the forge after a rare piece shows the rate popup in the base.
				Game.Tap("TopBar/btnBack", 30);
				Assert.NotNull(UnityPlayer.Program.Find("CanvasPopups/canvas/PopupRate(Clone)/Panel01/btnRate"));
			}
		}

		[Fact]
		public void TheTimeBoxRollsAnElementForItsCostAndGivesIt()
		{
			using (var game = InMainMenu())
			{
				const string box = "Canvas/MainMenu/mainPanel/timeBoxController(Clone)";
				var player = PlayerManager.Instance.player;
				// Counts pieces, all artifacts and bruno's pilot cards, so a roll adds one
				// whichever of the three kinds it gives.
				System.Func<int> items = () => player.titanParts.Count + player.artifacts.Values.Sum() + ((AcademyBuilding)player.buildings[BuildingType.ACADEMY]).GetPilotsCards("bruno");
				int before = items();
				Game.Tap("Canvas/MainMenu/timeBoxBar", 30);
				Game.Tap(box + "/btnRoll", 150);
				// The claim must name element 1 of the box.
				Assert.True(Game.RunUntil(() => game.Got("\"cmd\":\"timebox_claim\",\"id\":1")));
				// The roll's cost leaves 270 credits.
				Assert.Equal(270, player.GetCredits());
				Assert.Equal(before + 1, items());
				const string celebration = "CanvasPopups/canvas/PopupPieceCelebration(Clone)/fullscreenButton"; // a new or better piece is shown first
				// The celebration can come before the amount updates, so either is awaited.
				Assert.True(Game.RunUntil(() => Game.TextOf(box + "/lblAmount") == "2/5" || UnityEngine.GameObject.Find(celebration) != null));
				if (UnityEngine.GameObject.Find(celebration) != null) Game.Tap(celebration, 60);
				Assert.Equal("2/5", Game.TextOf(box + "/lblAmount")); // one element of time_box.json's five was claimed already
			}
		}

		[Fact]
		public void TheMarketSellsPilotCardsForTitanium()
		{
			using (var game = InMainMenu())
			{
				Game.Tap("Canvas/MainMenu/mainPanel/market", 30);
				const string resources = "market(Clone)/scrollRect/tableRoot/element(Clone)/rootResources/";
				// The showroom's element prices either titanium or uranium, so whichever label
				// exists is read.
				Assert.Contains(Game.TextOf(resources + "rooTitanium/lblTitanium") ?? Game.TextOf(resources + "rootUranium/lblUranium"), new[] { "2,000", "1,000" }); // the week's showroom
				Game.Tap("element(Clone)/uiPilot");
				Game.Tap("market(Clone)/marketBuyPopup/btnCost", 30);
				// Buying the pilot cards leaves 1,200 titanium right after the tap.
				Assert.Equal("1,200", Game.TextOf("TopBar/lblTitanium"));
				Assert.True(Game.RunUntil(() => game.Got("\"cmd\":\"market_claim\"")));
			}
		}

		[Fact]
		public void AClaimedGoalPaysItsReward()
		{
			using (var game = InMainMenu())
			{
				Game.Tap("Canvas/MainMenu/mainPanel/main_base", 30);
				// The first goal's claim pays its reward at once, bringing the credits to 310.
				Game.Tap("popupAllGoals/goalsRoot/goalPrefab(Clone)/claim", 30);
				Assert.Equal(310, PlayerManager.Instance.player.GetCredits());
				Assert.True(Game.RunUntil(() => game.Got("\"cmd\":\"goal_claim\"")));
			}
		}

		[Fact]
		public void ForgeRankAndModificationGoalsAreClaimedOnceReached()
		{
			// the veteran with 10 forges (upgrade goal 10), the tank at the top rank (goal 7), the support's four pieces of modification z (titans goal 3)
			var state = System.Text.Json.Nodes.JsonNode.Parse(System.IO.File.ReadAllText(System.IO.Path.Combine(GameServer.Server.StatesDir, "veteran.json")));
			// The counters are raised in a temp copy of veteran.json, and the copy is what
			// InMainMenu starts from.
			state["goals"]["total_params"]["num_forged"] = 10;
			state["titans"]["1"]["xp"] = 20000;
			// Titan 4's collect entry is removed in the copy.
			state["titans"]["4"].AsObject().Remove("collect");
			foreach (string piece in new[] { "13", "14", "17", "18" }) state["pieces"][piece]["mod"] = "z";
			string file = System.IO.Path.GetTempFileName();
			System.IO.File.WriteAllText(file, state.ToJsonString());
			using (var game = InMainMenu(file))
			{
				Game.Tap("Canvas/MainMenu/mainPanel/main_base", 30);
				// The TITANS group shows 3 claimable goals and UPGRADE shows 8.
				Assert.Equal(("3", "8"), (Game.TextOf("ConnectionManager/Canvas/popupAllGoals/TITANS/notification"), Game.TextOf("ConnectionManager/Canvas/popupAllGoals/UPGRADE/notification")));
				Game.Tap("ConnectionManager/Canvas/popupAllGoals/UPGRADE", 5);
				// The ninth goal prefab under the UPGRADE tab is claimed; it must send goal 10 of
				// group upgrade.
				Game.Tap("ConnectionManager/Canvas/popupAllGoals/goalsRoot/goalPrefab(Clone)#8/claim", 30);
				// The claim brings the credits to 320.
				Assert.Equal(320, PlayerManager.Instance.player.GetCredits());
				Assert.True(Game.RunUntil(() => game.Got("\"cmd\":\"goal_claim\",\"group\":\"upgrade\",\"goal\":10")));
			}
			System.IO.File.Delete(file);
		}

		[Fact]
		public void TheProfileShowsThePlayerAndSendsANewNameAndIcon()
		{
			using (var game = InMainMenu())
			{
				const string profile = "CanvasPopups/canvas/PopupProfile(Clone)/", edit = "CanvasPopups/canvas/PopupCreateProfile(Clone)/";
				Game.Tap("TopBar/playerInfo");
				// The profile popup shows the name, a defense level of 3 and 620 trophies, with
				// icon_1 as its picture.
				Assert.Equal(new[] { "Veteran", "3", "620" }, new[] { Game.TextOf(profile + "lblPlayerName"), Game.TextOf(profile + "lblDefenseLevel"), Game.TextOf(profile + "lblTrophies") });
				Assert.Equal("icon_1", UnityPlayer.Program.Find(profile + "playerIcon").GetComponent<UnityEngine.UI.Image>().sprite.name);
				Game.Tap(profile + "btnEdit");
				// The new name is typed into the edit popup and picture3 is chosen before create
				// is tapped.
				UnityPlayer.Program.Execute("type " + edit + "nameField Iron Warden", System.IO.TextWriter.Null);
				Game.Tap(edit + "pictures/picture3");
				Game.Tap(edit + "create");
				Assert.True(Game.RunUntil(() => Game.TextOf("TopBar/lblPlayerName") == "Iron Warden"));
				// The chosen picture is stored as icon 3 in the player's alliance data.
				Assert.Equal(3, PlayerManager.Instance.player.allianceData.icon);
			}
		}

		[Fact]
		public void ChangingTheLanguageReloadsTheGameInIt()
		{
			using (var game = InMainMenu())
			{
				Game.Tap("Canvas/MainMenu/btnOptions", 30);
				Game.Tap("options(Clone)/panelSettings/btnLanguage");
				Game.Tap("options(Clone)/panelLanguage/Scroll/content/es");
				Game.Tap("options(Clone)/panelLanguage/btnSet");
				// The reload is awaited until the main menu is back and the language's text for
				// the user id label reads "Usuario id".
				Assert.True(Game.RunUntil(() => MainMenuController.Instance != null && LocalizationManager.Instance.GetText("tid_options_user_id") == "Usuario id"));
				// Exactly two logins must appear in Received(): the first start and the reload in
				// the new language.
				Assert.Equal(2, game.Received().Count(r => r.Contains("login.game-backend.example")));
				Assert.Empty(game.Exceptions);
			}
		}

		[Fact]
		public void AChatLineIsSentAndShownInTheRoom()
		{
			using (var game = InMainMenu())
			{
				Game.Tap("CanvasChat/chatController/btnChat");
				UnityPlayer.Program.Execute("type CanvasChat/chatController/window/roomPanel/input Hello from the veteran", System.IO.TextWriter.Null);
				Game.Tap("CanvasChat/chatController/window/roomPanel/btnSend", 30);
				// The sent line must appear in some UI Text on screen, and the traffic must carry
				// it too.
				Assert.True(Game.RunUntil(() => System.Linq.Enumerable.Any(UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>(), t => t.text == "Hello from the veteran")));
				Assert.True(game.Got("Hello from the veteran"));
			}
		}

		[Fact]
		public void APrivateMessageFoundByNameReachesThatPlayersInbox()
		{
			using (var game = InMainMenu())
			{
				const string center = "CanvasChat/messagesController/", popup = "CanvasPopups/canvas/PopupSendMessage(Clone)/";
				Game.Tap("Canvas/MainMenu/btnMessages", 30);
				// The search tab finds a player by name and opens the send-message popup for that
				// player.
				Game.Tap(center + "tabs/searchToggle", 10);
				UnityPlayer.Program.Execute("type " + center + "serachController/inputField Rust Baron", System.IO.TextWriter.Null);
				Game.Tap(center + "serachController/btnSearch");
				Assert.True(Game.RunUntil(() => Game.TextOf(popup + "playerObj/lblPlayerName") == "Rust Baron"));
				UnityPlayer.Program.Execute("type " + popup + "messageField Want to trade?", System.IO.TextWriter.Null);
				Game.Tap(popup + "btnSendItem");
				// The alert popup marks the message as sent before the receiver's side is started.
				Assert.True(Game.RunUntil(() => UnityPlayer.Program.Find("CanvasPopups/canvas/PopupAlert(Clone)") != null));
				// the receiver's device: its saved player is Rust Baron's, whose inbox holds the message at the next login
				UnityEngine.PlayerPrefs.SetString("userId", "1");
				UnityEngine.PlayerPrefs.Save();
				// Start with null uses the saved userId in PlayerPrefs, so the game logs in as
				// player 1.
				game.Start(null);
				Assert.True(Game.RunUntil(() => MainMenuController.Instance != null && Game.TextOf("TopBar/lblPlayerName") == "Rust Baron"));
				Game.Tap("Canvas/MainMenu/btnMessages", 30);
				Game.Tap(center + "tabs/privateToggle");
				// The private tab's first slot must show the message and the sender's name.
				Assert.True(Game.RunUntil(() => Game.TextOf(center + "privateController/list/slot(Clone)/lblMessage") == "Want to trade?"));
				Assert.Equal("Veteran", Game.TextOf(center + "privateController/list/slot(Clone)/lblPlayerName"));
			}
		}
	}
}
