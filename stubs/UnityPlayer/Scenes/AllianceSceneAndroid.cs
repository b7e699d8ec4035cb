// Stand-in for the scene file AllianceSceneAndroid: find or create an alliance, or the player's alliance (members, messages, wars, funds, rankings).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace UnityPlayer
{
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
			new[] { Create + "mainPanel/createButton", "UnityEngine.UI.Button", "PayResourcesButton" },
			new[] { Create + "flagPanel/flagFlag", "FlagConstructor" },
			new[] { Create + "flagPanel/flagPanelColor", "AllianceFlagColorPicker" },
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
			new[] { My + "playersGrid/memberSlot/lblRank", "UnityEngine.UI.Text", "Gradient" },
			new[] { My + "playersGrid/memberSlot", "AllianceMemberSlot" },
			new[] { My + "allianceMessage/inputMsg", "UnityEngine.UI.InputField" },
			new[] { My + "allianceMessage", "AllianceSendMessagePanel" },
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
		};

		public static void PrefabSetup(string path, List<Component> made)
		{
			if (made.OfType<PopupAllianceWarsRewards>().FirstOrDefault() is PopupAllianceWarsRewards rewards) Scenes.OnClick(rewards.transform.Find("close").gameObject, rewards.ClosePressedHandler);
			if (made.OfType<PopupAllianceWarsTips>().FirstOrDefault() is PopupAllianceWarsTips tips) Click(tips, "close", tips.Close);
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
			screen.memberSlot.SetActive(false);
			screen.tooltipHangarDefense.gameObject.SetActive(false);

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
