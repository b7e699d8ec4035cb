// Stand-in for the scene file TutorialHangarScene, where CheckPointsManager sends a new player (checkpoint 0): the base as
// MainMenuSceneAndroid holds it, where the game's tutorial takes the player on.
using System.Collections.Generic;
using UnityEngine;

namespace UnityPlayer
{
	public static class TutorialHangarScene
	{
		public static readonly string[][] Objects = MainMenuSceneAndroid.Objects;

		public static void Setup(List<Component> made) => MainMenuSceneAndroid.Setup(made);
	}
}
