// Stand-in for the scene file MainMenuSceneAndroid: the base, with its building buttons, bars and top bar (the top bar is LoginScene's, kept).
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
			new[] { Buttons + "forge", "ForgeBuildingButton" },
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
			new[] { "Canvas/MainMenu", "MainMenuController" },
		}).ToArray();

		public static void Setup(List<Component> made)
		{
			Scenes.Get<Camera>(made).tag = "MainCamera";
			var menu = Scenes.Get<MainMenuController>(made);
			menu.buildingButtons = made.OfType<BuildingButton>().ToArray();
			foreach (var b in menu.buildingButtons)
			{
				b.Type = (BuildingType)System.Enum.Parse(typeof(BuildingType), b.name.ToUpper());
				b.BuildingPanelPrefab.path = "Buildings/" + b.Type;
				Scenes.OnClick(b.gameObject, b.OnButtonTouch);
			}
			Scenes.OnClick(menu.mainPanel.Find("battle").gameObject, menu.BattlePressed);
			foreach (var f in typeof(MainMenuController).GetFields().Where(f => f.FieldType == typeof(GameObjectHolder)))
				((GameObjectHolder)f.GetValue(menu)).path = "MainMenu/" + f.Name.Replace("Ref", "").Replace("Prefab", "");
		}
	}
}
