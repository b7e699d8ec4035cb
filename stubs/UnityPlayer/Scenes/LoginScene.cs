// Stand-in for the scene file LoginScene (scene 0): the managers that log the player in and load the game (kept across scenes
// on ConnectionManager's object), the popups they show, and the loading panel every scene has.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityPlayer
{
	public static class LoginScene
	{
		static SoundManager.SoundInfo[] Sounds<T>() => Enumerable.Range(0, System.Enum.GetValues(typeof(T)).Cast<int>().Max() + 1)
			.Select(_ => new SoundManager.SoundInfo { Clip = new AudioClip(), Volume = 1 }).ToArray();

		// The event system and loading doors each scene holds.
		public static readonly string[][] Loading =
		{
			new[] { "EventSystem", "UnityEngine.EventSystems.EventSystem" },
			new[] { "Canvas/LoadingPanelText/panel", "UnityEngine.UI.Image" },
			new[] { "Canvas/LoadingPanelText", "UILoadingPanelText" },
			new[] { "Canvas/LoadingPanel/panel/DoorRight" },
			new[] { "Canvas/LoadingPanel/panel/DoorLeft" },
			new[] { "Canvas/LoadingPanel", "UILoadingPanelControl" },
		};

		// The help panels InfoPanelManager shows, one a field (blank art), under the full-screen panel all.
		static readonly string[] InfoPanels = typeof(InfoPanelManager).GetFields().Where(f => f.FieldType == typeof(GameObject) && f.Name != "current" && f.Name != "all").Select(f => f.Name).ToArray();

		public static readonly string[][] Objects = Loading.Concat(new[]
		{
			new[] { "ConnectionManager", "OnSceneLoadedHolder", "CommandManager", "CalvenoAnalytics", "ConnectionManager", "MegaManager", "GoalsManager", "SharedImagesManagerEx", "SharedEffectsManager", "StoreManager" },
			new[] { "ConnectionManager/Canvas/errorPanel", "PopupAlert" },
			new[] { "ConnectionManager/Canvas/commandErrorPanel", "PopupAlert" },
			new[] { "ConnectionManager/Canvas/yesNoPanel", "PopupYesNo" },
			new[] { "ConnectionManager/Canvas/popupAllGoals/goalsRoot" },
			new[] { "ConnectionManager/Canvas/popupAllGoals/close", "UnityEngine.UI.Button" },
			new[] { "ConnectionManager/Canvas/popupAllGoals/BATTLE/notification", "UnityEngine.UI.Text" },
			new[] { "ConnectionManager/Canvas/popupAllGoals/TITANS/notification", "UnityEngine.UI.Text" },
			new[] { "ConnectionManager/Canvas/popupAllGoals/UPGRADE/notification", "UnityEngine.UI.Text" },
			new[] { "ConnectionManager/Canvas/popupAllGoals/DAILY/notification", "UnityEngine.UI.Text" },
			new[] { "ConnectionManager/Canvas/popupAllGoals", "PopupAllGoalsControl" },
			new[] { "ConnectionManager/topCanvas", "UnityEngine.Canvas" },
			new[] { "ConnectionManager/topCanvas/TopBar", "TopBarController" },
			new[] { "ConnectionManager/topCanvas/TopBar/buildingInfo/btnInfo", "UnityEngine.UI.Button" },
			new[] { "ConnectionManager/topCanvas/TopBar/buildingInfo", "BuildingInfo" },
			new[] { "ConnectionManager/topCanvas/TopBar/playerInfo", "UnityEngine.UI.Button" },
			new[] { "ConnectionManager/topCanvas/TopBar/btnBack", "UnityEngine.UI.Button" },
		}).Concat(InfoPanels.Select(p => new[] { "ConnectionManager/topCanvas/infoPanelManager/all/" + p })).Concat(new[]
		{
			new[] { "ConnectionManager/topCanvas/infoPanelManager/all/btnClose", "UnityEngine.UI.Button" },
			new[] { "ConnectionManager/topCanvas/infoPanelManager", "InfoPanelManager" },
			new[] { "ConnectionManager/TutorialManager/canvas", "UnityEngine.Canvas" },
			new[] { "ConnectionManager/TutorialManager/canvas/blocker/Button", "UnityEngine.UI.Button", "ButtonThroughControl" },
			new[] { "ConnectionManager/TutorialManager/canvas/pilotPopupControl", "PilotPopupControl" },
			new[] { "ConnectionManager/TutorialManager/canvas/pilotPopupLowControl", "PilotPopupControl" },
			new[] { "ConnectionManager/TutorialManager/canvas/pilotPopupNewsControl", "PilotPopupNewsControl" },
			new[] { "ConnectionManager/TutorialManager/canvas/arrowControl/myRectTransform/Arrow" },
			new[] { "ConnectionManager/TutorialManager/canvas/arrowControl", "ArrowControl" },
			new[] { "ConnectionManager/TutorialManager/canvas/dragFingerControl", "DragFingerControl" },
			new[] { "ConnectionManager/TutorialManager/canvas/finger" },
			new[] { "ConnectionManager/TutorialManager", "TutorialManager" },
			new[] { "SoundManager", "SoundManager" },
			new[] { "CanvasChat/chatController/window/roomPanel", "RoomChatPanel" },
			new[] { "CanvasChat/chatController/btnChat", "UnityEngine.UI.Button" },
			new[] { "CanvasChat/chatController/window/globalButton", "UnityEngine.UI.Button" },
			new[] { "CanvasChat/chatController/window/factionButton", "UnityEngine.UI.Button" },
			new[] { "CanvasChat/chatController", "ChatController" },
			new[] { "CanvasChat/messagesController", "MessagesController" },
			new[] { "CanvasChat", "ChatManager" },
			new[] { "CanvasPopups/canvas/back" },
			new[] { "CanvasPopups/canvas/backSmall" },
			new[] { "CanvasPopups/canvas/Blocker", "BlockerMessager" },
			new[] { "CanvasPopups/canvas/popupDifferentAccounts", "PopupDifferentAccounts" },
			new[] { "CanvasPopups", "PopupManager" },
		}).Concat(MessageCenter.Objects).ToArray();

		// The popups PopupManager loads by the paths its inspector holds (Popups/<field name without Ref>).
		public static readonly Dictionary<string, string[][]> Prefabs = new Dictionary<string, string[][]>
		{
			["Popups/PopupAlert"] = new[] { new[] { "PopupAlert", "UnityEngine.RectTransform", "PopupAlert" } },
			["Popups/PopupYesNo"] = new[] { new[] { "PopupYesNo", "UnityEngine.RectTransform", "PopupYesNo" }, new[] { "PopupYesNo/btnYes", "UnityEngine.UI.Button" }, new[] { "PopupYesNo/btnNo", "UnityEngine.UI.Button" } },
		}.Concat(MessageCenter.Prefabs).ToDictionary(p => p.Key, p => p.Value);

		// The yes/no popup's buttons, as its inspector sets them.
		public static void PrefabSetup(string path, List<Component> made)
		{
			MessageCenter.PrefabSetup(path, made);
			var yesNo = Scenes.Get<PopupYesNo>(made);
			if (yesNo == null) return;
			Scenes.OnClick(yesNo.transform.Find("btnYes").gameObject, yesNo.YesPressed);
			Scenes.OnClick(yesNo.transform.Find("btnNo").gameObject, yesNo.NoPressed);
		}

		public static void Setup(List<Component> made)
		{
			// ConnectionManager's default game data: the texts shipped with the game.
			Scenes.Get<ConnectionManager>(made).defaultJSONS = new[] { Resources.Load<TextAsset>("texts") }.Where(t => t != null).ToArray();
			// The top bar's rankings button opens the rankings.
			Scenes.OnClick(Scenes.Get<TopBarController>(made).rankingbutton, Scenes.Get<TopBarController>(made).GoToRankings);
			// The player icons the inspector lists (their art is blank here).
			Scenes.Get<SharedImagesManagerEx>(made).playerIcons = Enumerable.Range(0, 8).Select(i => new SpriteHolder { name = "icon_" + i, path = "PlayerIcons/icon_" + i }).ToArray();
			// The alliance flags' colours and symbols and the ranks' label colours, as the inspector lists them (sixteen colours, eight symbols a kind; blank art).
			var images = Scenes.Get<SharedImagesManagerEx>(made);
			images.flagColors = Enumerable.Range(0, 16).Select(i => new Color(i / 15f, 1 - i / 15f, (i % 4) / 3f, 1)).ToArray();
			images.flagSymbols = Enumerable.Range(0, 8).Select(i => new SpriteHolder { name = "flag_symbol_" + i, path = "Flags/symbol_" + i }).ToArray();
			images.colorsRank1 = images.colorsRank2 = images.colorsRank3 = images.colorsRank4 = new[] { Color.white, Color.gray };
			// The floating label of spent resources: a label under a root a resource.
			Object.Destroy(images.flotingResources);
			images.flotingResources = PlayerLoop.Asset(() => Scenes.Prefab(new[] { new[] { "flotingResources", "UnityEngine.RectTransform" } }
				.Concat(new[] { "Titanium", "Uranium", "Credits" }.Select(r => new[] { "flotingResources/root" + r + "/lbl" + r, "UnityEngine.UI.Text" }))
				.Append(new[] { "flotingResources", "UIFloatingResources" }).ToArray()));
			images.flagBackgroundSymbols = Enumerable.Range(0, 8).Select(i => new SpriteHolder { name = "flag_back_" + i, path = "Flags/back_" + i }).ToArray();
			// The other image lists the inspector holds: blank art, a few entries each (mini forge packages, bosses...).
			foreach (var f in typeof(SharedImagesManagerEx).GetFields().Where(f => f.FieldType == typeof(SpriteHolder[])))
				if (((SpriteHolder[])f.GetValue(Scenes.Get<SharedImagesManagerEx>(made))).Length == 0)
					f.SetValue(Scenes.Get<SharedImagesManagerEx>(made), Enumerable.Range(0, 16).Select(i => new SpriteHolder { name = f.Name + "_" + i, path = f.Name + "/" + i }).ToArray());
			// The card reveal effects are particle prefabs (hidden until a card shows one).
			var fx = Scenes.Get<SharedEffectsManager>(made);
			foreach (var go in new[] { fx.revealCardCommon, fx.revealCardUncommon, fx.revealCardRare, fx.revealCardEpic, fx.revealCardLegendary }) { go.AddComponent<ParticleSystem>(); go.SetActive(false); }
			// One sound a Music and a Sounds value, as the inspector lists them (the clips are blank here).
			var sound = Scenes.Get<SoundManager>(made);
			sound.MusicInfo = Sounds<Music>();
			sound.FxInfo = Sounds<Sounds>();
			Object.Destroy(sound._currentAmbient); // the ambient sound playing: none yet, the scene leaves it empty
			sound._currentAmbient = null;
			// The tutorial's pieces wait hidden until a step shows them; a pilot's speech shows in the corner the step names.
			var tutorial = Scenes.Get<TutorialManager>(made);
			foreach (var pilot in made.OfType<PilotPopupControl>())
				pilot.speachTexts = new[] { pilot.txtUL, pilot.txtUR, pilot.txtDL, pilot.txtDR }.Select(t => t.AddComponent<UnityEngine.UI.Text>()).ToArray();
			foreach (var go in new[] { tutorial.blocker, tutorial.blockerAcademy, tutorial.finger, tutorial.panscan, tutorial.pilotPopupControl.gameObject, tutorial.pilotPopupLowControl.gameObject,
				tutorial.pilotPopupNewsControl.gameObject, tutorial.arrowControl.gameObject, tutorial.dragFingerControl.gameObject })
				go.SetActive(false);
			MessageCenter.Setup(made);
			Scenes.Get<MessagesController>(made).gameObject.SetActive(false); // the messages window waits closed
			// The top bar's player info opens the profile; its back button goes home.
			var top = Scenes.Get<TopBarController>(made);
			Scenes.OnClick(top.playerInfo, top.PilotPressed);
			Scenes.OnClick(top.transform.Find("btnBack").gameObject, top.BackPressedForUI);
			// The chat: a button opens its window, whose room panel sends what is typed; a line shows the writer's icon, name, text and time.
			var chat = Scenes.Get<ChatController>(made);
			chat.window.SetActive(false);
			Scenes.OnClick(chat.transform.Find("btnChat").gameObject, chat.MainPressed);
			Scenes.OnClick(chat.roomPanel.btnSend.gameObject, chat.roomPanel.SendPressed);
			Scenes.OnClick(chat.window.transform.Find("globalButton").gameObject, () => chat.RoomPressed(chat.globalRoomName)); // the room tabs
			Scenes.OnClick(chat.factionButton.gameObject, () => chat.RoomPressed(chat.factionRoomName));
			chat.roomPanel.ChatLinePrefab = PlayerLoop.Asset(() => Scenes.Prefab(new[] { new[] { "line", "UnityEngine.RectTransform" },
				new[] { "line/playerIcon", "UnityEngine.UI.Button", "PlayerIconChat" }, new[] { "line", "ChatLine" } },
				line => Scenes.OnClick(Scenes.Get<PlayerIconChat>(line).gameObject, Scenes.Get<PlayerIconChat>(line).Pressed)));
			// The goals popup: a tab a category (with its count of goals to claim), a close button, a row prefab (goal, progress, claim).
			var goals = Scenes.Get<PopupAllGoalsControl>(made);
			goals.gameObject.SetActive(false);
			goals.categoryNotifications = System.Enum.GetNames(typeof(GoalCategory)).Select((n, i) =>
			{
				var tab = goals.transform.Find(n).gameObject;
				Scenes.OnClick(tab, () => goals.CategoryPressed(i));
				return tab.transform.Find("notification").GetComponent<UnityEngine.UI.Text>();
			}).ToArray();
			Scenes.OnClick(goals.transform.Find("close").gameObject, goals.ClosePressed);
			PlayerLoop.Asset(() => new[] { "goal", "progress", "claim" }.Select(n =>
				new GameObject(n, n == "claim" ? typeof(UnityEngine.UI.Button) : typeof(UnityEngine.UI.Text)).transform.parent = goals.goalPrefab.transform).ToArray());
			// The building info's button shows the open building's help panel; the help panels wait hidden, a tap on close hides them.
			var info = Scenes.Get<BuildingInfo>(made);
			Scenes.OnClick(info.transform.Find("btnInfo").gameObject, info.ButtonInfoPressed);
			var help = Scenes.Get<InfoPanelManager>(made);
			Object.Destroy(help.current); // a field the scene leaves empty
			help.current = null;
			foreach (var p in InfoPanels) help.all.transform.Find(p).gameObject.SetActive(false);
			help.all.SetActive(false);
			Scenes.OnClick(help.all.transform.Find("btnClose").gameObject, help.HideMenu);
			var popups = Scenes.Get<PopupManager>(made);
			foreach (var f in typeof(PopupManager).GetFields().Where(f => f.FieldType == typeof(GameObjectHolder)))
				((GameObjectHolder)f.GetValue(popups)).path = "Popups/" + f.Name.Replace("Ref", "");
		}
	}
}
