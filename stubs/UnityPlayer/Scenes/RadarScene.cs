// Stand-in for the scene file RadarScene (the PvE map: a planet with sectors of ruins, a level per ruin), and for the
// main menu's battle panel prefab that leads to it (campaign, PvP opponents, PvE events).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace UnityPlayer
{
	public static class RadarScene
	{
		// MainMenu/battlePanel: the battle types, the PvP panel with its three opponents, the PvE event panel.
		public static readonly string[][] BattlePanel =
		{
			new[] { "battlePanel", "UnityEngine.RectTransform" },
			new[] { "battlePanel/goToPvp", "ButtonGoToPvP" },
			new[] { "battlePanel/goToEvents", "ButtonGoToEvents" },
			new[] { "battlePanel/pvpPanel/connectedPanel/colony1", "PVPOponentColony" },
			new[] { "battlePanel/pvpPanel/connectedPanel/colony2", "PVPOponentColony" },
			new[] { "battlePanel/pvpPanel/connectedPanel/colony3", "PVPOponentColony" },
			new[] { "battlePanel/EventPanelGO/PlayerSlot", "PVEEventRankingSlot" },
			new[] { "battlePanel/EventPanelGO/DefaultRewardSlot/ForgeGrp", "MapForgeReward" },
			new[] { "battlePanel/EventPanelGO/DefaultRewardSlot", "PVEEventRewardSlot" },
			new[] { "battlePanel", "BattlePanelController", "BattleTypePanel", "PVPManager", "PVEEventPanel" },
		};

		public static void BattlePanelSetup(List<Component> made)
		{
			var pvp = Scenes.Get<PVPManager>(made);
			pvp.oponentColonies = made.OfType<PVPOponentColony>().ToArray();
			foreach (var colony in pvp.oponentColonies)
			{
				Scenes.OnClick(Child(colony, "attack"), colony.AttackPressed);
				Scenes.OnClick(Child(colony, "scout"), colony.ScoutPressed);
			}
			Scenes.OnClick(Child(pvp, "pvpPanel/refresh"), pvp.Refresh);
			Scenes.OnClick(Child(pvp, "pvpPanel/close"), pvp.ClosePressed);
			Scenes.OnClick(Scenes.Get<BattlePanelController>(made).btnCheckRankings.gameObject, Scenes.Get<BattlePanelController>(made).CheckRankingsPressed);
			// The event panel: launch, rewards/ranking switch; a ranking slot's four badges (1st, 2nd, 3rd, the rest).
			var events = Scenes.Get<PVEEventPanel>(made);
			Scenes.OnClick(events.LaunchBtn.gameObject, events.OnLaunchEventButtonTouch);
			Scenes.OnClick(events.LeftButtonTxt.gameObject, events.OnLeftButtonTouch);
			// The panel's own event name and description, in its view (the events card has texts of the same names).
			events.EventNameTxt = Child(events, "EventPanelGO/EventNameTxt").AddComponent<Text>();
			events.EventDescriptionTxt = Child(events, "EventPanelGO/EventDescriptionTxt").AddComponent<Text>();
			events.PlayerSlot.BadgesArray = Enumerable.Range(1, 4).Select(i => Child(events.PlayerSlot, "badge" + i)).ToArray();
		}

		// A UI child the scene file holds at that path under a component's object.
		static GameObject Child(Component owner, string path)
		{
			var go = owner.gameObject;
			foreach (var part in path.Split('/'))
			{
				var next = go.transform.Find(part);
				if (next == null) { next = new GameObject(part, typeof(RectTransform)).transform; next.SetParent(go.transform, false); }
				go = next.gameObject;
			}
			return go;
		}

		const string Map = "Canvas/Radar/";

		public static readonly string[][] Objects = LoginScene.Loading.Concat(new[]
		{
			new[] { "Main Camera", "UnityEngine.Camera", "UnityEngine.AudioSource" },
			new[] { "UICamera", "UnityEngine.Camera", "SetCameraController" },
			new[] { "Ambients/ambient1", "LevelAmbient" },
			new[] { "Ambients/ambient2", "LevelAmbient" },
			new[] { "Ambients/ambient3", "LevelAmbient" },
			new[] { "Ambients", "SelectRandomAmbient" },
			new[] { Map + "boosterTimer", "BoosterTimer" },
			new[] { Map + "ForgeRewardInfoPopup", "ForgeRewardInfoPopup" },
			new[] { Map + "sectors/sector", "SectorControl" },
			new[] { Map + "panel3D" },
			new[] { Map + "canvas3D", "UnityEngine.Canvas" },
			new[] { Map + "btnBattle", "UnityEngine.UI.Image", "UnityEngine.UI.Button" },
			new[] { Map + "home", "UnityEngine.UI.Button" },
			new[] { Map + "speach", "BoobsSpeachControl" },
			new[] { "Canvas/Radar", "SingleMapController" },
		}).ToArray();

		// The map's prefabs: a ruin (a level) with its name label, boss icon, medal and reward card.
		public static readonly Dictionary<string, string[][]> Prefabs = new Dictionary<string, string[][]>
		{
			["NewUI/PopupSelectTeam"] = BattleEditor.SelectTeam,
			["Popups/PopupVideoAdsBooster"] = BattleEditor.AdBooster,
			["RadarScene/ruin"] = new[] { new[] { "ruin", "UnityEngine.LineRenderer", "RuinInfo" } },
			["RadarScene/ruinName"] = new[] { new[] { "ruinName", "UnityEngine.RectTransform" }, new[] { "ruinName/RuinTxt", "UnityEngine.UI.Text" }, new[] { "ruinName", "RuinName" } },
			["RadarScene/bossIcon"] = new[] { new[] { "bossIcon", "UnityEngine.RectTransform" }, new[] { "bossIcon/Back/Lights", "UnityEngine.UI.Image" }, new[] { "bossIcon/Back", "UnityEngine.UI.Image" }, new[] { "bossIcon", "BossIcon" } },
			["RadarScene/medal"] = new[] { new[] { "medal", "UnityEngine.RectTransform", "MedalPvE" } },
			["RadarScene/reward"] = new[] { new[] { "reward", "UnityEngine.RectTransform", "MapForgeReward" } },
		};

		public static void PrefabSetup(string path, List<Component> made)
		{
			if (path == "NewUI/PopupSelectTeam") BattleEditor.SelectTeamSetup(made);
			if (made.OfType<VideoAdsBoosterPopup>().FirstOrDefault() is VideoAdsBoosterPopup ad)
			{
				Scenes.OnClick(ad.transform.Find("yes").gameObject, ad.YesPressed);
				Scenes.OnClick(ad.transform.Find("no").gameObject, ad.NoPressed);
			}
			if (path == "RadarScene/reward") Scenes.OnClick(Scenes.Get<MapForgeReward>(made).gameObject, Scenes.Get<MapForgeReward>(made).OnTouch); // a tap shows the reward's popup
			if (path == "RadarScene/ruin") Scenes.Get<RuinInfo>(made).ruinNamePrefab = Resources.Load<GameObject>("RadarScene/ruinName");
			if (path == "RadarScene/bossIcon") Scenes.Get<BossIcon>(made).icons = Scenes.Get<BossIcon>(made).lights = Enumerable.Range(1, 16).Select(i => new Sprite { name = "boss" + i }).ToArray();
		}

		public static void Setup(List<Component> made)
		{
			Scenes.Get<Camera>(made).tag = "MainCamera";
			var map = Scenes.Get<SingleMapController>(made);
			map.ruinFinishedPrefab = map.ruinNOTFinishedPrefab = Resources.Load<GameObject>("RadarScene/ruin");
			map.bossIconPrefab = Resources.Load<GameObject>("RadarScene/bossIcon");
			map.medalPrefab = Resources.Load<GameObject>("RadarScene/medal");
			map.prefabRewards = Resources.Load<GameObject>("RadarScene/reward");
			// A sector holds its ruins at fixed places; the planet's 3D panel has a layer a sector.
			int sectors = GameDataManager.Instance.GetLastSector();
			for (int i = 0; i < 10; i++) new GameObject("place" + i).transform.SetParent(map.sector.transform, false);
			map.sector.SetActive(false);
			for (int i = 1; i <= sectors; i++) new GameObject("sector" + i, typeof(RectTransform)).transform.SetParent(map.panel3D.transform, false);
			map.bossesHolder = Enumerable.Range(1, 16).Select(i => new SpriteHolder { name = "boss" + i, path = "Bosses/boss" + i }).ToArray();
			Scenes.Get<SelectRandomAmbient>(made).randomAmbients = Enumerable.Range(1, 3).Select(i => Scenes.Get<SelectRandomAmbient>(made).transform.Find("ambient" + i).gameObject).ToArray();
			Scenes.OnClick(map.btnBattle.gameObject, map.BattlePressed);
			Scenes.OnClick(map.buttonSectorNext, () => map.ChangeSectorPressed(true));
			Scenes.OnClick(map.buttonSectorBack, () => map.ChangeSectorPressed(false));
			Scenes.OnClick(map.transform.Find("home").gameObject, map.Home);
			Scenes.OnClick(map.ruinLockedPopup, map.CloseLockedRuin);
			map.ForgeRewardInfoPopup.gameObject.SetActive(false); // opened by a reward's tap, closed by a tap on its backdrop
			Scenes.OnClick(map.ForgeRewardInfoPopup.FadeBg.gameObject, map.ForgeRewardInfoPopup.Close);
			map.canvasesToTurnOff = new[] { map.rootRewards };
			map.canvas3D.GetComponent<Canvas>().worldCamera = Scenes.Get<Camera>(made);
		}
	}
}
