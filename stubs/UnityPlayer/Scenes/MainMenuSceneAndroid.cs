// Stand-in for the scene file MainMenuSceneAndroid: the base, with its building buttons, bars and top bar (the top bar is LoginScene's, kept),
// and the building panels it loads (Buildings/<TYPE>: the hangar with its assembler and fuser, the academy).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityPlayer
{
	public static class MainMenuSceneAndroid
	{
		const string Buttons = "Canvas/MainMenu/mainPanel/";

		public static readonly string[][] Objects = LoginScene.Loading.Concat(new[]
		{
			new[] { "Main Camera", "UnityEngine.Camera", "UnityEngine.AudioSource" },
			new[] { "UICamera", "UnityEngine.Camera", "SetCameraController" },
			new[] { "Canvas/MainMenu/mainPanel", "UnityEngine.CanvasGroup", "CanvasGroupFader" },
			new[] { Buttons + "forge/BadgeGO/BadgeTxt", "UnityEngine.UI.Text" }, // the badge's number inside its badge
			new[] { Buttons + "forge", "ForgeBuildingButton" },
			new[] { Buttons + "hangar/BadgeGO/BadgeTxt", "UnityEngine.UI.Text" },
			new[] { Buttons + "hangar", "HangarBuildingButton" },
			new[] { Buttons + "defense", "BuildingButton" },
			new[] { Buttons + "extractor_t", "BuildingButton" },
			new[] { Buttons + "extractor_u", "BuildingButton" },
			new[] { Buttons + "academy", "BuildingButton" },
			new[] { Buttons + "main_base", "BuildingButton" },
			new[] { Buttons + "market", "BuildingButton" },
			new[] { Buttons + "alliance/Flag3d", "FlagConstructor3D" },
			new[] { Buttons + "alliance", "FactionsBuildingButton" },
			new[] { Buttons + "battle" },
			new[] { "Canvas/MainMenu/offerBar", "OfferBar" },
			new[] { "Canvas/MainMenu/timeBoxBar", "TimeBoxBar" },
			new[] { "Canvas/MainMenu/videoAdsBar", "VideoAdsBar" },
			new[] { "Canvas/MainMenu/boosterTimer", "BoosterTimer" },
			new[] { "Canvas/MainMenu/btnMessages/rootAttacksBadge/attacksBadgeText", "UnityEngine.UI.Text" }, // the message center, with the count of defenses since
			new[] { "Canvas/MainMenu/btnMessages", "UnityEngine.UI.Button" },
			new[] { "Canvas/MainMenu", "MainMenuController" },
		}).ToArray();

		static string[] O(params string[] spec) => spec;

		// A titan's stand in the hangar: its labels, bars and buttons (repair, speed up, assemble, claim), its pilot.
		// The hangar's center holds a DummyHangarTitanVisualizer a titan, which loads its stand from this prefab (Stand) when it comes into view.
		const string Stand = "Hangar/stand";
		static IEnumerable<string[]> Titan(string p) => new[]
		{
			O(p + "/platform"), O(p + "/rootNode"),
			O(p + "/name/lblTitanName", "UnityEngine.UI.Text"), O(p + "/nameCentered/lblNameCentered", "UnityEngine.UI.Text"),
			O(p + "/lblDestroyed/lblDestroyed", "UnityEngine.UI.Text", "UILocalization"),
			O(p + "/repairButton", "UnityEngine.UI.Button", "PayResourcesButton"),
			O(p + "/speedButton/icon_cr"), O(p + "/speedButton/credits"), O(p + "/speedButton/Text", "UnityEngine.UI.Text"), O(p + "/speedButton", "UnityEngine.UI.Button", "PayCreditsButton"),
			O(p + "/assembleSpeedUp/icon_cr"), O(p + "/assembleSpeedUp/credits"), O(p + "/assembleSpeedUp/Text", "UnityEngine.UI.Text"), O(p + "/assembleSpeedUp", "UnityEngine.UI.Button", "PayCreditsButton"),
			O(p + "/assembleButton", "UnityEngine.UI.Button", "PayResourcesButton"),
			O(p + "/claimAssembled", "UnityEngine.UI.Button"),
			O(p + "/pilot", "UINewAcademyPilot"),
			O(p, "UnityEngine.UI.Button", "UnityEngine.CanvasGroup", "HangarTitanVisualizer"),
		};

		// A piece's card: its stats table (armor and damage rows, the one its part has shown) and art.
		static IEnumerable<string[]> Card(string p) => new[]
		{
			O(p + "/armor/lblArmor", "UnityEngine.UI.Text"), O(p + "/damage/lblDamage", "UnityEngine.UI.Text"), O(p, "UnityEngine.UI.Button", "PieceTable", "CardPiece"),
		};

		// An animation's glows (a fading image a slot) and the paths its particles fly (four points each).
		static IEnumerable<string[]> Glows(string p, int n) => Enumerable.Range(0, n).SelectMany(i =>
			Enumerable.Range(0, 4).Select(k => O(p + "/animationRoot/path_" + i + "/p" + k)).Append(O(p + "/animationRoot/glow_" + i, "UnityEngine.UI.Image", "ImageFader")));

		// The hangar's tabs: my titans, then a tab a category and modification (HangarController's filters, in its order).
		static readonly string[] Filters = { "my", "basic_x", "basic_y", "basic_z", "pro_x", "pro_y", "pro_z", "elite" };

		// The panels MainMenuController and the building buttons load (Buildings/<TYPE>, MainMenu/<field>); Scenes.Build adds MainMenuPanels' own.
		public static readonly Dictionary<string, string[][]> Prefabs = new Dictionary<string, string[][]>
		{
			["MainMenu/battlePanel"] = RadarScene.BattlePanel,
			["MainMenu/backPanel"] = new[] { O("backPanel", "UnityEngine.RectTransform", "UnityEngine.UI.Image", "UnityEngine.CanvasGroup", "CanvasGroupFader") },
			["Buildings/HANGAR"] = new[] { O("HANGAR", "UnityEngine.RectTransform", "UnityEngine.CanvasGroup", "CanvasGroupFader") }
				.Concat(Enumerable.Range(0, 10).Select(i => O("HANGAR/mainPanel/normalPanel/scroll/center/titan_" + i, "DummyHangarTitanVisualizer")))
				.Concat(new[]
				{
					O("HANGAR/mainPanel/normalPanel/scroll", "UnityEngine.UI.ScrollRect", "SimpleRectSnap"),
					O("HANGAR/mainPanel/normalPanel/btnRepairAll", "UnityEngine.UI.Button"),
				})
				.Concat(Filters.Select(f => O("HANGAR/mainPanel/filters/" + f, "UnityEngine.UI.Toggle", "BtnTgglSwitchOnOff")))
				.Concat(new[] { "damage", "armor", "speed", "resE", "resB" }.Select(l => O("HANGAR/assembler/rootStats/lbl" + char.ToUpper(l[0]) + l.Substring(1), "UnityEngine.UI.Text")))
				.Concat(new[] { "bodyPiece", "legsPiece", "armLPiece", "armRPiece" }.SelectMany(Card).Select(c => c.Select((x, i) => i == 0 ? "HANGAR/assembler/rootPieces/" + x : x).ToArray()))
				.Concat(new[] { "body", "legs", "armR", "armL" }.Select(g => O("HANGAR/assembler/rootPieces/" + g + "GlowWhite", "UnityEngine.CanvasGroup", "CanvasGroupFader")))
				.Concat(new[]
				{
					O("HANGAR/assembler/rootPilot/uiPilot", "UINewAcademyPilot"),
					O("HANGAR/assembler/rootPilot/PilotDetailsBtn", "UnityEngine.UI.Button"),
					O("HANGAR/assembler/btnFuser", "UnityEngine.UI.Button"),
					O("HANGAR/assembler/btnBack", "UnityEngine.UI.Button"),
					O("HANGAR/assembler", "UnityEngine.CanvasGroup", "CanvasGroupFader", "NewAssemblerController"),
					O("HANGAR/fusion/piecesPanel/inventory", "InventoryPage"),
					O("HANGAR/fusion/piecesPanel/slot_0", "UnityEngine.UI.Button", "PieceButtonController"),
					O("HANGAR/fusion/piecesPanel/slot_1", "UnityEngine.UI.Button", "PieceButtonController"),
					O("HANGAR/fusion/piecesPanel/slot_2", "UnityEngine.UI.Button", "PieceButtonController"),
					O("HANGAR/fusion/statsTable/rootStats/armor", "TitanFuserStatsLine"), O("HANGAR/fusion/statsTable/rootStats/damage", "TitanFuserStatsLine"),
					O("HANGAR/fusion/statsTable/rootStats/resB", "TitanFuserStatsLine"), O("HANGAR/fusion/statsTable/rootStats/resE", "TitanFuserStatsLine"),
					O("HANGAR/fusion/statsTable/levelPanel/lineLevel", "TitanFuserStatsLine"), O("HANGAR/fusion/statsTable/rankPanel/lineRank", "TitanFuserStatsLine"),
					O("HANGAR/fusion/statsTable/btnGoToRank", "UnityEngine.UI.Button"),
					O("HANGAR/fusion/statsTable", "UnityEngine.CanvasGroup", "CanvasGroupFader", "TitanFuserStatsTable"),
					O("HANGAR/fusion/artifactsPanel/btnRankUp", "UnityEngine.UI.Button", "PayResourcesButton"),
					O("HANGAR/fusion/artifactsPanel/bg", "UnityEngine.CanvasGroup", "CanvasGroupFader"),
					O("HANGAR/fusion/artifactsPanel", "FusionArtifactsPanel"),
					O("HANGAR/fusion/fuseButton", "UnityEngine.UI.Button", "PayResourcesButton"),
					O("HANGAR/fusion/togglePieces", "UnityEngine.UI.Button", "SwitchableButton"),
					O("HANGAR/fusion/toggleArtifacts", "UnityEngine.UI.Button", "SwitchableButton"),
					O("HANGAR/fusion/artifactsPanel/slot_1", "FusionArtifact"), O("HANGAR/fusion/artifactsPanel/slot_2", "FusionArtifact"),
				}).Concat(System.Enum.GetNames(typeof(ArtifactRarity)).Take((int)ArtifactRarity.COUNT).Select(r => O("HANGAR/fusion/rightArtifactsPanel/" + r.ToLower() + "/lblAmount", "UnityEngine.UI.Text")))
				.Concat(Glows("HANGAR/fusion/fusionAnimation", 3)).Concat(Glows("HANGAR/fusion/rankAnimation", 2))
				.Concat(new[]
				{
					O("HANGAR/fusion/fusionAnimation/glowSliderImg", "UnityEngine.UI.Image", "ImageFader"),
					O("HANGAR/fusion/fusionAnimation", "FusionAnimation"),
					O("HANGAR/fusion/rankAnimation", "RankAnimation"),
					O("HANGAR/fusion", "FusionController"),
					O("HANGAR", "HangarController"),
				}).ToArray(),
			[Stand] = Titan("stand").Prepend(O("stand", "UnityEngine.RectTransform")).ToArray(),
			["Buildings/ACADEMY"] = new[]
			{
				O("ACADEMY", "UnityEngine.RectTransform", "UnityEngine.CanvasGroup", "CanvasGroupFader"),
				O("ACADEMY/skillPoints/buyButton", "UnityEngine.UI.Button", "PayCreditsButton"), O("ACADEMY/skillPoints", "SkillPointsPanel"),
				O("ACADEMY/pilotsRoot"), O("ACADEMY/minitut"),
			}.Concat(Enumerable.Range(0, 4).SelectMany(i => new[]
			{
				O("ACADEMY/skillsPanel/skill_" + i + "/cost", "UnityEngine.UI.Button", "PayResourcesButton"),
				O("ACADEMY/skillsPanel/skill_" + i + "/gradientLevelNormal", "Gradient"),
				O("ACADEMY/skillsPanel/skill_" + i + "/img", "UnityEngine.UI.Image", "UIAcademySkillImage"),
				O("ACADEMY/skillsPanel/skill_" + i, "UIAcademySkill"),
			})).Concat(new[] { O("ACADEMY/skillsPanel", "UISkillsPanel"), O("ACADEMY", "AcademyController") }).ToArray(),
		}.Concat(TitanModels()).ToDictionary(p => p.Key, p => p.Value);

		// An academy pilot's card: photo, medals (one a medal count), the button that selects it.
		static readonly string[][] Pilot = new[] { O("pilot", "UnityEngine.RectTransform"), O("pilot/root/img", "UnityEngine.UI.Image") }
			.Concat(Enumerable.Range(1, 3).Select(m => O("pilot/root/medal_" + m, "UnityEngine.UI.Image")))
			.Append(O("pilot", "UnityEngine.UI.Button", "UINewAcademyPilot")).ToArray();

		// The titans' models (titans/<class>_<category>_<mod>_<attack>): an animated mech with its bone dummies.
		static IEnumerable<KeyValuePair<string, string[][]>> TitanModels() =>
			from c in System.Enum.GetNames(typeof(TitanClass)) from k in System.Enum.GetNames(typeof(TitanCategory))
			from m in System.Enum.GetNames(typeof(TitanPartModification)) from a in System.Enum.GetNames(typeof(AttackType))
			let name = string.Join("_", c, k, m, a).ToLower()
			select new KeyValuePair<string, string[][]>("titans/" + name, new[] { O(name + "/mesh", "UnityEngine.BoxCollider"), O(name + "/GameObject", "UnityEngine.BoxCollider"), O(name, "UnityEngine.Animator", "Mech") });

		public static void Setup(List<Component> made)
		{
			var camera = Scenes.Get<Camera>(made);
			camera.tag = "MainCamera";
			camera.transform.position = new Vector3(0, 0, -10); // in front of the canvas, which it sees whole
			var menu = Scenes.Get<MainMenuController>(made);
			menu.buildingButtons = made.OfType<BuildingButton>().ToArray();
			menu.rootAttacksBadge.gameObject.SetActive(false); // shown with the count of defenses since
			foreach (var b in menu.buildingButtons)
			{
				b.Type = (BuildingType)System.Enum.Parse(typeof(BuildingType), b.name.ToUpper());
				b.BuildingPanelPrefab.path = "Buildings/" + b.Type;
				Scenes.OnClick(b.gameObject, b.OnButtonTouch);
			}
			var academy = menu.buildingButtons.First(b => b.Type == BuildingType.ACADEMY);
			Scenes.OnClick(academy.gameObject, academy.OpenBuildingInstant); // a plain building button opens its panel by the inspector's listener
			Scenes.OnClick(menu.mainPanel.Find("battle").gameObject, menu.BattlePressed);
			Scenes.OnClick(menu.mainPanel.Find("defense").gameObject, menu.LoadDefenseEditor); // the defense building opens the editor
			Scenes.OnClick(menu.mainPanel.Find("extractor_t").gameObject, menu.CollectTitanium); // the extractors collect what they gathered
			Scenes.OnClick(menu.mainPanel.Find("extractor_u").gameObject, menu.CollectUranium);
			Scenes.OnClick(menu.transform.Find("btnMessages").gameObject, menu.OpenMessageCenter);
			foreach (var f in typeof(MainMenuController).GetFields().Where(f => f.FieldType == typeof(GameObjectHolder)))
				((GameObjectHolder)f.GetValue(menu)).path = "MainMenu/" + f.Name.Replace("Ref", "").Replace("Prefab", "");
		}

		// The academy: its pilots' card prefab, skill slots with their level colours and buttons.
		static void AcademySetup(List<Component> made)
		{
			var academy = Scenes.Get<AcademyController>(made);
			// The skill icons the login scene's SharedImagesManagerEx lists: one a SkillType value (up to Tremble), blank art.
			var images = SharedImagesManagerEx.Instance;
			if (images.skills.Length <= SkillType.Tremble)
				images.skills = Enumerable.Range(0, SkillType.Tremble + 1).Select(i => new SpriteHolder { name = "skills_" + i, path = "skills/" + i }).ToArray();
			academy.pilotPrefab = PlayerLoop.Asset(() => Scenes.Prefab(Pilot, m =>
			{
				var p = Scenes.Get<UINewAcademyPilot>(m);
				p.medals = Enumerable.Range(1, 3).Select(i => p.root.transform.Find("medal_" + i).gameObject).ToArray();
				Scenes.OnClick(p.gameObject, p.Pressed);
			})).GetComponent<UINewAcademyPilot>();
			academy.skillsPanel.skills = made.OfType<UIAcademySkill>().ToArray();
			foreach (var s in made.OfType<UIAcademySkill>())
			{
				s.notMaxColorsGradient = new[] { Color.white, Color.grey };
				s.maxColorsGradient = new[] { new Color(1, .6f, 0), Color.red };
				Scenes.OnClick(s.cost.gameObject, s.LevelUpPressed);
			}
			Scenes.OnClick(academy.skillsPointPanel.buyButton.gameObject, academy.skillsPointPanel.RefillSkillPoints);
		}

		// What the panels' inspectors link beyond placeholders: the hangar's titan stands and snap, buttons calling their scripts.
		public static void PrefabSetup(string path, List<Component> made)
		{
			if (path.StartsWith("titans/")) BattleEditor.TitanBattleScripts(made[0].transform.root.gameObject);
			if (path == "MainMenu/battlePanel") RadarScene.BattlePanelSetup(made);
			if (path == "Buildings/ACADEMY") AcademySetup(made);
			if (path == Stand) StandSetup(made);
			if (path != "Buildings/HANGAR") return;
			var hangar = Scenes.Get<HangarController>(made);
			var scroll = hangar.transform.Find("mainPanel/normalPanel/scroll");
			hangar.center = scroll.Find("center").gameObject;
			hangar.scrollRect = scroll.GetComponent<UnityEngine.UI.ScrollRect>();
			hangar.snap = scroll.GetComponent<SimpleRectSnap>();
			hangar.filtersToggles = made.OfType<BtnTgglSwitchOnOff>().ToArray();
			var tabs = hangar.filtersToggles[0].transform.parent.gameObject.AddComponent<UnityEngine.UI.ToggleGroup>(); // the tabs are one group: one on
			foreach (var f in hangar.filtersToggles) f.GetComponent<UnityEngine.UI.Toggle>().group = tabs;
			hangar.filtersToggles[0].GetComponent<UnityEngine.UI.Toggle>().isOn = true;
			foreach (var d in made.OfType<DummyHangarTitanVisualizer>()) d.titan.path = Stand;
			Scenes.OnClick(hangar.transform.Find("mainPanel/normalPanel/btnRepairAll").gameObject, hangar.RepairAllPressed);
			var assembler = hangar.assemblerController;
			Scenes.OnClick(assembler.PilotDetailsBtn.gameObject, assembler.OnPilotDetailsTouch);
			Scenes.OnClick(assembler.transform.Find("btnFuser").gameObject, assembler.GoToFuser);
			Scenes.OnClick(assembler.btnLevelUp.gameObject, assembler.GoToFuser); // "level up" or "rank up": the fuser's fuse or rank-up, as GoToFuser picks
			Scenes.OnClick(assembler.transform.Find("btnBack").gameObject, assembler.BackToHangar);
			var fusion = hangar.fusionController;
			fusion.materialSlots = made.OfType<PieceButtonController>().ToArray();
			foreach (var s in fusion.materialSlots) // a slot tapped gives its piece back: the inspector's listener, the slot its argument
				s.GetComponent<UnityEngine.UI.Button>().onClick.AddPersistentListener(fusion, ((System.Action<GameObject>)fusion.MaterialPressed).Method, s.gameObject);
			fusion.inventory.PieceCardPrefab = Scenes.Prefab(Card("pieceCard/card").Prepend(O("pieceCard", "UnityEngine.RectTransform")).Append(O("pieceCard", "UnityEngine.UI.Button", "FullCardPiece")).ToArray());
			Scenes.OnClick(fusion.inventory.btnNext.gameObject, fusion.inventory.NextPage);
			Scenes.OnClick(fusion.inventory.btnPrev.gameObject, fusion.inventory.PrevPage);
			Scenes.OnClick(fusion.fuseButton.gameObject, fusion.Fuse);
			Scenes.OnClick(fusion.togglePieces, fusion.PiecesTogglePressed);
			Scenes.OnClick(fusion.toggleArtifacts, fusion.ArtifactsTogglePressed);
			Scenes.OnClick(fusion.artifactsPanel.btnRankUp.gameObject, fusion.RankUp);
			fusion.ArtifactsInventory = fusion.rightArtifactsPanel.GetComponentsInChildren<UnityEngine.UI.Text>(true);
			fusion.artifactsPanel.artifacts = fusion.artifactsPanel.GetComponentsInChildren<FusionArtifact>(true);
			var particle = PlayerLoop.Asset(() => Scenes.Prefab(new[] { O("particle", "UnityEngine.ParticleSystem") }));
			Transform root = fusion.fusionAnimation.animationRoot.transform;
			fusion.fusionAnimation.glows = root.GetComponentsInChildren<UnityEngine.UI.Image>(true);
			fusion.fusionAnimation.paths = Enumerable.Range(0, 3).Select(i => root.Find("path_" + i).gameObject).ToArray();
			fusion.fusionAnimation.particlePrefab = particle;
			root = fusion.rankAnimation.animationRoot.transform;
			fusion.rankAnimation.glows = root.GetComponentsInChildren<UnityEngine.UI.Image>(true);
			fusion.rankAnimation.paths = Enumerable.Range(0, 2).Select(i => root.Find("path_" + i).gameObject).ToArray();
			fusion.rankAnimation.particlePrefab = particle;
			var table = fusion.statsTable;
			Scenes.OnClick(table.btnGoToRank.gameObject, table.GoToRankUpPressed);
			table.lines = table.GetComponentsInChildren<TitanFuserStatsLine>(true);
			foreach (var l in table.lines)
				l.titanStat = l.name == "armor" ? TitanStatsType.ARMOR : l.name == "damage" ? TitanStatsType.MELEE_DAMAGE : l.name == "resB" ? TitanStatsType.BALISTIC_RESISTANCE
					: l.name == "resE" ? TitanStatsType.ENERGY_RESISTANCE : l.name == "lineLevel" ? TitanStatsType.LEVEL : TitanStatsType.RANK;
		}

		// A titan's stand: its buttons calling its own handlers.
		static void StandSetup(List<Component> made)
		{
			foreach (var t in made.OfType<HangarTitanVisualizer>())
			{
				Scenes.OnClick(t.gameObject, t.Clicked);
				Scenes.OnClick(t.repairButton.gameObject, t.RepairPressed);
				Scenes.OnClick(t.speedButton.gameObject, t.SpeedupRepairPressed);
				Scenes.OnClick(t.assembleSpeedUp.gameObject, t.SpeedupAssemblePressed);
				Scenes.OnClick(t.assembleButton.gameObject, t.AssembleButtonPressed);
				Scenes.OnClick(t.claimAssembled.gameObject, t.ClaiMAssemblePressed);
			}
		}
	}
}
