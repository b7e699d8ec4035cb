// Stand-in for the scene file TutorialHangarScene, where the login sends a new player (CheckPointsManager, checkpoint 0, after
// TutorialManager's cinematic test): the base as MainMenuSceneAndroid holds it (its MainMenuController starts the context
// tutorials and leads to the first battle), with the same panels and buttons.
using System.Collections.Generic;
using UnityEngine;

namespace UnityPlayer
{
	public static class TutorialHangarScene
	{
		public static readonly string[][] Objects = MainMenuSceneAndroid.Objects;
		public static readonly Dictionary<string, string[][]> Prefabs = MainMenuSceneAndroid.Prefabs;

		public static void PrefabSetup(string path, List<Component> made) => MainMenuSceneAndroid.PrefabSetup(path, made);

		public static void Setup(List<Component> made)
		{
			MainMenuSceneAndroid.Setup(made);
			MainMenuPanels.Setup(made);
		}
	}
}
