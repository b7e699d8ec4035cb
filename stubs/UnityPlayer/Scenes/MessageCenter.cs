// Stand-in for the message center's part of the scene file LoginScene (CanvasChat/messagesController, kept across scenes) and its
// popups' prefabs (Popups/PopupSendMessage, PopupShowOff, PopupItemsShow): the panels MessagesController switches between
// (battle log, private messages, player search), their slots, and the buttons as the inspector wires them.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace UnityPlayer
{
	public static class MessageCenter
	{
		const string M = "CanvasChat/messagesController/";

		static string[] O(params string[] spec) => spec;
		static void Click(Component c, string path, UnityEngine.Events.UnityAction action) => Scenes.OnClick(c.transform.Find(path).gameObject, action);

		// A message's slot: the writer's icon (tapped: the writer's profile), name, text, time, and its buttons.
		static IEnumerable<string[]> Slot(string p) => new[]
		{
			O(p + "/playerIcon", "UnityEngine.UI.Image", "UnityEngine.UI.Button"), O(p + "/lblPlayerName", "UnityEngine.UI.Text"), O(p + "/lblMessage", "UnityEngine.UI.Text"), O(p + "/lblTime", "UnityEngine.UI.Text"),
			O(p + "/btnAccept", "UnityEngine.UI.Button"), O(p + "/btnSeeItems", "UnityEngine.UI.Button"), O(p + "/btnReply", "UnityEngine.UI.Button"),
			O(p + "/badgesObj/pvp", "UnityEngine.UI.Image"), O(p + "/badgesObj/alliance", "UnityEngine.UI.Image"), O(p + "/badgesObj/other", "UnityEngine.UI.Image"),
			O(p, "MessageSlot"),
		};

		static void SlotSetup(MessageSlot slot)
		{
			slot.badges = slot.badgesObj.GetComponentsInChildren<Image>(true);
			slot.badgesObj.SetActive(false); // shown by a reward's slot
			Scenes.OnClick(slot.playerIcon.gameObject, slot.PlayerIconPressed);
			Scenes.OnClick(slot.btnAccept.gameObject, slot.AcceptPressed);
			Scenes.OnClick(slot.btnSeeItems.gameObject, slot.SeeItemsPressed);
			Scenes.OnClick(slot.btnReply.gameObject, slot.ReplyPressed);
		}

		// The tabs (battle log, private, search: one on at a time), the panels they show, the alliance and feedback buttons, its own top bar.
		public static readonly string[][] Objects = new[] { "defenseLogToggle", "privateToggle", "searchToggle" }
			.Select(t => O(M + "tabs/" + t, "UnityEngine.UI.Toggle", "BtnTgglSwitchOnOff")).Concat(new[]
		{
			O(M + "tabs", "UnityEngine.UI.ToggleGroup"),
			O(M + "allianceButton", "UnityEngine.UI.Button"), O(M + "btnFeedback", "UnityEngine.UI.Button"),
			O(M + "myPrivateTopBar/btnBack", "UnityEngine.UI.Button"), O(M + "myPrivateTopBar", "TopBarController"),
			O(M + "logController/scrollRect/root"), O(M + "logController/scrollRect", "UnityEngine.UI.ScrollRect"), O(M + "logController/loaded"),
		}).Concat(Slot(M + "logController/scrollRect/root/slotReward")).Concat(new[]
		{
			O(M + "logController", "MessagesBattleLogPanel"),
		}).Concat(Slot(M + "privateController/list/slot")).Concat(new[]
		{
			O(M + "privateController", "MessagesPrivatePanel"),
			O(M + "allianceMessageController", "MessageCenterSendMessagePanel"),
			O(M + "serachController/inputField", "UnityEngine.UI.InputField"), O(M + "serachController/btnSearch", "UnityEngine.UI.Button"),
			O(M + "serachController", "MessagesSearchPlayer"),
		}).ToArray();

		// A line of the battle log: the attacker, the result, the trophies, and its info, revenge and report buttons.
		static readonly string[][] LogSlot = new[] { O("logSlot", "UnityEngine.RectTransform"), O("logSlot/playerIcon", "UnityEngine.UI.Image") }
			.Concat(new[] { "lblTrophies", "lblName", "lblResultTrophies", "lblResult", "lblTs" }.Select(l => O("logSlot/" + l, "UnityEngine.UI.Text")))
			.Concat(new[] { O("logSlot/btnRevenge", "UnityEngine.UI.Button"), O("logSlot/btnInfo", "UnityEngine.UI.Button"), O("logSlot/btnReport", "UnityEngine.UI.Button"), O("logSlot", "BattleLogSlot") }).ToArray();

		public static void Setup(List<Component> made)
		{
			var messages = Scenes.Get<MessagesController>(made);
			messages.toggles = messages.GetComponentsInChildren<BtnTgglSwitchOnOff>(true);
			var group = messages.transform.Find("tabs").GetComponent<ToggleGroup>();
			foreach (var t in messages.toggles) t.GetComponent<Toggle>().group = group;
			Scenes.OnClick(messages.allianceButton.gameObject, messages.AlliancePressed);
			Click(messages, "btnFeedback", messages.FeedbackPressed);
			Click(messages, "myPrivateTopBar/btnBack", messages.myPrivateTopBar.BackPressedForUI);
			Click(messages.serachController, "btnSearch", messages.serachController.SearchPressed);
			foreach (var slot in made.OfType<MessageSlot>()) SlotSetup(slot);
			messages.logController.slotReward.SetActive(false); // the template of the battle log's rewards
			messages.logController.BattleLogSlotPrefab = PlayerLoop.Asset(() => Scenes.Prefab(LogSlot, m =>
			{
				var slot = Scenes.Get<BattleLogSlot>(m);
				Scenes.OnClick(slot.btnRevenge.gameObject, slot.RevengePressed);
				Click(slot, "btnInfo", slot.InfoPressed);
				Click(slot, "btnReport", slot.BattleReportPressed);
			}));
		}

		// The popups PopupManager opens from the message center and the chat.
		public static readonly Dictionary<string, string[][]> Prefabs = new Dictionary<string, string[][]>
		{
			// Writing to a player or an alliance: who it goes to, the text, the items added, send and close.
			["Popups/PopupSendMessage"] = new[]
			{
				O("PopupSendMessage", "UnityEngine.RectTransform"), O("PopupSendMessage/blocker", "BlockerMessager"), O("PopupSendMessage/messageField", "UnityEngine.UI.InputField"),
				O("PopupSendMessage/playerObj/imgPlayerIcon", "UnityEngine.UI.Image"), O("PopupSendMessage/playerObj/lblPlayerName", "UnityEngine.UI.Text"),
				O("PopupSendMessage/allianceObj/allianceFlag", "FlagConstructor"), O("PopupSendMessage/allianceObj/lblAllianceName", "UnityEngine.UI.Text"),
				O("PopupSendMessage/btnSendItem", "UnityEngine.UI.Button"), O("PopupSendMessage/btnAddItems", "UnityEngine.UI.Button"), O("PopupSendMessage/btnClose", "UnityEngine.UI.Button"),
				O("PopupSendMessage/progressTimer", "UnityEngine.UI.Slider"),
				O("PopupSendMessage", "PopupSendMessage"),
			},
			// A player's profile from the chat, the battle log or a message: power, defense, trophies, alliance, and write, invite, close.
			["Popups/PopupShowOff"] = new[]
			{
				O("PopupShowOff", "UnityEngine.RectTransform"), O("PopupShowOff/allPanel/playerIcon", "UnityEngine.UI.Image"),
				O("PopupShowOff/allPanel/alliancePanel/flag", "FlagConstructor"), O("PopupShowOff/allPanel/alliancePanel/lblRank", "UnityEngine.UI.Text", "Gradient"),
				O("PopupShowOff/allPanel/btnDefense", "UnityEngine.UI.Button"), O("PopupShowOff/allPanel/btnInvite", "UnityEngine.UI.Button"), O("PopupShowOff/allPanel/btnMessage", "UnityEngine.UI.Button"),
				O("PopupShowOff/btnClose", "UnityEngine.UI.Button"),
				O("PopupShowOff", "ShowOfTooltip"),
			},
			// A message's items or a defense's report: the resources (uranium, titanium, credits), the titans that attacked, collect and close.
			["Popups/PopupItemsShow"] = new[] { O("PopupItemsShow", "UnityEngine.RectTransform"), O("PopupItemsShow/lblPower", "UnityEngine.UI.Text"), O("PopupItemsShow/content", "UnityEngine.UI.VerticalLayoutGroup") }
				.Concat(new[] { "u", "t", "c" }.Select(r => O("PopupItemsShow/content/resourcesContent/" + r)))
				.Concat(Enumerable.Range(0, 3).SelectMany(i => new[] { O("PopupItemsShow/content/battleLogContent/titan_" + i + "/Pilot", "UINewAcademyPilot"), O("PopupItemsShow/content/battleLogContent/titan_" + i, "BattleResultTitan") }))
				.Concat(new[] { O("PopupItemsShow/btnCollect", "UnityEngine.UI.Button"), O("PopupItemsShow/btnClose", "UnityEngine.UI.Button"), O("PopupItemsShow", "PopupItemsShow") }).ToArray(),
		};

		public static void PrefabSetup(string path, List<Component> made)
		{
			if (Scenes.Get<PopupSendMessage>(made) is PopupSendMessage send)
			{
				Scenes.OnClick(send.btnSendItem.gameObject, send.SendPressed);
				Scenes.OnClick(send.btnAddItems.gameObject, send.AddItemsPressed);
				Click(send, "btnClose", send.Close);
			}
			if (Scenes.Get<ShowOfTooltip>(made) is ShowOfTooltip showOff)
			{
				Scenes.OnClick(showOff.btnMessage.gameObject, showOff.ContactPressed);
				Scenes.OnClick(showOff.btnInvite.gameObject, showOff.InvitePressed);
				Scenes.OnClick(showOff.btnDefense.gameObject, showOff.DefensePressed);
				Click(showOff, "btnClose", showOff.TodoPressed);
			}
			if (Scenes.Get<PopupItemsShow>(made) is PopupItemsShow items)
			{
				items.resources = new[] { "u", "t", "c" }.Select(r => items.resourcesContent.transform.Find(r).gameObject).ToArray();
				items.titans = made.OfType<BattleResultTitan>().Select(t => t.gameObject).ToArray();
				Scenes.OnClick(items.btnCollect.gameObject, items.CollectPressed);
				Click(items, "btnClose", items.ClosePressed);
			}
		}
	}
}
