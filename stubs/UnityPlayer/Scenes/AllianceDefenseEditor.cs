// Stand-in for the scene file AllianceDefenseEditor: the wonder's map in DefenseEditorAndroid's editor, run by the alliance's managers.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityPlayer
{
	public static class AllianceDefenseEditor
	{
		// the editor's exit, that saves and goes back to the alliance
		public static readonly string[][] Objects = DefenseEditorAndroid.Objects.SelectMany(o => o[0] != "Canvas/DefenseEditor" ? new[] { o } : new[] { new[] { o[0] + "/buttonExit", "UnityEngine.UI.Button", "UIButtonExit" },
			new[] { o[0], "AllianceDefenseEditorManager", "MegaManagerAllianceDefense" } }).ToArray();
		public static readonly Dictionary<string, string[][]> Prefabs = DefenseEditorAndroid.Prefabs;

		public static void PrefabSetup(string path, List<Component> made) => DefenseEditorAndroid.PrefabSetup(path, made);

		public static void Setup(List<Component> made)
		{
			DefenseEditorAndroid.Setup(made);
			Scenes.Get<GridControl>(made).isAllianceEditor = true;
			var editor = Scenes.Get<AllianceDefenseEditorManager>(made);
			editor.turretsPerSlotPrefab = DefenseEditorAndroid.TurretsPerSlot;
			editor.bubblePrefab = DefenseEditorAndroid.Bubble;
			Scenes.Get<UIManager>(made).barSlider = Resources.Load<GameObject>("BattleEditor/barSlider"); // the defenses' armor, that the owner repairs
			var exit = Scenes.Get<UIButtonExit>(made);
			exit.defenseEditor = true;
			Scenes.OnClick(exit.gameObject, exit.OnClick);
			Scenes.OnClick(Scenes.Get<DefensesBottomPanel>(made).titanButtonControl.gameObject, editor.TestTitanPressed);
		}
	}
}
