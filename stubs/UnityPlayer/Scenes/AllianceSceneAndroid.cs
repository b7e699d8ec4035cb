// Stand-in for the scene file AllianceSceneAndroid: find or create an alliance, or the player's alliance (members, messages, wars, funds, rankings).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace UnityPlayer
{
	/// <summary>
	/// Lays out the alliance scene for Scenes.Build: Objects lists LoginScene.Loading's objects,
	/// then paths with the scripts to add, with five message item slots and seven war countries
	/// made in loops. Prefabs maps Popups paths to objects that Scenes turns into prefab builders,
	/// and PrefabSetup links the popup each build holds to its handlers. Setup runs after every
	/// field is filled and before the roots go active: it tags the camera, hides panels, popups and
	/// template rows, and adds persistent click listeners. Click follows a path under a component,
	/// making any missing part a RectTransform object, and links the last object's button.
	/// </summary>
	public static class AllianceSceneAndroid
	{
		const string C = "Canvas/Alliance/", Find = C + "createFind/find/", Create = C + "createFind/create/", My = C + "my/panelMy/", War = C + "my/panelWars/map/all/";

		public static readonly string[][] Objects = LoginScene.Loading.Concat(new[]
		{
			new[] { "Main Camera", "UnityEngine.Camera", "UnityEngine.AudioSource" },
			new[] { C + "blocker", "BlockerMessager" },
			// find: a row (copied an alliance) with its flag and join/apply button
			new[] { Find + "grid/bar/all/flag", "FlagConstructor" },
			new[] { Find + "grid/bar", "AllianceFindGridBar" },
			new[] { C + "createFind/find", "AllianceFindPanel" },
			// create (or edit): name, motto, open or on application, flag, language, pay and create
			new[] { Create + "mainPanel/nameInput", "UnityEngine.UI.InputField" },
			new[] { Create + "mainPanel/mottoInput", "UnityEngine.UI.InputField" },
			new[] { Create + "mainPanel/applyToJoinYes", "UnityEngine.UI.Toggle" },
			new[] { Create + "mainPanel/applyToJoinNo", "UnityEngine.UI.Toggle" },
			new[] { Create + "mainPanel/flagMain", "FlagConstructor" },
			new[] { Create + "mainPanel/createButton/createButtonText", "UnityEngine.UI.Text", "UILocalization" },
			new[] { Create + "mainPanel/createButton", "UnityEngine.UI.Button", "PayResourcesButton" },
			new[] { Create + "mainPanel/languageImage", "UnityEngine.UI.Image", "UnityEngine.UI.Button" },
			new[] { C + "createFind/createButtonText", "UnityEngine.UI.Text" },
			new[] { Create + "flagPanel/flagFlag", "FlagConstructor" },
			// the flag's main panel: the colour buttons (flag, background symbol, symbol), the symbols with their previous and next
			new[] { Create + "flagPanel/flagPanelMain/flagColorButton", "UnityEngine.UI.Image", "UnityEngine.UI.Button" },
			new[] { Create + "flagPanel/flagPanelMain/flagBackgroundSymbolButton", "UnityEngine.UI.Image", "UnityEngine.UI.Button" },
			new[] { Create + "flagPanel/flagPanelMain/flagSymbolButton", "UnityEngine.UI.Image", "UnityEngine.UI.Button" },
			new[] { Create + "flagPanel/flagPanelMain/flagSymbol", "UnityEngine.UI.Image" },
			new[] { Create + "flagPanel/flagPanelMain/flagBackgroundSymbol", "UnityEngine.UI.Image" },
			// the colour panel: a toggle a colour (copied from the first), its set button
			new[] { Create + "flagPanel/flagPanelColor/colors", "UnityEngine.UI.ToggleGroup" },
			new[] { Create + "flagPanel/flagPanelColor/colors/color", "UnityEngine.UI.Image", "UnityEngine.UI.Toggle" },
			new[] { Create + "flagPanel/flagPanelColor", "AllianceFlagColorPicker" },
			new[] { Create + "languagePanel/scroll", "UnityEngine.UI.ScrollRect" },
			new[] { Create + "languagePanel", "AllianceLanguageChooser" },
			new[] { C + "createFind/create", "AllianceCreatePanel" },
			new[] { C + "createFind/findButton", "UnityEngine.UI.Button" },
			new[] { C + "createFind/createButton", "UnityEngine.UI.Button" },
			new[] { C + "createFind", "AllianceCreateFindScreen" },
			// my alliance: header, members (a slot copied a member), message to the alliance or a member, leave
			new[] { My + "myPanelHeader/lblAllianceName", "UnityEngine.UI.Text" },
			new[] { My + "myPanelHeader/flag3D", "FlagConstructor3D" },
			new[] { My + "myPanelHeader/btnEdit", "UnityEngine.UI.Button" },
			new[] { My + "myPanelHeader/btnEdit/label", "UnityEngine.UI.Text", "UILocalization" },
			new[] { My + "myPanelHeader/lblFlags", "UnityEngine.UI.Text" },
			new[] { My + "playersGrid/memberSlot/lblRank", "UnityEngine.UI.Text", "Gradient" },
			new[] { My + "playersGrid/memberSlot", "AllianceMemberSlot" },
			new[] { My + "allianceMessage/inputMsg", "UnityEngine.UI.InputField" },
			new[] { My + "allianceMessage", "AllianceSendMessagePanel" },
			// a message to a member, with the items added to it (five pieces and five artifacts at most)
		}).Concat(Enumerable.Range(0, 5).SelectMany(i => new[] { new[] { My + "alliancePlayerMessage/addedItems/piece" + i + "/card/pieceTable", "PieceTable" }, new[] { My + "alliancePlayerMessage/addedItems/piece" + i + "/card", "CardPiece" },
			new[] { My + "alliancePlayerMessage/addedItems/artifact" + i, "UnityEngine.UI.Image" } })).Concat(new[]
		{
			new[] { My + "alliancePlayerMessage/addedItems", "ShowAddedItems" },
			new[] { My + "alliancePlayerMessage", "AlliancePlayerSendMessagePanel" },
			new[] { My + "tooltipHangarDefense", "AllianceTooltipHangarDefense" },
			new[] { C + "my/panelMy", "MyAllianceScreen" },
			// the wars map: the player's country and six others, the wonder, the popup of who holds it
		}).Concat(Enumerable.Range(0, 7).SelectMany(i => new[] { new[] { War + "country" + i + "/flag", "FlagConstructor" }, new[] { War + "country" + i, "AllianceCountry" } })).Concat(new[]
		{
			new[] { War + "wonder", "WonderCountry" },
			new[] { C + "my/panelWars/map/wonderOccupiedPopup/flag", "FlagConstructor" },
			new[] { C + "my/panelWars/map/wonderOccupiedPopup", "PopupWonderOccupied" },
			new[] { C + "my/panelWars/map", "AllianceWarMapManager" },
			new[] { C + "my/panelWars", "AllianceWarsPanel" },
			new[] { C + "my/panelFunds", "AllianceFundsPanel" },
			// rankings: a row (copied an alliance) that opens the alliance's screen (its header and members)
			new[] { C + "my/panelRankings/panelList/grid/bar/all/flag", "FlagConstructor" },
			new[] { C + "my/panelRankings/panelList/grid/bar", "AllianceRankingsGridBar" },
			new[] { C + "my/panelRankings/allianceInfoPanel/myPanelHeader/flag3D", "FlagConstructor3D" },
			new[] { C + "my/panelRankings/allianceInfoPanel/myPanelHeader/lblFlags", "UnityEngine.UI.Text" },
			new[] { C + "my/panelRankings/allianceInfoPanel/playersGrid/memberSlot/lblRank", "UnityEngine.UI.Text", "Gradient" },
			new[] { C + "my/panelRankings/allianceInfoPanel/playersGrid/memberSlot", "UnityEngine.UI.LayoutElement", "AllianceRankingMemberSlot" },
			new[] { C + "my/panelRankings/allianceInfoPanel/alliancePlayerMessage", "AlliancePlayerSendMessagePanel" },
			new[] { C + "my/panelRankings/allianceInfoPanel", "MyAllianceRankingScreen" },
			new[] { C + "my/panelRankings", "AllianceRankingsPanel" },
			new[] { C + "my", "MyAlliancePanel" },
			new[] { C + "attackPopup/grid/memberSlot/lblRank", "UnityEngine.UI.Text", "Gradient" },
			new[] { C + "attackPopup/grid/memberSlot", "AllianceWarMemberSlot" },
			new[] { C + "attackPopup/scoutPointsPanel/buyButton", "UnityEngine.UI.Button", "PayCreditsButton" },
			new[] { C + "attackPopup/scoutPointsPanel", "ScoutsPanel" },
			new[] { C + "attackPopup", "AllianceWarAttackPopup" },
			new[] { C + "btnHome", "UnityEngine.UI.Button" },
			new[] { "Canvas/Alliance", "AllianceController", "MegaManagerAlliance" },
		}).ToArray();

		// The wars' rewards and tips popups PopupManager loads (Popups/<field name without Ref>).
		const string Reward = "PopupAllianceWarsReward";
		public static readonly Dictionary<string, string[][]> Prefabs = new Dictionary<string, string[][]>
		{
			["Popups/" + Reward] = new[] { new[] { Reward, "UnityEngine.RectTransform" }, new[] { Reward + "/rewardPanel/piece/pieceTable", "PieceTable" }, new[] { Reward + "/rewardPanel/piece", "CardPiece" },
				new[] { Reward + "/rewardPanel", "AllianceWarRewardPanel" }, new[] { Reward + "/close", "UnityEngine.UI.Button" }, new[] { Reward, "PopupAllianceWarsRewards" } },
			["Popups/PopupAllianceWarsTips"] = new[] { new[] { "PopupAllianceWarsTips", "UnityEngine.RectTransform", "PopupAllianceWarsTips" } },
			// the alliance made, a member promoted or kicked, a player invited by name
			["Popups/PopupAllianceCreated"] = new[] { new[] { "PopupAllianceCreated", "UnityEngine.RectTransform" }, new[] { "PopupAllianceCreated/flag", "FlagConstructor" }, new[] { "PopupAllianceCreated", "PopupAllianceCreated" } },
			["Popups/PopupPlayerPromoted"] = new[] { new[] { "PopupPlayerPromoted", "UnityEngine.RectTransform" }, new[] { "PopupPlayerPromoted/lblRank", "UnityEngine.UI.Text", "Gradient" }, new[] { "PopupPlayerPromoted", "PopupPlayerPromoted" } },
			["Popups/PopupPlayerKicked"] = new[] { new[] { "PopupPlayerKicked", "UnityEngine.RectTransform", "PopupPlayerKicked" } },
			["Popups/PopupInvitePlayer"] = new[] { new[] { "PopupInvitePlayer", "UnityEngine.RectTransform", "PopupInvitePlayer" } },
			// the items a member sends: the sender's artifacts and free pieces (pages of four), the chosen ones and the resources' sliders in the centre
			["Popups/PopupResources"] = new[] { new[] { "PopupResources", "UnityEngine.RectTransform" } }.Concat(Enumerable.Range(0, 4).SelectMany(i => new[]
			{
				new[] { "PopupResources/artifactsPage/slot" + i + "/content/card/card", "ArtifactCard" }, new[] { "PopupResources/artifactsPage/slot" + i + "/content/card", "UnityEngine.UI.LayoutElement", "LayoutElementResize", "FullCardArtifact" },
				new[] { "PopupResources/artifactsPage/slot" + i, "UnityEngine.UI.Button", "AllianceArtifactSlot" },
				new[] { "PopupResources/piecesPage/slot" + i + "/card/card/pieceTable", "PieceTable" }, new[] { "PopupResources/piecesPage/slot" + i + "/card/card", "CardPiece" },
				new[] { "PopupResources/piecesPage/slot" + i + "/card", "UnityEngine.UI.LayoutElement", "LayoutElementResize", "FullCardPiece" }, new[] { "PopupResources/piecesPage/slot" + i, "UnityEngine.UI.Button", "AlliancePiecesSlot" },
			})).Concat(Enumerable.Range(0, 5).SelectMany(i => new[]
			{
				new[] { "PopupResources/centralPage/piece" + i + "/card/pieceTable", "PieceTable" }, new[] { "PopupResources/centralPage/piece" + i + "/card", "CardPiece" },
				new[] { "PopupResources/centralPage/piece" + i, "UnityEngine.UI.Button", "AllianceCentralPiecesSlot" }, new[] { "PopupResources/centralPage/artifact" + i, "UnityEngine.UI.Button", "AllianceCentralArtifactSlot" },
			})).Concat(new[]
			{
				new[] { "PopupResources/artifactsPage", "AllianceArtifactsPage" }, new[] { "PopupResources/piecesPage", "AlliancePiecesPage" },
				new[] { "PopupResources/centralPage/sliderT", "UnityEngine.UI.Slider" }, new[] { "PopupResources/centralPage/sliderU", "UnityEngine.UI.Slider" },
				new[] { "PopupResources/centralPage", "AllianceResourcesCentral" }, new[] { "PopupResources", "PopupResourcesModule" },
			}).ToArray(),
		};

		public static void PrefabSetup(string path, List<Component> made)
		{
			if (made.OfType<PopupAllianceWarsRewards>().FirstOrDefault() is PopupAllianceWarsRewards rewards) Scenes.OnClick(rewards.transform.Find("close").gameObject, rewards.ClosePressedHandler);
			if (made.OfType<PopupAllianceWarsTips>().FirstOrDefault() is PopupAllianceWarsTips tips) Click(tips, "close", tips.Close);
			if (made.OfType<PopupAllianceCreated>().FirstOrDefault() is PopupAllianceCreated created) { Click(created, "close", created.Close); Click(created, "btnCheckAlliances", created.CheckAlliancesPressed); }
			if (made.OfType<PopupPlayerPromoted>().FirstOrDefault() is PopupPlayerPromoted promoted) Click(promoted, "ok", promoted.OkPressed);
			if (made.OfType<PopupPlayerKicked>().FirstOrDefault() is PopupPlayerKicked kicked) Click(kicked, "ok", kicked.OkPressed);
			if (made.OfType<PopupInvitePlayer>().FirstOrDefault() is PopupInvitePlayer invite)
			{
				Scenes.OnClick(invite.btnSendObj, invite.SendPressed);
				Scenes.OnClick(invite.btnOkObj, invite.OkPressed);
				Click(invite, "close", invite.Close);
			}
			if (made.OfType<PopupResourcesModule>().FirstOrDefault() is PopupResourcesModule resources)
			{
				var central = resources.centralPage;
				resources.artifactsPage.slots = made.OfType<AllianceArtifactSlot>().ToArray();
				resources.piecesPage.slots = made.OfType<AlliancePiecesSlot>().ToArray();
				central.pieces = made.OfType<AllianceCentralPiecesSlot>().ToArray();
				central.artifacts = made.OfType<AllianceCentralArtifactSlot>().ToArray();
				foreach (var slot in resources.artifactsPage.slots) Scenes.OnClick(slot.gameObject, slot.Pressed);
				foreach (var slot in resources.piecesPage.slots) Scenes.OnClick(slot.gameObject, slot.Pressed);
				foreach (var slot in central.pieces) Scenes.OnClick(slot.gameObject, slot.Pressed);
				foreach (var slot in central.artifacts) Scenes.OnClick(slot.gameObject, slot.Pressed);
				central.sliderT.onValueChanged.AddPersistentListener(central, typeof(AllianceResourcesCentral).GetMethod("OnValueSliderT"));
				central.sliderU.onValueChanged.AddPersistentListener(central, typeof(AllianceResourcesCentral).GetMethod("OnValueSliderU"));
				Click(resources, "send", resources.SendPressed);
				Click(resources, "cancel", resources.CancelPressed);
			}
		}

		static void Click(Component c, string path, UnityEngine.Events.UnityAction action)
		{
			var t = c.transform;
			foreach (var part in path.Split('/'))
			{
				var next = t.Find(part);
				if (next == null) { next = new GameObject(part, typeof(RectTransform)).transform; next.SetParent(t, false); }
				t = next;
			}
			Scenes.OnClick(t.gameObject, action);
		}

		public static void Setup(List<Component> made)
		{
			Scenes.Get<Camera>(made).tag = "MainCamera";
			var controller = Scenes.Get<AllianceController>(made);
			controller.createFindScreen.gameObject.SetActive(false);
			controller.myAlliancePanel.gameObject.SetActive(false);
			controller.attackPopup.gameObject.SetActive(false);
			Click(controller, "btnHome", controller.GoToMainMenuPressed);

			var createFind = controller.createFindScreen;
			Scenes.OnClick(createFind.findButton.gameObject, createFind.FindPressed);
			Scenes.OnClick(createFind.createButton.gameObject, createFind.CreatePressed);
			var bar = Scenes.Get<AllianceFindGridBar>(made);
			createFind.findPanel.barAlliancePrefab = bar; // the row in the grid, copied an alliance
			Scenes.OnClick(bar.btbJoinOrApply.gameObject, bar.ButtonJpoinOrAbblyPressed);
			var create = createFind.createPanel;
			Scenes.OnClick(create.createButton.gameObject, create.CreatePressed);
			Click(create, "mainPanel/changeFlag", create.ChangeFlagPressed);
			Click(create, "mainPanel/random", create.RandomPressed);
			Click(create, "flagPanel/setFlag", create.SetFlagPressed);
			Scenes.OnClick(create.flagColorButton.gameObject, () => create.ChangeColorPressed(2));
			Scenes.OnClick(create.flagBackgroundSymbolButton.gameObject, () => create.ChangeColorPressed(1));
			Scenes.OnClick(create.flagSymbolButton.gameObject, () => create.ChangeColorPressed(0));
			Click(create, "flagPanel/flagPanelMain/flagSymbol/previous", create.FlagSymbolPreviousPressed);
			Click(create, "flagPanel/flagPanelMain/flagSymbol/next", create.FlagSymbolNextPressed);
			Click(create, "flagPanel/flagPanelMain/flagBackgroundSymbol/previous", create.FlagBackgroundSymbolPreviousPressed);
			Click(create, "flagPanel/flagPanelMain/flagBackgroundSymbol/next", create.FlagBackgroundSymbolNextPressed);
			Click(create, "flagPanel/flagPanelColor/setColor", create.SetFlagColorPressed);
			Scenes.OnClick(create.languageImage.gameObject, create.ChangeLanguagePressed);
			var language = create.languagePanelController;
			Click(language, "btnSet", language.SetPressed);
			language.scroll.onValueChanged.AddPersistentListener(language, typeof(AllianceLanguageChooser).GetMethod("OnScrollChanged"));
			// a colour toggle's change passes its own image (a copy's own, as the inspector's argument)
			var picker = create.colorPicker;
			picker.flagToShow = create.flagFlag;
			picker.colorPrefab = picker.transform.Find("colors/color").gameObject;
			var toggle = picker.colorPrefab.GetComponent<Toggle>();
			toggle.group = toggle.transform.parent.GetComponent<ToggleGroup>();
			toggle.onValueChanged.AddPersistentListener(picker, typeof(AllianceFlagColorPicker).GetMethod("OnValueChangeColorToggle"), picker.colorPrefab.GetComponent<Image>());
			create.flagPanelMain.SetActive(false);
			create.flagPanelColor.SetActive(false);

			var my = controller.myAlliancePanel;
			Click(my, "tabs/my", my.MyAliancePressed);
			Click(my, "tabs/wars", my.WarPressed);
			Click(my, "tabs/funds", my.FundPressed);
			Click(my, "tabs/rankings", my.RankingPressed);
			var screen = my.panelMy;
			Scenes.OnClick(screen.btnWriteMessage.gameObject, screen.WriteAllianceMessagePressed);
			Scenes.OnClick(screen.btnLeaveAlliance.gameObject, screen.LeavePressed);
			Scenes.OnClick(screen.btnEdit.gameObject, screen.EditPressed);
			Scenes.OnClick(screen.btnEditAlliance.gameObject, screen.EditAlliancePressed);
			Click(screen.allianceMessage, "send", screen.allianceMessage.SendPressed);
			Click(screen.allianceMessage, "cancel", screen.allianceMessage.CancelPressed);
			var slot = screen.memberSlot.GetComponent<AllianceMemberSlot>();
			Scenes.OnClick(slot.btnInfo.gameObject, slot.InfoPressed);
			Scenes.OnClick(slot.btnSend.gameObject, slot.SendPressed);
			Scenes.OnClick(slot.btnUp.gameObject, slot.UpPressed);
			Scenes.OnClick(slot.btnDown.gameObject, slot.DownPressed);
			Scenes.OnClick(slot.btnKick.gameObject, slot.KickPressed);
			Click(slot, "btnsLevel0/btnInvite", slot.InvitePressed);
			slot.btnsLevel0.SetActive(false); // the invite slot's button, shown on that slot only
			var message = screen.alliancePlayerMessage;
			Scenes.OnClick(message.btnAdd.gameObject, message.AddItemsPressed);
			Click(message, "send", message.SendPressed);
			Click(message, "cancel", message.CancelPressed);
			Click(message.addedItems, "cancel", message.CancelResourcesPressed);
			var added = message.addedItems;
			added.pieces = made.OfType<CardPiece>().Where(c => c.transform.IsChildOf(added.transform)).ToArray();
			added.piecesObjs = added.pieces.Select(c => c.transform.parent.gameObject).ToArray();
			added.artifactsObjs = Enumerable.Range(0, 5).Select(i => added.transform.Find("artifact" + i).gameObject).ToArray();
			added.artifacts = added.artifactsObjs.Select(a => a.GetComponent<Image>()).ToArray();
			screen.memberSlot.SetActive(false);
			screen.tooltipHangarDefense.gameObject.SetActive(false);

			var rankings = my.panelRankings;
			rankings.barAlliancePrefab = Scenes.Get<AllianceRankingsGridBar>(made); // the row in the grid, copied an alliance
			Scenes.OnClick(rankings.barAlliancePrefab.gameObject, rankings.barAlliancePrefab.Pressed);
			rankings.barAlliancePrefab.places = new[] { "place1", "place2", "place3", "placeN" }.Select(n => { var g = new GameObject(n, typeof(RectTransform)); g.transform.SetParent(rankings.barAlliancePrefab.transform, false); return g; }).ToArray();
			Click(rankings.allianceInfoPanel, "btnBack", rankings.BackPressed);
			rankings.allianceInfoPanel.memberSlot.SetActive(false);

			Click(my.panelWars, "btnRewards", my.panelWars.RewardsPressed);
			Click(my.panelWars, "btnTips", my.panelWars.TipsPressed);
			var map = my.panelWars.map;
			map.countires = made.OfType<AllianceCountry>().ToArray();
			foreach (var country in map.countires) Scenes.OnClick(country.btnAttack.gameObject, country.AttackPressed);
			Scenes.OnClick(map.wonderCountry.btnAttack.gameObject, map.wonderCountry.AttackPressed);
			map.wonderOccupiedPopup.gameObject.SetActive(false);
			var member = Scenes.Get<AllianceWarMemberSlot>(made);
			Scenes.OnClick(member.btnScout.gameObject, member.ScoutPressed);
			Scenes.OnClick(member.btnAttack.gameObject, member.AttackPressed);
			Click(controller.attackPopup, "close", controller.attackPopup.Close);
			Scenes.OnClick(controller.attackPopup.scoutPointsPanel.buyButton.gameObject, controller.attackPopup.scoutPointsPanel.BuyPressed);
			member.gameObject.SetActive(false);
		}
	}
}
