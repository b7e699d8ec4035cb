// Stand-in for the scene file LoginScene (scene 0): the managers that log the player in and load the game.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityPlayer
{
	public static class LoginScene
	{
		public static readonly string[][] Objects =
		{
			new[] { "EventSystem", "UnityEngine.EventSystems.EventSystem" },
			new[] { "CommandManager", "CommandManager" },
			new[] { "CalvenoAnalytics", "CalvenoAnalytics" },
			new[] { "ConnectionManager", "ConnectionManager" },
			new[] { "MegaManager", "MegaManager" },
			new[] { "Canvas/TopBar", "TopBarController" },
			new[] { "TutorialManager", "TutorialManager" },
			new[] { "GoalsManager", "GoalsManager" },
			new[] { "SharedImagesManagerEx", "SharedImagesManagerEx" },
			new[] { "SoundManager", "SoundManager" },
			new[] { "Canvas/LoadingPanelText", "UILoadingPanelText" },
			new[] { "Canvas/LoadingPanel", "UILoadingPanelControl" },
			new[] { "PopupManager", "PopupManager" },
		};

		public static void Setup(List<Component> made)
		{
			// ConnectionManager's default game data: the texts shipped with the game.
			Scenes.Get<ConnectionManager>(made).defaultJSONS = new[] { Resources.Load<TextAsset>("texts") }.Where(t => t != null).ToArray();
		}
	}
}
