// Stand-in for the scene file DefenseEditorAndroid: the player's base map (grid, slots, door), the camera on it, the editor's bottom bar of defenses and titans.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityPlayer
{
	public static class DefenseEditorAndroid
	{
		public static readonly string[][] Objects = LoginScene.Loading.Concat(new[]
		{
			new[] { "Main Camera", "UnityEngine.Camera", "UnityEngine.AudioSource", "CameraControl" },
			new[] { "Managers", "GridControl", "ObjectCreationManager", "SetStatsManager", "EffectsManager" },
			new[] { "Canvas/DefenseEditor/bottomPanel", "DefensesBottomPanel" },
			new[] { "Canvas/DefenseEditor/newOptionsPopup", "NewOptionsDefensePopup" },
			new[] { "Canvas/DefenseEditor", "DefenseController", "DefenseEditorManager", "MegaManagerDefense" },
		}).ToArray();

		public static void Setup(List<Component> made)
		{
			Scenes.Get<Camera>(made).tag = "MainCamera";
			Scenes.Get<GridControl>(made).isDefenseEditor = true;
			Scenes.Get<NewOptionsDefensePopup>(made).gameObject.SetActive(false);
		}
	}
}
