// Stand-in for the main menu's panel and popup prefabs (forge, black market, options, store) and the inspector's listeners
// on the main menu's buttons that open them (forge, market, goals, options, chat).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace UnityPlayer
{
	public static class MainMenuPanels
	{
		static string[] O(params string[] spec) => spec;
		static T Get<T>(List<Component> made) where T : Component => Scenes.Get<T>(made);
		static void Click(Component c, string path, UnityEngine.Events.UnityAction action) => Scenes.OnClick(c.transform.Find(path).gameObject, action);

		// A card turning face up in the forge: its back, its face (data).
		static IEnumerable<string[]> Turnable(string p) => new[] { O(p + "/background"), O(p + "/data"), O(p, "TurnableForgeElement") };

		// A forge package: its button, and the box content that slides out (the rewards it may give, the claim button).
		static GameObject ForgeBox() => Scenes.Prefab(new[]
		{
			O("box", "UnityEngine.RectTransform", "UnityEngine.UI.LayoutElement"),
			O("box/lblFree", "UnityEngine.UI.Text", "UILocalization"),
			O("box/lblTimer02", "UnityEngine.UI.Text"), O("box/timer/lblTimer", "UnityEngine.UI.Text"),
			O("box/boxContent/lblFree", "UnityEngine.UI.Text", "UILocalization"),
			O("box/boxContent/piece/pieceTable", "PieceTable"), O("box/boxContent/piece", "CardPiece"),
			O("box/boxContent/pilotTuntable/data/pilotCard", "UIPilotCard"),
			O("box/boxContent/btnReset", "UnityEngine.UI.Button", "PayCreditsButton"),
		}.Concat(Turnable("box/boxContent/pilotTuntable")).Concat(Turnable("box/boxContent/artifactTuntable")).Concat(new[]
		{
			O("box/boxContent", "ForgeBoxContent"),
			O("box/button", "UnityEngine.UI.Button"),
			O("box", "ForgeTypeButton"),
		}).ToArray(), made =>
		{
			var box = Get<ForgeTypeButton>(made);
			box.boxContentController.backs = Enumerable.Range(1, 3).Select(i => new Sprite { name = "forge_back_" + i }).ToArray();
			Scenes.OnClick(box.button.gameObject, box.Pressed);
			Scenes.OnClick(box.boxContentController.claimButton.gameObject, box.boxContentController.ClaimPressed);
			Scenes.OnClick(box.boxContentController.goToMapButton.gameObject, box.boxContentController.GoToMapPressed);
			Scenes.OnClick(box.boxContentController.btnReset.gameObject, box.boxContentController.ResetPressed);
		});

		// The prefabs by their Resources path: MainMenuController's panels (MainMenu/<field>) and PopupManager's popups (Popups/<field>).
		public static readonly Dictionary<string, Func<UnityEngine.Object>> Prefabs = new Dictionary<string, Func<UnityEngine.Object>>
		{
			["MainMenu/forge"] = () => Scenes.Prefab(new[]
			{
				O("forge", "UnityEngine.RectTransform"),
				O("forge/mainPanel/scrollMain/buttonsRoot"), O("forge/mainPanel/scrollMain", "UnityEngine.UI.ScrollRect"),
				O("forge/detailPanel/scroll/rootToMove/pieceRoot/card/pieceTable", "PieceTable"),
				O("forge/detailPanel/scroll/rootToMove/pieceRoot/card", "CardPiece"),
				O("forge/detailPanel/scroll/rootToMove/pieceRoot/button", "UnityEngine.UI.Button"),
				O("forge/detailPanel/scroll/rootToMove/pieceRoot", "UnityEngine.UI.LayoutElement", "LayoutElementResize", "FullCardPiece"),
				O("forge/detailPanel/scroll/rootToMove/pilotRoot/card", "PilotCardUI"),
				O("forge/detailPanel/scroll/rootToMove/pilotRoot/btn", "UnityEngine.UI.Button"),
				O("forge/detailPanel/scroll/rootToMove/pilotRoot", "UnityEngine.UI.LayoutElement", "LayoutElementResize", "FullPilotCard"),
				O("forge/detailPanel/scroll/rootToMove/artifactRoot/card", "ArtifactCard"),
				O("forge/detailPanel/scroll/rootToMove/artifactRoot/btn", "UnityEngine.UI.Button"),
				O("forge/detailPanel/scroll/rootToMove/artifactRoot", "UnityEngine.UI.LayoutElement", "LayoutElementResize", "FullCardArtifact"),
				O("forge/detailPanel/scroll", "UnityEngine.UI.ScrollRect", "SimpleRectSnap"),
				O("forge/detailPanel/btnShowAll", "UnityEngine.UI.Button"),
				O("forge/detailPanel/btnBuyNext/Text", "UnityEngine.UI.Text", "UILocalization"),
				O("forge/detailPanel/btnBuyNext", "UnityEngine.UI.Button"),
				O("forge/detailPanel/btnCollect", "UnityEngine.UI.Button"),
				O("forge/btnHome", "UnityEngine.UI.Button"),
				O("forge", "NewForgeController"),
			}, made =>
			{
				var forge = Get<NewForgeController>(made);
				forge.boxButtonPrefab = ForgeBox();
				forge.buttonsRoot = forge.scrollMain.transform.Find("buttonsRoot");
				forge.scrollMain.content = (RectTransform)forge.buttonsRoot;
				forge.snap = forge.scroll.GetComponent<SimpleRectSnap>();
				forge.scroll.content = (RectTransform)((SimpleRectSnap)forge.snap).rootToMove;
				foreach (var root in new[] { forge.pieceRoot, forge.pilotRoot, forge.artifactRoot }) root.SetActive(false);
				foreach (var card in made.OfType<IFullCard>())
					Scenes.OnClick(card.transform.Find(card is FullCardPiece ? "button" : "btn").gameObject, card.Pressed);
				Scenes.OnClick(forge.btnShowAll.gameObject, forge.ShowAllPressed);
				Scenes.OnClick(forge.btnBuyNext.gameObject, forge.BuyNextPressed);
				Click(forge, "detailPanel/btnCollect", forge.CollectPressed);
				Click(forge, "btnHome", forge.HomePressed);
			}),
			// The profile the alliance building asks for first: a name, a picture of eight, create, close.
			["Popups/PopupCreateProfile"] = () => Scenes.Prefab(new[] { O("PopupCreateProfile", "UnityEngine.RectTransform"), O("PopupCreateProfile/nameField", "UnityEngine.UI.InputField"), O("PopupCreateProfile/blocker", "BlockerMessager"), O("PopupCreateProfile/create", "UnityEngine.UI.Button"), O("PopupCreateProfile/close", "UnityEngine.UI.Button") }
				.Concat(Enumerable.Range(0, 8).Select(i => O("PopupCreateProfile/pictures/picture" + i + "/Background", "UnityEngine.UI.Image")))
				.Concat(new[] { O("PopupCreateProfile", "PopupCreateProfile") }).ToArray(), made =>
			{
				var popup = Get<PopupCreateProfile>(made);
				popup.pictureToggles = Enumerable.Range(0, 8).Select(i => popup.transform.Find("pictures/picture" + i).gameObject.AddComponent<Toggle>()).ToArray();
				Click(popup, "create", popup.CreatePressed);
				Click(popup, "close", popup.Close);
			}),
		};

		// The main menu's buttons that open these panels, as the inspector sets them.
		public static void Setup(List<Component> made)
		{
			var menu = Get<MainMenuController>(made);
			Click(menu, "mainPanel/forge", menu.OpenForge);
			Click(menu, "mainPanel/market", menu.OpenMarket);
		}
	}
}
