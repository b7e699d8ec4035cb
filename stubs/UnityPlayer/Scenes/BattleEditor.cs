// Stand-in for the scene file BattleEditor (a PvE or PvP battle), and for the team selection popup (NewUI/PopupSelectTeam)
// that the map and the PvP battle open.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace UnityPlayer
{
	public static class BattleEditor
	{
		const string Team = "PopupSelectTeam/";

		// The hangar's titans to pick from (one slot, copied a titan), the three chosen places, attack, auto-battle, refill, close.
		public static readonly string[][] SelectTeam =
		{
			new[] { "PopupSelectTeam", "UnityEngine.RectTransform" },
			new[] { Team + "gridTitansFromHangar", "UnityEngine.UI.ScrollRect" },
			new[] { Team + "gridTitansFromHangar/Viewport/Grid/titan/speedupButton", "UnityEngine.UI.Button", "PayCreditsButton" },
			new[] { Team + "gridTitansFromHangar/Viewport/Grid/titan/assemblingSpeedupButton", "UnityEngine.UI.Button", "PayCreditsButton" },
			new[] { Team + "gridTitansFromHangar/Viewport/Grid/titan/resourcesButton", "UnityEngine.UI.Button", "PayResourcesButton" },
			new[] { Team + "gridTitansFromHangar/Viewport/Grid/titan/assembleButton", "UnityEngine.UI.Button", "PayResourcesButton" },
			new[] { Team + "gridTitansFromHangar/Viewport/Grid/titan/textDestroyedObj", "UnityEngine.UI.Text" },
			new[] { Team + "gridTitansFromHangar/Viewport/Grid/titan/textDefenderObj", "UnityEngine.UI.Text" },
			new[] { Team + "gridTitansFromHangar/Viewport/Grid/titan", "UnityEngine.UI.Button", "TitanSelectTeamPopupControl_NEW" },
			new[] { Team + "gridTitansSelected/place1", "UnityEngine.UI.Button", "SelectedTitanIcon_NEW" },
			new[] { Team + "gridTitansSelected/place2", "UnityEngine.UI.Button", "SelectedTitanIcon_NEW" },
			new[] { Team + "gridTitansSelected/place3", "UnityEngine.UI.Button", "SelectedTitanIcon_NEW" },
			new[] { Team + "attackButton", "UnityEngine.UI.Button" },
			new[] { Team + "autoBattle/autoBattleButton", "UnityEngine.UI.Button" },
			new[] { Team + "autoBattle/refillButton", "UnityEngine.UI.Button" },
			new[] { Team + "difficulty/difficultyMeter/difficultyArrow", "UnityEngine.UI.Image" },
			new[] { Team + "close", "UnityEngine.UI.Button" },
			new[] { "PopupSelectTeam", "SelectTeamPopupControl_NEW" },
		};

		public static void SelectTeamSetup(List<Component> made)
		{
			var popup = Scenes.Get<SelectTeamPopupControl_NEW>(made);
			foreach (var t in made.OfType<TitanSelectTeamPopupControl_NEW>())
			{
				t.button = t.GetComponent<Button>();
				Scenes.OnClick(t.gameObject, t.TitanPressed);
			}
			foreach (var s in made.OfType<SelectedTitanIcon_NEW>()) Scenes.OnClick(s.gameObject, s.SelectedTitanPressed);
			Scenes.OnClick(popup.attackButton, popup.deployTitan ? popup.DeployPressed : popup.AttackPressed);
			Scenes.OnClick(popup.autoBattleButton.gameObject, popup.AutobattlePressed);
			Scenes.OnClick(popup.refillButton.gameObject, popup.RefillPressed);
			Scenes.OnClick(popup.transform.Find("close").gameObject, popup.ClosePressed);
		}

		// The offer of a damage booster for watching an ad, before the team is picked: yes (watch) or no.
		public static readonly string[][] AdBooster = { new[] { "PopupVideoAdsBooster", "UnityEngine.RectTransform" }, new[] { "PopupVideoAdsBooster/yes", "UnityEngine.UI.Button" },
			new[] { "PopupVideoAdsBooster/no", "UnityEngine.UI.Button" }, new[] { "PopupVideoAdsBooster", "VideoAdsBoosterPopup" } };

		// A slot of the battlefield (a 15x6 band: its ground meshes), a defense (a turret on the grid: its mesh, shooting dummies and the
		// battle scripts the game looks up), the door that ends a battle when destroyed.
		static string[][] Slot(string n) => new[] { new[] { n + "/mesh", "UnityEngine.MeshFilter", "UnityEngine.MeshRenderer", "UnityEngine.BoxCollider" },
			new[] { n + "/mesh02", "UnityEngine.MeshFilter", "UnityEngine.MeshRenderer" }, new[] { n, "SlotControl" } };

		static string[][] Defense(string n) => new[] { new[] { n + "/mesh", "UnityEngine.MeshRenderer", "UnityEngine.BoxCollider", "DragControl" },
			new[] { n + "/mesh/ShootRightDummy" }, new[] { n + "/mesh/ShootLeftDummy" }, new[] { n + "/Turret" },
			new[] { n, "UnityEngine.Animator", "ObjectID", "StatsControl", "MoveAndSelectComponent", "DefensesAnimationControl", "DefensesBehaviour", "BattleComponent" } };

		// The turrets' models (defense.json's prefabs).
		static readonly string[] Turrets = { "wall", "canon", "mortar", "missile", "tesla", "ghost", "mine", "dps", "shield", "laser" };

		public static readonly Dictionary<string, string[][]> Prefabs = new Dictionary<string, string[][]>
		{
			["NewUI/PopupSelectTeam"] = SelectTeam,
			["Popups/PopupVideoAdsBooster"] = AdBooster,
			["BattleEditor/slot"] = Slot("slot"),
			["BattleEditor/unwalkable"] = new[] { new[] { "unwalkable", "UnityEngine.MeshRenderer" } },
			["BattleEditor/barSlider"] = new[] { new[] { "barSlider", "UnityEngine.RectTransform", "UnityEngine.UI.Slider", "ArmorShieldBarControl" }, new[] { "barSlider/Fill", "UnityEngine.UI.Image" } },
			["BattleEditor/shieldSphere"] = new[] { new[] { "shieldSphere", "UnityEngine.MeshRenderer" } },
			["BattleEditor/empDurationText"] = new[] { new[] { "empDurationText", "UnityEngine.RectTransform", "UnityEngine.UI.Text", "UISkillDurationControl" } },
			// A titan's order marks: the attack arrows over the target, the line it drags in the world.
			["BattleEditor/attackArrow"] = new[] { new[] { "attackArrow", "UnityEngine.RectTransform", "UnityEngine.UI.Image", "UIAttackArrowControl" } },
			["BattleEditor/attackMeeleArrow"] = new[] { new[] { "attackMeeleArrow/arrowRoot", "UnityEngine.RectTransform" }, new[] { "attackMeeleArrow", "UnityEngine.RectTransform", "UIAttackMeeleArrowControl" } },
			["BattleEditor/lineForDragging"] = new[] { new[] { "lineForDragging", "UnityEngine.LineRenderer" } },
			["BattleEditor/floatingDamageNumber"] = new[] { new[] { "floatingDamageNumber", "UnityEngine.RectTransform", "UnityEngine.UI.Text", "UIFloatingDamageNumberControl" } },
			["BattleEditor/slotFlash"] = new[] { new[] { "slotFlash/mesh02", "UnityEngine.MeshFilter", "UnityEngine.MeshRenderer" } },
			// a skill's icon over its target or titan: the skill's image and the seconds it lasts
			["BattleEditor/skillIcon"] = new[] { new[] { "skillIcon", "UnityEngine.RectTransform", "UISkillIconControl" }, new[] { "skillIcon/mySkillDurationControl", "UnityEngine.UI.Text", "UISkillDurationControl" } },
			["BattleEditor/skillsPanelTitans"] = new[] { new[] { "skillsPanelTitans", "UnityEngine.RectTransform", "SkillsPanelOverTitansControl" } },
			["BattleEditor/door"] = Defense("door").Append(new[] { "door", "DoorsControl" }).ToArray(),
		}.Concat(Turrets.Select(t => new KeyValuePair<string, string[][]>("turrets/models/" + t, Defense(t))))
			// The shots BattleComponent loads by name: a bullet that flies to its target and hurts it.
			.Concat(new[] { "bullet", "bullet_BIG", "bullet02", "bullet02_BIG" }.Select(b => new KeyValuePair<string, string[][]>(b, new[] { new[] { b, "BulletComponent" } })))
			// the mortars' and missile launchers' shells, that fly a parabola
			.Concat(new[] { "ParaboleProjectile", "ParaboleProjectile_BIG", "ParaboleProjectileMortar", "ParaboleProjectileMortar_BIG" }
				.Select(b => new KeyValuePair<string, string[][]>(b, new[] { new[] { b, "ParabolicProjectileComponent" } })))
			.ToDictionary(p => p.Key, p => p.Value);

		public static void PrefabSetup(string path, List<Component> made)
		{
			// A slot's ground (the grid's layer 9, where titans are dropped) covers its 15x6 tiles.
			// A defense's mesh is on the defenses' layer (8), where a tap picks the titans' target.
			if (made.OfType<DefensesBehaviour>().FirstOrDefault() is DefensesBehaviour defense) defense.transform.Find("mesh").gameObject.layer = 8;
			if (made.OfType<UIAttackMeeleArrowControl>().FirstOrDefault() is UIAttackMeeleArrowControl arrow) arrow.targetTile = new int[2];
			if (path == "BattleEditor/slot")
			{
				var ground = made.OfType<BoxCollider>().First();
				ground.gameObject.layer = 9;
				ground.center = new Vector3(7, 0, 2.5f);
				ground.size = new Vector3(15, 0.1f, 6);
			}
			if (path == "NewUI/PopupSelectTeam" || path == "Popups/PopupVideoAdsBooster") RadarScene.PrefabSetup(path, made);
		}

		// The battle's managers (grid, objects, tasks, skills, effects, intro, drops, end sequence) and its UI, the manager that starts it last.
		public static readonly string[][] Objects = LoginScene.Loading.Concat(new[]
		{
			new[] { "Main Camera", "UnityEngine.Camera", "UnityEngine.AudioSource", "CameraControl", "SetCameraController" },
			new[] { "UICamera", "UnityEngine.Camera", "SetCameraController" },
			new[] { "Ambients/ambient1", "LevelAmbient" },
			new[] { "Ambients/ambient2", "LevelAmbient" },
			new[] { "Ambients/ambient3", "LevelAmbient" },
			new[] { "Ambients", "SelectRandomAmbient" },
			// The battlefield's static ground: slots beside and below the grid, whose ground art follows the map's environment.
			new[] { "Pfb_Background_Objects/Slot_side/mesh02", "UnityEngine.MeshFilter", "UnityEngine.MeshRenderer" },
			new[] { "Pfb_Background_Objects/Bottom/Slot_bottom/mesh02", "UnityEngine.MeshFilter", "UnityEngine.MeshRenderer" },
			new[] { "Managers", "TaskManager", "ObjectCreationManager", "GridControl", "SetStatsManager", "EffectsManager", "SkillsManager", "DropsManager", "OptimizationManager", "EndSequenceManager" },
			new[] { "IntroCamera", "UnityEngine.Camera", "IntroControl" },
		}).Concat(EndScreen()).Concat(new[]
		{
			new[] { "BattleCanvas/playMode/timerTextRectTransform", "UnityEngine.UI.Text" },
			new[] { "BattleCanvas/playMode", "PlayModeUIControl" },
			new[] { "BattleCanvas/moveTarget", "MoveTargetControl" },
		}).Concat(DefensePanels()).Concat(new[]
		{
			new[] { "BattleCanvas/infoPanel", "UnityEngine.RectTransform", "InfoBattlePanelManager" }, // its panels slide in
			new[] { "BattleCanvas/canvas/TutBlocker", "UnityEngine.RectTransform" }, // the tutorial's blocker of taps
			new[] { "BattleCanvas/pilotBubble/arrow0" }, new[] { "BattleCanvas/pilotBubble/arrow1" }, new[] { "BattleCanvas/pilotBubble/arrow2" }, new[] { "BattleCanvas/pilotBubble/arrow3" },
			new[] { "BattleCanvas/pilotBubble", "PilotBubbleControl" },
			new[] { "BattleCanvas/titanButtons/select_titan_button_01", "UnityEngine.UI.Button", "UITitanButton" },
			new[] { "BattleCanvas/titanButtons/select_titan_button_02", "UnityEngine.UI.Button", "UITitanButton" },
			new[] { "BattleCanvas/titanButtons/select_titan_button_03", "UnityEngine.UI.Button", "UITitanButton" },
			new[] { "BattleCanvas/titanButtons/skillsPanel/skill0/skill_button01", "UnityEngine.UI.Button", "UITitanSkillButton" },
			new[] { "BattleCanvas/titanButtons/skillsPanel/skill1/skill_button02", "UnityEngine.UI.Button", "UITitanSkillButton" },
			new[] { "BattleCanvas/titanButtons/skillsPanel/skill2/skill_button", "UnityEngine.UI.Button", "UITitanSkillButton" },
			new[] { "BattleCanvas/titanButtons/skillsPanel/skill0/skill_button01/ImageInitEffect", "UnityEngine.UI.Image" }, // a skill's press effect
			new[] { "BattleCanvas/titanButtons/skillsPanel/skill1/skill_button02/ImageInitEffect", "UnityEngine.UI.Image" },
			new[] { "BattleCanvas/titanButtons/skillsPanel/skill2/skill_button/ImageInitEffect", "UnityEngine.UI.Image" },
			// the "new skill" popup over a skill's button, shown when the battle's pilot has just unlocked it
			new[] { "BattleCanvas/titanButtons/skillsPanel/skill0/NewSkill/SkillMask/SkillImage", "UnityEngine.UI.Image" }, new[] { "BattleCanvas/titanButtons/skillsPanel/skill0/NewSkill/name", "UnityEngine.UI.Text" }, new[] { "BattleCanvas/titanButtons/skillsPanel/skill0/NewSkill/description", "UnityEngine.UI.Text" },
			new[] { "BattleCanvas/titanButtons/skillsPanel/skill1/NewSkill/SkillMask/SkillImage", "UnityEngine.UI.Image" }, new[] { "BattleCanvas/titanButtons/skillsPanel/skill1/NewSkill/name", "UnityEngine.UI.Text" }, new[] { "BattleCanvas/titanButtons/skillsPanel/skill1/NewSkill/description", "UnityEngine.UI.Text" },
			new[] { "BattleCanvas/titanButtons/skillsPanel/skill2/NewSkill/SkillMask/SkillImage", "UnityEngine.UI.Image" }, new[] { "BattleCanvas/titanButtons/skillsPanel/skill2/NewSkill/name", "UnityEngine.UI.Text" }, new[] { "BattleCanvas/titanButtons/skillsPanel/skill2/NewSkill/description", "UnityEngine.UI.Text" },
			new[] { "BattleCanvas/titanButtons", "TitanSelectButtonsManager" },
			new[] { "BattleCanvas/boosterTimer", "BoosterTimer" },
			// Exit opens the pause popup: retreat (the battle is lost) or resume; the pause button.
			new[] { "BattleCanvas/buttonExit", "UnityEngine.UI.Button", "UIButtonExit" },
			new[] { "BattleCanvas/pauseButton", "UnityEngine.UI.Image", "UnityEngine.UI.Button", "UIBattlePauseButtonControl" },
			new[] { "BattleCanvas/pausePopupRectTransform/retreat", "UnityEngine.UI.Button", "UIYesNoPopupPauseButtonControl" },
			new[] { "BattleCanvas/pausePopupRectTransform/resume", "UnityEngine.UI.Button", "UIYesNoPopupPauseButtonControl" },
			new[] { "BattleCanvas/canvas3D", "UnityEngine.Canvas" },
			new[] { "BattleCanvas", "UIManager", "UIAndCreationControl" },
			new[] { "MegaManagerBattle", "MegaManagerBattle" },
		}).ToArray();

		// The info panel's two "new defense" cards: icon, attack type, texts and four power bars of four cells.
		static IEnumerable<string[]> DefensePanels() =>
			from i in new[] { 0, 1 }
			let p = "BattleCanvas/infoPanel/newDefensesPanel/defense" + i + "/PanelDefensesStats/"
			from o in new[] { new[] { p + "Icon", "UnityEngine.UI.Image" }, new[] { p + "IconAttack", "UnityEngine.UI.Image" }, new[] { p + "Name", "UnityEngine.UI.Text" },
				new[] { p + "TypeEdit", "UnityEngine.UI.Text" }, new[] { p + "Desc", "UnityEngine.UI.Text" } }
				.Concat(from bar in new[] { "Damage", "Range", "Cadency", "Armor" } from c in Enumerable.Range(0, 4) select new[] { p + bar + "/Grid/cell" + c + "/Back/Fill" })
			select o;

		// The end screen (victory or defeat): a place a titan, its pilot's xp card and new skill, the rewards' cards.
		static IEnumerable<string[]> EndScreen() =>
			(from i in Enumerable.Range(0, 3)
			from o in new[] { new[] { "Managers/canvasVictory/pilotsGrid/slot" + i + "/pilot", "UINewEndScreenPilot" },
				new[] { "Managers/canvasVictory/titanPlaces/place" + i, "TitanPlaceEndScreen" }, new[] { "Managers/canvasVictory/newSkills/skill" + i, "HideOnTap", "NewSkillEndScreen" },
				new[] { "Managers/canvasVictory/rewardsPanel/piece" + i, "CardPiece" }, new[] { "Managers/canvasVictory/rewardsPanel/artifact" + i, "UIReward" } }
			select o).Concat(new[] { new[] { "Managers/canvasVictory/collectButton", "UnityEngine.UI.Button" },
				new[] { "Managers/canvasVictory/victoryBadge", "UnityEngine.RectTransform" }, // a win's badge, that pops up
				new[] { "Managers/canvasVictory/victoryScreenPanel", "UnityEngine.RectTransform" },
				// the rewards' list and its hidden card templates (xp, resources, forge package, titan part, artifact), copied a reward each
				new[] { "Managers/canvasVictory/normalRewardTable/normalRewardsContent", "UnityEngine.RectTransform" },
				new[] { "Managers/canvasVictory/normalRewardTable/cardXp/FullXpCard/card", "UnityEngine.RectTransform", "XpCard" },
				new[] { "Managers/canvasVictory/normalRewardTable/cardXp/FullXpCard", "UnityEngine.RectTransform", "FullXpCard" },
				new[] { "Managers/canvasVictory/normalRewardTable/cardResources/FullResources/card", "UnityEngine.RectTransform", "ResourcesCard" },
				new[] { "Managers/canvasVictory/normalRewardTable/cardResources/FullResources", "UnityEngine.RectTransform", "FullResourcesCard" },
				new[] { "Managers/canvasVictory/normalRewardTable/cardForge/ForgeCard", "UnityEngine.RectTransform", "MapForgeReward" },
				new[] { "Managers/canvasVictory/normalRewardTable/cardPiece/FullCardPiece/card", "UnityEngine.RectTransform", "CardPiece" },
				new[] { "Managers/canvasVictory/normalRewardTable/cardPiece/FullCardPiece", "UnityEngine.RectTransform", "FullCardPiece" },
				new[] { "Managers/canvasVictory/normalRewardTable/cardArtifact/FullArtifact/card", "UnityEngine.RectTransform", "ArtifactCard" },
				new[] { "Managers/canvasVictory/normalRewardTable/cardArtifact/FullArtifact", "UnityEngine.RectTransform", "FullCardArtifact" },
				new[] { "Managers/canvasVictory/textTrofiezWon", "UnityEngine.UI.Text", "UILocalization" },
				// the level-up panel's cards: resources (each with its own card), unlocks, speedup, building, forge
				new[] { "Managers/canvasVictory/rootLvlUpResources/lvlUpUranium/card", "ResourcesCard" }, new[] { "Managers/canvasVictory/rootLvlUpResources/lvlUpTitanium/card", "ResourcesCard" },
				new[] { "Managers/canvasVictory/rootLvlUpResources/lvlUpCredits/card", "ResourcesCard" },
				new[] { "Managers/canvasVictory/rootLvlUpResources/lvlUpUranium", "FullResourcesCard" }, new[] { "Managers/canvasVictory/rootLvlUpResources/lvlUpTitanium", "FullResourcesCard" },
				new[] { "Managers/canvasVictory/rootLvlUpResources/lvlUpCredits", "FullResourcesCard" },
				new[] { "Managers/canvasVictory/rootLvlUpRewards/lvlUpUnlock/card", "UnlockCard" }, new[] { "Managers/canvasVictory/rootLvlUpRewards/lvlUpSpeedup/card", "SpeedUpCard" },
				new[] { "Managers/canvasVictory/rootLvlUpRewards/lvlUpBuilding/card", "BuildingCard" }, new[] { "Managers/canvasVictory/rootLvlUpRewards/lvlUpUnlock", "FullUnlockCard" },
				new[] { "Managers/canvasVictory/rootLvlUpRewards/lvlUpSpeedup", "FullSpeedUpCard" }, new[] { "Managers/canvasVictory/rootLvlUpRewards/lvlUpBuilding", "FullBuildingCard" },
				new[] { "Managers/canvasVictory/rootLvlUpForges/lvlUpForgeCard", "MapForgeReward" },
				// the level-up's backdrop and glow, that fade in
				new[] { "Managers/canvasVictory/bgLevelUp", "UnityEngine.CanvasGroup", "CanvasGroupFader" }, new[] { "Managers/canvasVictory/glowLevelUp", "UnityEngine.CanvasGroup", "CanvasGroupFader" },
				// the way out: the map (or the menu after PvP), and again
				new[] { "Managers/canvasVictory/homeButtonBase", "UnityEngine.UI.Button", "BaseOrMapEndScreenButton" },
				new[] { "Managers/canvasVictory/tryAgain", "UnityEngine.UI.Button", "BaseOrMapEndScreenButton" } });

		internal static GameObject TitanBattleScripts(GameObject model)
		{
			if (model.GetComponent<ObjectID>() != null) return model;
			var animation = model.name.StartsWith("tank") ? typeof(TitanTankAnimationControl) : model.name.StartsWith("ranged") ? typeof(TitanRangedAnimationControl) : typeof(TitanSupportAnimationControl);
			foreach (var t in new[] { typeof(ObjectID), typeof(StatsControl), typeof(MoveAndSelectComponent), typeof(TitansPilotComponent), animation, typeof(BattleComponent) })
			{
				var c = (Behaviour)model.AddComponent(t);
				c.enabled = false;
				// Unity deserializes a script's arrays empty, not null.
				foreach (var f in t.GetFields().Where(f => f.FieldType.IsArray && f.GetValue(c) == null && !f.IsStatic))
					f.SetValue(c, System.Array.CreateInstance(f.FieldType.GetElementType(), 0));
			}
			model.GetComponent<BattleComponent>().attacker = true;
			model.AddComponent<AnimationEvents>();
			model.AddComponent<StatisticsTitans>(); // counts the turrets it destroys
			model.transform.Find("mesh").gameObject.AddComponent<DragControl>();
			new GameObject("Pfb_FX_Dust_Loop").AddComponent<ParticleSystem>().transform.SetParent(model.transform, false);
			foreach (var n in new[] { "FX_Energy_Shield", "mesh/ShootRightDummy", "mesh/ShootLeftDummy" })
				new GameObject(n.Substring(n.IndexOf('/') + 1)).transform.SetParent(n.Contains('/') ? model.transform.Find("mesh") : model.transform, false);
			return model;
		}

		public static void Setup(List<Component> made)
		{
			Scenes.Get<Camera>(made).tag = "MainCamera";
			Scenes.Get<SetCameraController>(made).cameraType = CameraType.SCENE;
			Scenes.Get<SelectRandomAmbient>(made).randomAmbients = Enumerable.Range(1, 3).Select(i => Scenes.Get<SelectRandomAmbient>(made).transform.Find("ambient" + i).gameObject).ToArray();
			var grid = Scenes.Get<GridControl>(made);
			var ui = Scenes.Get<UIAndCreationControl>(made);
			grid.backSlotPrefab = ui.slotPrefab = Resources.Load<GameObject>("BattleEditor/slot");
			ui.unwalkablePrefab = Resources.Load<GameObject>("BattleEditor/unwalkable");
			grid.slot01Mesh.name = "Slot_1"; grid.slot02Mesh.name = "Slot_2"; grid.slot03Mesh.name = "Slot_3";
			var objects = Scenes.Get<ObjectCreationManager>(made);
			// A titan's model carries its battle scripts (off until the battle's CreateTitan turns them on) and its charge shield.
			foreach (var uri in Resources.prefabBuilders.Keys.Where(k => k.StartsWith("titans/")).ToArray())
				PlayerLoop.Asset(() => TitanBattleScripts(Resources.Load<GameObject>(uri)));
			var buttons = made.OfType<UITitanButton>().ToArray();
			var titanButtons = Scenes.Get<TitanSelectButtonsManager>(made);
			titanButtons.buttonsTitans = buttons.Select(b => b.gameObject).ToArray();
			Object.Destroy(titanButtons.panelInfotoShow); // the info panel queued after the first drop, none until then
			titanButtons.panelInfotoShow = null;
			titanButtons.buttonsSkills = made.OfType<UITitanSkillButton>().Select(b => b.transform.parent.gameObject).ToArray();
			foreach (var b in made.OfType<UITitanSkillButton>()) Scenes.OnClick(b.gameObject, b.OnClick);
			foreach (var b in made.OfType<UITitanSkillButton>()) b.transform.Find("ImageInitEffect").gameObject.SetActive(false); // shown while a skill starts
			foreach (var b in titanButtons.buttonsSkills) b.transform.Find("NewSkill").gameObject.SetActive(false);
			var bubble = Scenes.Get<PilotBubbleControl>(made);
			bubble.arrows = Enumerable.Range(0, 4).Select(i => bubble.transform.Find("arrow" + i).gameObject).ToArray();
			foreach (var b in buttons)
			{
				Object.Destroy(b.myTitan); // the button's titan, none until the battle gives it one
				b.myTitan = null;
				Scenes.OnClick(b.gameObject, b.OnClick);
				// A titan button's small skill icons: a masked image each.
				b.mySmallSkillsIcons = Enumerable.Range(0, 3).Select(i => Scenes.Prefab(new[] { new[] { "skillIcon" + i, "UnityEngine.RectTransform" },
					new[] { "skillIcon" + i + "/ButtonSkill/SkillMask/SkillImage", "UnityEngine.UI.Image" } })).ToArray();
				foreach (var icon in b.mySmallSkillsIcons) icon.transform.SetParent(b.transform, false);
			}
			// The skill icons, one a SkillType value (as the academy's setup lists them).
			var images = SharedImagesManagerEx.Instance;
			if (images.skills.Length <= SkillType.Tremble)
				images.skills = Enumerable.Range(0, SkillType.Tremble + 1).Select(i => new SpriteHolder { name = "skills_" + i, path = "skills/" + i }).ToArray();
			var end = Scenes.Get<EndSequenceManager>(made);
			end.popupImproveArmy.SetActive(false); // the "improve your army" popup opens on a defeat's tap only
			end.canvasVictory.SetActive(false); // the end screen, shown at the end
			end.victoryBadge.SetActive(false); // a win's badge
			end.textTrofiezWon.gameObject.SetActive(false); // shown with its text (trophies won or lost) once the result is in
			end.pilots = made.OfType<UINewEndScreenPilot>().ToArray();
			end.titanPlaces = made.OfType<TitanPlaceEndScreen>().ToArray();
			end.newSkills = made.OfType<NewSkillEndScreen>().ToArray();
			end.rewardsPieces = made.OfType<CardPiece>().ToArray();
			end.rewardsArtifacts = made.OfType<UIReward>().ToArray();
			end.xpFullCard = Scenes.Get<FullXpCard>(made).gameObject;
			end.resources = made.OfType<FullResourcesCard>().First(c => c.name == "FullResources").gameObject;
			end.forge = made.OfType<MapForgeReward>().First(c => c.name == "ForgeCard").gameObject;
			end.piece = Scenes.Get<FullCardPiece>(made).gameObject;
			end.artifact = Scenes.Get<FullCardArtifact>(made).gameObject;
			// a resources card's two images of each resource (the one it shows)
			foreach (var r in made.OfType<ResourcesCard>())
			{
				GameObject[] Pair(string n) => Enumerable.Range(0, 2).Select(i => { var g = new GameObject(n + i, typeof(RectTransform)); g.transform.SetParent(r.transform, false); return g; }).ToArray();
				r.titaniumObjs = Pair("titanium"); r.uraniumObjs = Pair("uranium"); r.creditsObjs = Pair("credits");
			}
			foreach (var card in new[] { end.xpFullCard, end.resources, end.forge, end.piece, end.artifact }) card.transform.parent.gameObject.SetActive(false);
			foreach (var b in made.OfType<BaseOrMapEndScreenButton>())
			{
				b.sceneToLoad = "RadarScene";
				b.tryAgain = b.name == "tryAgain";
				Scenes.OnClick(b.gameObject, b.OnClick);
			}
			var intro = Scenes.Get<IntroControl>(made);
			Object.Destroy(intro.panelToShowOnFinish); // the info panel queued for after the intro: none until the battle queues one
			intro.panelToShowOnFinish = null;
			var info = Scenes.Get<InfoBattlePanelManager>(made);
			info.defensesPanels = Enumerable.Range(0, 2).Select(i => info.transform.Find("newDefensesPanel/defense" + i).gameObject).ToArray();
			// Each info panel's "ok" closes it and shows the next.
			foreach (var panel in new[] { info.welcomePanel, info.titansControlsPanel, info.reachTheFinalDoorPanel, info.accesingMoreThenOneTitansPanel, info.tacticalPausePanel, info.newDefensesPanel, info.deployTitansPanel })
			{
				panel.SetActive(false); // shown one at a time, when the battle tells
				if (!(panel.transform is RectTransform)) panel.AddComponent<RectTransform>(); // that slides in
				var ok = new GameObject("ok", typeof(RectTransform));
				ok.transform.SetParent(panel.transform, false);
				Scenes.OnClick(ok, () => info.finishThisPanel(panel));
			}
			var ui2 = Scenes.Get<UIManager>(made);
			ui2.barSlider = Resources.Load<GameObject>("BattleEditor/barSlider");
			ui2.pausePopupRectTransform.gameObject.SetActive(false); // the pause popup opens on pause only
			Scenes.OnClick(ui2.buttonExit, Scenes.Get<UIButtonExit>(made).OnClick);
			Scenes.OnClick(Scenes.Get<UIBattlePauseButtonControl>(made).gameObject, Scenes.Get<UIBattlePauseButtonControl>(made).OnClick);
			foreach (var b in made.OfType<UIYesNoPopupPauseButtonControl>())
			{
				b.yes = b.name == "retreat";
				Scenes.OnClick(b.gameObject, b.OnClick);
			}
			Scenes.OnClick(ui2.pvpAttackButton, ui2.SelectTeamPvPSwitch); // PvP: pick the team to attack with
			ui2.canvas3D.GetComponent<Canvas>().worldCamera = Scenes.Get<Camera>(made);
			Object.Destroy(ui2.selectTeamPopup); // the team popup is made when opened
			ui2.selectTeamPopup = null;
			ui2.skillsPanelTitans = Resources.Load<GameObject>("BattleEditor/skillsPanelTitans");
			ui2.empDurationText = Resources.Load<GameObject>("BattleEditor/empDurationText");
			Scenes.Get<SkillsManager>(made).skillIconPrefab = Resources.Load<GameObject>("BattleEditor/skillIcon");
			ui2.attackArrow = ui2.attackArrowSmall = Resources.Load<GameObject>("BattleEditor/attackArrow");
			ui2.attackMeeleArrow = Resources.Load<GameObject>("BattleEditor/attackMeeleArrow");
			ui2.floatingDamageNumber = Resources.Load<GameObject>("BattleEditor/floatingDamageNumber");
			Scenes.Get<EffectsManager>(made).lineForDragging = Resources.Load<GameObject>("BattleEditor/lineForDragging");
			Scenes.Get<EffectsManager>(made).slotFlash = Resources.Load<GameObject>("BattleEditor/slotFlash");
			Scenes.Get<EffectsManager>(made).shieldSpherePrefab = Resources.Load<GameObject>("BattleEditor/shieldSphere");
			// A ground texture and its normal map an environment (EnviroTypes).
			objects.groundTexturesHolder = Enumerable.Range(0, 7).Select(i => new TextureHolder { path = "Ground/ground_" + i }).ToArray();
			objects.groundTexturesNormalHolder = Enumerable.Range(0, 7).Select(i => new TextureHolder { path = "Ground/ground_normal_" + i }).ToArray();
			objects.objects = new GameObject[8];
			objects.objects[7] = Resources.Load<GameObject>("BattleEditor/door");
			objects.doors = Enumerable.Repeat(objects.objects[7], 4).ToArray();
		}
	}

	// Stands in for a titan's shot and blow clips: the clip its trigger starts calls the clip's event (the hit) on the model's
	// scripts at its hit frame, as the clips' animation events do.
	public class AnimationEvents : MonoBehaviour
	{
		static readonly string[][] Clips = { new[] { "IsShootingMeleeLeft", "attackMeleeFromAnimation" }, new[] { "IsShootingMeleeRight", "attackMeleeFromAnimation" },
			new[] { "IsShootingRangeLeft", "shootLeftRanged" }, new[] { "IsShootingRangeRight", "shootRightRanged" } };
		Animator animator;

		void Update()
		{
			animator = animator ?? GetComponent<Animator>();
			foreach (var c in Clips.Where(c => animator.GetBool(c[0])))
			{
				animator.ResetTrigger(c[0]); // the state machine takes the trigger
				StartCoroutine(Hit(c[1]));
			}
		}

		System.Collections.IEnumerator Hit(string message)
		{
			yield return new WaitForSeconds(0.3f / Mathf.Max(animator.speed, 0.1f));
			SendMessage(message);
		}
	}
}
