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

		// The cards a forge roll turns: a titan piece, a pilot card, an artifact (the face, its button and the info frame).
		static IEnumerable<string[]> PieceCard(string p) => new[] { O(p + "/card/pieceTable/armor/lblArmor", "UnityEngine.UI.Text"), O(p + "/card/pieceTable/damage/lblDamage", "UnityEngine.UI.Text"),
			O(p + "/card/pieceTable", "PieceTable"), O(p + "/card", "CardPiece"), O(p + "/button", "UnityEngine.UI.Button"),
			O(p, "UnityEngine.UI.LayoutElement", "LayoutElementResize", "FullCardPiece") };
		static IEnumerable<string[]> PilotCard(string p) => new[] { O(p + "/card", "PilotCardUI"), O(p + "/btn", "UnityEngine.UI.Button"), O(p, "UnityEngine.UI.LayoutElement", "LayoutElementResize", "FullPilotCard") };
		static IEnumerable<string[]> ArtifactCard(string p) => new[] { O(p + "/card", "ArtifactCard"), O(p + "/btn", "UnityEngine.UI.Button"), O(p, "UnityEngine.UI.LayoutElement", "LayoutElementResize", "FullCardArtifact") };

		// A celebration of a new or better card: the card sliding in over a fading background, a full-screen button to go on.
		static Func<UnityEngine.Object> Celebration(string name, IEnumerable<string[]> card, string script) => () => Scenes.Prefab(new[] { O(name, "UnityEngine.RectTransform") }.Concat(card).Concat(new[]
		{
			O(name + "/bgCanvas", "UnityEngine.CanvasGroup", "CanvasGroupFader"), O(name + "/dataCanvas", "UnityEngine.CanvasGroup", "CanvasGroupFader"),
			O(name + "/fullscreenButton", "UnityEngine.UI.Button"), O(name, script),
		}).ToArray(), made =>
		{
			var c = made.Last();
			Click(c, "fullscreenButton", (UnityEngine.Events.UnityAction)Delegate.CreateDelegate(typeof(UnityEngine.Events.UnityAction), c, "Clicked"));
		});

		// A forge package: its button, and the box content that slides out (the rewards it may give, the claim button).
		static GameObject ForgeBox() => Scenes.Prefab(new[]
		{
			O("box", "UnityEngine.RectTransform", "UnityEngine.UI.LayoutElement"),
			O("box/lblFree", "UnityEngine.UI.Text", "UILocalization"),
			O("box/lblTimer02", "UnityEngine.UI.Text"), O("box/timer/lblTimer", "UnityEngine.UI.Text"), O("box/BadgeGO/BadgeTxt", "UnityEngine.UI.Text"),
			O("box/boxContent/lblFree", "UnityEngine.UI.Text", "UILocalization"),
			O("box/boxContent/piece/pieceTable/armor/lblArmor", "UnityEngine.UI.Text"), O("box/boxContent/piece/pieceTable/damage/lblDamage", "UnityEngine.UI.Text"),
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

		// A black market offer: a tile the player taps (a piece, a pilot's cards, resources or an artifact) and its price.
		static GameObject MarketElement() => Scenes.Prefab(new[]
		{
			O("element", "UnityEngine.RectTransform", "UnityEngine.UI.Image", "UnityEngine.UI.Button"),
			O("element/card/pieceTable/armor/lblArmor", "UnityEngine.UI.Text"), O("element/card/pieceTable/damage/lblDamage", "UnityEngine.UI.Text"),
			O("element/card/pieceTable", "PieceTable"), O("element/card", "CardPiece"), O("element/uiPilot", "UIPilotCard"),
			O("element/rootResources/rooTitanium/lblTitanium", "UnityEngine.UI.Text"), O("element/rootResources/rootUranium/lblUranium", "UnityEngine.UI.Text"),
			O("element/cost", "UnityEngine.UI.Button", "PayResourcesButton"), O("element/costCredits", "UnityEngine.UI.Button", "PayCreditsButton"),
			O("element", "UIMarketElement"),
		}, made =>
		{
			var e = Get<UIMarketElement>(made);
			Scenes.OnClick(made[0].gameObject, e.BuyPressed);
			// The tile's own amounts (its resources' rows), not the same-named children of its cost button.
			e.rootUranium = e.rootResources.transform.Find("rootUranium").gameObject;
			e.lblTitanium = e.rooTitanium.GetComponentInChildren<Text>(true);
			e.lblUranium = e.rootUranium.GetComponentInChildren<Text>(true);
		});

		// A row of the rankings: a player's icon or an alliance's flag, its badge (the first three, then the rest), name, power, trophies.
		static IEnumerable<string[]> RankingRow(string p) => Enumerable.Range(1, 4).Select(b => O(p + "/badges/badge_" + b, "UnityEngine.UI.Image")).Concat(new[] { O(p + "/flag", "FlagConstructor"), O(p, "RankingSlot") });

		// A tournament prize: its positions and badge, the piece, pilots, artifacts, speed-ups, credits and resources it gives.
		static GameObject PrizeSlot() => Scenes.Prefab(new[] { O("prize", "UnityEngine.RectTransform") }.Concat(Enumerable.Range(1, 4).Select(b => O("prize/badges/badge_" + b))).Concat(new[]
		{
			O("prize/PieceGrp/pieceTable", "PieceTable"), O("prize/PieceGrp", "CardPiece"),
			O("prize/PilotGrp", "ImageTextLink"), O("prize/ArtifactGrp", "ImageTextLink"), O("prize/SpeedUpGrp", "ImageTextLink"),
			O("prize", "PrizeSlot"),
		}).ToArray(), made =>
		{
			var prize = Get<PrizeSlot>(made);
			prize.BadgesArray = prize.transform.Find("badges").Cast<Transform>().Select(b => b.gameObject).ToArray();
			foreach (var b in prize.BadgesArray) b.SetActive(false);
		});

		// A glow that fades out over a bought offer.
		static string[] Glow(string p, params string[] more) => new[] { p, "UnityEngine.CanvasGroup", "CanvasGroupFader" }.Concat(more).ToArray();

		const string LevelUp = "PopupLevelUpRewards", Slot = LevelUp + "/scroll/content/slot";

		// The prefabs by their Resources path: MainMenuController's panels (MainMenu/<field>) and PopupManager's popups (Popups/<field>).
		public static readonly Dictionary<string, Func<UnityEngine.Object>> Prefabs = new Dictionary<string, Func<UnityEngine.Object>>
		{
			["MainMenu/forge"] = () => Scenes.Prefab(new[]
			{
				O("forge", "UnityEngine.RectTransform"),
				O("forge/mainPanel/scrollMain/buttonsRoot"), O("forge/mainPanel/scrollMain", "UnityEngine.UI.ScrollRect"),
			}.Concat(PieceCard("forge/detailPanel/scroll/rootToMove/pieceRoot")).Concat(PilotCard("forge/detailPanel/scroll/rootToMove/pilotRoot"))
				.Concat(ArtifactCard("forge/detailPanel/scroll/rootToMove/artifactRoot")).Concat(new[]
			{
				O("forge/detailPanel/scroll", "UnityEngine.UI.ScrollRect", "SimpleRectSnap"),
				O("forge/detailPanel/btnShowAll", "UnityEngine.UI.Button"),
				O("forge/detailPanel/btnBuyNext/Text", "UnityEngine.UI.Text", "UILocalization"),
				O("forge/detailPanel/btnBuyNext", "UnityEngine.UI.Button"),
				O("forge/detailPanel/btnCollect", "UnityEngine.UI.Button"),
				O("forge/btnHome", "UnityEngine.UI.Button"),
				O("forge", "NewForgeController"),
			}).ToArray(), made =>
			{
				var forge = Get<NewForgeController>(made);
				forge.boxButtonPrefab = ForgeBox();
				forge.buttonsRoot = forge.scrollMain.transform.Find("buttonsRoot");
				forge.scrollMain.content = (RectTransform)forge.buttonsRoot;
				forge.snap = forge.scroll.GetComponent<SimpleRectSnap>();
				var snap = (SimpleRectSnap)forge.snap;
				snap.snapSpeed = 2000;
				forge.scroll.content = (RectTransform)snap.rootToMove;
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
				var group = popup.transform.Find("pictures").gameObject.AddComponent<ToggleGroup>(); // one picture on at a time
				popup.pictureToggles = Enumerable.Range(0, 8).Select(i => popup.transform.Find("pictures/picture" + i).gameObject.AddComponent<Toggle>()).ToArray();
				foreach (var t in popup.pictureToggles) t.group = group;
				Click(popup, "create", popup.CreatePressed);
				Click(popup, "close", popup.Close);
			}),
			// The player's profile the top bar's player info opens: name, power, defense level, trophies, collection, icon, alliance; edit, close.
			["Popups/PopupProfile"] = () => Scenes.Prefab(new[] { O("PopupProfile", "UnityEngine.RectTransform") }
				.Concat(new[] { "lblAllianceName", "lblAllianceLevel", "lblRank" }.Select(l => O("PopupProfile/alliancePanel/" + l, "UnityEngine.UI.Text")))
				.Concat(new[] { O("PopupProfile/alliancePanel/flag", "FlagConstructor"), O("PopupProfile/btnEdit", "UnityEngine.UI.Button"), O("PopupProfile/btnClose", "UnityEngine.UI.Button"), O("PopupProfile", "PopupProfile") }).ToArray(), made =>
			{
				var profile = Get<PopupProfile>(made);
				Click(profile, "btnEdit", profile.EditPressed);
				Click(profile, "btnClose", profile.ClosePressed);
			}),
			["MainMenu/market"] = () => Scenes.Prefab(new[]
			{
				O("market", "UnityEngine.RectTransform"),
				O("market/scrollRect/tableRoot"), O("market/scrollRect", "UnityEngine.UI.ScrollRect"),
				O("market/progressBarTime", "UnityEngine.UI.Slider"), O("market/btnClose", "UnityEngine.UI.Button"),
				Glow("market/marketBuyPopup/resourcesElement/glow"), O("market/marketBuyPopup/resourcesElement", "MarketResourcesElement"),
				Glow("market/marketBuyPopup/artifactElement/glow"), O("market/marketBuyPopup/artifactElement", "MarketArtifactElement"),
				Glow("market/marketBuyPopup/pieceElement/Glow", "GlowSprite"),
			}.Concat(PieceCard("market/marketBuyPopup/pieceElement/PieceCard")).Concat(new[]
			{
				O("market/marketBuyPopup/pieceElement", "MarketPieceElement"),
				Glow("market/marketBuyPopup/pilotElement/glow"), O("market/marketBuyPopup/pilotElement/pilotCard", "UIPilotCard"), O("market/marketBuyPopup/pilotElement", "MarketPilotElement"),
				Glow("market/marketBuyPopup/boughtSprite"),
				O("market/marketBuyPopup/boughtPanel/okButton", "UnityEngine.UI.Button"), O("market/marketBuyPopup/boughtPanel/goButton", "UnityEngine.UI.Button"),
				O("market/marketBuyPopup/btnCost", "UnityEngine.UI.Button", "PayResourcesButton"), O("market/marketBuyPopup/btnCostCredits", "UnityEngine.UI.Button", "PayCreditsButton"),
				O("market/marketBuyPopup", "MarketBuyPopup"),
				O("market", "MarketController"),
			}).ToArray(), made =>
			{
				var market = Get<MarketController>(made);
				var buy = market.marketBuyPopup;
				market.marketElementPrefab = MarketElement();
				market.tableRoot = market.scrollRect.content = (RectTransform)market.scrollRect.transform.Find("tableRoot");
				Click(market, "btnClose", market.ClosePressed);
				Scenes.OnClick(buy.btnCost.gameObject, buy.ConfirmPressed);
				Scenes.OnClick(buy.btnCostCredits.gameObject, buy.ConfirmPressed);
				Scenes.OnClick(buy.okButton, buy.ClosePressed);
				Scenes.OnClick(buy.goButton, buy.GOPressed);
			}),
			["MainMenu/optionsController"] = () => Scenes.Prefab(new[]
			{
				O("options", "UnityEngine.RectTransform"),
				O("options/panelSettings/btnLanguage", "UnityEngine.UI.Button"), O("options/panelSettings/imgFlag", "UnityEngine.UI.Image"),
				O("options/panelSettings/sliderMusic", "UnityEngine.UI.Slider"), O("options/panelSettings/sliderSFX", "UnityEngine.UI.Slider"), O("options/panelSettings/btnFeedback", "UnityEngine.UI.Button"),
				O("options/panelLanguage/Scroll/content"), O("options/panelLanguage/Scroll", "UnityEngine.UI.ScrollRect"),
				O("options/panelLanguage/btnSet", "UnityEngine.UI.Button"), O("options/panelLanguage/btnClose", "UnityEngine.UI.Button"),
				O("options/panelLanguage", "OptionsLanguageChooser"),
				O("options/btnClose", "UnityEngine.UI.Button"),
				O("options", "OptionsController"),
			}, made =>
			{
				var options = Get<OptionsController>(made);
				var chooser = options.languageChooser;
				chooser.Scroll.content = (RectTransform)chooser.Scroll.transform.Find("content");
				chooser.flagPrefab = Scenes.Prefab(new[] { O("flag", "UnityEngine.RectTransform", "UnityEngine.UI.Button"), O("flag", "OptionsLanguageFlag") },
					flag => Scenes.OnClick(flag[0].gameObject, Get<OptionsLanguageFlag>(flag).Pressed));
				Click(options, "panelSettings/btnLanguage", options.ChangeLanguagePressed);
				options.sliderMusic.onValueChanged.AddPersistentListener(options, ((UnityEngine.Events.UnityAction)options.MusicValueChanged).Method);
				options.sliderSFX.onValueChanged.AddPersistentListener(options, ((UnityEngine.Events.UnityAction)options.SFXValueChanged).Method);
				Click(options, "btnClose", options.Close);
				Click(chooser, "btnSet", chooser.SetPressed);
				Click(chooser, "btnClose", chooser.Close);
			}),
			// The rankings (MainMenuController.ShowRanking): the hall of fame, tournament and alliances tabs, a row a leaderboard place
			// (the server stand-in sends its top 50), the player's own row, the tournament's and alliances' prizes.
			["MainMenu/rankingPanel"] = () => Scenes.Prefab(new[]
			{
				O("rankingPanel", "UnityEngine.RectTransform"), O("rankingPanel/blocker", "BlockerMessager"), O("rankingPanel/tabs", "UnityEngine.UI.ToggleGroup"),
				O("rankingPanel/tabs/toggleHallOfFame", "UnityEngine.UI.Toggle"), O("rankingPanel/tabs/toggleTournament", "UnityEngine.UI.Toggle"), O("rankingPanel/tabs/toggleAlliance", "UnityEngine.UI.Toggle"),
				O("rankingPanel/objWaiting"), O("rankingPanel/sliderTimer", "UnityEngine.UI.Slider"), O("rankingPanel/lblTimer", "UnityEngine.UI.Text"),
				O("rankingPanel/loaded/rankingTable/scrollRect/viewport/root"), O("rankingPanel/loaded/rankingTable/scrollRect", "UnityEngine.UI.ScrollRect"),
			}.Concat(Enumerable.Range(0, 50).SelectMany(i => RankingRow("rankingPanel/loaded/rankingTable/scrollRect/viewport/root/slot_" + i))).Concat(RankingRow("rankingPanel/loaded/rankingTable/mySlot")).Concat(new[]
			{
				O("rankingPanel/loaded/rankingTable/rootNoTitleNoPlayer"), O("rankingPanel/loaded/rankingTable/rootNoTitlePlayer"),
				O("rankingPanel/loaded/pricesTable/pricesRoot"), O("rankingPanel/loaded/pricesTableAlliance/pricesRootAlliance"),
				O("rankingPanel/loaded/checkPricesButton", "UnityEngine.UI.Button"), O("rankingPanel/loaded/backToRankingButton", "UnityEngine.UI.Button"),
				O("rankingPanel/allianceRankingScreen", "MyAllianceRankingScreen"),
				O("rankingPanel", "RankingPanel"),
			}).ToArray(), made =>
			{
				var ranking = Get<RankingPanel>(made);
				ranking.slots = ranking.root.GetComponentsInChildren<RankingSlot>(true);
				foreach (var slot in made.OfType<RankingSlot>()) slot.badges = slot.transform.Find("badges").GetComponentsInChildren<Image>(true);
				ranking.scrollRect.viewport = (RectTransform)ranking.scrollRect.transform.Find("viewport");
				ranking.scrollRect.content = (RectTransform)ranking.root;
				ranking.PriceTabPrefab = PrizeSlot();
				UnityEngine.Object.DestroyImmediate(ranking.currentToggle.gameObject); // set by Init
				ranking.toggleHallOfFame.isOn = true;
				foreach (var tab in new[] { ranking.toggleHallOfFame, ranking.toggleTournament, ranking.toggleAlliance })
				{
					tab.group = Get<ToggleGroup>(made);
					tab.onValueChanged.AddPersistentListener(ranking, typeof(RankingPanel).GetMethod("ToggleChanged"));
				}
				Scenes.OnClick(ranking.checkPricesButton.gameObject, ranking.CheckPricesPressed);
				Scenes.OnClick(ranking.backToRankingButton.gameObject, ranking.BackToRankingPressed);
			}),
			// The credits store: its own top bar, a tile a credits package (the real-money purchase), the current offer.
			["Popups/PopupStore"] = () => Scenes.Prefab(new[] { O("PopupStore", "UnityEngine.RectTransform"), O("PopupStore/Scroll/content"), O("PopupStore/Scroll", "UnityEngine.UI.ScrollRect") }
				.Concat(Enumerable.Range(1, 4).Select(i => O("PopupStore/Scroll/content/package_" + i, "UnityEngine.UI.Image", "UnityEngine.UI.Button", "StoreElement")))
				.Concat(new[] { O("PopupStore/topBar", "TopBarController"), O("PopupStore/offer", "OfferInStore"), O("PopupStore/topBar/btnBack", "UnityEngine.UI.Button"), O("PopupStore", "PopupStore") }).ToArray(), made =>
			{
				var store = Get<PopupStore>(made);
				store.elements = made.OfType<StoreElement>().ToArray();
				foreach (var e in store.elements) Scenes.OnClick(e.gameObject, e.Pressed);
				Click(store, "topBar/btnBack", store.topBar.BackPressedForUI);
			}),
			// The rate popup the base's home shows once after a rare piece was forged: rate (the store), send feedback, later.
			["Popups/PopupRate"] = () => Scenes.Prefab(new[] { O("PopupRate", "UnityEngine.RectTransform") }
				.Concat(new[] { "btnRate", "btnFeedback", "btnLater" }.Select(b => O("PopupRate/Panel01/" + b, "UnityEngine.UI.Button"))).Append(O("PopupRate", "RatePopup")).ToArray(), made =>
			{
				var rate = Get<RatePopup>(made);
				Click(rate, "Panel01/btnRate", rate.Yes02Pressed);
				Click(rate, "Panel01/btnFeedback", rate.SendPressed);
				Click(rate, "Panel01/btnLater", rate.Close);
			}),
			// The time box: its prize titan, pilot and artifact, a card an element with its count claimed, the roll (its cost) and close.
			["MainMenu/timeBoxController"] = () => Scenes.Prefab(new[]
			{
				O("timeBoxController", "UnityEngine.RectTransform"), O("timeBoxController/pilotCard", "UIPilotCard"),
				O("timeBoxController/btnRoll", "UnityEngine.UI.Button"), O("timeBoxController/btnClose", "UnityEngine.UI.Button"),
				O("timeBoxController", "TimeBoxController"),
			}, made =>
			{
				var box = Get<TimeBoxController>(made);
				box.cardPrefab = Scenes.Prefab(new[]
				{
					O("element", "UnityEngine.RectTransform", "UnityEngine.CanvasGroup", "CanvasGroupFader"),
					O("element/cardPiece/pieceTable", "PieceTable"), O("element/cardPiece", "CardPiece"), O("element/pilot", "PilotCardUI"), O("element/artifact", "ArtifactCard"),
					O("element/lblAmount", "UnityEngine.UI.Text"), O("element/border", "UnityEngine.CanvasGroup", "CanvasGroupFader"),
					O("element", "UITimeBoxElement"),
				});
				Scenes.OnClick(box.btnRoll, box.RollPressed);
				Scenes.OnClick(box.btnClose, box.Closed);
			}),
			// The video ad's offer of resources: watch (yes) or not (no), a loading panel while the ad plays.
			["MainMenu/videoAdsPopup"] = () => Scenes.Prefab(new[]
			{
				O("videoAdsPopup", "UnityEngine.RectTransform"), O("videoAdsPopup/yes", "UnityEngine.UI.Button"), O("videoAdsPopup/no", "UnityEngine.UI.Button"), O("videoAdsPopup", "VideoAdsPopup"),
			}, made =>
			{
				var ad = Get<VideoAdsPopup>(made);
				Click(ad, "yes", ad.YesPressed);
				Click(ad, "no", ad.NoPressed);
			}),
			// An offer: its title, timer and price (credits, or the store's price of a real-money pack), the forge packages and titan it gives, buy and close.
			["Popups/PopupOffer"] = () => Scenes.Prefab(new[] { O("PopupOffer", "UnityEngine.RectTransform"), O("PopupOffer/objRankUp/forgeCard1", "MapForgeReward"), O("PopupOffer/objRankUp/forgeCard2", "MapForgeReward") }
				.Concat(Enumerable.Range(0, 3).Select(i => O("PopupOffer/objStarterPack/forgeCard_" + i, "MapForgeReward")))
				.Concat(new[] { O("PopupOffer/btnBuy", "UnityEngine.UI.Button"), O("PopupOffer/btnClose", "UnityEngine.UI.Button"), O("PopupOffer", "OfferPopup") }).ToArray(), made =>
			{
				var offer = Get<OfferPopup>(made);
				offer.imagesEx = Enumerable.Range(1, 2).Select(i => new SpriteHolder { name = "offer_" + i, path = "Offers/offer_" + i }).ToArray();
				offer.forgeCardsStarter = offer.objStarterPack.GetComponentsInChildren<MapForgeReward>(true);
				Click(offer, "btnBuy", offer.BuyPressed);
				Click(offer, "btnClose", offer.ClosePressed);
			}),
			// The popup of missing resources: their price in credits (pay, close).
			["Popups/PopupNoResources"] = () => Scenes.Prefab(new[] { O("PopupNoResources", "UnityEngine.RectTransform"), O("PopupNoResources/button/lblCredits", "UnityEngine.UI.Text"),
				O("PopupNoResources/button", "UnityEngine.UI.Button", "PayCreditsButton"), O("PopupNoResources/close", "UnityEngine.UI.Button"), O("PopupNoResources", "PopupNoResources") }, made =>
			{
				var popup = Get<PopupNoResources>(made);
				Scenes.OnClick(popup.button.gameObject, popup.PayWithCreditsPressed);
				Click(popup, "close", popup.ClosePressed);
			}),
			// The speed-ups popup: the time left, a row a speed-up of items.json (use one the player has, or buy one with credits), close.
			["Popups/PopupSpeedUp"] = () => Scenes.Prefab(new[] { O("PopupSpeedUp", "UnityEngine.RectTransform"), O("PopupSpeedUp/close", "UnityEngine.UI.Button") }
				.Concat(Enumerable.Range(1, 4).Select(i => O("PopupSpeedUp/items/item_" + i, "SpeedUpUIItem"))).Append(O("PopupSpeedUp", "PopupSpeedUpItems")).ToArray(), made =>
			{
				var popup = Get<PopupSpeedUpItems>(made);
				popup.items = made.OfType<SpeedUpUIItem>().ToArray();
				foreach (var item in popup.items)
				{
					Scenes.OnClick(item.btnUse.gameObject, item.UsePressed);
					Scenes.OnClick(item.btnGetAndUse.gameObject, item.GetAndUsePressed);
				}
				Click(popup, "close", popup.Close);
			}),
			// The rewards of the levels the player went up: a slot a kind of reward (the popup copies it a reward), collect.
			["Popups/PopupLevelUpRewards"] = () => Scenes.Prefab(new[] { O(LevelUp, "UnityEngine.RectTransform"), O(LevelUp + "/scroll/content/dummyStart"), O(LevelUp + "/scroll/content/dummyEnd"),
				O(LevelUp + "/scroll/content", "UnityEngine.UI.GridLayoutGroup"), O(LevelUp + "/scroll", "UnityEngine.UI.ScrollRect"), O(LevelUp + "/btnCollect", "UnityEngine.UI.Button") }
				.Concat(PieceCard(Slot + "Piece/FullCardPiece")).Concat(ArtifactCard(Slot + "Artifact/FullArtifact")).Concat(PilotCard(Slot + "Pilot/FullPilot"))
				.Concat(new[] { "titanium", "uranium", "credits" }.SelectMany(r => new[] { O(Slot + "Resources/FullResources/card/front/" + r + "0"), O(Slot + "Resources/FullResources/card/front/" + r + "1") }))
				.Concat(new[] { O(Slot + "Resources/FullResources/card", "ResourcesCard"), O(Slot + "Resources/FullResources", "FullResourcesCard"), O(Slot + "SpeedUp/FullSpeedUpCard/card", "SpeedUpCard"),
				O(Slot + "SpeedUp/FullSpeedUpCard", "FullSpeedUpCard"), O(Slot + "Unlock/FullUnlockCard/card", "UnlockCard"), O(Slot + "Unlock/FullUnlockCard", "FullUnlockCard"), O(LevelUp, "PopupLevelUpRewards") }).ToArray(), made =>
			{
				var popup = Get<PopupLevelUpRewards>(made);
				popup.grid = popup.content.GetComponent<GridLayoutGroup>();
				GameObject Card(string path) { var card = popup.content.Find(path); card.parent.gameObject.SetActive(false); return card.gameObject; } // a slot copied when shown
				popup.piece = Card("slotPiece/FullCardPiece");
				popup.artifact = Card("slotArtifact/FullArtifact");
				popup.pilot = Card("slotPilot/FullPilot");
				popup.resources = Card("slotResources/FullResources");
				popup.speedup = Card("slotSpeedUp/FullSpeedUpCard");
				popup.unlock = Card("slotUnlock/FullUnlockCard");
				foreach (var blank in new[] { "piece", "artifact", "pilot", "resources", "speedup", "unlock", "grid" }) UnityEngine.Object.DestroyImmediate(popup.transform.Find(blank).gameObject); // no such objects: the fields link the cards
				var resources = Get<ResourcesCard>(made);
				GameObject[] Objs(string r) => new[] { resources.front.transform.Find(r + "0").gameObject, resources.front.transform.Find(r + "1").gameObject };
				resources.titaniumObjs = Objs("titanium");
				resources.uraniumObjs = Objs("uranium");
				resources.creditsObjs = Objs("credits");
				Scenes.OnClick(popup.btnCollect.gameObject, popup.CollectPressed);
			}),
			["Popups/PopupPieceCelebration"] = Celebration("PopupPieceCelebration", PieceCard("PopupPieceCelebration/root/fullCard"), "Celebration"),
			["Popups/PopupPilotCelebration"] = Celebration("PopupPilotCelebration", PilotCard("PopupPilotCelebration/root/pilotCard"), "PilotCelebration"),
			["Popups/PopupArtifactCelebration"] = Celebration("PopupArtifactCelebration", ArtifactCard("PopupArtifactCelebration/root/fullCard"), "ArtifactCelebration"),
		};

		// The main menu's buttons that open these panels, as the inspector sets them.
		public static void Setup(List<Component> made)
		{
			var menu = Get<MainMenuController>(made);
			Click(menu, "mainPanel/forge", menu.OpenForge);
			Click(menu, "mainPanel/market", menu.OpenMarket);
			Click(menu, "mainPanel/main_base", menu.OnMainBaseTouch);
			menu.offerBar.images = Enumerable.Range(1, 2).Select(i => new Sprite { name = "offer_" + i }).ToArray(); // the offers' illustrations (blank art)
			Click(menu, "offerBar", menu.offerBar.Pressed);
			Click(menu, "timeBoxBar", menu.timeBoxBar.Pressed);
			Click(menu, "videoAdsBar", menu.videoAdsBar.Pressed);
			var options = new GameObject("btnOptions", typeof(RectTransform));
			options.transform.SetParent(menu.transform, false);
			Scenes.OnClick(options, menu.ShowOptions);
			// The options panel's feedback button calls this scene's menu (the panel's asset is kept from an earlier load of the scene).
			var feedback = Resources.Load<GameObject>("MainMenu/optionsController").transform.Find("panelSettings/btnFeedback").GetComponent<Button>();
			feedback.onClick = new Button.ButtonClickedEvent();
			Scenes.OnClick(feedback.gameObject, menu.FeedbackPressed);
		}
	}
}
