/*
 * Drives the game through its battle flows with xUnit. Each test starts a Game from a saved player
 * state and taps UI objects by their hierarchy paths. It then polls Game.RunUntil for a scene, a
 * text or a traffic fragment, and asserts on the player model and on what game.Got and
 * game.Received() report. InMainMenu brings the veteran to a settled main menu, IntoAMapBattle
 * goes from there into a map battle with a titan dropped, and Retreat leaves a running battle
 * through the pause popup. Tests that need a changed world first write the server's world.json
 * under game.Data and then call game.Start, so the started game sees it.
 */
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	// The jobs that leave the base: the PvE map and a battle, a PvP attack, the defense editor.
	public class BattleJobsTests
	{
		/// <summary>
		/// Starts from veteran.json and waits until the main menu exists and the top bar shows the
		/// player's name. It then waits a fixed 60, because that condition never becomes true, and
		/// returns the game for the caller's using block to dispose.
		/// </summary>
		static Game InMainMenu()
		{
			var game = new Game("veteran.json");
			Assert.True(Game.RunUntil(() => MainMenuController.Instance != null && Game.TextOf("TopBar/lblPlayerName") == "Veteran"));
			Game.RunUntil(() => false, 60);
			return game;
		}

		/// <summary>
		/// Exits through the pause popup's retreat, waits for the end screen's collect button and
		/// taps it. It returns without waiting for the next scene, so each caller polls for the
		/// scene it expects, as the PvP test does for MainMenuSceneAndroid.
		/// </summary>
		static void Retreat()
		{
			Game.Tap("BattleCanvas/buttonExit", 10);
			Game.Tap("BattleCanvas/pausePopupRectTransform/retreat", 10);
			Assert.True(Game.RunUntil(() => UnityPlayer.Program.Find("Managers/canvasVictory/collectButton") != null));
			Game.Tap("Managers/canvasVictory/collectButton", 10);
		}

		/// <summary>
		/// Plays new_player.json from the academy pointer through battle 1 on ruin_01 and the
		/// academy, then battles 2 and 3, and ends with the player at level 2. Every step is gated
		/// on the pilot popup's line, which TextOf reads from txtDL.
		/// </summary>
		[Fact]
		public void TheTutorialRunsFromItsFirstBattleToItsEnd()
		{
			using (var game = new Game("new_player.json"))
			{
				const string pilot = "ConnectionManager/TutorialManager/canvas/pilotPopupControl";
				// The long 1800 budget covers the startup before the first tutorial line appears.
				Assert.True(Game.RunUntil(() => Game.TextOf(pilot + "/txtDL") == "Let me show you: go to academy.", 1800));
				// Three taps advance the pilot popup; only after them is the context tutorial id
				// expected in contextTutorials.
				for (int tap = 0; tap < 3; tap++) Game.Tap(pilot, 10);
				Assert.Contains("go_to_academy", PlayerManager.Instance.player.contextTutorials);
				Game.Tap("Canvas/MainMenu/mainPanel/battle", 30);
				for (int tap = 0; tap < 3; tap++) Game.Tap(pilot, 10);
				Game.Tap("Canvas/MainMenu/mainPanel/battlePanel(Clone)/campaignButton");
				// ruin_01 exists only once the radar map has loaded, so it is polled for before
				// the tap.
				Assert.True(Game.RunUntil(() => UnityEngine.GameObject.Find("ruin_01") != null));
				Game.Tap("ruin_01", 60);
				Game.Tap("Canvas/Radar/btnBattle");
				Assert.True(Game.RunUntil(() => Game.TextOf(pilot + "/txtDL") == "Commander! Enemy colony ahead. Let us attack."));
				Game.Tap(pilot, 60);
				// The tutorial points at the first titan's button, then waits for it on the field.
				Game.Tap("ConnectionManager/TutorialManager/canvas/blocker/Button", 30);
				// Dropping the titan on the left slot moves the tutorial on to its turret line,
				// which the next assertion reads at once.
				Game.Tap("last_left_slot/mesh", 60);
				Assert.Equal("Destroy every turret!", Game.TextOf(pilot + "/txtDL"));
				Game.Tap("BattleCanvas/titanButtons/select_titan_button_01", 10);
				Game.Tap("canon(Clone)/mesh");
				// A null text means the pilot popup is gone, which here marks the end of the
				// turret step; only then is the doors attack ordered.
				Assert.True(Game.RunUntil(() => Game.TextOf(pilot + "/txtDL") == null));
				Game.Tap("BattleCanvas/titanButtons/select_titan_button_01", 10);
				Game.Tap("doors/mesh");
				// The win is awaited on two signals together, the checkpoint fragment with id 1
				// and the rewards line, and only then is the pve_end with win true looked up in
				// Received().
				Assert.True(Game.RunUntil(() => game.Got("\"cmd\":\"checkpoint\",\"id\":1") && Game.TextOf(pilot + "/txtDL") == "Great win! Here are your rewards.", 1800));
				Assert.Contains(game.Received(), r => r.Contains("\"cmd\":\"pve_end\"") && r.Contains("\"win\":true"));
				// The base: the academy's own tutorial ends the pointer to it.
				Game.Tap(pilot, 30);
				Assert.True(Game.RunUntil(() => Game.TextOf(pilot + "/txtDL") == "Let me show you: go to academy.", 1800));
				Game.Tap("Canvas/MainMenu/mainPanel/academy", 30);
				for (int tap = 0; tap < 3; tap++) Game.Tap(pilot, 10);
				Assert.Contains("academy", PlayerManager.Instance.player.contextTutorials);
				// Battles 2 and 3 from the map: each goes on in the base after its win, battle 2 to the forge's free box.
				System.Action dialogs = () => { for (int tap = 0; tap < 3 && UnityPlayer.Program.Find(pilot) != null; tap++) Game.Tap(pilot, 10); };
				// Battle 2 goes on into the forge steps below; battle 3 leaves the loop at the
				// break after its last dialog, so those steps run only once.
				for (int level = 2; level <= 3; level++)
				{
					Game.Tap("Canvas/MainMenu/mainPanel/battle", 30);
					dialogs();
					Game.Tap("Canvas/MainMenu/mainPanel/battlePanel(Clone)/campaignButton");
					// The current ruin is marked by an effect prefab; its parent is the ruin
					// itself, and the tap path is built from the parent's name and its first
					// child's name under the sector.
					Assert.True(Game.RunUntil(() => UnityEngine.GameObject.Find("effectCurrentRuinPrefab(Clone)") != null, 300));
					dialogs();
					var ruin = UnityEngine.GameObject.Find("effectCurrentRuinPrefab(Clone)").transform.parent;
					Game.Tap("Canvas/Radar/sectors/sector(Clone)/" + ruin.name + "/" + ruin.GetChild(0).name, 60);
					Game.Tap("Canvas/Radar/btnBattle");
					// The tutorial manager must report this level's battle tutorial and its
					// opening line before the pilot is tapped.
					Assert.True(Game.RunUntil(() => TutorialManager.instance.activeBattleTutorial == level && Game.TextOf(pilot + "/txtDL") == (level == 2 ? "Let us try another colony." : "A tougher colony. Use your skills.")));
					Game.Tap(pilot);
					Assert.True(Game.RunUntil(() => Game.TextOf(pilot + "/txtDL") == (level == 2 ? "Break their doors!" : "Tap the skill button now!")));
					Game.Tap("BattleCanvas/titanButtons/select_titan_button_01", 10);
					Game.Tap("last_left_slot/mesh", 60);
					// Only battle 3 teaches the skill: the charge is fired at the doors, and the
					// tutorial must then stand at step 3.
					if (level == 3)
					{
						Assert.Equal("Tap the skill button now!", Game.TextOf(pilot + "/txtDL"));
						Game.Tap("BattleCanvas/titanButtons/skillsPanel/skill0/skill_button01", 10);
						Game.Tap("doors/mesh", 300); // the charge's target
						Assert.Equal(3, TutorialManager.instance.stepId);
					}
					// Up to six more attack orders on the doors, stopping once the doors mesh no
					// longer exists. Each order waits 300, so a battle that is already won issues
					// none.
					for (int attack = 0; attack < 6 && UnityPlayer.Program.Find("doors/mesh") != null; attack++)
					{
						Game.Tap("BattleCanvas/titanButtons/select_titan_button_01", 10);
						Game.Tap("doors/mesh", 300);
					}
					// The pve_end must carry this loop's level, for example "pve":2 on the first
					// round.
					Assert.True(Game.RunUntil(() => game.Got("\"cmd\":\"pve_end\",\"pve\":" + level), 1800));
					Game.RunUntil(() => false, 300); // the end screen's titans walk out, then its rewards
					Game.Tap("Managers/canvasVictory/collectButton", 90);
					Assert.True(Game.RunUntil(() => Game.TextOf(pilot + "/txtDL") == (level == 2 ? "Well done. More rewards!" : "Victory!")));
					Game.Tap(pilot, 30);
					// The collect button is looked up again each round because a level-up can show
					// a second end screen.
					const string collect = "Managers/canvasVictory/collectButton"; // a level-up's rewards, then back to the base (unless the dialog's tap went on)
					// Up to four rounds: each one waits for either the collect button or the main
					// menu and taps collect only while the menu is still absent, so no tap lands
					// after the base has loaded.
					for (int tap = 0; tap < 4 && MainMenuController.Instance == null; tap++)
						if (Game.RunUntil(() => UnityPlayer.Program.Find(collect) != null || MainMenuController.Instance != null, 300) && MainMenuController.Instance == null) Game.Tap(collect);
					// Battle 2 reaches checkpoint 3 and battle 3 reaches checkpoint 5; both are
					// awaited together with the main menu.
					Assert.True(Game.RunUntil(() => MainMenuController.Instance != null && game.Got("\"cmd\":\"checkpoint\",\"id\":" + (level == 2 ? 3 : 5))));
					Assert.Equal(level == 2 ? "The forge turns rewards into parts." : "You are ready, Commander.", Game.TextOf(pilot + "/txtDL"));
					Game.Tap(pilot, 30);
					if (level == 3) break; // the third win's xp raised the player to level 2
					for (int tap = 0; tap < 3; tap++) Game.Tap("ConnectionManager/TutorialManager/canvas/blocker/Button", 60); // the forge, its free box, the box's claim
					// The box's cards turn, a celebration for a new one, then the last dialog.
					for (int wait = 0; wait < 20 && Game.TextOf(pilot + "/txtDL") != "New parts! Build more titans."; wait++)
						if (UnityPlayer.Program.Find("fullscreenButton") != null) Game.Tap("fullscreenButton", 30); else Game.RunUntil(() => false, 30);
					Game.Tap(pilot, 30);
					// Closing that dialog ends the battle tutorial (0), and by then the free box's
					// forge_package with id 1 must have been sent.
					Assert.Equal(0, TutorialManager.instance.activeBattleTutorial);
					Assert.True(game.Got("\"cmd\":\"forge_package\",\"id\":1"));
					// Leaving the forge returns to the main menu that the next round's first tap
					// expects.
					Game.Tap("Canvas/MainMenu/renderCanvas/forge(Clone)/btnHome", 30);
				}
				// Both the levelup command and the model's level confirm the level 2 that the
				// third win gave.
				Assert.True(game.Got("\"cmd\":\"player_levelup\""));
				Assert.Equal(2, PlayerManager.Instance.player.Level);
			}
		}

		// The map's next ruin attacked with the veteran's tank, dropped on the field.
		static void IntoAMapBattle(Game game)
		{
			// Expects the main menu. It dismisses the radar speech, declines the video booster,
			// picks the first hangar titan and attacks.
			Game.Tap("Canvas/MainMenu/mainPanel/battle", 10);
			Game.Tap("Canvas/MainMenu/mainPanel/battlePanel(Clone)/campaignButton", 10);
			Assert.True(Game.RunUntil(() => SceneManager.GetActiveScene().name == "RadarScene"));
			Game.Tap("Canvas/Radar/speach", 60);
			Game.Tap("Canvas/Radar/btnBattle", 10);
			Game.Tap("CanvasPopups/canvas/PopupVideoAdsBooster(Clone)/no", 10);
			Game.Tap("Canvas/Radar/canvas3D/PopupSelectTeam(Clone)/gridTitansFromHangar/Viewport/Grid/titan(Clone)", 5);
			Game.Tap("Canvas/Radar/canvas3D/PopupSelectTeam(Clone)/attackButton", 10);
			// The titan is dropped only after pve_start was seen and the new-defenses panel has
			// appeared, since that panel's ok has to be tapped first.
			Assert.True(Game.RunUntil(() => game.Got("\"cmd\":\"pve_start\"") && UnityPlayer.Program.Find("BattleCanvas/infoPanel/newDefensesPanel/ok") != null));
			Game.Tap("BattleCanvas/infoPanel/newDefensesPanel/ok", 60);
			Game.Tap("slot(Clone)/mesh", 60);
		}

		// A retreat costs half the titans' armor (globals' retreat_armor); the end screen shows the pilot's level from its xp.
		[Fact]
		public void ABattleOnTheMapIsFoughtAndLeft()
		{
			using (var game = InMainMenu())
			{
				IntoAMapBattle(game);
				Game.Tap("BattleCanvas/buttonExit", 10);
				Game.Tap("BattleCanvas/pausePopupRectTransform/retreat", 10);
				Assert.True(Game.RunUntil(() => UnityPlayer.Program.Find("Managers/canvasVictory/collectButton") != null));
				// The end screen's first pilot slot shows level 14 for the veteran's pilot.
				Assert.Equal("14", Game.TextOf("Managers/canvasVictory/pilotsGrid/slot0/pilot/lblLevel"));
				// Titan 1 goes in with armor 1723 and keeps 862, which is half of 1723 (861.5)
				// rounded up.
				Assert.True(game.Got("\"retreat\":true,\"stats\":{\"1\":{\"armor\":1723,") && game.Got("\"titans\":{\"1\":862}"));
				Game.Tap("Managers/canvasVictory/collectButton", 10);
				// Collecting sends pve_end and returns to the radar map; both are awaited
				// together.
				Assert.True(Game.RunUntil(() => game.Got("\"cmd\":\"pve_end\"") && SceneManager.GetActiveScene().name == "RadarScene"));
			}
		}

		// An auto battle on the first ruin, won before: it fights itself, and the map opens again after it.
		[Fact]
		public void AnAutoBattleOnTheFirstRuinReturnsToTheMap()
		{
			// Requires ruin_01 to have been won before, since auto battle is offered only there.
			using (var game = InMainMenu())
			{
				const string team = "Canvas/Radar/canvas3D/PopupSelectTeam(Clone)/", collect = "Managers/canvasVictory/collectButton";
				Game.Tap("Canvas/MainMenu/mainPanel/battle", 10);
				Game.Tap("Canvas/MainMenu/mainPanel/battlePanel(Clone)/campaignButton", 10);
				Assert.True(Game.RunUntil(() => SceneManager.GetActiveScene().name == "RadarScene"));
				Game.Tap("Canvas/Radar/speach", 30);
				// Goes back to the first sector, where ruin_01's medal can be tapped.
				Game.Tap("Canvas/Radar/buttonSectorBack", 60);
				Game.Tap("Canvas/Radar/sectors/sector(Clone)/place0/ruin_01/medal", 60);
				Game.Tap("Canvas/Radar/btnBattle", 10);
				Game.Tap("CanvasPopups/canvas/PopupVideoAdsBooster(Clone)/no", 10);
				Game.Tap(team + "gridTitansFromHangar/Viewport/Grid/titan", 10);
				Game.Tap(team + "autoBattle/autoBattleButton", 60);
				// The auto battle posts pve_autobattle for ruin 1 and goes straight to the end
				// screen, without any taps on the field.
				Assert.True(Game.RunUntil(() => game.Got("\"cmd\":\"pve_autobattle\",\"pve\":1,") && UnityPlayer.Program.Find(collect) != null));
				// Up to three rounds: wait for either the collect button or RadarScene, and tap
				// collect only while the map is not yet active.
				for (int tap = 0; tap < 3 && SceneManager.GetActiveScene().name != "RadarScene"; tap++)
					if (Game.RunUntil(() => UnityPlayer.Program.Find(collect) != null || SceneManager.GetActiveScene().name == "RadarScene", 300) && SceneManager.GetActiveScene().name != "RadarScene") Game.Tap(collect, 60);
				Assert.True(Game.RunUntil(() => SceneManager.GetActiveScene().name == "RadarScene" && UnityPlayer.Program.Find("Canvas/Radar/btnBattle") != null));
				// Besides reaching the map, no exception may have been recorded during the whole
				// run.
				Assert.Empty(game.Exceptions);
			}
		}

		// The tank's charge, aimed at the canon: the tank runs to it, and once there its button counts the cooldown down.
		[Fact]
		public void ATitansChargeRunsAndItsCooldownShows()
		{
			using (var game = InMainMenu())
			{
				IntoAMapBattle(game);
				const string charge = "BattleCanvas/titanButtons/skillsPanel/skill0/skill_button01";
				Game.Tap("BattleCanvas/titanButtons/select_titan_button_01", 10);
				// The charge button arms the skill, and the next tap on the canon gives its
				// target.
				Game.Tap(charge, 5);
				Game.Tap("canon(Clone)/mesh");
				// The cooldown text appears only once the charge has landed, so waiting up to 600
				// for it also waits for the run to the canon.
				Assert.True(Game.RunUntil(() => Game.TextOf(charge + "/myCoolDownText") != null, 600));
				var skill = UnityPlayer.Program.Find(charge).GetComponent<UITitanSkillButton>().skill;
				Assert.Equal("charge", skill.name);
				// The shown seconds must lie between the truncated coolDown minus 1 and its
				// ceiling. For coolDown 8.5 that allows 7 to 9, covering rounding and the frames
				// already elapsed.
				Assert.InRange(int.Parse(Game.TextOf(charge + "/myCoolDownText")), (int)skill.coolDown - 1, (int)System.Math.Ceiling(skill.coolDown));
				// The charge must have brought its sender within the skill's range of the canon.
				Assert.True(UnityEngine.Vector3.Distance(skill.sender.transform.position, UnityEngine.GameObject.Find("canon(Clone)").transform.position) < skill.range);
				Game.Tap("BattleCanvas/titanButtons/select_titan_button_01", 10);
				Game.Tap("canon(Clone)/mesh", 30); // an attack order where it stands: a path of one tile
				Assert.Empty(game.Exceptions);
			}
		}

		// An event open (the server's schedule started an hour ago): its titan alone on the event's map, a turret and the door destroyed;
		// the result posted, and the event ranking shows the player first with the points the end screen reckoned.
		[Fact]
		public void APvEEventIsFoughtAndItsPointsRankThePlayer()
		{
			// A fresh Game is used here because world.json has to be written before this test's
			// game.Start.
			using (var game = new Game("veteran.json"))
			{
				// Sets pve_events_start 3600 s in the past, so the event is open when veteran.json
				// is loaded.
				System.IO.File.WriteAllText(System.IO.Path.Combine(game.Data, "server", "world.json"), "{\"pve_events_start\":" + (System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 3600) + "}");
				game.Start("veteran.json");
				Assert.True(Game.RunUntil(() => MainMenuController.Instance != null && Game.TextOf("TopBar/lblPlayerName") == "Veteran"));
				Game.RunUntil(() => false, 60);
				Game.Tap("Canvas/MainMenu/mainPanel/battle", 10);
				Game.Tap("Canvas/MainMenu/mainPanel/battlePanel(Clone)/eventButton", 30);
				Game.Tap("Canvas/MainMenu/mainPanel/battlePanel(Clone)/LaunchBtn");
				Assert.True(Game.RunUntil(() => game.Got("\"cmd\":\"pve_event_start\",\"id\":1") && IntroControl.instance == null && TitanSelectButtonsManager.instance.deployingTitan)); // the intro over, the titan to drop
				Game.RunUntil(() => false, 30); // the camera back from the door
				Game.Tap("slot(Clone)/mesh", 60);
				Game.Tap("BattleCanvas/titanButtons/select_titan_button_01", 10);
				// The 300 wait lets the titan destroy the canon before it is ordered on to the
				// door.
				Game.Tap("canon(Clone)/mesh", 300);
				Game.Tap("BattleCanvas/titanButtons/select_titan_button_01", 10);
				Game.Tap("door(Clone)/mesh");
				Assert.True(Game.RunUntil(() => UnityPlayer.Program.Find("Managers/canvasVictory/collectButton") != null, 1200));
				// The posted result must name event 1, count one canon among the turrets and be a
				// win.
				Assert.Contains(game.Received(), r => r.Contains("\"cmd\":\"pve_event_end\",\"id\":1") && r.Contains("\"turrets\":{\"canon\":1}") && r.Contains("\"win\":true"));
				Game.Tap("Managers/canvasVictory/collectButton", 150);
				string total = Game.TextOf("Managers/TotalPointsTxt"); // "Total N points"
				Game.Tap("Managers/canvasVictory/collectButton");
				const string slot = "Canvas/MainMenu/mainPanel/battlePanel(Clone)/EventPanelGO/PlayerSlot/";
				Assert.True(Game.RunUntil(() => Game.TextOf(slot + "PointsTxt") != null));
				Assert.Equal("1", Game.TextOf(slot + "RankingPositionTxt"));
				// The ranking prints points with thousands separators and the total carries a
				// "Total " prefix, so both are stripped: "Total 1250" and "1,250" compare as
				// "1250".
				Assert.Equal(total.Replace("Total ", ""), Game.TextOf(slot + "PointsTxt").Replace(",", ""));
			}
		}

		/// <summary>
		/// Attacks the first listed colony, drops a titan and retreats at once. pvp_start must name
		/// defender 1 and map 0/pvp2, and the trophies must end between 600 and 619, a loss from
		/// the veteran's 620.
		/// </summary>
		[Fact]
		public void APvPAttackPostsItsResultAndMovesTheTrophies()
		{
			using (var game = InMainMenu())
			{
				Game.Tap("Canvas/MainMenu/mainPanel/battle", 30);
				Game.Tap("Canvas/MainMenu/mainPanel/battlePanel(Clone)/pvpButton", 60);
				Game.Tap("Canvas/MainMenu/mainPanel/battlePanel(Clone)/pvpPanel/connectedPanel/colony1/attack");
				Assert.True(Game.RunUntil(() => UnityPlayer.Program.Find("BattleCanvas/pvpAttackButton") != null));
				Game.Tap("BattleCanvas/pvpAttackButton", 10);
				Game.Tap("CanvasPopups/canvas/PopupVideoAdsBooster(Clone)/no", 10);
				Game.Tap("BattleCanvas/canvas3D/PopupSelectTeam(Clone)/gridTitansFromHangar/Viewport/Grid/titan(Clone)", 5);
				Game.Tap("BattleCanvas/canvas3D/PopupSelectTeam(Clone)/attackButton", 200);
				Assert.True(Game.RunUntil(() => game.Got("\"cmd\":\"pvp_start\",\"defender\":1,\"map\":\"0/pvp2\"")));
				Game.Tap("slot(Clone)/mesh", 60);
				Retreat();
				// The result post and the return to the main menu scene are awaited together,
				// after Retreat has collected.
				Assert.True(Game.RunUntil(() => game.Got("/pvp/result") && SceneManager.GetActiveScene().name == "MainMenuSceneAndroid"));
				Assert.InRange(PlayerManager.Instance.player.trophies, 600, 619);
			}
		}

		[Fact]
		public void ARevengeFromTheBattleLogBetsByBothPlayersTrophies()
		{
			using (var game = InMainMenu())
			{
				// Player1 (540 trophies) beat the veteran (620): pvp.json's table bets 20 to win and 15 to lose at that difference
				System.IO.File.WriteAllText(System.IO.Path.Combine(game.Data, "server", "world.json"), "{\"logs\":[{\"id\":\"1\",\"ts\":" + (System.DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 600)
					+ ",\"result\":\"win\",\"attacker\":{\"id\":1,\"name\":\"Player1\",\"icon\":1,\"trophies\":540},\"defender\":{\"id\":" + ConnectionManager.userID + ",\"name\":\"Veteran\",\"icon\":1,\"trophies\":620},\"trophies\":{\"global\":-15}}]}");
				// Restarts the same game so the logs just written into world.json are loaded.
				game.Start("veteran.json");
				Assert.True(Game.RunUntil(() => MainMenuController.Instance != null && Game.TextOf("TopBar/lblPlayerName") == "Veteran"));
				Game.RunUntil(() => false, 60);
				Game.Tap("Canvas/MainMenu/btnMessages", 10);
				const string revenge = "CanvasChat/messagesController/logController/scrollRect/root/logSlot(Clone)/btnRevenge";
				Assert.True(Game.RunUntil(() => UnityPlayer.Program.Find(revenge) != null));
				Game.Tap(revenge);
				// The revenge opens the BattleEditor scene with the log's attacker set as the
				// enemy player.
				Assert.True(Game.RunUntil(() => SceneManager.GetActiveScene().name == "BattleEditor" && GlobalVariables.PvP.ENEMY_PLAYER != null));
				Assert.Equal((20, 15), (GlobalVariables.PvP.TROFIEZ_BET.win, GlobalVariables.PvP.TROFIEZ_BET.lose));
			}
		}

		/// <summary>
		/// The trophy table's first three names come in trophy order with the veteran second, and
		/// its own slot shows 620. The tournament tab's prize list then gives position 1 a prize of
		/// 100 credits.
		/// </summary>
		[Fact]
		public void TheRankingsShowThePlayersByTrophiesAndThePrizes()
		{
			using (var game = InMainMenu())
			{
				const string panel = "Canvas/MainMenu/mainPanel/rankingPanel(Clone)/";
				Game.Tap("ConnectionManager/topCanvas/TopBar/rankingbutton");
				Assert.True(Game.RunUntil(() => Game.TextOf(panel + "loaded/rankingTable/scrollRect/viewport/root/slot_0/lblName") == "Ash Queen"));
				Assert.Equal("Veteran", Game.TextOf(panel + "loaded/rankingTable/scrollRect/viewport/root/slot_1/lblName"));
				Assert.Equal("Rust Baron", Game.TextOf(panel + "loaded/rankingTable/scrollRect/viewport/root/slot_2/lblName"));
				Assert.Equal("620", Game.TextOf(panel + "loaded/rankingTable/mySlot/lblTrophies"));
				Game.Tap(panel + "tabs/toggleTournament", 60);
				Game.Tap(panel + "loaded/checkPricesButton");
				Assert.Equal("1", Game.TextOf(panel + "loaded/pricesTable/pricesRoot/prize(Clone)/PositionTxt"));
				Assert.Equal("100", Game.TextOf(panel + "loaded/pricesTable/pricesRoot/prize(Clone)/CreditsTxt"));
			}
		}

		[Fact]
		public void TheDefenseEditorPlacesADefenseAndSavesTheMap()
		{
			using (var game = InMainMenu())
			{
				// The goals popup shows on the menu and is closed before the defense building is
				// tapped.
				Game.Tap("ConnectionManager/Canvas/popupAllGoals/close", 10);
				Game.Tap("Canvas/MainMenu/mainPanel/defense");
				Assert.True(Game.RunUntil(() => UnityPlayer.Program.Find("Canvas/DefenseEditor/newOptionsPopup/close") != null));
				Game.Tap("Canvas/DefenseEditor/newOptionsPopup/close", 5);
				// The missile is selected in the bottom panel first; the tap on the first slot's
				// target then places it.
				Game.Tap("Canvas/DefenseEditor/bottomPanel/defenses/missile", 5);
				Game.Tap("Managers/mainRoot/slot(Clone)#0/SlotTurretsTarget", 10);
				Assert.NotNull(UnityEngine.GameObject.Find("missile(Clone)"));
				// Going back saves the map, sending /player/map, and returns to the main menu
				// scene.
				Game.Tap("ConnectionManager/topCanvas/TopBar/btnBack");
				Assert.True(Game.RunUntil(() => game.Got("/player/map") && SceneManager.GetActiveScene().name == "MainMenuSceneAndroid"));
				// the saved map holds the missile in the first slot's area (x 8 to 22, z 96 to 101)
				var players = System.Text.Json.Nodes.JsonNode.Parse(System.IO.File.ReadAllText(System.IO.Path.Combine(game.Data, "server", "players.json")));
				// The player's map is stored as a JSON string inside players.json, so it is parsed
				// a second time to reach its grid.
				var grid = System.Text.Json.Nodes.JsonNode.Parse((string)players[ConnectionManager.userID]["map"])["grid"].AsArray();
				Assert.Contains(grid, d => (int)d["id"] == ObjectCreationManager.MISSILE_ID && (int)d["x"] >= 8 && (int)d["x"] < 23 && (int)d["z"] >= 96 && (int)d["z"] < 102);
			}
		}
	}
}
