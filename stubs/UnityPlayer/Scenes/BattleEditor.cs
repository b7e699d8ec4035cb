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
			Scenes.OnClick(popup.attackButton, popup.AttackPressed);
			Scenes.OnClick(popup.autoBattleButton.gameObject, popup.AutobattlePressed);
			Scenes.OnClick(popup.refillButton.gameObject, popup.RefillPressed);
			Scenes.OnClick(popup.transform.Find("close").gameObject, popup.ClosePressed);
		}

		public static readonly Dictionary<string, string[][]> Prefabs = new Dictionary<string, string[][]>
		{
			["NewUI/PopupSelectTeam"] = SelectTeam,
		};

		public static void PrefabSetup(string path, List<Component> made)
		{
			if (path == "NewUI/PopupSelectTeam") SelectTeamSetup(made);
		}

		// The battle's managers (grid, objects, tasks, skills, effects, intro, drops, end sequence) and its UI, the manager that starts it last.
		public static readonly string[][] Objects = LoginScene.Loading.Concat(new[]
		{
			new[] { "Main Camera", "UnityEngine.Camera", "UnityEngine.AudioSource", "CameraControl" },
			new[] { "UICamera", "UnityEngine.Camera", "SetCameraController" },
			new[] { "Ambients/ambient1", "LevelAmbient" },
			new[] { "Ambients/ambient2", "LevelAmbient" },
			new[] { "Ambients/ambient3", "LevelAmbient" },
			new[] { "Ambients", "SelectRandomAmbient" },
			new[] { "Managers", "TaskManager", "ObjectCreationManager", "GridControl", "SetStatsManager", "EffectsManager", "SkillsManager", "DropsManager", "OptimizationManager", "EndSequenceManager", "IntroControl" },
			new[] { "BattleCanvas/playMode", "PlayModeUIControl" },
			new[] { "BattleCanvas/moveTarget", "MoveTargetControl" },
			new[] { "BattleCanvas/infoPanel", "InfoBattlePanelManager" },
			new[] { "BattleCanvas/pilotBubble", "PilotBubbleControl" },
			new[] { "BattleCanvas/titanButtons", "TitanSelectButtonsManager" },
			new[] { "BattleCanvas", "UIManager", "UIAndCreationControl" },
			new[] { "MegaManagerBattle", "MegaManagerBattle" },
		}).ToArray();

		public static void Setup(List<Component> made)
		{
			Scenes.Get<Camera>(made).tag = "MainCamera";
			Scenes.Get<SelectRandomAmbient>(made).randomAmbients = Enumerable.Range(1, 3).Select(i => Scenes.Get<SelectRandomAmbient>(made).transform.Find("ambient" + i).gameObject).ToArray();
		}
	}
}
